/*
 * Finds which DLC the signed-in Epic account owns and records the matching content in
 * UnlockTracker.dlcs. CheckDLC fetches the Ecom interface on first use, queries offers, and only
 * when that succeeds queries ownership of four catalog item IDs. Each owned ID that dlcIDs knows
 * is mapped to one or more DownloadableContent values.
 */
using UnityEngine;
using System.Collections.Generic;
using Epic.OnlineServices.Ecom;
using Epic.OnlineServices;
public static class EOSEComManager
{
    static EcomInterface eInterface;
    /// <summary>
    /// Maps catalog item IDs to the bundle labels tested by the switch below; the same four IDs are
    /// requested in offerIDs.
    /// </summary>
    static Dictionary<string, string> dlcIDs = new Dictionary<string, string>()
    {
        {"e8bcb5850e434fdc9d1903183864f22f", "SatSpace"},
        {"3ced58df641a459eb21e182e30caf542", "CostMusic"},
        {"d066723ca9464337b10c48aa0f02b646", "ValHue"},
        {"4c57268623a044b5a656ea0bba551f01", "Complete"},
    };

    public static void Initialize(Epic.OnlineServices.Platform.PlatformInterface pInterface)
    {
        eInterface = pInterface.GetEcomInterface();
        initialized = true;
    }

    static bool initialized = false;
    public static void CheckDLC()
    {
        // The first call lazily fetches the Ecom interface from EOSManager's platform interface.
        if (!initialized)
        {
            Initialize(EOSManager.GetPlatformInterface());
        }
        QueryOffersOptions offerOpts = new QueryOffersOptions() { LocalUserId = EOSManager.GetEpicAccountID() };
        eInterface.QueryOffers(ref offerOpts, null, (ref QueryOffersCallbackInfo offersInfo) =>
        {
            if (offersInfo.ResultCode == Result.Success)
            {
                // The ownership query is issued only inside the successful offer callback.
                Utf8String[] offerIDs = new Utf8String[4] { "3ced58df641a459eb21e182e30caf542", "d066723ca9464337b10c48aa0f02b646", "e8bcb5850e434fdc9d1903183864f22f", "4c57268623a044b5a656ea0bba551f01" };

                QueryOwnershipOptions options = new QueryOwnershipOptions() { LocalUserId = EOSManager.GetEpicAccountID(), CatalogItemIds = offerIDs };

                eInterface.QueryOwnership(ref options, null, (ref QueryOwnershipCallbackInfo queryCallback) =>
                {
                    if (queryCallback.ResultCode == Result.Success)
                    {
                        // Reads ItemOwnership by the same index as offerIDs, relying on one result
                        // per requested ID.
                        for (int i = 0; i < offerIDs.Length; i++)
                        {
                            ItemOwnership temp = queryCallback.ItemOwnership[i];
                            // Skips items that are not owned and any returned ID that dlcIDs does
                            // not contain.
                            if (temp.OwnershipStatus == OwnershipStatus.Owned && dlcIDs.ContainsKey(temp.Id))
                            {

                                // Bundles overlap: SatSpace adds only spaceAdventure, CostMusic
                                // adds four packs, and ValHue and Complete add those four plus
                                // spaceAdventure, so owning several bundles calls Add with the
                                // same value more than once.
                                switch (dlcIDs[queryCallback.ItemOwnership[i].Id])
                                {
                                    case "SatSpace":
                                        UnlockTracker.dlcs.Add(DownloadableContent.spaceAdventure);
                                        break;
                                    case "CostMusic":
                                        UnlockTracker.dlcs.Add(DownloadableContent.winterPack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.professionalPack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.animePack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.steampunkPack);
                                        break;
                                    case "ValHue":
                                        UnlockTracker.dlcs.Add(DownloadableContent.winterPack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.professionalPack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.animePack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.steampunkPack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.spaceAdventure);
                                        break;
                                    case "Complete":
                                        UnlockTracker.dlcs.Add(DownloadableContent.winterPack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.professionalPack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.animePack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.steampunkPack);
                                        UnlockTracker.dlcs.Add(DownloadableContent.spaceAdventure);
                                        break;
                                }



                            }
                        }


                    }
                    else
                    {
                        // Failures are only logged, and UnlockTracker.dlcs is left as it was.
                        Debug.Log("Error: " + queryCallback.ResultCode);
                    }

                });
            }
            else
            {
                Debug.Log("Error: " + offersInfo.ResultCode);
            }

        });
    }
}
