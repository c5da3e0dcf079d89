/*
 * Loads the persisted settings in Awake, applies them in Start, and writes the whole SettingsData
 * back to one binary file after every change made through the panel's dropdowns, toggle and
 * sliders. Loading uses SaveDataBinder from the board saver, and any failure replaces the settings
 * with defaults that are saved at once. The buzzer key is rebound interactively through the Input
 * System, and the asset's binding overrides are kept as JSON inside SettingsData so that Start can
 * restore them. Tabs are switched by showing one panel and hiding the last one recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.InputSystem;

[Serializable]
public class SettingsData
{
    //Keybinds
    public string keybinds;

    public int resolution;
    public int qualityLevel;
    public bool fullscreen;

    //Audio
    public int masterVolume;
    public int musicVolume;
    public int soundVolume;
}

public class SettingsScript : MonoBehaviour
{
    //Tabs
    [SerializeField] private Image[] tabBtns;
    [SerializeField] private GameObject[] tabs;

    //Audio
    [SerializeField] private TMP_Text masterTxt;
    [SerializeField] private TMP_Text musicTxt;
    [SerializeField] private TMP_Text soundTxt;

    //Video
    //Aufloesungen
    [SerializeField] private TMP_Dropdown resolutionsDropdown;
    [SerializeField] private TMP_Dropdown graphicsDropdown;

    //Sliders
    [SerializeField] private Slider masterAudio;
    [SerializeField] private Slider musicAudio;
    [SerializeField] private Slider soundAudio;

    //Keybindings
    [SerializeField] private InputActionAsset inputActionAsset;
    [SerializeField] private InputActionReference buzzAction;
    [SerializeField] private TMP_Text bindingDisplaynameText;
    [SerializeField] private GameObject waitingForInputObj;
    [SerializeField] private GameObject buttonObj;
    /// <summary>
    /// This holds a value only between StartRebinding and RebindComplete, which disposes it.
    /// </summary>
    private InputActionRebindingExtensions.RebindingOperation rebindingOperation;

    //Tabs
    private readonly Color notSelec = new Color(0.3f, 0.3f, 0.3f);
    private readonly Color selec = new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Starts at 0, so tab 0 is assumed to be the one showing when the panel first opens.
    /// </summary>
    private int currentSetPanel;


    [HideInInspector]
    public SettingsData settingsData;

    private Resolution[] resolutions;


    /// <summary>
    /// Settings are read in Awake so that settingsData is filled before Start applies it.
    /// </summary>
    private void Awake()
    {
        LoadSettings();
    }

    //Initalisierung
    private void Start()
    {
        LoadBindings();

        resolutions = Screen.resolutions;

        // The saved index refers to the resolution list it was chosen from. If it is out of range
        // in the current list, the exception is swallowed and the current resolution stays.
        try
        {
            Screen.SetResolution(resolutions[settingsData.resolution].width, resolutions[settingsData.resolution].height, settingsData.fullscreen);
        }
        catch { }
        

        //Video Resolutions
        resolutionsDropdown.ClearOptions();
        List<string> options = new List<string>();

        // Several entries can share a size with different refresh rates. The loop does not break,
        // so the last match wins: 1920x1080 at 60 Hz and at 144 Hz selects the later entry.
        int currentResolutionIndex = 0;
        for (int i = 0; i < resolutions.Length; i++)
        {
            options.Add(resolutions[i].width.ToString() + "x" + resolutions[i].height.ToString());

            if (resolutions[i].width == Screen.currentResolution.width && resolutions[i].height == Screen.currentResolution.height)
               currentResolutionIndex = i;
        }
        // The options keep the order of resolutions, so the dropdown index passed to
        // ChangeResolution points into the same array.
        resolutionsDropdown.AddOptions(options);

        //Setze aktuelle Resolution auf Dropdown
        resolutionsDropdown.value = currentResolutionIndex;
        resolutionsDropdown.RefreshShownValue();


        //Video QualityLevel
        QualitySettings.SetQualityLevel(settingsData.qualityLevel);

        // Read back from QualitySettings, not from the saved value, so the dropdown shows the
        // level actually in use.
        graphicsDropdown.value = QualitySettings.GetQualityLevel();
        graphicsDropdown.RefreshShownValue();


        //Sound
        masterAudio.value = settingsData.masterVolume;
        masterTxt.text = settingsData.masterVolume.ToString();

        musicAudio.value = settingsData.musicVolume;
        musicTxt.text = settingsData.musicVolume.ToString();

        soundAudio.value = settingsData.soundVolume;
        soundTxt.text = settingsData.soundVolume.ToString();
    }



    //Schreibt Settings auf den Pc
    public void SaveSettings()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        FileStream stream = new FileStream(Application.persistentDataPath + "/Settings.QuizConfig", FileMode.Create);

        formatter.Serialize(stream, settingsData);
        stream.Close();
    }

    //Laedt Settings vom Pc oder, wenn bisher nicht existent, legt die Settings an
    public void LoadSettings()
    {
        // Any failure lands in the catch: a missing file on first launch, an unreadable stream, or
        // a type the binder rejects.
        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();
            using FileStream stream = new FileStream(Application.persistentDataPath + "/Settings.QuizConfig", FileMode.Open);

            settingsData = formatter.Deserialize(stream) as SettingsData;
        }
        catch (Exception)
        {
            // Defaults are fullscreen, quality level 5, master at 50, and music and sound at 100.
            // Resolution stays 0 and keybinds stays null. Saving right away means the next launch
            // finds a file.
            settingsData = new SettingsData();

            settingsData.fullscreen = true;
            settingsData.qualityLevel = 5;

            settingsData.masterVolume = 50;

            settingsData.musicVolume = 100;
            settingsData.soundVolume = 100;

            SaveSettings();
        }
    }



    //Schliest Settings-Panel
    public void CloseSettings()
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<IManager>().CloseSettings();
    }

    //Wechselt Tabs in Settings-Panel
    public void SwitchPanel(int _panel)
    {
        tabs[currentSetPanel].SetActive(false);
        tabBtns[currentSetPanel].color = notSelec;

        tabs[_panel].SetActive(true);
        tabBtns[_panel].color = selec;

        // Remembered so the next switch knows which tab to hide.
        currentSetPanel = _panel;
    }



    //Aendert die Resolution, wird von Dropwdown aufgerufen
    public void ChangeResolution(int _resolutionIndex)
    {
        // Keeps the current fullscreen state and stores only the index, which Start applies again
        // at the next launch.
        Screen.SetResolution(resolutions[_resolutionIndex].width, resolutions[_resolutionIndex].height, Screen.fullScreen);
        settingsData.resolution = _resolutionIndex;
        SaveSettings();
    }
    //Aendert die QualityLevel, wird von Dropdown aufgerufen
    public void ChangeQuality(int _qualityIndex)
    {
        QualitySettings.SetQualityLevel(_qualityIndex);
        settingsData.qualityLevel = _qualityIndex;
        SaveSettings();
    }
    //Aendert fullscreen-Modus, wird von Toggle aufgerufen
    public void SetFullscreen(bool _isFullscreen)
    {
        Screen.fullScreen = _isFullscreen;
        settingsData.fullscreen = _isFullscreen;
        SaveSettings();
    }

    //Aendert Masetr-Audio, wird von Slider aufgerufen
    public void ChangeMasterVolume(float _audio)
    {
        // The cast truncates, so 37.8 is stored as 37, while the label shows the float as given.
        settingsData.masterVolume = (int)_audio;
        masterTxt.text = _audio.ToString();
        SaveSettings();
    }
    //Aendert Music-Audio, wird von Slider aufgerufen
    public void ChangeMusicVolume(float _audio)
    {
        settingsData.musicVolume = (int)_audio;
        musicTxt.text = _audio.ToString();
        SaveSettings();
    }
    //Aendert Sound-Audio, wird von Slider aufgerufen
    public void ChangeSoundVolume(float _audio)
    {
        settingsData.soundVolume = (int)_audio;
        soundTxt.text = _audio.ToString();
        SaveSettings();
    }


    private void LoadBindings()
    {
        inputActionAsset.LoadBindingOverridesFromJson(settingsData.keybinds);
        // Only the first binding of the buzz action is shown, with the device name left out.
        bindingDisplaynameText.text = InputControlPath.ToHumanReadableString(buzzAction.action.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
    }
    //Startet NeuBelegung der Tasten
    public void StartRebinding()
    {
        waitingForInputObj.SetActive(true);
        buttonObj.SetActive(false);

        // The Input System does not allow interactive rebinding of an enabled action, so it is
        // disabled here and RebindComplete enables it again.
        buzzAction.action.Disable();

        // After a control matches, the operation waits 0.1 seconds for a better match before it
        // completes.
        rebindingOperation = buzzAction.action.PerformInteractiveRebinding()
            .OnMatchWaitForAnother(0.1f)
            .OnComplete(operation => RebindComplete())
            .Start();
    }
    //Ist ausgefuetzt nachdem TasteNeuBelegt wurde
    private void RebindComplete()
    {
        bindingDisplaynameText.text = InputControlPath.ToHumanReadableString(buzzAction.action.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);

        rebindingOperation.Dispose();

        buzzAction.action.Enable();

        // The overrides of the whole asset are saved, not just those of the buzz action, and
        // LoadBindings applies them at the next Start.
        settingsData.keybinds = inputActionAsset.SaveBindingOverridesAsJson();
        SaveSettings();

        waitingForInputObj.SetActive(false);
        buttonObj.SetActive(true);
    }
}
