/*
 * Publishes the local player's presence and custom-invite payload through the EOS presence and
 * custom-invites interfaces, and turns accepted join or invite notifications into a call that
 * joins a networked game. Initialize fetches both interfaces from the platform handle, starts the
 * display-name query and registers the two accept callbacks; the two update methods call it lazily
 * when it has not yet run. Each presence write creates a modification for the Epic account ID,
 * applies one change, sends it through SendPresenceUpdate, then releases the handle. Join info and
 * invite payloads both hold a connect ID and a room type separated by one space, which the accept
 * handlers split apart again.
 */
using UnityEngine;
using Epic.OnlineServices;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Achievements;
using Epic.OnlineServices.Presence;
using Epic.OnlineServices.CustomInvites;
using Epic.OnlineServices.UserInfo;

using Result = Epic.OnlineServices.Result;

/// <summary>
/// Static holder for the presence and custom-invite interfaces; usable only after Initialize
/// succeeds with a non-null platform interface, otherwise the interface fields stay null.
/// </summary>
public static class EOSPresenceManager 
{

    /// <summary>
    /// Assigned by Initialize; null before that, and it stays null if Initialize returned early on
    /// a null platform handle.
    /// </summary>
    private static PresenceInterface presenceInterface;
    private static CustomInvitesInterface invitesInterface;
    /// <summary>
    /// Filled by the async query in SetUsername only when it succeeds; before that it is the empty
    /// string.
    /// </summary>
    private static string username = "";
    /// <summary>
    /// Set only at the end of Initialize, so an early return on a null handle leaves it false and
    /// the next update call tries again.
    /// </summary>
    private static bool initialized = false;
    


    public static void Initialize(PlatformInterface pInterface) 
    {
        if (pInterface == null)
        {
            return;
        }
        // Both interfaces must be assigned before the notify registrations below, which call into
        // them.
        presenceInterface = pInterface.GetPresenceInterface();
        invitesInterface = pInterface.GetCustomInvitesInterface();

        // SetUsername reads the platform interface from EOSManager rather than pInterface, and
        // only starts an async query, so username is set later.
        SetUsername();

        var notifOptions = new AddNotifyJoinGameAcceptedOptions();
        var notifInviteOptions = new AddNotifyCustomInviteAcceptedOptions();
        presenceInterface.AddNotifyJoinGameAccepted(ref notifOptions, null, JoinGamePressed);
        invitesInterface.AddNotifyCustomInviteAccepted(ref notifInviteOptions, null, InviteAccepted);

        initialized = true;
    }



    public static void UpdateTextPresence(string inText)
    {
        if(!initialized)
        {
            Initialize(EOSManager.GetPlatformInterface());
        }

        // The string converts implicitly to Utf8String, the type the SDK options expect.
        Utf8String text = inText;

        PresenceModification preMod;
        var createOptions = new CreatePresenceModificationOptions() { LocalUserId = EOSManager.GetEpicAccountID() };
        presenceInterface.CreatePresenceModification(ref createOptions, out preMod);

        var textOptions = new PresenceModificationSetRawRichTextOptions() { RichText = text };

        preMod.SetRawRichText(ref textOptions);

        // The handle is released right after SetPresence is called; the result arrives later in
        // the SendPresenceUpdate callback.
        SendPresenceUpdate(preMod);
        preMod.Release();
    }

