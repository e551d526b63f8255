// Epic Online Services C# SDK stand-in (not the real SDK): Auth (Epic account sign-in) and Connect (product user).
// The local user signs in with an external ticket; Connect turns the Auth access token into a ProductUserId.
using System;

namespace Epic.OnlineServices.Auth
{
    public enum LoginCredentialType : int { ExternalAuth = 7 }
    public enum LinkAccountFlags : int { NoFlags = 0 }

    public struct Credentials
    {
        public Utf8String Token { get; set; }
        public LoginCredentialType Type { get; set; }
        public ExternalCredentialType ExternalType { get; set; }
    }

    public struct LoginOptions { public Credentials? Credentials { get; set; } }

    public struct LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public EpicAccountId LocalUserId { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
    }
    public delegate void OnLoginCallback(ref LoginCallbackInfo data);

    public struct LinkAccountOptions
    {
        public LinkAccountFlags LinkAccountFlags { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
        public EpicAccountId LocalUserId { get; set; }
    }

    public struct LinkAccountCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
    public delegate void OnLinkAccountCallback(ref LinkAccountCallbackInfo data);

    public struct LogoutOptions { public EpicAccountId LocalUserId { get; set; } }

    public struct LogoutCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
    public delegate void OnLogoutCallback(ref LogoutCallbackInfo data);

    public struct CopyUserAuthTokenOptions { }

    public struct Token
    {
        public Utf8String AccessToken { get; set; }
    }

    public sealed class AuthInterface : Handle
    {
        readonly Platform.PlatformInterface platform;
        internal AuthInterface(Platform.PlatformInterface platform) { this.platform = platform; }

        // Signs the local user in; a first-time user answers InvalidUser with a ContinuanceToken for LinkAccount.
        public void Login(ref LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            // clientData is never used. The callback infos in this stub have no ClientData, while
            // the SDK hands the given clientData back in each callback info.
            var credentials = options.Credentials;
            EpicStandIn.Answer(platform, () =>
            {
                var info = new LoginCallbackInfo { ResultCode = Result.Success };
                var account = EpicStandIn.LocalAccount();
                // Only ExternalAuth credentials are accepted here, and any other type gives
                // InvalidParameters. The SDK also signs in with other types, such as
                // PersistentAuth, AccountPortal or Developer.
                if (credentials == null || credentials.Value.Type != LoginCredentialType.ExternalAuth)
                    info.ResultCode = Result.InvalidParameters;
                else if (string.IsNullOrEmpty(credentials.Value.Token))
                    info.ResultCode = Result.InvalidCredentials;
                else if (EpicStandIn.linkRequired && !EpicStandIn.accountLinked)
                    info.ResultCode = Result.InvalidUser;
                else if (EpicStandIn.signInFailure != Result.Success)
                    info.ResultCode = EpicStandIn.signInFailure;
                else
                    EpicStandIn.SignIn();

                if (info.ResultCode == Result.Success)
                    info.LocalUserId = account;
                else if (info.ResultCode == Result.InvalidUser)
                {
                    info.LocalUserId = account;
                    info.ContinuanceToken = new ContinuanceToken("link");
                }
                EpicStandIn.Log(Logging.LogLevel.Info, "Auth login: " + info.ResultCode);
                completionDelegate?.Invoke(ref info);
            });
        }

        // With a ContinuanceToken from Login, links the external account to the local Epic account, which signs the user in.
        public void LinkAccount(ref LinkAccountOptions options, object clientData, OnLinkAccountCallback completionDelegate)
        {
            var token = options.ContinuanceToken;
            EpicStandIn.Answer(platform, () =>
            {
                var info = new LinkAccountCallbackInfo();
                if (token == null || token.Purpose != "link")
                    info.ResultCode = Result.InvalidParameters;
                else if (EpicStandIn.signInFailure != Result.Success)
                    info.ResultCode = EpicStandIn.signInFailure;
                else
                {
                    EpicStandIn.accountLinked = true;
                    EpicStandIn.SignIn();
                    info.ResultCode = Result.Success;
                }
                completionDelegate?.Invoke(ref info);
            });
        }

