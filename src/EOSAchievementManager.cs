/*
 * Wraps the Epic Online Services achievements and stats interfaces for the local product user.
 * Initialize fetches both interfaces and starts asynchronous queries whose callbacks set the ready
 * flags that AllInterfacesReady combines. ForceUnlockAchievement initializes first if achievements
 * are not ready, then requests the unlock. SendStat and SendStats ingest values and re-query stats
 * after a successful ingest, with SendStats also deriving summary stats from StatTracker.
 */
using UnityEngine;
using Epic.OnlineServices;
using Epic.OnlineServices.Achievements;
using Epic.OnlineServices.Stats;
using System.Collections.Generic;

public static class EOSAchievementManager
{

    public static void Initialize(Epic.OnlineServices.Platform.PlatformInterface pInterface)
    {
        if (pInterface == null)
        {
            Debug.LogError("Tried to Initialize the Achievement Interface without a platform interface.");
            return;
        }

        achievementsInterface = pInterface.GetAchievementsInterface();
        statsInterface = pInterface.GetStatsInterface();

        // Both queries run asynchronously, so this returns before either callback sets its ready
        // flag.
        QueryAchievements();
        QueryStats();
    }

    static AchievementsInterface achievementsInterface;
    static StatsInterface statsInterface;
    private static void QueryAchievements()
    {
        QueryDefinitionsOptions qOptions = new QueryDefinitionsOptions() { LocalUserId = EOSManager.GetProductUserID() };
        achievementsInterface.QueryDefinitions(ref qOptions, null, (ref OnQueryDefinitionsCompleteCallbackInfo achievementQueryInfo) =>
        {
            if (achievementQueryInfo.ResultCode == Result.Success)
            {
                Debug.Log(" Cheevs have been queried");
            }
            // The flag is set whatever the result code, so a failed query still counts as ready.
            if (!achievementInterfaceReady)
            {
                achievementInterfaceReady = true;
            }

        });
    }
    private static void QueryStats()
    {
        QueryStatsOptions qOptions = new QueryStatsOptions() { LocalUserId = EOSManager.GetProductUserID(), TargetUserId = EOSManager.GetProductUserID()};
        statsInterface.QueryStats(ref qOptions, null, (ref OnQueryStatsCompleteCallbackInfo complete) =>
         {
             // As with achievements, readiness is set even when the stats query fails, since the
             // completion info is not inspected.
             if (!statsInterfaceReady)
             {
                 statsInterfaceReady = true;
             }
         });
    }

    public static void ForceUnlockAchievement(string achievementName)
    {
        // Initialize only starts the query and a later callback sets the flag, so the unlock below
        // goes ahead whether or not that query has finished.
        if (!achievementInterfaceReady)
        {
            Initialize(EOSManager.GetPlatformInterface());
        }
        UnlockAchievementsOptions options = new UnlockAchievementsOptions()
        {
            UserId = EOSManager.GetProductUserID(),
            AchievementIds = new Epic.OnlineServices.Utf8String[1] { achievementName }
        };
        achievementsInterface.UnlockAchievements(ref options, null, (ref OnUnlockAchievementsCompleteCallbackInfo achievementUnlockInfo) =>
        {
            if (achievementUnlockInfo.ResultCode == Result.Success)
            {
                Debug.Log("ACHIEVEMENT " + achievementName + " HAS BEEN UNLOCKED");
            }
            else
            {
                Debug.LogError(achievementUnlockInfo.ResultCode);
            }
        });
    }

    /// <summary>
    /// Each is set by the first completion of its matching query callback and never cleared.
    /// </summary>
    static bool achievementInterfaceReady = false;
    static bool statsInterfaceReady = false;

    public static void SendStat(string statName, int count)
    {
        // Unlike SendStats, this checks only that Epic is enabled, not that the interfaces are
        // ready.
        if (!EOSManager.epicEnabled)
        {
            return;
        }
        Debug.Log(statName + " is being sent out to Epic for saving");
        IngestData data = new IngestData() { StatName = statName, IngestAmount = count };
        IngestData[] allData = new IngestData[1] { data };



        IngestStatOptions options = new IngestStatOptions() {  Stats = allData, LocalUserId = EOSManager.GetProductUserID(), TargetUserId = EOSManager.GetProductUserID() };
        statsInterface.IngestStat(ref options, null, (ref IngestStatCompleteCallbackInfo statInfo) =>
        {
            if (statInfo.ResultCode == Result.Success)
            {
                Debug.Log("STAT " + statName + " HAS SUCCESSFULLY BEEN SENT TO EPIC");
                // Re-queries stats after a successful ingest; a failed ingest is dropped without
                // any log.
                QueryStats();
            }
        });

    }

