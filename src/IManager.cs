//Gemeinsame Schnittstelle der drei Manager (MainMenue, CreateScript, SpielManager) fuer die Item-Skripte
public interface IManager
{
    void QuestionClick(int collum, int row);
    void CategorieClick(int collum);
    void BoardClick(string name);
    void CloseSettings();
}
