//Tracks all Steam Stats

using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public static class StatTracker
{
    /// <summary>
    /// Holds one tracked value. The key is the name used for Steam calls and for matching saved
    /// entries by position. The toString field is the label PrintStats shows. The class is
    /// serializable, and SaveManager.LoadStatArray hands back arrays of this type.
    /// </summary>
    [System.Serializable]
    public class Stat
    {
        public string key;
        public int value;
        public string toString;

        /// <summary>
        /// Gives a stat with value 0 whose label is just its key.
        /// </summary>
        public Stat(string newKey){
            key = newKey;
            value = 0;
            toString = newKey;
        }

        public Stat(string newKey, int newValue){
            key = newKey;
            value = newValue;
            toString = newKey;
        }

        /// <summary>
        /// Sets all three fields. A stat built this way can start from a value other than zero.
        /// </summary>
        public Stat(string newKey, int newValue, string newToString){
            key = newKey;
            value = newValue;
            toString = newToString;
        }

        /// <summary>
        /// This is the form the default list in Init uses: the value starts at 0 and the label is
        /// readable.
        /// </summary>
        public Stat(string newKey, string newToString){
            key = newKey;
            value = 0;
            toString = newToString;
        }

        /// <summary>
        /// Copies the three fields into a new object, so the tracker keeps its own entries instead
        /// of the instances the save loader returned.
        /// </summary>
        public Stat(Stat otherStat){
            key = otherStat.key;
            value = otherStat.value;
            toString = otherStat.toString;
        }
    }

    /// <summary>
    /// Starts empty, so the loops in ModStat, SetStat and PrintStats do nothing until Init fills
    /// it.
    /// </summary>
    internal static Stat[] stats = new Stat[0];

    /// <summary>
    /// Makes Init run only once. ResetStats clears it so that Init can run again.
    /// </summary>
    private static bool initialized = false;

    /// <summary>
    /// Builds the stat array from the save file, replaces values with Steam's where Steam has them,
    /// and then starts the achievement and unlock trackers. The order of the calls at the end
    /// matters, as the comments below explain.
    /// </summary>
    public static void Init(){
        if(!initialized){
            initialized = true;
            Steamworks.SteamUserStats.RequestCurrentStats();
            
            Stat[] loadedStats = SaveManager.LoadStatArray();
            
            // Set only when the array had to be rebuilt. It causes a priority save after every
            // tracker has been initialized.
            bool neededSave = false;
            
            Debug.Log("StatLength: " + loadedStats.Length);
            // A fresh save with 0 entries, or an older save with fewer entries, has a different
            // count, so it takes this branch. The default list below has exactly 48 entries.
            if(loadedStats.Length != 48){//Choose the latest Number of Stats when adding more stats
                //Initialize stats with the base data
                Debug.Log("Initializing new Stats Array");
                // Saved values are matched by index. New stats must therefore be appended at the
                // end. An entry inserted in the middle shifts later keys, and their saved values
                // fail the key check and are dropped.
                stats = new Stat[]{
                    new Stat("numJump", "Number of Jumps"),
                    new Stat("numPunch", "Number of Punches"),
                    new Stat("numPunchLanded", "Number of Punches Landed"),
                    new Stat("numPunchLandedTaunt", "Number Of Punches On Taunting Players"),
                    new Stat("numStunned", "Number of Times Stunned"),
                    new Stat("numStunnedTaunt", "Number of Times Stunned While Taunting"),
                    new Stat("numButtpoundsDone", "Number of Buttpounds"),
                    new Stat("numButtpounds", "Number of Buttpounds Landed"),
                    new Stat("numUppercuts", "Number of Uppercuts Landed"),
                    new Stat("numCharges", "Number of Charges Landed"),
                    new Stat("numKills", "Number of Enemies Killed"),
                    new Stat("numBreakables", "Number of Breakable Scenery Pieces Broken"),
                    new Stat("numTaunt", "Number of Taunts"),
                    new Stat("numTauntPlatform", "Number of Taunts From Colored Platforms"),
                    new Stat("runDist", "Total Distance Ran"),
                    new Stat("jumpDist", "Total Distance Jumped"),
                    new Stat("flyingTime", "Total Flying Time"),
                    new Stat("numDeath", "Number of Deaths"),
                    new Stat("numDeathLava", "Number of Deaths In Lava"),
                    new Stat("numDeathFall", "Number of Deaths By Falling"),
                    new Stat("numDeathBowhemoth", "Number of Deaths By Bowhemoth"),
                    new Stat("numGames", "Number of Multiplayer Games Completed"),
                    new Stat("numComplete", "Number of Multiplayer Levels Completed"),
                    new Stat("numCompleteAll", "Number of Levels Completed"),
                    new Stat("numPowerup", "Number of Powerups Collected"),
                    new Stat("numSuperPunch", "Number of Super Punches Landed"),
                    new Stat("numLightning", "Number of Lightnings You Got"),
                    new Stat("numSwapper", "Number of Swappers You Got"),
                    new Stat("numMimicry", "Number of Mimicries You Got"),
                    new Stat("numMedals", "Number of Medals Obtained in Adventure"),
                    new Stat("numCoopAdventure", "Number of Adventures Completed in Coop"),
                    new Stat("numForest1Medal", "Number of Forest Adventures Completed with 1 or more medals"),
                    new Stat("numForest3Medals", "Number of Forest Adventures Completed with 3 medals"),
                    new Stat("numIsland1Medal", "Number of Island Adventures Completed with 1 or more medals"),
                    new Stat("numIsland3Medals", "Number of Island Adventures Completed with 3 medals"),
                    new Stat("numPrison1Medal", "Number of Prison Adventures Completed with 1 or more medals"),
                    new Stat("numPrison3Medals", "Number of Prison Adventures Completed with 3 medals"),
                    new Stat("numNightmare1Medal", "Number of Nightmare Adventures Completed with 1 or more medals"),
                    new Stat("numNightmare3Medals", "Number of Nightmare Adventures Completed with 3 medals"),
                    new Stat("saturaBeaten", "Satura Is Beaten"),
                    new Stat("numGalleryUnlocks", "Number of Gallery Art Unlocked"),
                    new Stat("numGuestUnlocks", "Number of Guest Characters Unlocked"),
                    new Stat("numSpace1Medal", "Number of Space Adventures Completed with 1 or more medals"),
                    new Stat("numSpace3Medals", "Number of Space Adventures Completed with 3 medals"),
                    new Stat("numPortal", "Number of portal warps"),
                    new Stat("yellowTime", "Total time in Yellow Zones"),
                    new Stat("purpleTime", "Total time in Purple Zones"),
                    new Stat("numSpaceMedals", "Number of Medals Obtained in Space Adventure"),
                };
                //Load old array into new array. This preserves data for Steam users
                for (int i = 0; i < Mathf.Min(stats.Length, loadedStats.Length); i++){
                    // Copies a value only when the same key sits at the same index. For example, a
                    // 45-entry save that ends with numPortal keeps that value, and yellowTime,
                    // purpleTime and numSpaceMedals stay at 0.
                    if(loadedStats[i].key == stats[i].key){
                        stats[i].value = loadedStats[i].value;
                    }
                }
                
                Debug.Log("Saving new Stats Array");
                SaveManager.saveFile.statsSaved = true;
                neededSave = true;
            }
            else{
                //Load stats into stat tracker
                stats = new Stat[loadedStats.Length];
                // The count already matches, so each loaded stat is copied as it is.
                for (int i = 0; i < stats.Length; i++){
                    stats[i] = new Stat(loadedStats[i]);
                }
            }

            //Steam stats are loaded too. Set any missing steamstats to 0.
            if(SteamManager.Initialized){
                // If Steam is not initialized, the saved or default values stay as they are.
                for (int i = 0; i < stats.Length; i++){
                    int tempValue;
                    bool gotValue = Steamworks.SteamUserStats.GetStat(stats[i].key, out tempValue);
                
                    // A value that Steam holds replaces the saved one, so Steam takes priority
                    // over the local save file.
                    if(gotValue){
                        stats[i].value = tempValue;
                    }
                    else{
                        // Only the Steam side is set to 0 here. The local entry keeps the value it
                        // had after loading or merging.
                        if(Steamworks.SteamUserStats.SetStat(stats[i].key, 0)){
                            Debug.Log("YES");
                        }
                    }
                }
            }
            
            AchievementTracker.Init();
            // Builds watchList from the final stats array, after the Steam values are merged in.
            // It has to run before UnlockTracker.Init, because SetUnlocked can call ModStat, which
            // reads watchList in CheckAchievements.
            InitWatchList();
            UnlockTracker.Init();
            if(neededSave){
                // Runs last so that SaveUnlocks, called inside SaveStats, writes the unlock list
                // that UnlockTracker.Init has just rebuilt.
                SaveStats(true);
            }
        }
    }

    /// <summary>
    /// Reads the value straight from Steam by key; the local stats array is not consulted.
    /// </summary>
    public static int GetStat(string tarKey){
        int retStat;

        Steamworks.SteamUserStats.GetStat(tarKey, out retStat);

        return retStat;
    }

    /// <summary>
    /// Adds a change to Steam's current value for the key and stores the result. For example,
    /// numJump at 10 with modValue 1 becomes 11. The return value is whether Steam accepted the new
    /// value. Achievements are checked only when the key is in the stats array.
    /// </summary>
    public static bool ModStat(string tarKey, int modValue){
        int tempValue;

        Steamworks.SteamUserStats.GetStat(tarKey, out tempValue);

        bool success = Steamworks.SteamUserStats.SetStat(tarKey, tempValue + modValue);

        // Pushes the change to Steam on every call, not only when SaveStats runs.
        Steamworks.SteamUserStats.StoreStats();

        // The index of the matching key is also the row of watchList that CheckAchievements reads.
        for (int i = 0; i < stats.Length; i++){
            if(stats[i].key == tarKey){
                CheckAchievements(i);
            }
        }
        
        return success;
    }

    /// <summary>
    /// Works like ModStat, but it writes modValue as the new absolute value and does not add it to
    /// the current one.
    /// </summary>
    public static bool SetStat(string tarKey, int modValue){

        bool success = Steamworks.SteamUserStats.SetStat(tarKey, modValue);

        Steamworks.SteamUserStats.StoreStats();

        for (int i = 0; i < stats.Length; i++){
            if(stats[i].key == tarKey){
                CheckAchievements(i);
            }
        }
        
        return success;
    }

    /// <summary>
    /// Stores Steam stats and copies achievements and unlocks into the save file data. It then only
    /// sets flags, so the file itself is written when SaveManager acts on saveWhenAble. A priority
    /// call also sets prioritySave.
    /// </summary>
    public static void SaveStats(bool priority = false){
        Debug.Log("Going to saveStatArray");
        Steamworks.SteamUserStats.StoreStats();
        AchievementTracker.SaveAchievements();
        UnlockTracker.SaveUnlocks();

        SaveManager.saveWhenAble = true;
        if(priority){
            SaveManager.prioritySave = true;
        }
    }

    /// <summary>
    /// Prints the local array, not Steam's values, one label and value per line.
    /// </summary>
    public static void PrintStats(){
        Debug.Log("STATISTICS: " + stats.Length);
        for (int i = 0; i < stats.Length; i++)
        {
            Debug.Log(stats[i].toString + ": " + stats[i].value);
        }
    }

    /// <summary>
    /// Clears the initialized flags so that Init rebuilds everything from the save file. After
    /// SaveManager.ClearData the save holds no stats, so the default list is loaded again.
    /// </summary>
    public static void ResetStats(){
        stats = new Stat[0];
        AchievementTracker.ResetAchievements();
        UnlockTracker.ResetUnlocks();
        initialized = false;
        Init();
    }
#region achievements
    /// <summary>
    /// Has one row per stat index. Each row holds the integers that AchievementTracker.GetWatchers
    /// returned for that stat's key, and those integers are passed back to
    /// AchievementTracker.CheckAchievement.
    /// </summary>
    private static int[][] watchList;
    private static void InitWatchList(){
        // Sized from stats, so it has to be rebuilt whenever the stats array is replaced.
        watchList = new int[stats.Length][];
        for (int i = 0; i < stats.Length; i++){
            watchList[i] = AchievementTracker.GetWatchers(stats[i].key);
        }
    }
    private static void CheckAchievements(int statIndex){
        // Skips indexes past the end of watchList and stats that no achievement watches.
        if(watchList.Length > statIndex && watchList[statIndex].Length > 0){
            for (int i = 0; i < watchList[statIndex].Length; i++){
                AchievementTracker.CheckAchievement(watchList[statIndex][i], false);
            }
        }
    }
#endregion
}

