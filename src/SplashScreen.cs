/*
 * Keeps the splash screen up with input blocked until minTime has run out and CheckReady has
 * finished. CheckReady waits up to a second for Steam user stats when Steam is running, then for
 * all Epic interfaces when Epic is enabled. After that it loads the save file, initializes the
 * game's subsystems, and applies either the saved options or a language taken from Steam. Update
 * then slides the screen out over targetTime, destroys it and unblocks input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using Steamworks;

public class SplashScreen : MonoBehaviour
{
    public EOSSettings epicSettings;
    public float minTime = 1f;
    private float targetTime = .25f;
    private bool ready = false;
    private bool leaving = false;
    private float leavingTimer = 0f;

    protected Callback<UserStatsReceived_t> m_UserStatsRecieved;

    private float waitTime = 0;
    private float waitMax = 1f;
    private bool statsRecieved;


    private void Awake()
    {

    }

    void Start()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so Epic stays disabled unless a positive
        // value was stored.
        EOSManager.epicEnabled = PlayerPrefs.GetInt("epicEnabled") > 0;
        if (EOSManager.epicEnabled)
        {
            EOSManager.Initialize(epicSettings);
        }
        // Both flags stay set until the slide-out finishes in Update.
        CustomInput.blockInputs = true;
        InputParser.pause = true;
        StartCoroutine(CheckReady());
    }
    void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            // The stats callback is registered only while Steam is initialized; CheckReady's wait
            // ends when it sets statsRecieved.
            m_UserStatsRecieved = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        }
    }

    void Update()
    {
        if (minTime > 0)
        {
            minTime -= Time.deltaTime;
            // leaving is set once, when minTime crosses zero; minTime is not decreased again after
            // that.
            if (minTime <= 0)
            {
                leaving = true;
            }
        }
        if (leaving && ready)
        {
            // x moves linearly from 0 to 52 over targetTime; for example, leavingTimer 0.125 of
            // 0.25 gives x 26, with z held at 9.5.
            transform.localPosition = new Vector3(Mathf.Lerp(0f, 52f, Mathf.Clamp01(leavingTimer/ targetTime)), 0f, 9.5f);
            leavingTimer += Time.deltaTime;
            
            if(leavingTimer >= targetTime)
            {
                // Destroy takes effect at the end of the frame, so the two flags below are still
                // reset.
                Destroy(gameObject);
                CustomInput.blockInputs = false;
                InputParser.pause = false;
            }
        }
    }
    IEnumerator CheckReady()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.RequestUserStats(SteamUser.GetSteamID());
            waitTime = Time.time;
            // The loop ends when the callback sets statsRecieved or when waitMax seconds of
            // Time.time have passed, checking once per frame.
            while (!statsRecieved && Time.time < waitTime + waitMax)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        if (EOSManager.epicEnabled)
        {
            // This loops each frame, with no time limit, until all Epic interfaces report ready.
            while (!EOSManager.AllInterfacesReady())
            {
                Debug.Log("WAITING FOR EPIC");
                yield return new WaitForEndOfFrame();
            }
        }
        // The save file is loaded before the subsystem inits and before its options are read
        // below.
        SaveManager.FileLoad();
        StatTracker.Init();
        SoundManager.Init();
        CustomInput.Init();
        QualityControl.Init();
        // Saved options restore the language, the fun setting and three volumes, and each volume
        // is pushed to the manager that uses it.
        if (SaveManager.saveFile.optionsSaved)
        {
            LocalizationDictionary.ChangeLanguage((Language)SaveManager.saveFile.language);
            MenuObjectSettings.fun = (FunTypes)SaveManager.saveFile.fun;
            
            MenuObjectSettings.musicVolume = SaveManager.saveFile.musicVolume;
            MusicManager.SetVolume(MenuObjectSettings.musicVolume);
            MenuObjectSettings.sfxVolume = SaveManager.saveFile.sfxVolume;
            SoundManager.sfxVol = MenuObjectSettings.sfxVolume;
            MenuObjectSettings.voicesVolume = SaveManager.saveFile.voicesVolume;
            SoundManager.playerVol = MenuObjectSettings.voicesVolume;
        }
        else
        {
            Language newLanguage = Language.English;

            // Language names not listed here leave English.
            switch (SteamApps.GetCurrentGameLanguage())
            {
                case "spanish":
                    newLanguage = Language.Spanish;
                    break;
                case "italian":
                    newLanguage = Language.Italian;
                    break;
                case "french":
                    newLanguage = Language.French;
                    break;
                case "german":
                    newLanguage = Language.German;
                    break;
                case "japanese":
                    newLanguage = Language.Japanese;
                    break;
            }

            LocalizationDictionary.ChangeLanguage(newLanguage);
        }
        // ready is set last, so Update cannot slide the screen out before the settings are
        // applied.
        ready = true;
        yield return new WaitForEndOfFrame();
    }
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        // Any result other than k_EResultNone counts as received, including error results, so
        // those also end the wait.
        if (pCallback.m_eResult != EResult.k_EResultNone)
        {
            statsRecieved = true;
        }
    }
}
