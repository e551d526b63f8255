// Epic Online Services stand-in (not the real SDK): the in-memory service behind the interfaces, and the hooks
// that tests and the host use (not EOS API). Everything is cleared on UnityEngine.Engine.Resetting.
using System;
using System.Collections.Generic;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.Logging;
using Epic.OnlineServices.Presence;
using Epic.OnlineServices.CustomInvites;

namespace Epic.OnlineServices
{
    public static class EpicStandIn
    {
        internal const string JoinInfoKey = "EOS_JoinInfo";

        static EpicStandIn()
        {
            UnityEngine.Engine.Resetting += Reset;
            Reset();
        }

        // Answers waiting for their platform's Tick.
        static readonly List<(PlatformInterface platform, Action answer)> pending = new List<(PlatformInterface, Action)>();

        internal static bool sdkInitialized;
        internal static LogLevel logLevel;
        internal static LogMessageFunc logCallback;

        internal static Result signInFailure;
        internal static bool linkRequired, accountLinked, creationRequired;
        internal static EpicAccountId account;
        internal static bool signedIn;
        internal static string accessToken;
        internal static int tokenCount;
        internal static ProductUserId productUser;
        internal static bool connected;

        internal static bool userInfoQueried, presenceQueried;
        internal static readonly Dictionary<string, string> records = new Dictionary<string, string>();
        internal static ulong lastNotifyId;
        internal static readonly List<OnJoinGameAcceptedCallback> joinHandlers = new List<OnJoinGameAcceptedCallback>();
        internal static readonly List<OnCustomInviteAcceptedCallback> inviteHandlers = new List<OnCustomInviteAcceptedCallback>();
        internal static string invitePayload;
        internal static readonly List<(string inviteId, Result result)> finalized = new List<(string, Result)>();
        internal static int inviteCount;

        internal static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        internal static readonly HashSet<string> unlocked = new HashSet<string>();

        // ---- hooks ----

        public static void Reset()
        {
            pending.Clear();
            sdkInitialized = false;
            logLevel = LogLevel.Off;
            logCallback = null;
            signInFailure = Result.Success;
            linkRequired = accountLinked = creationRequired = false;
            account = null;
            signedIn = false;
            accessToken = null;
            tokenCount = 0;
            productUser = null;
            connected = false;
            userInfoQueried = presenceQueried = false;
            records.Clear();
            lastNotifyId = 0;
            joinHandlers.Clear();
            inviteHandlers.Clear();
            invitePayload = null;
            finalized.Clear();
            inviteCount = 0;
            stats.Clear();
            unlocked.Clear();
            DisplayName = "Player";
        }

        // Auth.Login answers this result (LinkAccount does, where a link is required); Success restores normal sign-in.
        public static void FailSignIn(Result result) { signInFailure = result; }

        // Auth.Login answers InvalidUser with a ContinuanceToken until LinkAccount links the account.
        public static void RequireAccountLink(bool required) { linkRequired = required; accountLinked = false; }

        // Connect.Login answers InvalidUser with a ContinuanceToken until CreateUser makes the product user.
        public static void RequireAccountCreation(bool required) { creationRequired = required; }

        public static string DisplayName { get; set; }

        public static bool SignedIn => signedIn;
        public static bool Connected => connected;

        public static string PresenceJoinInfo => records.TryGetValue(JoinInfoKey, out string joinInfo) ? joinInfo : null;
        public static string InvitePayload => invitePayload;
        public static IReadOnlyList<(string inviteId, Result result)> FinalizedInvites => finalized;
        public static IReadOnlyDictionary<string, int> Stats => stats;
        public static IReadOnlyCollection<string> UnlockedAchievements => unlocked;

        // The local user accepts a friend's "join game" in the overlay: calls every registered handler now.
        public static int FireJoinGameAccepted(string joinInfo)
        {
            // Unlike the SDK, which runs notification callbacks only while the platform is ticked,
            // this runs the handlers synchronously, inside this call.
            foreach (var fn in joinHandlers.ToArray())
            {
                var info = new JoinGameAcceptedCallbackInfo { JoinInfo = joinInfo };
                fn(ref info);
            }
            return joinHandlers.Count;
        }

        // The local user accepts a friend's custom invite carrying this payload: calls every registered handler now.
        public static int FireCustomInviteAccepted(string payload)
        {
            string inviteId = "invite-" + ++inviteCount;
            // As with join requests, the handlers run here and not during a later Platform Tick,
            // as the SDK's callbacks would.
            foreach (var fn in inviteHandlers.ToArray())
            {
                var info = new OnCustomInviteAcceptedCallbackInfo { TargetUserId = new ProductUserId("friend"), CustomInviteId = inviteId, Payload = payload };
                fn(ref info);
            }
            return inviteHandlers.Count;
        }

        // ---- the service ----

        internal static void Answer(PlatformInterface platform, Action answer) => pending.Add((platform, answer));

        internal static List<Action> TakeAnswers(PlatformInterface platform)
        {
            var due = new List<Action>();
            for (int i = 0; i < pending.Count; i++)
            {
                if (pending[i].platform != platform) continue;
                due.Add(pending[i].answer);
                pending.RemoveAt(i--);
            }
            return due;
        }

        internal static void Log(LogLevel level, string message)
        {
            if (logCallback == null || level > logLevel) return;
            var line = new LogMessage { Message = message };
            logCallback(ref line);
        }

        // The one local user's Epic account, made on first use.
        internal static EpicAccountId LocalAccount() => account ??= new EpicAccountId("ea" + Guid.NewGuid().ToString("N").Substring(2));

        internal static ProductUserId ProductUser() => productUser ??= new ProductUserId("00" + Guid.NewGuid().ToString("N").Substring(2));

        internal static void SignIn()
        {
            LocalAccount();
            signedIn = true;
            accessToken = "eg1~" + account + "~" + ++tokenCount;
        }

        internal static void SignOut()
        {
            signedIn = false;
            connected = false;
            accessToken = null;
        }

        internal static bool IsLocalAccount(EpicAccountId id) => id != null && account != null && id.ToString() == account.ToString();
        internal static bool IsSignedInAccount(EpicAccountId id) => signedIn && IsLocalAccount(id);
        internal static bool IsProductUser(ProductUserId id) => connected && id != null && productUser != null && id.ToString() == productUser.ToString();
    }
}