/// <summary>
/// Keeps the list of unlocked content names and the set of owned content packs. Init restores the
/// saved names, grants base and pack content, and saves the result into the save file data.
/// </summary>
public static class UnlockTracker{

    public static List<string> unlocks = new List<string>();

    /// <summary>
    /// Set to true at the end of Init, after all the automatic unlocks have run.
    /// </summary>
    public static bool verifyChallenges = false;

    /// <summary>
    /// Rebuilt by CheckDLC on every Init. The pack unlock methods read it.
    /// </summary>
    public static List<DownloadableContent> dlcs = new List<DownloadableContent>();

    private static bool initialized = false;

    /// <summary>
    /// Steps run in order. Saved names are restored first, CheckDLC then fills dlcs, and only after
    /// that do the pack methods read dlcs. Because SetUnlocked skips names already present, running
    /// the grants again on each Init adds no duplicates and adds to no stat a second time.
    /// </summary>
    public static void Init(){
        if(!initialized){
            initialized = true;

            // Starts from a new list, so names added before Init are dropped unless the save file
            // holds them.
            unlocks = new List<string>();

            for (int i = 0; i < SaveManager.saveFile.unlocks.Length; i++){
                unlocks.Add(SaveManager.saveFile.unlocks[i]);
            }
            
            CheckDLC();
            UnlockInitial();
            UnlockLilac();
            UnlockShantae();
            UnlockWinterPack();
            UnlockProfessionalPack();
            UnlockAnimePack();
            UnlockSteampunkPack();
            UnlockSpaceAdventure();

            verifyChallenges = true;

            // Runs after every automatic unlock has been added, so the achievement check sees the
            // full list.
            AchievementTracker.CheckAllUnlocks();
        }
    }