    public static void SendStats(StatTracker.Stat[] allStats)
    {
        // Does nothing unless EOSManager reports every interface ready, and the stats passed in
        // are then discarded, not queued.
        if (!EOSManager.AllInterfacesReady())
        {
            return;
        }
        List<IngestData> allIngests = new List<IngestData>();
        for (int i = 0; i < allStats.Length; i++)
        {
            allIngests.Add(new IngestData() { StatName = allStats[i].key, IngestAmount = allStats[i].value });
            Debug.Log("Adding stat: " + allStats[i].key + " : " + allStats[i].value);
        }

        // Total of the four three-medal counters, e.g. 2, 0, 1, 0 gives 3.
        int medalSum = StatTracker.GetStat("numForest3Medals") + StatTracker.GetStat("numIsland3Medals") + StatTracker.GetStat("numPrison3Medals") + StatTracker.GetStat("numNightmare3Medals");

        // Counts how many of the four levels have a nonzero one-medal count, ranging 0 to 4;
        // counts of 5, 0, 1, 0 give 2.
        int levelCompletionSum = (StatTracker.GetStat("numForest1Medal") > 0 ? 1 : 0) +
            (StatTracker.GetStat("numIsland1Medal") > 0 ? 1 : 0) +
            (StatTracker.GetStat("numPrison1Medal") > 0 ? 1 : 0) +
            (StatTracker.GetStat("numNightmare1Medal") > 0 ? 1 : 0);
        IngestData medalStat = new IngestData() { StatName = "num3Medal", IngestAmount = medalSum };
        allIngests.Add(medalStat);
        // IngestData is a struct, so each Add stores a copy and reusing medalStat for the next
        // stat leaves earlier entries unchanged.
        medalStat.StatName = "oneOfEach";
        medalStat.IngestAmount = levelCompletionSum;
        allIngests.Add(medalStat);
        medalStat.StatName = "allAttacks";
        // Like oneOfEach, a 0 to 4 count of how many of the four attack counters are nonzero.
        medalStat.IngestAmount = (StatTracker.GetStat("numPunchLanded") > 0 ? 1 : 0) +
            (StatTracker.GetStat("numButtpounds") > 0 ? 1 : 0) +
            (StatTracker.GetStat("numUppercuts") > 0 ? 1 : 0) +
            (StatTracker.GetStat("numCharges") > 0 ? 1 : 0);
        allIngests.Add(medalStat);
        medalStat.StatName = "numLighting";
        medalStat.IngestAmount = StatTracker.GetStat("numLightning");
        allIngests.Add(medalStat);

        medalStat.StatName = "numAdventureComplete";
        // Unlike oneOfEach, this sums the raw one-medal counts, so 3, 0, 2, 0 gives 5.
        medalStat.IngestAmount = StatTracker.GetStat("numForest1Medal") +
                                StatTracker.GetStat("numIsland1Medal") +
                                StatTracker.GetStat("numPrison1Medal") +
                                StatTracker.GetStat("numNightmare1Medal");
        allIngests.Add(medalStat);

        // The caller's stats and the five derived ones go out in a single ingest request.
        IngestStatOptions options = new IngestStatOptions() { Stats = allIngests.ToArray(), LocalUserId = EOSManager.GetProductUserID(), TargetUserId = EOSManager.GetProductUserID() };
        statsInterface.IngestStat(ref options, null, (ref IngestStatCompleteCallbackInfo statInfo) =>
        {
            if (statInfo.ResultCode == Result.Success)
            {
                QueryStats();
            }
        });
    }

    /// <summary>
    /// True only after both query callbacks have run at least once.
    /// </summary>
    public static bool AllInterfacesReady()
    {
        return statsInterfaceReady && achievementInterfaceReady;
    }

}
