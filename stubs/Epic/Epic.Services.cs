// Epic Online Services C# SDK stand-in (not the real SDK): achievements, stats, store, presence, custom invites, user info.
// Everything is kept in memory by EpicStandIn; asynchronous calls answer on a later PlatformInterface.Tick.
using System;
using System.Collections.Generic;

namespace Epic.OnlineServices.Achievements
{
    public struct QueryDefinitionsOptions { public ProductUserId LocalUserId { get; set; } }

    public struct OnQueryDefinitionsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
    public delegate void OnQueryDefinitionsCompleteCallback(ref OnQueryDefinitionsCompleteCallbackInfo data);

    public struct UnlockAchievementsOptions
    {
        public ProductUserId UserId { get; set; }
        public Utf8String[] AchievementIds { get; set; }
    }

    public struct OnUnlockAchievementsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
    public delegate void OnUnlockAchievementsCompleteCallback(ref OnUnlockAchievementsCompleteCallbackInfo data);

    public sealed class AchievementsInterface : Handle
    {
        readonly Platform.PlatformInterface platform;
        internal AchievementsInterface(Platform.PlatformInterface platform) { this.platform = platform; }

        public void QueryDefinitions(ref QueryDefinitionsOptions options, object clientData, OnQueryDefinitionsCompleteCallback completionDelegate)
        {
            var user = options.LocalUserId;
            EpicStandIn.Answer(platform, () =>
            {
                // Only the user is checked and no definitions are loaded. The SDK fetches the
                // achievement definitions from the service so they can be copied afterwards.
                var info = new OnQueryDefinitionsCompleteCallbackInfo();
                info.ResultCode = EpicStandIn.IsProductUser(user) ? Result.Success : Result.InvalidUser;
                completionDelegate?.Invoke(ref info);
            });
        }

        public void UnlockAchievements(ref UnlockAchievementsOptions options, object clientData, OnUnlockAchievementsCompleteCallback completionDelegate)
        {
            var user = options.UserId;
            var ids = options.AchievementIds;
            EpicStandIn.Answer(platform, () =>
            {
                // This callback info carries only ResultCode. The SDK's version also reports the
                // user and the number of achievements unlocked.
                var info = new OnUnlockAchievementsCompleteCallbackInfo();
                if (!EpicStandIn.IsProductUser(user)) info.ResultCode = Result.InvalidUser;
                else if (ids == null || ids.Length == 0 || Array.Exists(ids, id => string.IsNullOrEmpty(id))) info.ResultCode = Result.InvalidParameters;
                else
                {
                    foreach (var id in ids) EpicStandIn.unlocked.Add(id);
                    info.ResultCode = Result.Success;
                }
                completionDelegate?.Invoke(ref info);
            });
        }
    }
}

namespace Epic.OnlineServices.Stats
{
    public struct QueryStatsOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public ProductUserId TargetUserId { get; set; }
    }

    public struct IngestData
    {
        public Utf8String StatName { get; set; }
        public int IngestAmount { get; set; }
    }

    public struct IngestStatOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public IngestData[] Stats { get; set; }
        public ProductUserId TargetUserId { get; set; }
    }

    // Named by the delegates in Stats/StatsTypes.cs.
    public struct IngestStatCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
    internal struct IngestStatCompleteCallbackInfoInternal { }

    public struct OnQueryStatsCompleteCallbackInfo { }
    internal struct OnQueryStatsCompleteCallbackInfoInternal { }

    public sealed class StatsInterface : Handle
    {
        readonly Platform.PlatformInterface platform;
        internal StatsInterface(Platform.PlatformInterface platform) { this.platform = platform; }

        public void QueryStats(ref QueryStatsOptions options, object clientData, OnQueryStatsCompleteCallback completionDelegate)
        {
            EpicStandIn.Answer(platform, () =>
            {
                // No stats are fetched, and this info has no result code. The SDK reports a
                // ResultCode and caches the target user's stats for later copying.
                var info = new OnQueryStatsCompleteCallbackInfo();
                completionDelegate?.Invoke(ref info);
            });
        }

        // Each ingested amount is added to the stat's total.
        public void IngestStat(ref IngestStatOptions options, object clientData, OnIngestStatCompleteCallback completionDelegate)
        {
            var user = options.LocalUserId;
            var target = options.TargetUserId;
            var stats = options.Stats;
            EpicStandIn.Answer(platform, () =>
            {
                var info = new IngestStatCompleteCallbackInfo();
                if (!EpicStandIn.IsProductUser(user) || !EpicStandIn.IsProductUser(target)) info.ResultCode = Result.InvalidUser;
                else if (stats == null || stats.Length == 0 || Array.Exists(stats, s => string.IsNullOrEmpty(s.StatName))) info.ResultCode = Result.InvalidParameters;
                else
                {
                    // Every amount is summed into the stored total. The real service combines each
                    // stat by the aggregation type set up for it: sum, latest, min or max.
                    foreach (var stat in stats)
                    {
                        EpicStandIn.stats.TryGetValue(stat.StatName, out int total);
                        EpicStandIn.stats[stat.StatName] = total + stat.IngestAmount;
                    }
                    info.ResultCode = Result.Success;
                }
                completionDelegate?.Invoke(ref info);
            });
        }
    }
}

