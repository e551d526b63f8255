using Epic.OnlineServices;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Logging;
using Epic.OnlineServices.Platform;
using System;
using System.Runtime.InteropServices;
using System.Text;
using Steamworks;
using UnityEngine;
using Result = Epic.OnlineServices.Result;
using ClientCredentials = Epic.OnlineServices.Platform.ClientCredentials;
using LogLevel = Epic.OnlineServices.Logging.LogLevel;


public static class EOSManager
{

    private static IntPtr m_LibraryPointer;
    public static bool epicEnabled = false;

    private static EOSSettings settings;
    private static PlatformInterface platformInterface;
    private static EpicAccountId eaID;
    private static ProductUserId puID;
    private static Epic.OnlineServices.Auth.Token? authToken;

    private static float tick = TICK_INTERVAL;

    private const float TICK_INTERVAL = 0.3f;

    private static MenuObject connectWindow;
    private static MenuObject completeWindow;

    private static bool platInterfaceReady = false;
    private static bool authInterfaceReady = false;
    private static bool connectInterfaceReady = false;
    


    #region Windows specific
#if UNITY_EDITOR_WIN || UNITY_STANDALONE_WIN || UNITY_EDITOR || !(UNITY_PS4 || UNITY_GAMECORE || UNITY_WSA)

    [DllImport("Kernel32.dll", SetLastError = true)]
    private static extern IntPtr LoadLibrary(string lpLibFileName);

    [DllImport("Kernel32.dll", SetLastError = true)]
    private static extern int FreeLibrary(IntPtr hLibModule);

    [DllImport("Kernel32.dll", SetLastError = true)]
    private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

#endif
    #endregion





    /// <summary>
    /// Initialize the SDK
    /// </summary>
    public static void Initialize(EOSSettings connectSettings)
    {
        settings = connectSettings;


        InitializePlatformInterface();


        if(connectSettings.ENABLE_DEBUGGING)
        {
            EnableLogging();
        }
        



        InitializeAndStartAuth();


    }


    public static void UpdateTick()
    {
        
        if(tick <= 0 && platformInterface != null) 
        {
            platformInterface.Tick();

            tick = TICK_INTERVAL;
        }
        else
        {
            tick -= Time.deltaTime;
        }



        if(AllInterfacesReady() && !EOSPresenceManager.GetInitialized())
        {
            EOSPresenceManager.Initialize(platformInterface);
        }
        

    }


    /// <summary>
    /// Setup how we want to log EOS messages
    /// </summary>
    private static void EnableLogging()
    {        
        Debug.Log("Enable Logging?");
        LoggingInterface.SetLogLevel(LogCategory.AllCategories, LogLevel.VeryVerbose);
        LoggingInterface.SetCallback((ref LogMessage logMessage) =>
        {
            Debug.Log(logMessage.Message);
        });
    }

    /// <summary>
    /// Create a platform interface to allow us to initialize each service
    /// </summary>
    private static void InitializePlatformInterface()
    {
        if(platformInterface != null)
        {
            platInterfaceReady = true;
            return; //Already done
        }

        InitializeOptions initializeOptions = new InitializeOptions()
        {
            ProductName = settings.productName,
            ProductVersion = settings.productVersion,
        };

        var initializeResult = PlatformInterface.Initialize(ref initializeOptions);        
        if (initializeResult != Result.Success)
        {
            throw new Exception("Failed to initialize platform: " + initializeResult);
        }

        var options = new Options()
        {
            ProductId = settings.productId,
            SandboxId = settings.sandboxId,
            DeploymentId = settings.deploymentId,
            ClientCredentials = new ClientCredentials()
            {
                ClientId = settings.clientId,
                ClientSecret = settings.clientSecret
            },
            EncryptionKey = settings.saveEncryptionKey,
            CacheDirectory = Application.persistentDataPath
        };

        platformInterface = PlatformInterface.Create(ref options);
        if(platformInterface == null)
        {
            EpicAccountLinkFailed(Result.UnexpectedError);

            throw new Exception("Failed to create platform");
        }
        
       

        platInterfaceReady = true;
    }

