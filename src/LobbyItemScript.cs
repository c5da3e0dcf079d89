/*
 * Represents one lobby list row; JoinLobby hands its stored ID to SteamLobby.Instance.
 */
using Steamworks;
using UnityEngine;

public class LobbyItemScript : MonoBehaviour
{
    public CSteamID lobbyID;
    public TMPro.TMP_Text nameText;

    public void JoinLobby()
    {
        SteamLobby.Instance.JoinLobby(lobbyID);
    }
}