namespace Epic.OnlineServices.Ecom
{
    public enum OwnershipStatus : int { NotOwned = 0, Owned = 1 }

    public struct ItemOwnership
    {
        public Utf8String Id { get; set; }
        public OwnershipStatus OwnershipStatus { get; set; }
    }

    public struct QueryOffersOptions { public EpicAccountId LocalUserId { get; set; } }

    public struct QueryOffersCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
    public delegate void OnQueryOffersCallback(ref QueryOffersCallbackInfo data);

    public struct QueryOwnershipOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public Utf8String[] CatalogItemIds { get; set; }
    }

    public struct QueryOwnershipCallbackInfo
    {
        public Result ResultCode { get; set; }
        public ItemOwnership[] ItemOwnership { get; set; }
    }
    public delegate void OnQueryOwnershipCallback(ref QueryOwnershipCallbackInfo data);

    public sealed class EcomInterface : Handle
    {
        readonly Platform.PlatformInterface platform;
        internal EcomInterface(Platform.PlatformInterface platform) { this.platform = platform; }

        public void QueryOffers(ref QueryOffersOptions options, object clientData, OnQueryOffersCallback completionDelegate)
        {
            var user = options.LocalUserId;
            EpicStandIn.Answer(platform, () =>
            {
                // Only the account is checked and no offers are fetched. The SDK loads the catalog
                // offers for that account.
                var info = new QueryOffersCallbackInfo();
                info.ResultCode = EpicStandIn.IsSignedInAccount(user) ? Result.Success : Result.InvalidUser;
                completionDelegate?.Invoke(ref info);
            });
        }

        // One entry per requested id, in order: nothing is owned.
        public void QueryOwnership(ref QueryOwnershipOptions options, object clientData, OnQueryOwnershipCallback completionDelegate)
        {
            var user = options.LocalUserId;
            var ids = options.CatalogItemIds;
            EpicStandIn.Answer(platform, () =>
            {
                var info = new QueryOwnershipCallbackInfo();
                if (!EpicStandIn.IsSignedInAccount(user)) info.ResultCode = Result.InvalidUser;
                else if (ids == null) info.ResultCode = Result.InvalidParameters;
                else
                {
                    // Ownership is fixed at NotOwned for every id. The SDK asks the store what the
                    // account really owns.
                    var items = new ItemOwnership[ids.Length];
                    for (int i = 0; i < ids.Length; i++)
                        items[i] = new ItemOwnership
                        {
                            Id = ids[i],
                            OwnershipStatus = OwnershipStatus.NotOwned
                        };
                    info.ItemOwnership = items;
                    info.ResultCode = Result.Success;
                }
                completionDelegate?.Invoke(ref info);
            });
        }
    }
}

namespace Epic.OnlineServices.Presence
{
    public struct AddNotifyJoinGameAcceptedOptions { }

    public struct JoinGameAcceptedCallbackInfo
    {
        public Utf8String JoinInfo { get; set; }
    }
    public delegate void OnJoinGameAcceptedCallback(ref JoinGameAcceptedCallbackInfo data);

    public struct CreatePresenceModificationOptions { public EpicAccountId LocalUserId { get; set; } }
    public struct PresenceModificationSetRawRichTextOptions { public Utf8String RichText { get; set; } }
    public struct PresenceModificationSetJoinInfoOptions { public Utf8String JoinInfo { get; set; } }
    public struct PresenceModificationDataRecordId { public Utf8String Key { get; set; } }
    public struct PresenceModificationDeleteDataOptions { public PresenceModificationDataRecordId[] Records { get; set; } }

    // A batch of changes; SetPresence applies it to the user's presence.
    public sealed class PresenceModification : Handle
    {
        internal readonly Dictionary<string, string> Set = new Dictionary<string, string>();
        internal readonly List<string> Deleted = new List<string>();

        /// <summary>
        /// The rich text is dropped and Success is returned anyway. In the SDK the text becomes
        /// part of the presence that SetPresence sends.
        /// </summary>
        public Result SetRawRichText(ref PresenceModificationSetRawRichTextOptions options) => Result.Success;