    /// <summary>
    /// Kick off async steps to initialize and start the Auth interface
    /// </summary>
    private static void InitializeAndStartAuth()
    {
        var authInterface = platformInterface.GetAuthInterface();
        if (authInterface == null)
        {
            throw new Exception("Failed to get auth interface");
        }

        Epic.OnlineServices.Auth.LoginOptions loginOptions = new Epic.OnlineServices.Auth.LoginOptions();
        Debug.Log("Trying to get the steam ticket");
        uint length;
        byte[] byteBuffer = new byte[1024];
  
   
        Steamworks.SteamUser.GetAuthSessionTicket(byteBuffer, 1024, out length);
        var stringTicket = System.BitConverter.ToString(byteBuffer).Replace("-", "");
        loginOptions.Credentials = new Epic.OnlineServices.Auth.Credentials()
        {
            Type = LoginCredentialType.ExternalAuth,
            ExternalType = ExternalCredentialType.SteamSessionTicket,
            Token = stringTicket
        };
        Debug.Log("Request is going, now we wait");
        authInterface.Login(ref loginOptions, null, (ref Epic.OnlineServices.Auth.LoginCallbackInfo loginCallbackInfo) =>
        {

            if(loginCallbackInfo.ResultCode == Result.Success) 
            {
                eaID = loginCallbackInfo.LocalUserId;
                var copyOptions = new CopyUserAuthTokenOptions();
                authInterface.CopyUserAuthToken(ref copyOptions, eaID, out authToken);
                
                InitializeConnectInterface();
                authInterfaceReady = true;
            }
            else if(loginCallbackInfo.ResultCode == Result.InvalidUser)
            {
                eaID = loginCallbackInfo.LocalUserId;
                
                LinkSteamAccount(loginCallbackInfo.ContinuanceToken);
                
            }
            else if(loginCallbackInfo.ResultCode != Result.Success && connectWindow != null)
            {
                EpicAccountLinkFailed(loginCallbackInfo.ResultCode);
            }
            else if(Common.IsOperationComplete(loginCallbackInfo.ResultCode))
            {
                Console.WriteLine("Login failed: " + loginCallbackInfo.ResultCode);
            }
        });
    }

    /// <summary>
    /// If its our first time logging in with Epic and steam, create a new Epic Account and link the two together
    /// </summary>
    /// <param name="conToken"></param>
    public static void LinkSteamAccount(ContinuanceToken conToken)
    {
        var authInterface = platformInterface.GetAuthInterface();

        Epic.OnlineServices.Auth.LinkAccountOptions loginOptions = new Epic.OnlineServices.Auth.LinkAccountOptions { LinkAccountFlags = LinkAccountFlags.NoFlags, ContinuanceToken = conToken, LocalUserId = eaID };

        authInterface.LinkAccount(ref loginOptions, null, (ref Epic.OnlineServices.Auth.LinkAccountCallbackInfo linkInfo) =>
        {
            if (linkInfo.ResultCode == Result.Success)
            {
                
                var copyOptions = new CopyUserAuthTokenOptions();
                authInterface.CopyUserAuthToken(ref copyOptions, eaID, out authToken);

                InitializeConnectInterface();
                authInterfaceReady = true;

                
            }
            else if (linkInfo.ResultCode != Result.Success) 
            {
                EnableEpicServices(false, connectWindow, completeWindow);
                var logoutOptions = new Epic.OnlineServices.Auth.LogoutOptions
                {
                    LocalUserId = eaID
                };
                EpicAccountLinkFailed(linkInfo.ResultCode);
                authInterface.Logout(ref logoutOptions, null, (ref Epic.OnlineServices.Auth.LogoutCallbackInfo logoutInfo) =>
                {
                    if (logoutInfo.ResultCode == Result.Success)
                    {
                        Debug.Log("Logged the user out, they cancelled");
                    }
                });
            }
        });

    }
    