    public static void UpdateJoinPresence(string photonConnectID, int roomType)
    {
        if (!initialized)
        {
            Initialize(EOSManager.GetPlatformInterface());
        }

        // For example, connect ID "abc" with room type 2 gives "abc 2", which JoinGamePressed
        // splits back into "abc" and 2.
        Utf8String text = photonConnectID + " "  + roomType;
       
        PresenceModification preMod;
        var createOptions = new CreatePresenceModificationOptions() { LocalUserId = EOSManager.GetEpicAccountID() };
        presenceInterface.CreatePresenceModification(ref createOptions, out preMod);
      
        var joinOptions = new PresenceModificationSetJoinInfoOptions() { JoinInfo = text };

        preMod.SetJoinInfo(ref joinOptions);

        Debug.Log("Sending the Join settings now");

        SendPresenceUpdate(preMod);
        preMod.Release();
    }
    /// <summary>
    /// Uses the Epic EOS SDK to clear any *active* game activity like hosting or joining a game, and any invite payload.
    /// </summary>
    public static void ClearOnlinePresence()
    {
        Debug.Log("Clear Online Presence");
        PresenceModification preMod;
        var createOptions = new CreatePresenceModificationOptions() { LocalUserId = EOSManager.GetEpicAccountID() };
        presenceInterface.CreatePresenceModification(ref createOptions, out preMod);

        // Deleting the "EOS_JoinInfo" record removes the join info set by UpdateJoinPresence. This
        // method does not call Initialize, so presenceInterface must already be set.
        var records = new PresenceModificationDataRecordId() { Key = "EOS_JoinInfo" };
        PresenceModificationDataRecordId[] toRemove = { records };


        var clearOptions = new PresenceModificationDeleteDataOptions { Records = toRemove };

        preMod.DeleteData(ref clearOptions);

        SendPresenceUpdate(preMod);
        preMod.Release();
        // Blanking the invite payload makes any invite accepted afterwards hit the empty-payload
        // branch in InviteAccepted and be finalized as failed.
        ClearInvitePayload();
    }

    private static void SendPresenceUpdate(PresenceModification pMod)
    {
        var presOptions = new SetPresenceOptions { PresenceModificationHandle = pMod, LocalUserId = EOSManager.GetEpicAccountID() };
        // On success the join info is read back and logged, showing what was actually published.
        presenceInterface.SetPresence(ref presOptions, null, (ref SetPresenceCallbackInfo cbInfo) =>
        {
            if (cbInfo.ResultCode == Result.Success)
            {
                Debug.Log(" Presence Sent! ");
                var joinInfoOptions = new GetJoinInfoOptions()
                {
                    LocalUserId = EOSManager.GetEpicAccountID()
                };

                Utf8String text;
                presenceInterface.GetJoinInfo(ref joinInfoOptions, out text);

                Debug.Log(EOSManager.ConvertUTF8ToString(text));
            }
            else
            {
                Debug.Log(cbInfo.ResultCode);
            }
        });
    }


    private static void JoinGamePressed(ref JoinGameAcceptedCallbackInfo data)
    {
        Debug.Log("We clicked join.");
        Debug.Log(data.JoinInfo);
        // strs[0] is the connect ID and strs[1] the room type; int.Parse throws if the second part
        // is missing or not a number.
        var strs = data.JoinInfo.ToString().Split(' ');
        var roomType = int.Parse(strs[1]);
        Debug.Log(roomType);
        // Game state is reset before the NetworkManager in the scene is found and asked to join.
        GameManager.instance.RestartAllVariables();
        Object.FindObjectOfType<NetworkManager>().JoinEpicGame(strs[0], roomType);
    }

    private static void InviteAccepted(ref OnCustomInviteAcceptedCallbackInfo inviteInfo)
    {
        Debug.Log("Accepted an invite.");
        Debug.Log(inviteInfo.Payload);
        // The local product user finalizes the invite that the target user sent.
        FinalizeInviteOptions options = new FinalizeInviteOptions() 
        { 
            LocalUserId = EOSManager.GetProductUserID(),
            TargetUserId = inviteInfo.TargetUserId,
            CustomInviteId = inviteInfo.CustomInviteId
        };


        
        // An empty payload is what ClearInvitePayload sets, so the invite is finalized with
        // LobbyInviteFailed and no join is attempted.
        if(EOSManager.ConvertUTF8ToString(inviteInfo.Payload) == "")
        {
            options.ProcessingResult = Result.LobbyInviteFailed;
            invitesInterface.FinalizeInvite(ref options);
            return;
        }


        var strs = inviteInfo.Payload.ToString().Split(' ');
        var roomType = int.Parse(strs[1]);
        Debug.Log(roomType);
        GameManager.instance.RestartAllVariables();
        Object.FindObjectOfType<NetworkManager>().JoinEpicGame(strs[0], roomType);
        // Success is reported only after the join call has been made; if parsing throws above,
        // FinalizeInvite is never reached.
        options.ProcessingResult = Result.Success;
        invitesInterface.FinalizeInvite(ref options);

    }