        public Result SetJoinInfo(ref PresenceModificationSetJoinInfoOptions options)
        {
            Set[EpicStandIn.JoinInfoKey] = options.JoinInfo ?? "";
            Deleted.Remove(EpicStandIn.JoinInfoKey);
            return Result.Success;
        }

        public Result DeleteData(ref PresenceModificationDeleteDataOptions options)
        {
            if (options.Records == null) return Result.InvalidParameters;
            foreach (var record in options.Records)
            {
                string key = record.Key;
                if (string.IsNullOrEmpty(key)) return Result.InvalidParameters;
                Set.Remove(key);
                Deleted.Add(key);
            }
            return Result.Success;
        }

        // Frees the handle: its changes are gone.
        public void Release()
        {
            Set.Clear();
            Deleted.Clear();
        }
    }

    public struct SetPresenceOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public PresenceModification PresenceModificationHandle { get; set; }
    }

    public struct SetPresenceCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
    public delegate void SetPresenceCompleteCallback(ref SetPresenceCallbackInfo data);

    public struct GetJoinInfoOptions { public EpicAccountId LocalUserId { get; set; } }

    public struct QueryPresenceOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public struct QueryPresenceCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
    public delegate void OnQueryPresenceCompleteCallback(ref QueryPresenceCallbackInfo data);

    public struct CopyPresenceOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public struct DataRecord
    {
        public Utf8String Key { get; set; }
        public Utf8String Value { get; set; }
    }

    public struct Info
    {
        public DataRecord[] Records { get; set; }
    }

    public sealed class PresenceInterface : Handle
    {
        readonly Platform.PlatformInterface platform;
        internal PresenceInterface(Platform.PlatformInterface platform) { this.platform = platform; }

        public ulong AddNotifyJoinGameAccepted(ref AddNotifyJoinGameAcceptedOptions options, object clientData, OnJoinGameAcceptedCallback notificationFn)
        {
            if (notificationFn == null) return 0;
            EpicStandIn.joinHandlers.Add(notificationFn);
            return ++EpicStandIn.lastNotifyId;
        }

        public Result CreatePresenceModification(ref CreatePresenceModificationOptions options, out PresenceModification outPresenceModificationHandle)
        {
            outPresenceModificationHandle = null;
            if (options.LocalUserId == null) return Result.InvalidParameters;
            outPresenceModificationHandle = new PresenceModification();
            return Result.Success;
        }

        public void SetPresence(ref SetPresenceOptions options, object clientData, SetPresenceCompleteCallback completionDelegate)
        {
            var user = options.LocalUserId;
            var modification = options.PresenceModificationHandle;
            // The changes are copied now: the caller may release the modification once this returns.
            var deleted = modification?.Deleted.ToArray();
            var set = modification == null ? null : new Dictionary<string, string>(modification.Set);
            EpicStandIn.Answer(platform, () =>
            {
                var info = new SetPresenceCallbackInfo();
                if (!EpicStandIn.IsSignedInAccount(user)) info.ResultCode = Result.InvalidUser;
                else if (modification == null) info.ResultCode = Result.InvalidParameters;
                else
                {
                    foreach (var key in deleted) EpicStandIn.records.Remove(key);
                    foreach (var pair in set) EpicStandIn.records[pair.Key] = pair.Value;
                    info.ResultCode = Result.Success;
                }
                completionDelegate?.Invoke(ref info);
            });
        }

        // The join info that the user's presence holds now; NotFound (and an empty buffer) when it holds none.
        public Result GetJoinInfo(ref GetJoinInfoOptions options, out Utf8String outBuffer)
        {
            outBuffer = "";
            if (!EpicStandIn.IsSignedInAccount(options.LocalUserId)) return Result.InvalidUser;
            if (!EpicStandIn.records.TryGetValue(EpicStandIn.JoinInfoKey, out string joinInfo)) return Result.NotFound;
            outBuffer = joinInfo;
            return Result.Success;
        }

        public void QueryPresence(ref QueryPresenceOptions options, object clientData, OnQueryPresenceCompleteCallback completionDelegate)
        {
            var user = options.LocalUserId;
            var target = options.TargetUserId;
            EpicStandIn.Answer(platform, () =>
            {
                // Only the local account can be a target here. The real service also answers for
                // the user's friends.
                var info = new QueryPresenceCallbackInfo();
                if (!EpicStandIn.IsSignedInAccount(user)) info.ResultCode = Result.InvalidUser;
                else if (!EpicStandIn.IsLocalAccount(target)) info.ResultCode = Result.NotFound;
                else
                {
                    EpicStandIn.presenceQueried = true;
                    info.ResultCode = Result.Success;
                }
                completionDelegate?.Invoke(ref info);
            });
        }

        // Only after a successful QueryPresence, and only the local user's own presence is known.
        public Result CopyPresence(ref CopyPresenceOptions options, out Info? outPresence)
        {
            outPresence = null;
            if (!EpicStandIn.IsSignedInAccount(options.LocalUserId)) return Result.InvalidUser;
            if (!EpicStandIn.presenceQueried || !EpicStandIn.IsLocalAccount(options.TargetUserId)) return Result.NotFound;
            var records = new List<DataRecord>();
            foreach (var pair in EpicStandIn.records) records.Add(new DataRecord { Key = pair.Key, Value = pair.Value });
            // The presence built here holds only data records. The SDK's Info also carries fields
            // such as the online status and the rich text.
            outPresence = new Info { Records = records.ToArray() };
            return Result.Success;
        }
    }
}

