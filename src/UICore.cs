/*
 * Runs as one persistent UI controller that survives scene loads, finds its panels and labels by
 * name in its own hierarchy, and switches between menu screens and the race HUD. Every screen
 * opener first calls CloseAll, which hides everything, shows the loading panel, resets time scale
 * and marks the menus closed, and then turns on its own panel. A race starts with SetRace, loads
 * the track scene, runs setRaceSettings on this surviving object, and returns through OpenStats
 * and OpenCurentModeWin. Championship places and garage choices go into saveData, and each change
 * is written at once to progress.xml, which Load reads back on Start.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

/// <summary>
/// Screen and HUD controller; the static UICoreScript and UICoreTransform point to the most
/// recently awakened instance.
/// </summary>
[Serializable]
public class UICore : MonoBehaviour
{
    /// <summary>
    /// Scene name compared with Application.loadedLevelName to decide whether OpenMainMenu and
    /// OpenCurentModeWin must load it.
    /// </summary>
    [HideInInspector]
    public string MainMenuScene = "MainMenu";

    [HideInInspector]
    public GameObject CarDraft;

    [HideInInspector]
    public GameObject RaceUI;

    [HideInInspector]
    public GameObject StartNumGo;

    [HideInInspector]
    public GameObject StartNum1;

    [HideInInspector]
    public GameObject StartNum2;

    [HideInInspector]
    public GameObject StartNum3;

    [HideInInspector]
    public GameObject LapNum1;

    [HideInInspector]
    public GameObject LapNum2;

    [HideInInspector]
    public GameObject LapNum3;

    [HideInInspector]
    public GameObject LapNumLast;

    [HideInInspector]
    public GameObject WrongWayBar;

    [HideInInspector]
    public GameObject OutOfTrackBar;

    [HideInInspector]
    public GameObject FinishBar;

    [HideInInspector]
    public GameObject WinMainMenu;

    [HideInInspector]
    public GameObject WinChampionship;

    [HideInInspector]
    public GameObject WinSingleRace;

    [HideInInspector]
    public GameObject WinGarage;

    [HideInInspector]
    public GameObject WinPause;

    [HideInInspector]
    public GameObject WinProfile;

    [HideInInspector]
    public GameObject WinStats;

    [HideInInspector]
    public GameObject WinLoading;

    [HideInInspector]
    public GameObject WinSettings;

    [HideInInspector]
    public GameObject IcoCup1;

    [HideInInspector]
    public GameObject IcoCup2;

    [HideInInspector]
    public GameObject IcoCup3;

    [HideInInspector]
    public GameObject IcoCup4;

    [HideInInspector]
    public UILabel LapLabel;

    [HideInInspector]
    public UILabel PlaceLabel;

    [HideInInspector]
    public UILabel BestLapTimeLabel;

    [HideInInspector]
    public UILabel RaceTimeLabel;

    [HideInInspector]
    public UILabel StatsLapTimeLabel;

    [HideInInspector]
    public UILabel StatsRaceTimeLabel;

    /// <summary>
    /// Formatted lap time from SetLapTime, kept so OpenStats can copy it onto the stats screen
    /// after the HUD is hidden.
    /// </summary>
    [HideInInspector]
    public string tLapTime;

    /// <summary>
    /// Formatted race time from SetRaceTime, shown again by OpenStats.
    /// </summary>
    [HideInInspector]
    public string tRaceTime;

    /// <summary>
    /// True while a menu or pause panel is open; Update uses it to choose between OpenPause and
    /// ClosePause, and CloseAll clears it.
    /// </summary>
    [HideInInspector]
    public bool InUIMenus;

    /// <summary>
    /// True from the frame after the track loads until a results or menu screen opens; Escape only
    /// pauses while it is set.
    /// </summary>
    [HideInInspector]
    public bool InRace;

    /// <summary>
    /// Set by OpenSingleRace and OpenChampionship; OpenCurentModeWin reads it to return the player
    /// to the mode they raced in.
    /// </summary>
    [HideInInspector]
    public bool bChampionship;

    public bool bCarUpdate;

    public AbstractPlayerCar DefaultPlayerCar;

    public AbstractPlayerCar StatsMin;

    public AbstractPlayerCar StatsDelta;

    /// <summary>
    /// Buttons gathered through AddGarageButton; UpdatePlayerCar builds the player car from the
    /// active ones, in array order.
    /// </summary>
    [HideInInspector]
    public UIButtonGarage[] GarageButtons;

    public float MasterVolume = 0.6f;

    public float MusicVolume = 0.5f;

    public AudioSource MusicSource;

    public AudioClip[] MusicTracks;

    /// <summary>
    /// Next race track index; index 0 of MusicTracks is reserved for menu music, so race music
    /// starts at 1.
    /// </summary>
    public int MusicIndex = 1;

    /// <summary>
    /// Every transform under this object, filled once by GetChildren; slot lookups in RefreshSlots
    /// and OpenGarage match saved names against it.
    /// </summary>
    public Array Children = new Array();

    [HideInInspector]
    public AbstractRace CurRaceSettings;

    /// <summary>
    /// Finishing place used for cups, prizes and championship records; 5 is the default, which
    /// gives the fourth cup icon and unlocks no prize.
    /// </summary>
    [HideInInspector]
    public int PlayerPlace;

    public SaveData saveData;

    [NonSerialized]
    public static UICore UICoreScript;

    [NonSerialized]
    public static Transform UICoreTransform;

    public bool bFreeCamera;

    /// <summary>
    /// Keeps this object alive across scene loads so its coroutines and state survive the switch to
    /// a track and back.
    /// </summary>
    public virtual void Awake()
    {
        MusicSource = (AudioSource)transform.GetComponent(typeof(AudioSource));
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        UICoreScript = this;
        UICoreTransform = transform;
        PlayerPlace = 5;
    }

    /// <summary>
    /// Order matters: panels must be found before CloseAll and OpenMainMenu can toggle them, and
    /// saveData is loaded only afterwards.
    /// </summary>
    public virtual void Start()
    {
        GetChildren(transform);
        CloseAll();
        OpenMainMenu();
        saveData = Load();
        MenuMusic();
    }

    /// <summary>
    /// Escape toggles pause only during a race; when InUIMenus is false it opens pause, otherwise
    /// it closes it.
    /// </summary>
    public virtual void Update()
    {
        if ((Input.GetKeyUp(KeyCode.Escape) && InRace))
            if (!InUIMenus) OpenPause();
            else ClosePause();
    }

    /// <summary>
    /// Walks the hierarchy depth first, adding each transform to Children and filling any empty
    /// reference whose name matches; because a field is only set while empty, the first object
    /// found with a given name wins. Calling it again appends the same transforms to Children a
    /// second time.
    /// </summary>
    public virtual void GetChildren(Transform target)
    {
        Children.Add(target);

        if (target.name == "CarDraft" && !CarDraft)
            CarDraft = target.gameObject;

        if (target.name == "RaceUI" && !RaceUI)
            RaceUI = target.gameObject;

        if (target.name == "StartNumGo" && !StartNumGo)
            StartNumGo = target.gameObject;

        if (target.name == "StartNum1" && !StartNum1)
            StartNum1 = target.gameObject;

        if (target.name == "StartNum2" && !StartNum2)
            StartNum2 = target.gameObject;

        if (target.name == "StartNum3" && !StartNum3)
            StartNum3 = target.gameObject;

        if (target.name == "LapNum1" && !LapNum1)
            LapNum1 = target.gameObject;

        if (target.name == "LapNum2" && !LapNum2)
            LapNum2 = target.gameObject;

        if (target.name == "LapNum3" && !LapNum3)
            LapNum3 = target.gameObject;

        if (target.name == "LapNumLast" && !LapNumLast)
            LapNumLast = target.gameObject;

        if (target.name == "WrongWayBar" && !WrongWayBar)
            WrongWayBar = target.gameObject;

        if (target.name == "OutOfTrackBar" && !OutOfTrackBar)
            OutOfTrackBar = target.gameObject;

        if (target.name == "FinishBar" && !FinishBar)
            FinishBar = target.gameObject;

        if (target.name == "WinMainMenu" && !WinMainMenu)
            WinMainMenu = target.gameObject;

        if (target.name == "WinChampionship" && !WinChampionship)
            WinChampionship = target.gameObject;

        if (target.name == "WinSingleRace" && !WinSingleRace)
            WinSingleRace = target.gameObject;

        if (target.name == "WinGarage" && !WinGarage)
            WinGarage = target.gameObject;

        if (target.name == "WinPause" && !WinPause)
            WinPause = target.gameObject;

        if (target.name == "WinProfile" && !WinProfile)
            WinProfile = target.gameObject;

        if (target.name == "WinStats" && !WinStats)
            WinStats = target.gameObject;

        if (target.name == "WinLoading" && !WinLoading)
            WinLoading = target.gameObject;

        if (target.name == "WinSettings" && !WinSettings)
            WinSettings = target.gameObject;

        if (target.name == "IcoCup1" && !IcoCup1)
            IcoCup1 = target.gameObject;

        if (target.name == "IcoCup2" && !IcoCup2)
            IcoCup2 = target.gameObject;

        if (target.name == "IcoCup3" && !IcoCup3)
            IcoCup3 = target.gameObject;

        if (target.name == "IcoCup4" && !IcoCup4)
            IcoCup4 = target.gameObject;

        // Label fields take the UILabel component of the matching object, so a match without that
        // component leaves the field null and a later object with the same name can still fill it.
        if (target.name == "LapLabel" && !LapLabel)
            LapLabel = (UILabel)target.GetComponent(typeof(UILabel));

        if (target.name == "PlaceLabel" && !PlaceLabel)
            PlaceLabel = (UILabel)target.GetComponent(typeof(UILabel));

        if (target.name == "BestLapTimeLabel" && !BestLapTimeLabel)
            BestLapTimeLabel = (UILabel)target.GetComponent(typeof(UILabel));

        if (target.name == "RaceTimeLabel" && !RaceTimeLabel)
            RaceTimeLabel = (UILabel)target.GetComponent(typeof(UILabel));

        if (target.name == "StatsLapTimeLabel" && !StatsLapTimeLabel)
            StatsLapTimeLabel = (UILabel)target.GetComponent(typeof(UILabel));

        if (target.name == "StatsRaceTimeLabel" && !StatsRaceTimeLabel)
            StatsRaceTimeLabel = (UILabel)target.GetComponent(typeof(UILabel));

        // Recursion visits children after the parent, so a parent with a matching name takes
        // precedence over a descendant with the same name.
        foreach (Transform a in target)
        {
            GetChildren(a);
        }
    }

    /// <summary>
    /// Common reset for every screen change: hides all HUD parts, panels and cup icons, but
    /// WinLoading is not in the list and is turned on instead by ToggleLoading(true). Callers that
    /// want it hidden must call ToggleLoading(false) afterwards, as OpenMainMenu, OpenPause,
    /// ClosePause and RestartLevel do.
    /// </summary>
    public virtual void CloseAll()
    {
        if (RaceUI)
            RaceUI.SetActive(false);

        if (CarDraft)
            CarDraft.SetActive(false);

        if (StartNumGo)
            StartNumGo.SetActive(false);

        if (StartNum1)
            StartNum1.SetActive(false);

        if (StartNum2)
            StartNum2.SetActive(false);

        if (StartNum3)
            StartNum3.SetActive(false);

        if (LapNum1)
            LapNum1.SetActive(false);

        if (LapNum2)
            LapNum2.SetActive(false);

        if (LapNum3)
            LapNum3.SetActive(false);

        if (LapNumLast)
            LapNumLast.SetActive(false);

        if (WrongWayBar)
            WrongWayBar.SetActive(false);

        if (OutOfTrackBar)
            OutOfTrackBar.SetActive(false);

        if (FinishBar)
            FinishBar.SetActive(false);

        if (WinMainMenu)
            WinMainMenu.SetActive(false);

        if (WinChampionship)
            WinChampionship.SetActive(false);

        if (WinSingleRace)
            WinSingleRace.SetActive(false);

        if (WinGarage)
            WinGarage.SetActive(false);

        if (WinPause)
            WinPause.SetActive(false);

        if (WinProfile)
            WinProfile.SetActive(false);

        if (WinStats)
            WinStats.SetActive(false);

        if (WinSettings)
            WinSettings.SetActive(false);

        if (IcoCup1)
            IcoCup1.SetActive(false);

        if (IcoCup2)
            IcoCup2.SetActive(false);

        if (IcoCup3)
            IcoCup3.SetActive(false);

        if (IcoCup4)
            IcoCup4.SetActive(false);

        // Restores normal time, since OpenPause and OpenStats set it to 0 and any later screen
        // change must undo that.
        Time.timeScale = 1;
        InUIMenus = false;
        ToggleLoading(true);
        Cursor.visible = true;
    }

    public virtual void ToggleFreeCamera(bool state)
    {
        bFreeCamera = state;
    }

    /// <summary>
    /// Loads the menu scene and restarts menu music only when another scene is active; within the
    /// menu scene it just swaps panels.
    /// </summary>
    public virtual void OpenMainMenu() 
    {
        CloseAll();
        InUIMenus = true;
        InRace = false;
        if (Application.loadedLevelName != MainMenuScene)
        {
            Application.LoadLevel(MainMenuScene);
            MenuMusic();
        }

        if (WinMainMenu)
            WinMainMenu.SetActive(true);


        // Hides the loading panel that CloseAll switched on, since the menu is ready at once.
        if (WinLoading)
            WinLoading.SetActive(false);
    }

    public virtual void OpenSettings()
    {
        CloseAll();
        InUIMenus = true;

        if (WinSettings)
            WinSettings.SetActive(true);
    }

    public virtual void OpenSingleRace()
    {
        CloseAll();
        InUIMenus = true;
        bChampionship = false;

        if (WinSingleRace)
            WinSingleRace.SetActive(true);
    }

    /// <summary>
    /// Coroutine that records PlayerPlace for the current race before showing slots, so
    /// CurRaceSettings must already be set by SetRace; the record is saved by UpdateRaceSlot.
    /// </summary>
    public virtual IEnumerator OpenChampionship()
    {
        CloseAll();
        InUIMenus = true;
        bChampionship = true;

        if (WinChampionship)
            WinChampionship.SetActive(true);

        UpdateRaceSlot(PlayerPlace, CurRaceSettings.TransformName);
        RefreshSlots();

        // Waits one frame so the slot objects switched on by RefreshSlots are active before the
        // broadcast, which Unity only delivers to active objects.
        yield return null;

        WinChampionship.BroadcastMessage("UpdateSlot");
    }

    /// <summary>
    /// For each saved race slot, turns on every transform in Children with the same name and passes
    /// its saved place to its UIButtonRace. Prize objects open by place: below 4 shows Price3,
    /// below 3 also Price2, below 2 also Price1; for example place 2 shows Price3 and Price2, while
    /// the default place 5 shows none.
    /// </summary>
    public virtual void RefreshSlots()
    {
        if (Extensions.get_length(saveData.RaceSlots) > 0)
        {
            AbstractRaceSlot[] aRaceSlot = saveData.RaceSlots;

            for (int i=0; i < aRaceSlot.Length; i++)
            {
                print(RuntimeServices.op_Addition("RefreshSlots: Children=", Extensions.get_length(saveData.RaceSlots)));

                foreach (Transform a in Children)
                {
                    // The check on a skips entries of Children whose objects have been destroyed
                    // since GetChildren ran.
                    if (a && aRaceSlot[i].TransformName == a.name)
                    {
                        print(RuntimeServices.op_Addition("RefreshSlots: Enable ", a.name));
                        a.gameObject.SetActive(true);

                        UIButtonRace _uiButton = (UIButtonRace)a.GetComponent(typeof(UIButtonRace));

                        if (_uiButton){
                            _uiButton.CurentPlace = aRaceSlot[i].CurentPlace;

                            if (aRaceSlot[i].CurentPlace < 4 && Extensions.get_length(_uiButton.CurRaceSettings.Price3) > 0)
                                foreach (var item in _uiButton.CurRaceSettings.Price3)
                                    item.SetActive(true);

                            if (aRaceSlot[i].CurentPlace < 3 && Extensions.get_length(_uiButton.CurRaceSettings.Price2) > 0)
                                foreach (var item in _uiButton.CurRaceSettings.Price2)
                                    item.SetActive(true);

                            if (aRaceSlot[i].CurentPlace < 2 && Extensions.get_length(_uiButton.CurRaceSettings.Price1) > 0)
                                foreach (var item in _uiButton.CurRaceSettings.Price1)
                                    item.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that opens the garage in steps a frame apart: slots first, then saved garage
    /// choices, then the car preview and the rebuilt player car.
    /// </summary>
    public virtual IEnumerator OpenGarage()
    {
        CloseAll();
        InUIMenus = true;

        if (WinGarage)
            WinGarage.SetActive(true);

        RefreshSlots();

        // Lets the slots switched on by RefreshSlots become active before their saved state is
        // applied.
        yield return null;

        if (Extensions.get_length(saveData.GarageSlots) > 0)
        {
            AbstractGarageSlot[] aGarageSlot = saveData.GarageSlots;

            for (int i=0; i < aGarageSlot.Length; i++)
            {
                foreach (Transform _child in Children)
                {
                    if (_child && aGarageSlot[i].TransformName == _child.name)
                    {
                        _child.gameObject.SetActive(true);
                        // Pushes the saved on or off choice into the matching object through its
                        // Set method, so its state is known before UpdatePlayerCar reads isActive
                        // from GarageButtons.
                        _child.SendMessage("Set", aGarageSlot[i].isActive);
                    }
                }
            }
        }

        transform.BroadcastMessage("UpdateSlot");
        yield return null;

        if (CarDraft)
            CarDraft.SetActive(true);
        
        // Rebuilds saveData.PlayerCar from the restored choices, which also saves the file.
        UpdatePlayerCar();
    }

    /// <summary>
    /// Freezes play by setting time scale to 0, but only when a pause panel exists; without one the
    /// call still hides the HUD and leaves time running.
    /// </summary>
    public virtual void OpenPause()
    {
        CloseAll();
        ToggleLoading(false);
        
        if (WinPause)
        {
            WinPause.SetActive(true);
            Time.timeScale = 0;
            InUIMenus = true;
        
            // Resets the place to the default 5, so a finishing place set before pausing is not
            // kept.
            PlayerPlace = 5;
        }
    }

    /// <summary>
    /// CloseAll has already set time scale back to 1 and cleared InUIMenus, so the race resumes;
    /// the HUD is turned back on and the cursor hidden for driving.
    /// </summary>
    public virtual void ClosePause()
    {
        CloseAll();
        ToggleLoading(false);
        
        if (RaceUI)
            RaceUI.SetActive(true);
        
        MusicSource.volume = MusicVolume;
        Cursor.visible = false;

    }

    /// <summary>
    /// Single switch for the loading panel, which CloseAll turns on and most openers leave in
    /// place.
    /// </summary>
    public virtual void ToggleLoading(bool State)
    {
        if (WinLoading)
            WinLoading.SetActive(State);
    }

    public virtual void OpenProfile()
    {
        CloseAll();
        InUIMenus = true;

        if (WinProfile)
            WinProfile.SetActive(true);
    }

    /// <summary>
    /// Coroutine for the results screen: picks one cup icon, copies the saved time strings and
    /// halves the music volume. Place 1, 2 or 3 shows the matching cup only when that icon exists;
    /// any other place, or a missing icon for places 1 to 3, falls through to IcoCup4.
    /// </summary>
    public virtual IEnumerator OpenStats()
    {
        CloseAll();
        InUIMenus = true;
        InRace = false;

        if (WinStats)
            WinStats.SetActive(true);


        if (IcoCup1 && PlayerPlace == 1)
            IcoCup1.SetActive(true);
        else if (IcoCup2 && PlayerPlace == 2)
            IcoCup2.SetActive(true);
        else if (IcoCup3 && PlayerPlace == 3)
            IcoCup3.SetActive(true);
        else if (IcoCup4)
            IcoCup4.SetActive(true);

        if (StatsLapTimeLabel)
            StatsLapTimeLabel.text = tLapTime;

        if (StatsRaceTimeLabel)
            StatsRaceTimeLabel.text = tRaceTime;

        // Halves the music volume; with MusicVolume 0.5 the results music plays at 0.25 until
        // another screen restores it.
        MusicSource.volume = MusicVolume * 0.5f;

        // Waits half a second of scaled time while the time scale is still 1 from CloseAll, then
        // freezes the game behind the results screen.
        yield return new WaitForSeconds(0.5f);
        Time.timeScale = 0;
    }

    /// <summary>
    /// Leaves the results screen: loads the menu scene if a track is active, then reopens the
    /// championship or single race panel according to bChampionship. The championship branch also
    /// records PlayerPlace through OpenChampionship.
    /// </summary>
    public virtual void OpenCurentModeWin()
    {
        CloseAll();
        InUIMenus = true;
        InRace = false;

        if (Application.loadedLevelName != MainMenuScene)
            Application.LoadLevel(MainMenuScene);


        if (bChampionship && WinChampionship)
        {
            gameObject.SendMessage("analyticLevelDone", CurRaceSettings.TransformName);
            StartCoroutine(OpenChampionship());
        }
        else if (WinSingleRace)
            OpenSingleRace();

        MenuMusic();

    }

    /// <summary>
    /// Lap indicator picker: 0 shows the last-lap sign and 1 to 3 show numbered signs; other values
    /// show nothing. It only turns signs on, and CloseAll turns them off.
    /// </summary>
    public virtual void ShowLapNum(int num)
    {
        if (num == 0 && LapNumLast)
            LapNumLast.SetActive(true);

        if (num == 1 && LapNum1)
            LapNum1.SetActive(true);

        if (num == 2 && LapNum2)
            LapNum2.SetActive(true);

        if (num == 3 && LapNum3)
            LapNum3.SetActive(true);
    }

    /// <summary>
    /// Countdown picker: 3, 2 and 1 show digits and 0 shows the go sign; each call only activates
    /// its own object.
    /// </summary>
    public virtual void ShowStartNum(int num)
    {
        if (num == 3 && StartNum3)
            StartNum3.SetActive(true);

        if (num == 2 && StartNum2)
            StartNum2.SetActive(true);

        if (num == 1 && StartNum1)
            StartNum1.SetActive(true);

        if (num == 0 && StartNumGo)
            StartNumGo.SetActive(true);
    }


    public virtual void ToggleWrongWay(bool status)
    {
        if (WrongWayBar)
            WrongWayBar.SetActive(status);
    }

    public virtual void ShowOutOfTrack()
    {
        if (OutOfTrackBar)
            OutOfTrackBar.SetActive(true);
    }

    public virtual void ShowFinish()
    {
        if (FinishBar)
            FinishBar.SetActive(true);
    }

    /// <summary>
    /// Writes the lap counter as current over total, for example SetLap(2, 3) gives "2/3".
    /// </summary>
    public virtual void SetLap(int CurLap, int Laps)
    {
        if (LapLabel )
            LapLabel.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, CurLap), "/"), Laps);
    }

    /// <summary>
    /// Only the place number is shown; Racers is not used.
    /// </summary>
    public virtual void SetPlace(int Place, int Racers)
    {
        if (PlaceLabel)
            PlaceLabel.text = RuntimeServices.op_Addition(string.Empty, Place);
    }

    /// <summary>
    /// Formats seconds as minutes, seconds and hundredths, each padded to two digits. For 75.5
    /// seconds, a = 1, b = 15 and c = 50, giving "01:15:50"; minutes of 100 or more print three
    /// digits.
    /// </summary>
    public virtual void SetRaceTime(float CurTime)
    {
        int a = Mathf.FloorToInt(CurTime / 60);
        int b = Mathf.FloorToInt(CurTime - a * 60);
        int c = Mathf.FloorToInt((CurTime - a * 60 - b) * 100);
        string x = RuntimeServices.op_Addition(string.Empty, a);
        string y = RuntimeServices.op_Addition(string.Empty, b);
        string z = RuntimeServices.op_Addition(string.Empty, c);

        if (a<10)
            x = RuntimeServices.op_Addition("0", a);
        if (b<10)
            y = RuntimeServices.op_Addition("0", b);
        if (c<10)
            z = RuntimeServices.op_Addition("0", c);

        tRaceTime = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, x), ":"), y), ":"), z);

        if (RaceTimeLabel)
            RaceTimeLabel.text = tRaceTime;
    }

    /// <summary>
    /// Same split as SetRaceTime, with hundredths in the last field: 75.5 seconds gives a = 1,
    /// b = 15, c = 50, so "01:15:50".
    /// </summary>
    public virtual void SetLapTime(float CurTime)
    {
        int a = Mathf.FloorToInt(CurTime / 60);
        int b = Mathf.FloorToInt(CurTime - a * 60);
        int c = Mathf.FloorToInt((CurTime - a * 60 - b) * 100);
        string x = RuntimeServices.op_Addition(string.Empty, a);
        string y = RuntimeServices.op_Addition(string.Empty, b);
        string z = RuntimeServices.op_Addition(string.Empty, c);

        if (a<10)
            x = RuntimeServices.op_Addition("0", a);
        if (b<10)
            y = RuntimeServices.op_Addition("0", b);
        if (c<10)
            z = RuntimeServices.op_Addition("0", c);

        tLapTime = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, x), ":"), y), ":"), z);

        if (BestLapTimeLabel)
            BestLapTimeLabel.text = tLapTime;
    }

    /// <summary>
    /// Adds a button once, compared by reference; the array is copied into a UnityScript Array,
    /// extended and converted back, so each new button reallocates it.
    /// </summary>
    public virtual void AddGarageButton(UIButtonGarage NewButt)
    {
        foreach (UIButtonGarage _b in GarageButtons)
        {
            if (NewButt == _b)
                return;
        }
        
        Array _a = GarageButtons;
        _a.Add(NewButt);
        GarageButtons = (UIButtonGarage[])_a.ToBuiltin(typeof(UIButtonGarage));
    }

    /// <summary>
    /// Clears the player car values and then applies every active garage button by its action type.
    /// When several active buttons share a type, the last one in GarageButtons overwrites the
    /// earlier ones. Ends by raising bCarUpdate and saving.
    /// </summary>
    public virtual void UpdatePlayerCar()
    {
        print("UICore: UpdatePlayerCar");
        saveData.PlayerCar.ZeroValues();

        foreach (UIButtonGarage _b in GarageButtons)
        {

            if (_b.isActive)
            {
                if (_b.ActionType == GAType.SetCar)
                    saveData.PlayerCar.SetCar(_b.CarSettings);

                if (_b.ActionType == GAType.SetBase)
                    saveData.PlayerCar.SetBase(_b.CarSettings);

                if (_b.ActionType == GAType.SetWheels)
                    saveData.PlayerCar.SetWheels(_b.CarSettings);

                if (_b.ActionType == GAType.SetNitro)
                    saveData.PlayerCar.SetNitro(_b.CarSettings);

                if (_b.ActionType == GAType.SetPaint)
                    saveData.PlayerCar.SetPaint(_b.CarSettings);

                if (_b.ActionType == GAType.SetColor)
                    saveData.PlayerCar.SetColor(_b.CarSettings);
            }
        }

        bCarUpdate = true;

        Save();
    }

    /// <summary>
    /// Entry point from race selection: stores the settings every later step reads, resets the
    /// screens and starts loading the track.
    /// </summary>
    public virtual void SetRace(AbstractRace RaceSettings)
    {
        CurRaceSettings = RaceSettings;
        CloseAll();
        StartRace();
    }

    /// <summary>
    /// The coroutine is started on this object, which survives the scene change, so it keeps
    /// running while the track loads.
    /// </summary>
    public virtual void StartRace()
    {
        gameObject.SendMessage("analyticLevelStart", CurRaceSettings.TransformName);
        Cursor.visible = false;
        Application.LoadLevel(CurRaceSettings.Track);
        StartCoroutine(setRaceSettings());
    }

    /// <summary>
    /// Resets both timers, stops music, waits a frame for the track to load and, if it has a start
    /// point, passes the lap count and starts its countdown. One frame later the loading panel is
    /// hidden and InRace enables pausing; after another 0.1 seconds the HUD appears and race music
    /// starts.
    /// </summary>
    public virtual IEnumerator setRaceSettings()
    {
        SetLapTime(0);
        SetRaceTime(0);
        MuteMusic();

        yield return null;

        if (PatchPoint.StartPoint)
        {
            PatchPoint.StartPoint.Laps = CurRaceSettings.Laps;
            StartCoroutine(PatchPoint.StartPoint.StartRace());
        }

        yield return null;

        ToggleLoading(false);
        InRace = true;

        yield return new WaitForSeconds(0.1f);

        if (RaceUI)
            RaceUI.SetActive(true);

        RaceMusic();
    }

    /// <summary>
    /// Clears timers and screens, waits one frame, then reloads the active scene, shows the HUD
    /// again and, once the track is loaded, passes it the race's lap count.
    /// </summary>
    public virtual IEnumerator RestartLevel()
    {
        SetLapTime(0);
        SetRaceTime(0);
        CloseAll();
        ToggleLoading(false);
        yield return 2;
        Application.LoadLevel(Application.loadedLevel);

        if (RaceUI)
            RaceUI.SetActive(true);

        yield return null;

        if (PatchPoint.StartPoint)
            PatchPoint.StartPoint.Laps = CurRaceSettings.Laps;
    }

    /// <summary>
    /// Sets the global listener volume, which scales every sound, music included.
    /// </summary>
    public virtual void SetMasterVolume(float curVal)
    {
        MasterVolume = curVal;
        AudioListener.volume = MasterVolume;
    }

    /// <summary>
    /// Applies at once to the music source; ClosePause and MenuMusic apply the stored value again.
    /// </summary>
    public virtual void SetMusicVolume(float curVal)
    {
        MusicVolume = curVal;
        MusicSource.volume = MusicVolume;
    }

    public virtual void MuteMusic()
    {
        MusicSource.Stop();
    }

    public virtual void MenuMusic()
    {
        MusicSource.clip = MusicTracks[0];
        MusicSource.volume = MusicVolume;
        MusicSource.Play();
    }

    /// <summary>
    /// Plays MusicTracks[MusicIndex] and advances the index, wrapping to 1 after the last track.
    /// With four tracks the indexes played run 1, 2, 3, 1 and so on.
    /// </summary>
    public virtual void RaceMusic()
    {
        MusicSource.clip = MusicTracks[MusicIndex];
        MusicSource.volume = MusicVolume;
        MusicSource.Play();

        MusicIndex += 1;

        if (MusicIndex >= Extensions.get_length(MusicTracks))
            MusicIndex = 1;
    }

    public virtual void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Keeps the best, meaning lowest, place for a race: a stored 3 becomes 2 when 2 arrives, but
    /// stays 3 when 4 arrives. An unknown race name is added as a new slot, and the file is saved
    /// in every case.
    /// </summary>
    public virtual void UpdateRaceSlot(int CurentPlace, string TransformName)
    {

        bool _found = false;

        for (int i = 0; i < Extensions.get_length(saveData.RaceSlots); i++)
        {
            if (saveData.RaceSlots[i].TransformName == TransformName)
            {
                _found = true;
                if (saveData.RaceSlots[i].CurentPlace > CurentPlace)
                    saveData.RaceSlots[i].CurentPlace = CurentPlace;
            }
        }

        if (!_found)
        {
            AbstractRaceSlot temp = new AbstractRaceSlot();
            temp.CurentPlace = CurentPlace;
            temp.TransformName = TransformName;
            // The array is copied into a UnityScript Array, the slot appended, and the result
            // converted back to a typed array.
            Array _a = saveData.RaceSlots;
            _a.Add(temp);
            saveData.RaceSlots = (AbstractRaceSlot[])_a.ToBuiltin(typeof(AbstractRaceSlot));
        }

        Save();

    }

    /// <summary>
    /// Overwrites the on or off state of every slot with this name, or adds one if none exists,
    /// then saves.
    /// </summary>
    public virtual void UpdateGarageSlot(bool isActive, string TransformName)
    {

        bool _found = false;

        for (int i = 0; i < Extensions.get_length(saveData.GarageSlots); i++)
        {
            if (saveData.GarageSlots[i].TransformName == TransformName)
            {
                saveData.GarageSlots[i].isActive = isActive;
                _found = true;
            }
        }

        if (!_found)
        {
            AbstractGarageSlot temp = new AbstractGarageSlot();
            temp.isActive = isActive;
            temp.TransformName = TransformName;
            Array _a = saveData.GarageSlots;
            _a.Add(temp);
            saveData.GarageSlots = (AbstractGarageSlot[])_a.ToBuiltin(typeof(AbstractGarageSlot));
        }

        Save();

    }

    /// <summary>
    /// Serializes the whole saveData to XML in memory, decodes it as UTF-8 text and writes it to
    /// progress.xml under the persistent data path. Any existing file is deleted first, so the file
    /// is missing between the delete and the write.
    /// </summary>
    public virtual void Save()
    {

        string FilePath = RuntimeServices.op_Addition(Application.persistentDataPath, "/progress.xml");
        System.IO.StreamWriter writer = null;
        System.IO.FileInfo finfo = new System.IO.FileInfo(FilePath);

        if (!finfo.Exists)
            writer = finfo.CreateText();
        else
        { 
            finfo.Delete();
            writer = finfo.CreateText();
        }

        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(SaveData));
        System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        string xmlString = null;

        xs.Serialize(xmlTextWriter, saveData);
        // Reads the bytes back through the writer's own stream; they are decoded to a string
        // before being written out as text.
        memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
        xmlString = encoding.GetString(memoryStream.ToArray());

        writer.Write(xmlString );
        writer.Close();
        Debug.Log("SAVE GAME: File written. progress.xml");

    }

    /// <summary>
    /// Reads progress.xml when it exists and deserializes it into SaveData, or builds a new
    /// SaveData whose player car takes its values from DefaultPlayerCar, as it also does for an
    /// existing file with no content.
    /// </summary>
    public virtual SaveData Load()
    {

        string FilePath = RuntimeServices.op_Addition(Application.persistentDataPath, "/progress.xml");
        SaveData _LoadData;

        if (System.IO.File.Exists(FilePath))
        {
            System.IO.StreamReader reader = System.IO.File.OpenText(FilePath);
            string fileContents = null;
            _LoadData = new SaveData();
            _LoadData.PlayerCar.SetValues(DefaultPlayerCar);

            fileContents = reader.ReadToEnd();
            reader.Close();

            if (fileContents != string.Empty)
            {

                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(SaveData));
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

                byte[] _bytes = encoding.GetBytes(fileContents);
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(_bytes);

                // The reader refuses DTDs and resolves no external resources, so the file is read
                // as plain XML only.
                System.Xml.XmlReaderSettings readerSettings = new System.Xml.XmlReaderSettings();
                readerSettings.ProhibitDtd = true;
                readerSettings.XmlResolver = null;

                _LoadData = (SaveData)xs.Deserialize(System.Xml.XmlReader.Create(memoryStream, readerSettings));

                Debug.Log("File Read: progress.xml");
            }

        }
        else
        {
            _LoadData = new SaveData();
            _LoadData.PlayerCar.SetValues(DefaultPlayerCar);
            print("LOAD GAME: No SaveData, start new game");
        }

        return _LoadData;

    }


}