        public void Logout(ref LogoutOptions options, object clientData, OnLogoutCallback completionDelegate)
        {
            var user = options.LocalUserId;
            EpicStandIn.Answer(platform, () =>
            {
                var info = new LogoutCallbackInfo { ResultCode = Result.InvalidUser };
                if (EpicStandIn.IsLocalAccount(user))
                {
                    EpicStandIn.SignOut();
                    info.ResultCode = Result.Success;
                }
                completionDelegate?.Invoke(ref info);
            });
        }

        public Result CopyUserAuthToken(ref CopyUserAuthTokenOptions options, EpicAccountId localUserId, out Token? outUserAuthToken)
        {
            outUserAuthToken = null;
            if (!EpicStandIn.signedIn || !EpicStandIn.IsLocalAccount(localUserId)) return Result.InvalidUser;
            // The token carries only the access token. The SDK's Token also holds fields such as
            // the account id, the expiry time and a refresh token.
            outUserAuthToken = new Token { AccessToken = EpicStandIn.accessToken };
            return Result.Success;
        }
    }
}

namespace Epic.OnlineServices.Connect
{
    public struct Credentials
    {
        public Utf8String Token { get; set; }
        public ExternalCredentialType Type { get; set; }
    }

    public struct LoginOptions { public Credentials? Credentials { get; set; } }

    public struct LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
    }
    public delegate void OnLoginCallback(ref LoginCallbackInfo data);

    public struct CreateUserOptions { public ContinuanceToken ContinuanceToken { get; set; } }

    public struct CreateUserCallbackInfo
    {
        public Result ResultCode { get; set; }
        public ProductUserId LocalUserId { get; set; }
    }
    public delegate void OnCreateUserCallback(ref CreateUserCallbackInfo data);

    public sealed class ConnectInterface : Handle
    {
        readonly Platform.PlatformInterface platform;
        internal ConnectInterface(Platform.PlatformInterface platform) { this.platform = platform; }

        // Takes the Auth access token of the signed-in user; answers InvalidUser with a ContinuanceToken
        // while that account has no product user yet (only when a test requires account creation).
        public void Login(ref LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            var credentials = options.Credentials;
            EpicStandIn.Answer(platform, () =>
            {
                var info = new LoginCallbackInfo();
                // Only Epic credentials pass here, and other types get InvalidParameters. The
                // SDK's Connect login also takes other external types, such as a Steam session
                // ticket or a device id token.
                if (credentials == null || credentials.Value.Type != ExternalCredentialType.Epic)
                    info.ResultCode = Result.InvalidParameters;
                else if (!EpicStandIn.signedIn || (string)credentials.Value.Token != EpicStandIn.accessToken)
                    info.ResultCode = Result.InvalidAuth;
                else if (EpicStandIn.productUser == null && EpicStandIn.creationRequired)
                {
                    info.ResultCode = Result.InvalidUser;
                    info.ContinuanceToken = new ContinuanceToken("create");
                }
                else
                {
                    info.ResultCode = Result.Success;
                    info.LocalUserId = EpicStandIn.ProductUser();
                    EpicStandIn.connected = true;
                }
                EpicStandIn.Log(Logging.LogLevel.Info, "Connect login: " + info.ResultCode);
                completionDelegate?.Invoke(ref info);
            });
        }

        public void CreateUser(ref CreateUserOptions options, object clientData, OnCreateUserCallback completionDelegate)
        {
            var token = options.ContinuanceToken;
            EpicStandIn.Answer(platform, () =>
            {
                var info = new CreateUserCallbackInfo { ResultCode = Result.InvalidParameters };
                if (token != null && token.Purpose == "create")
                {
                    info.ResultCode = Result.Success;
                    info.LocalUserId = EpicStandIn.ProductUser();
                    EpicStandIn.connected = true;
                }
                completionDelegate?.Invoke(ref info);
            });
        }
    }
}