namespace Epic.OnlineServices.CustomInvites
{
    public struct AddNotifyCustomInviteAcceptedOptions { }

    public struct OnCustomInviteAcceptedCallbackInfo
    {
        public ProductUserId TargetUserId { get; set; }
        public Utf8String CustomInviteId { get; set; }
        public Utf8String Payload { get; set; }
    }
    public delegate void OnCustomInviteAcceptedCallback(ref OnCustomInviteAcceptedCallbackInfo data);

    public struct FinalizeInviteOptions
    {
        public ProductUserId TargetUserId { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public Utf8String CustomInviteId { get; set; }
        public Result ProcessingResult { get; set; }
    }

    public struct SetCustomInviteOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public Utf8String Payload { get; set; }
    }

    public sealed class CustomInvitesInterface : Handle
    {
        internal CustomInvitesInterface() { }

        public ulong AddNotifyCustomInviteAccepted(ref AddNotifyCustomInviteAcceptedOptions options, object clientData, OnCustomInviteAcceptedCallback notificationFn)
        {
            if (notificationFn == null) return 0;
            EpicStandIn.inviteHandlers.Add(notificationFn);
            return ++EpicStandIn.lastNotifyId;
        }

        // Kept as the payload that invites sent by this user carry.
        public Result SetCustomInvite(ref SetCustomInviteOptions options)
        {
            if (!EpicStandIn.IsProductUser(options.LocalUserId)) return Result.InvalidUser;
            if (options.Payload == null) return Result.InvalidParameters;
            EpicStandIn.invitePayload = options.Payload;
            return Result.Success;
        }

        public Result FinalizeInvite(ref FinalizeInviteOptions options)
        {
            if (!EpicStandIn.IsProductUser(options.LocalUserId)) return Result.InvalidUser;
            if (options.CustomInviteId == null) return Result.InvalidParameters;
            EpicStandIn.finalized.Add((options.CustomInviteId, options.ProcessingResult));
            return Result.Success;
        }
    }
}

namespace Epic.OnlineServices.UserInfo
{
    public struct QueryUserInfoOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    // Named by the delegates in UserInfo/UserInfoTypes.cs.
    public struct QueryUserInfoCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
    internal struct QueryUserInfoCallbackInfoInternal { }

    public struct CopyUserInfoOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public struct UserInfoData
    {
        public Utf8String DisplayName { get; set; }
    }

    public sealed class UserInfoInterface : Handle
    {
        readonly Platform.PlatformInterface platform;
        internal UserInfoInterface(Platform.PlatformInterface platform) { this.platform = platform; }

        public void QueryUserInfo(ref QueryUserInfoOptions options, object clientData, OnQueryUserInfoCallback completionDelegate)
        {
            var user = options.LocalUserId;
            var target = options.TargetUserId;
            EpicStandIn.Answer(platform, () =>
            {
                // Only the local account's info can be queried here. The SDK can look up other
                // users too, such as friends.
                var info = new QueryUserInfoCallbackInfo();
                if (!EpicStandIn.IsSignedInAccount(user)) info.ResultCode = Result.InvalidUser;
                else if (!EpicStandIn.IsLocalAccount(target)) info.ResultCode = Result.NotFound;
                else
                {
                    EpicStandIn.userInfoQueried = true;
                    info.ResultCode = Result.Success;
                }
                completionDelegate?.Invoke(ref info);
            });
        }

        // Only after a successful QueryUserInfo for that user.
        public Result CopyUserInfo(ref CopyUserInfoOptions options, out UserInfoData? outUserInfo)
        {
            outUserInfo = null;
            if (!EpicStandIn.IsSignedInAccount(options.LocalUserId)) return Result.InvalidUser;
            if (!EpicStandIn.userInfoQueried || !EpicStandIn.IsLocalAccount(options.TargetUserId)) return Result.NotFound;
            outUserInfo = new UserInfoData { DisplayName = EpicStandIn.DisplayName };
            return Result.Success;
        }
    }
}