    /// <summary>
    /// Replaces the save file's unlock array with a copy of the list, then asks SaveManager to
    /// write when it is able.
    /// </summary>
    public static void SaveUnlocks(){
        SaveManager.saveFile.unlocks = new string[unlocks.Count];
        for (int i = 0; i < unlocks.Count; i++){
            SaveManager.saveFile.unlocks[i] = unlocks[i];
        }
        SaveManager.saveWhenAble = true;
    }

    public static bool GetUnlocked(string tarUnlock){
        return unlocks.Contains(tarUnlock);
    }

    /// <summary>
    /// Returns true only when the name is new, so a caller can tell a first unlock from a repeat. A
    /// new gallery or guest name that is not pack content adds 1 to the matching Steam stat through
    /// ModStat.
    /// </summary>
    public static bool SetUnlocked(string tarUnlock){
        if(!unlocks.Contains(tarUnlock)){
            // Names containing ART_ or ANIM_ are handled only by this branch. For example,
            // "ART_001 Run GMP Gallery" counts toward gallery unlocks, but "ART_053 Layer 0" does
            // not, because IsDlcContent matches its "_05".
            if((tarUnlock.Contains("ART_") || tarUnlock.Contains("ANIM_")) && !IsDlcContent(tarUnlock)){//art
                StatTracker.ModStat("numGalleryUnlocks", 1);
            }
            else if(tarUnlock.Contains("CHAR_") && tarUnlock.Contains("_GUEST")){//guest
                if(!IsDlcContent(tarUnlock)){
                    StatTracker.ModStat("numGuestUnlocks", 1);
                }
            }

            unlocks.Add(tarUnlock);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Matches by substring anywhere in the name.
    /// </summary>
    private static bool IsDlcContent(string unlockName){
        if(unlockName.Contains("SHNT")){//shantae
            return true;
        }
        if(unlockName.Contains("LILC")){//lilac
            return true;
        }
        // "ART_050 Thank You" contains "_050" and so is not pack content. "ART_051" through
        // "ART_059" contain "_05" without "_050", so they match here.
        if(unlockName.Contains("_05") && !unlockName.Contains("_050")){//winter pack
            return true;
        }
        if(unlockName.Contains("_06")){//professionals pack
            return true;
        }
        // Matches names such as ANIM_SpaceStartAnim and ANIM_SpaceEndAnim.
        if(unlockName.Contains("ANIM_Space")){//space adventure
            return true;
        }
        return false;
    }

    //For debugging. Show all unlocks in the console
    public static void PrintUnlocks(){
        Debug.Log("Unlocks: " + String.Join(", ", unlocks.ToArray()));
    }

    //Unlock Unlocks

    public static void UnlockInitial(){
        // Each call is a no-op for a name that is already unlocked, so this can run on every Init.
        SetUnlocked("CHAR_DEFAULT");
        SetUnlocked("CHAR_CURRENT");
        SetUnlocked("CHAR_GTLM");
        SetUnlocked("CHAR_TOKU");
        SetUnlocked("CHAR_MUMY");
        SetUnlocked("CHAR_NINJ");
        
        //base unlocks
        SetUnlocked("MUS_MainMenuLoop");
        SetUnlocked("MUS_MainLoop");
        SetUnlocked("MUS_MainChill");
        SetUnlocked("MUS_ForestGroove");
        SetUnlocked("MUS_ForestParty");
        SetUnlocked("MUS_ForestChill");
        SetUnlocked("MUS_IslandGroove");
        SetUnlocked("MUS_IslandParty");
        SetUnlocked("MUS_IslandChill");
        SetUnlocked("MUS_PrisonGroove");
        SetUnlocked("MUS_PrisonParty");
        SetUnlocked("MUS_PrisonChill");
        SetUnlocked("MUS_NightmareGroove");
        SetUnlocked("MUS_NightmareParty");
        SetUnlocked("MUS_NightmareChill");
        SetUnlocked("MUS_SaturaTheme");
        SetUnlocked("MUS_TheBowhemoth");
        
        // Writes the list into the save file data. Init calls this before it grants the packs.
        SaveUnlocks();
    }

    /// <summary>
    /// Adds spaceAdventure to dlcs and unlocks every name listed, including the pack names. Each
    /// name that is new and not pack content also adds to the gallery or guest stat through
    /// SetUnlocked.
    /// </summary>
    public static void UnlockAll(){
        dlcs.Add(DownloadableContent.spaceAdventure);
        
        SetUnlocked("CHAR_DEFAULT");
        SetUnlocked("CHAR_CURRENT");
        SetUnlocked("CHAR_GTLM");
        SetUnlocked("CHAR_TOKU");
        SetUnlocked("CHAR_MUMY");
        SetUnlocked("CHAR_NINJ");
        SetUnlocked("CHAR_TIKI");
        SetUnlocked("CHAR_ZOMB");
        SetUnlocked("CHAR_PIRT");
        SetUnlocked("CHAR_LMBR");
        SetUnlocked("CHAR_SKEL");
        SetUnlocked("CHAR_SFRI");
        SetUnlocked("CHAR_COPS");
        SetUnlocked("CHAR_ROBR");

        SetUnlocked("CHAR_JUAN_GUEST");
        SetUnlocked("CHAR_SHVL_GUEST");
        SetUnlocked("CHAR_CMDV_GUEST");
        SetUnlocked("CHAR_RUST_GUEST");
        SetUnlocked("CHAR_SKIT_GUEST");
        SetUnlocked("CHAR_SPBL_GUEST");
        SetUnlocked("CHAR_TOST_GUEST");
        SetUnlocked("CHAR_CMDG_GUEST");
        SetUnlocked("CHAR_CHAR_GUEST");
        SetUnlocked("CHAR_TESL_GUEST");
        SetUnlocked("CHAR_ARID_GUEST");
        SetUnlocked("CHAR_XEOD_GUEST");
        SetUnlocked("CHAR_CLON_GUEST");
        SetUnlocked("CHAR_HPLD_GUEST");
        SetUnlocked("CHAR_MTMD_GUEST");
        SetUnlocked("CHAR_GNVT_GUEST");
        SetUnlocked("CHAR_UNTY_GUEST");
        SetUnlocked("CHAR_STUR");
        SetUnlocked("CHAR_BHMT");
        SetUnlocked("CHAR_RNBW");
        SetUnlocked("CHAR_LILC_GUEST");
        SetUnlocked("CHAR_SHNT_GUEST");

        SetUnlocked("MUS_WinterLoop");
        SetUnlocked("CHAR_SNOW");
        SetUnlocked("CHAR_ARCT");

        SetUnlocked("CHAR_DOCT");
        SetUnlocked("CHAR_DTCT");

        //STEAMPUNK
        SetUnlocked("MUS_RunbowRaveIntro");
        SetUnlocked("CHAR_STMP");

        //ANIME
        SetUnlocked("MUS_AnimeIntro");
        SetUnlocked("CHAR_MAGC");
        SetUnlocked("CHAR_SPCE");
        SetUnlocked("CHAR_SPST");
        
        SetUnlocked("MUS_SpaceGrooveIntro");
        SetUnlocked("MUS_SpacePartyIntro");
        SetUnlocked("MUS_SpaceBoss");

        SetUnlocked("ART_001 Run GMP Gallery");
        SetUnlocked("ART_002 King of the Hill GMP Gallery");
        SetUnlocked("ART_003 Arena GMP Gallery");
        SetUnlocked("ART_004 ColourMaster GMP Gallery");
        SetUnlocked("ART_005 Adventure GMP Gallery");
        SetUnlocked("ART_006 Bowhemoth GMP Gallery");
        SetUnlocked("ART_007 The Forgotten Forest Gallery");
        SetUnlocked("ART_008 Lost Luau Gallery");
        SetUnlocked("ART_009 Big House Breakout Gallery");
        SetUnlocked("ART_010 Monster Manor Gallery");
        SetUnlocked("ART_011 Runbow Group Gallery");
        SetUnlocked("ART_012 Rogues Gallery");
        SetUnlocked("ART_013 Satura Gallery");
        SetUnlocked("ART_014 Runbow Splash Screen Gallery");
        SetUnlocked("ART_015 Arena Concept 2");
        SetUnlocked("ART_016 Arena GMP Concept 1");
        SetUnlocked("ART_017 Run GMP Concept");
        SetUnlocked("ART_018 Story Board Trailer 3");
        SetUnlocked("ART_019 Guest Character Storyboard");
        SetUnlocked("ART_020 Adventure Story Boards");
        SetUnlocked("ART_021 Satura Concept 2");
        SetUnlocked("ART_022 Satura Concept 1");
        SetUnlocked("ART_023 Bowhemoth Concepts 3");
        SetUnlocked("ART_024 Bowhemoth concepts 1");
        SetUnlocked("ART_025 Bowhemoth Concepts 2");
        SetUnlocked("ART_026 Bowhemoth Concepts 4");
        SetUnlocked("ART_027 Bowhemoth Poster Sketches");
        SetUnlocked("ART_028 Enemy Concepts 1");
        SetUnlocked("ART_029 Enemy Designs 1");
        SetUnlocked("ART_030 Tech and Design Notes 1");
        SetUnlocked("ART_031 tech and design notes 2");
        SetUnlocked("ART_032 Tech and Design Notes 3");
        SetUnlocked("ART_033 UI Concepts 1");
        SetUnlocked("ART_034 UI Concepts 2");
        SetUnlocked("ART_035 Environment Concepts 1");
        SetUnlocked("ART_036 Environment Concepts 2");
        SetUnlocked("ART_037 Environment Concepts 3");
        SetUnlocked("ART_038 Hue and Val Face Concepts");
        SetUnlocked("ART_039 Head Concepts");
        SetUnlocked("ART_040 Character Concepts 2");
        SetUnlocked("ART_041 Early Character Concepts");
        SetUnlocked("ART_042 Character Concepts 1");
        SetUnlocked("ART_043 Early Character Concepts 2");
        SetUnlocked("ART_044 Early Environment Concepts 2");
        SetUnlocked("ART_045 Color Environment concepts");
        SetUnlocked("ART_046 Early Environment Concepts 3");
        SetUnlocked("ART_047 Abowmination");
        SetUnlocked("ART_048 Runbow X");
        SetUnlocked("ART_049 Everyone Has Fun");
        SetUnlocked("ART_050 Thank You");
        
        SetUnlocked("ANIM_BowhemothStart");
        SetUnlocked("ANIM_BowhemothEnd");
        SetUnlocked("ANIM_AdventureStart");
        SetUnlocked("ANIM_AdventureEnd");

        SetUnlocked("ART_051 GMP Space");
        SetUnlocked("ART_052 Enemies");
        SetUnlocked("ART_053 Layer 0");
        SetUnlocked("ART_054 Design and Tech Notes");
        SetUnlocked("ART_055 Environment Concepts");
        SetUnlocked("ART_056 Poster Concept");
        SetUnlocked("ART_057 Justin LD Concepts 1");
        SetUnlocked("ART_058 Justin LD Concepts 2");
        SetUnlocked("ART_059 Narrative Image 2");
        SetUnlocked("ART_060 Funny Sketches");
        SetUnlocked("ART_061 Plunto Concepts");
        SetUnlocked("ART_062 Space Poster Sauced");
        
        SetUnlocked("ANIM_SpaceStartAnim");
        SetUnlocked("ANIM_SpaceEndAnim");
        
        SaveUnlocks();
    }

    /// <summary>
    /// Grants this guest on every Init without looking at dlcs.
    /// </summary>
    public static void UnlockLilac(){
        SetUnlocked("CHAR_LILC_GUEST");
        SaveUnlocks();
    }
    public static void UnlockShantae(){
        SetUnlocked("CHAR_SHNT_GUEST");
        SaveUnlocks();
    }

    /// <summary>
    /// Does nothing, not even a save, unless CheckDLC added winterPack. The professional, steampunk
    /// and anime methods below follow the same pattern.
    /// </summary>
    public static void UnlockWinterPack(){
        if(dlcs.Contains(DownloadableContent.winterPack)){
            SetUnlocked("MUS_WinterLoop");
            SetUnlocked("CHAR_SNOW");
            SetUnlocked("CHAR_ARCT");
            SaveUnlocks();
        }
    }

    public static void UnlockProfessionalPack(){
        if(dlcs.Contains(DownloadableContent.professionalPack)){
            SetUnlocked("CHAR_DOCT");
            SetUnlocked("CHAR_DTCT");
            SaveUnlocks();
        }
    }

    public static void UnlockSteampunkPack(){
        if(dlcs.Contains(DownloadableContent.steampunkPack)){
            SetUnlocked("MUS_RunbowRaveIntro");
            SetUnlocked("CHAR_STMP");
            SaveUnlocks();
        }
    }

    public static void UnlockAnimePack(){
        if(dlcs.Contains(DownloadableContent.animePack)){
            SetUnlocked("MUS_AnimeIntro");
            SetUnlocked("CHAR_MAGC");
            SaveUnlocks();
        }
    }
    /// <summary>
    /// These names reach the save file data on whichever SaveUnlocks call comes next.
    /// </summary>
    public static void UnlockSpaceAdventure(){
        if(dlcs.Contains(DownloadableContent.spaceAdventure)){
            SetUnlocked("CHAR_SPCE");
            SetUnlocked("MUS_SpaceGrooveIntro");
            SetUnlocked("MUS_SpacePartyIntro");
            SetUnlocked("MUS_SpaceBoss");
        }
    }

    /// <summary>
    /// Clears the flag so that the next Init runs in full. The list is emptied but dlcs is kept;
    /// CheckDLC rebuilds dlcs during that Init.
    /// </summary>
    public static void ResetUnlocks(){
        initialized = false;
        unlocks = new List<string>();
    }

    public static void CheckDLC(){

        // Starts from an empty list, so a pack counts as owned only if this run finds it.
        dlcs = new List<DownloadableContent>();

        // The cheat grants the space adventure pack even when Steam is not initialized.
        if(GameManager.instance.unlockAllCheat){
            dlcs.Add(DownloadableContent.spaceAdventure);
        }

        // Without Steam, no pack is added here apart from the cheat's.
        if(SteamManager.Initialized){
            // Added whenever Steam is initialized, without an installation check.
            dlcs.Add(DownloadableContent.lilac);

            // A single installed check grants all four of these packs together.
            if(Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(522170))){//WinterPack
                dlcs.Add(DownloadableContent.winterPack);
                dlcs.Add(DownloadableContent.professionalPack);
                dlcs.Add(DownloadableContent.animePack);
                dlcs.Add(DownloadableContent.steampunkPack);
            }
            if(Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(505015))){//Space Adventure
                dlcs.Add(DownloadableContent.spaceAdventure);
            }
        }
    }


}