    /// <summary>
    /// Use the token we just got from a successful Auth login to create a connection with Epic, which will then
    /// generate a unique ProductUserID.
    /// </summary>
    private static void InitializeConnectInterface()
    {
        var connectInterface = platformInterface.GetConnectInterface();

        Epic.OnlineServices.Connect.LoginOptions loginOptions = new Epic.OnlineServices.Connect.LoginOptions() 
        {
			Credentials = new Epic.OnlineServices.Connect.Credentials()
			{
				Type = ExternalCredentialType.Epic,
				Token = authToken.Value.AccessToken
			}
        };

        connectInterface.Login(ref loginOptions, null, (ref Epic.OnlineServices.Connect.LoginCallbackInfo callbackInfo) =>
        {
            if (callbackInfo.ResultCode == Result.Success)
            {
                puID = callbackInfo.LocalUserId;
                connectInterfaceReady = true;
                Debug.Log("Product User ID: " + puID);
                Debug.Log("Epic User ID: " + eaID);

                EOSAchievementManager.Initialize(platformInterface);
                if (completeWindow != null)
                {
                    InputParser.pause = false;
                    completeWindow.gameObject.SetActive(true);
                    completeWindow.Select(null);
                    connectWindow.gameObject.SetActive(false);
                    
                    PlayerPrefs.Save();
                }
                
                
            }
            else if(callbackInfo.ResultCode == Result.InvalidUser) 
            {
                var options = new CreateUserOptions
                {
                    ContinuanceToken = callbackInfo.ContinuanceToken
                };
                connectInterface.CreateUser(ref options, null, (ref CreateUserCallbackInfo createUserCallback) => 
                {
                    if (createUserCallback.ResultCode == Result.Success)
                    {
                        puID = createUserCallback.LocalUserId;
                        connectInterfaceReady = true;
                        

                        if (completeWindow != null)
                        {
                            InputParser.pause = false;
                            completeWindow.gameObject.SetActive(true);
                            completeWindow.Select(null);
                            connectWindow.gameObject.SetActive(false);
                            PlayerPrefs.Save();
                        }
                        Debug.Log("Product User ID: " + puID);
                        Debug.Log("Epic User ID: " + eaID);

                        EOSAchievementManager.Initialize(platformInterface);

                    }
                    else 
                    {
                        EpicAccountLinkFailed(createUserCallback.ResultCode);
                    
                        Debug.Log(createUserCallback.ResultCode);
                    }
                
                });
            }
            else
            {
                EpicAccountLinkFailed(callbackInfo.ResultCode);
                
                Debug.Log("We failed the connect interface login with code " + callbackInfo.ResultCode);
            }
        });
    }
    /// <summary>
    /// Turns the Epic services on or off and shows the connecting window.
    /// </summary>
    public static void EnableEpicServices(bool enable, MenuObject connecting = null, MenuObject complete = null)
    {
        Debug.Log("Enabling Epic Subsystem");
        epicEnabled = enable;
        PlayerPrefs.SetInt("epicEnabled", enable ? 1 : 0);

        
        InputParser.pause = true;
        connectWindow = connecting;
        completeWindow = complete;
        if (connectWindow != null)
        {
            connectWindow.gameObject.SetActive(true);
        }
        
        if (enable)
        {
            Initialize(GameManager.instance.epicSettings);
        }
        

        
        if(!enable)
        {
            PlayerPrefs.Save();
        }
        

    }

    private static void EpicAccountLinkFailed(Result result)
    {
        if(connectWindow == null)
        {
            return;
        }
        completeWindow.gameObject.SetActive(true);
        completeWindow.Select(null);
        completeWindow.GetComponent<MenuDynamicText>().SetText("Login Failed: " + result);
        connectWindow.gameObject.SetActive(false);
        EnableEpicServices(false);
        InputParser.pause = false;
        PlayerPrefs.Save();
    }
    #region Public API
    public static void SetBindings()
    {
        
    }

    public static void UnSetBindings()
    {
        
    }
 
    public static PlatformInterface GetPlatformInterface()
    {
        return platformInterface;
    }

    public static string GetProductUserIDString()
    {
        return puID.ToString();
    }

    public static ProductUserId GetProductUserID()
    {
        return puID;
    }

    public static EpicAccountId GetEpicAccountID()
    {
        return eaID;
    }

    public static bool AllInterfacesReady()
    {
        Debug.Log(" PLAT: " + platInterfaceReady +" AUTH: "+ authInterfaceReady +" CONNECT: "+ connectInterfaceReady);
        return(platInterfaceReady && authInterfaceReady && connectInterfaceReady);
    }

    /// <summary>
    /// Converts a UTF8 encoded string to a standard string
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string ConvertUTF8ToString(Utf8String str)
    {
        byte[] message = System.Text.Encoding.UTF8.GetBytes((string)str);
        return System.Text.Encoding.UTF8.GetString(message);
    }

    #endregion
}