    /// <summary>
    /// Sets the username for the epiceos manager from the local user's display name.
    /// </summary>
    public static void SetUsername()
	{
        // Local and target user are the same Epic account, so this queries the player's own info.
        var userInterface = EOSManager.GetPlatformInterface().GetUserInfoInterface();
        
        var options = new QueryUserInfoOptions() { LocalUserId = EOSManager.GetEpicAccountID(), TargetUserId = EOSManager.GetEpicAccountID() };
        userInterface.QueryUserInfo(ref options, null, (ref QueryUserInfoCallbackInfo callback) => 
        {
            if (callback.ResultCode == Result.Success)
            {
                var copy = new CopyUserInfoOptions() { LocalUserId = EOSManager.GetEpicAccountID(), TargetUserId = EOSManager.GetEpicAccountID() };

                UserInfoData? checkData;
                // The copy is taken inside the success branch because the cached user info exists
                // only after QueryUserInfo completes.
                userInterface.CopyUserInfo(ref copy, out checkData);
                Debug.Log(checkData.Value.DisplayName);
                username = checkData.Value.DisplayName;

            }
        });
    }

    /// <summary>
    /// Queries the Epic Presence of the local user and logs its records.
    /// </summary>
    public static void QueryPresence()
    {
        
        var presOptions = new QueryPresenceOptions { LocalUserId = EOSManager.GetEpicAccountID(), TargetUserId = EOSManager.GetEpicAccountID() };
        presenceInterface.QueryPresence(ref presOptions, null, (ref QueryPresenceCallbackInfo cb) =>
        {
            if(cb.ResultCode == Result.Success)
            {
                var copyOptions = new CopyPresenceOptions() { LocalUserId = EOSManager.GetEpicAccountID(), TargetUserId = EOSManager.GetEpicAccountID() };
                Info? outInfo;

                presenceInterface.CopyPresence(ref copyOptions, out outInfo);

                // Each record's key and value are logged in turn.
                for(int i = 0; i < outInfo.Value.Records.Length; i++)
                {
                    Debug.Log(EOSManager.ConvertUTF8ToString(outInfo.Value.Records[i].Key));
                    Debug.Log(EOSManager.ConvertUTF8ToString(outInfo.Value.Records[i].Value));
                }
            }
        });
    }

    /// <summary>
    /// Sets the data payload for an invite, this will be valid when an invite is accepted, and will be accepted as soon as they are done loading into game
    /// </summary>
    /// <param name="photonConnectID"></param>
    /// <param name="roomType"></param>
    public static void SetInvitePayload(string photonConnectID, int roomType) 
    {
        // Uses the same "connectID roomType" format as UpdateJoinPresence, which InviteAccepted
        // parses on acceptance.
        string text = photonConnectID + " " + roomType;

        var setOptions = new SetCustomInviteOptions()
        {
            LocalUserId = EOSManager.GetProductUserID(),
            Payload = text
        };
        // Invites are keyed by the product user ID from the Connect login, unlike presence, which
        // uses the Epic account ID.
        invitesInterface.SetCustomInvite(ref setOptions);
    }
    
    /// <summary>
    /// Clears the data payload upon disconnection
    /// </summary>
    public static void ClearInvitePayload()
    {
        // An empty payload is the marker that InviteAccepted checks to refuse a join.
        string text = "";

        var setOptions = new SetCustomInviteOptions()
        {
            LocalUserId = EOSManager.GetProductUserID(),
            Payload = text
        };
        invitesInterface.SetCustomInvite(ref setOptions);
    }

    public static bool GetInitialized()
    {
        // EOSManager.UpdateTick checks this to decide whether to call Initialize once all its
        // interfaces are ready.
        return initialized;
    }


    public static string GetUsername()
    {
        // Returns "" until the query started by SetUsername has completed successfully.
        return username;
    }


}

/// <summary>
/// Scriptable Object that holds the settings for the EOS SDK
/// </summary>
[CreateAssetMenu(fileName = "EOSSettings", menuName = "Epic/Settings", order = 1)]
public class EOSSettings : ScriptableObject
{
    /// <summary>
    /// EOSManager.InitializePlatformInterface copies these fields into the SDK initialize and
    /// platform options; ENABLE_DEBUGGING makes EOSManager.Initialize turn on SDK logging.
    /// </summary>
    public string productName;
    public string productVersion;
    public string productId;
    public string sandboxId;
    public string deploymentId;
    public string clientId;
    public string clientSecret;
    public bool ENABLE_DEBUGGING;

    /// <summary>
    /// Passed to the platform as its EncryptionKey option.
    /// </summary>
    public string saveEncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
}
