// PUN classic stand-in (not Photon): PhotonNetwork with its offline mode and an in-process game server (no sockets).
// State changes at once; the callbacks PUN sends by name go out on the next frame (see PhotonServer.Dispatch).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    static PhotonNetwork() { Engine.Resetting += ResetState; }

    static bool offline, online;
    static string lobbyName;                       // the lobby we are in, or null
    static Room current;                           // the room we are in, or null
    internal static readonly List<Room> rooms = new List<Room>();   // the server's rooms
    static readonly PhotonPlayer local = new PhotonPlayer(-1);
    static int lastViewId;
    internal static DisconnectCause? failNextConnect;

    internal static void ResetState()
    {
        offline = online = false;
        autoJoinLobby = true;
        lobbyName = null;
        current = null;
        rooms.Clear();
        local.ID = -1;
        lastViewId = 0;
        failNextConnect = null;
        PhotonServer.ResetState();
    }

    public static bool autoJoinLobby { get; set; } = true;
    public static bool connected => offline || online;
    /// <summary>
    /// Always equal to connected here, because state changes at once; in PUN, connectedAndReady is
    /// false while an operation such as joining is still under way.
    /// </summary>
    public static bool connectedAndReady => connected;
    public static ClientState connectionStateDetailed =>
        !connected ? ClientState.Disconnected : current != null ? ClientState.Joined : lobbyName != null ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
    public static bool isMasterClient => offline || (current != null && current.masterId == local.ID);
    public static Room room => current;
    public static PhotonPlayer player => local;
    public static PhotonPlayer masterClient => current != null ? current.master : offline ? local : null;
    public static PhotonPlayer[] playerList => current != null ? current.players.ToArray() : new[] { local };
    /// <summary>
    /// This is local unscaled game time. In online mode, PUN's time is the synchronized server time
    /// that all clients share.
    /// </summary>
    public static double time => Time.unscaledTime;

    // Turning it on connects at once (OnConnectedToMaster); turning it off leaves the offline room, silently.
    public static bool offlineMode
    {
        get => offline;
        set
        {
            if (value == offline) return;
            if (value && online) { Debug.LogError("Can't start offline mode while connected"); return; }
            offline = value;
            LeaveCurrentRoom();
            if (value) PhotonServer.SendNow("OnConnectedToMaster");
        }
    }

    public static int countOfRooms => online ? rooms.Count(r => r.open && r.visible) : 0;

    public static RoomInfo[] GetRoomList() =>
        online && lobbyName != null && current == null ? rooms.Where(r => r.open && r.visible && r.lobby == lobbyName).ToArray<RoomInfo>() : new RoomInfo[0];

    /// <summary>
    /// The gameVersion is ignored, so every client sees one shared set of rooms; PUN keeps clients
    /// with different game versions apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline) { Debug.Log("ConnectUsingSettings() disabled the offline mode"); offlineMode = false; }
        if (online) { Debug.LogError("ConnectUsingSettings: already connected"); return false; }
        if (failNextConnect.HasValue)
        {
            PhotonServer.Send("OnFailedToConnectToPhoton", failNextConnect.Value);
            PhotonServer.Send("OnDisconnectedFromPhoton");
            failNextConnect = null;
            return true;
        }
        online = true;
        PhotonServer.Send("OnConnectedToMaster");
        if (autoJoinLobby) EnterLobby("");
        return true;
    }

    public static void Disconnect()
    {
        if (!connected) return;
        Drop();
        PhotonServer.Send("OnDisconnectedFromPhoton");
    }

    internal static void Drop()
    {
        LeaveCurrentRoom();
        offline = online = false;
        lobbyName = null;
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!online || current != null) { Debug.LogError("JoinLobby: not connected to the master server"); return false; }
        EnterLobby(typedLobby == null ? "" : typedLobby.Name);
        return true;
    }

    static void EnterLobby(string name)
    {
        lobbyName = name;
        PhotonServer.LobbyJoined?.Invoke(name);
        PhotonServer.Send("OnJoinedLobby");
        PhotonServer.Send("OnReceivedRoomListUpdate");
    }

    internal static void RoomListChanged()
    {
        if (online && lobbyName != null && current == null) PhotonServer.Send("OnReceivedRoomListUpdate");
    }

    public static bool CreateRoom(string roomName) => CreateRoom(roomName, null, null);

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        roomOptions = roomOptions ?? new RoomOptions();
        if (offline) return EnterOfflineRoom(roomName, roomOptions.customRoomProperties);
        if (!CanEnterRoom("CreateRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
        if (rooms.Any(r => r.name == roomName))
        {
            Failed("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exists");
            return true;
        }
        var created = new Room(roomName, roomOptions.customRoomProperties, roomOptions.isOpen, roomOptions.isVisible, roomOptions.maxPlayers,
            typedLobby != null ? typedLobby.Name : lobbyName ?? "");
        rooms.Add(created);
        Enter(created);
        PhotonServer.Send("OnCreatedRoom");
        PhotonServer.Send("OnJoinedRoom");
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (offline) return EnterOfflineRoom(roomName, null);
        if (!CanEnterRoom("JoinRoom")) return false;
        var found = rooms.FirstOrDefault(r => r.name == roomName);
        if (found == null || !found.open || found.full)
        {
            // Closed and full rooms both fail with 32765 here, while PUN's server gives a closed
            // room its own error code.
            Failed("OnPhotonJoinRoomFailed", (short)(found == null ? 32758 : 32765), found == null ? "Game does not exist" : "Game closed or full");
            return true;
        }
        Enter(found);
        PhotonServer.Send("OnJoinedRoom");
        return true;
    }

    public static bool JoinRandomRoom() => JoinRandomRoom(null, 0);

    // Joins the first open, visible, not full room of our lobby whose properties hold every expected value.
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (offline) return EnterOfflineRoom("offline room", null);
        if (!CanEnterRoom("JoinRandomRoom")) return false;
        var found = rooms.FirstOrDefault(r => r.open && r.visible && !r.full && r.lobby == (lobbyName ?? "")
            && (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers)
            && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(e => Equals(r.customProperties[e.Key], e.Value))));
        if (found == null)
        {
            Failed("OnPhotonRandomJoinFailed", 32760, "No match found");
            return true;
        }
        Enter(found);
        PhotonServer.Send("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive)
    {
        // becomeInactive is ignored, so the player always leaves for good; PUN can keep an
        // inactive player in the room when the room's settings allow it.
        if (current == null) { Debug.LogError("LeaveRoom: not in a room"); return false; }
        LeaveCurrentRoom();
        PhotonServer.Send("OnLeftRoom");
        if (online)
        {
            PhotonServer.Send("OnConnectedToMaster");
            if (autoJoinLobby) EnterLobby("");
        }
        return true;
    }

    // PUN passes these failures their code and message as one object[].
    static void Failed(string callback, short code, string message) => PhotonServer.Send(callback, (object)new object[] { code, message });

    static bool CanEnterRoom(string operation)
    {
        if (online && current == null) return true;
        Debug.LogError(operation + ": " + (online ? "already in a room" : "not connected"));
        return false;
    }

    static bool EnterOfflineRoom(string roomName, Hashtable properties)
    {
        if (current != null) { Debug.LogError("Offline mode: already in a room"); return false; }
        Enter(new Room(roomName, properties, true, true, 0, null));
        PhotonServer.SendNow("OnCreatedRoom");
        PhotonServer.SendNow("OnJoinedRoom");
        return true;
    }

    static void Enter(Room target)
    {
        local.ID = target.nextActor++;
        target.players.Add(local);
        if (target.players.Count == 1) target.masterId = local.ID;
        current = target;
        lobbyName = null;
    }

    // The local player leaves; the room stays on the server while others are in it, with a new master if needed.
    static void LeaveCurrentRoom()
    {
        if (current == null) return;
        current.players.Remove(local);
        if (current.players.Count == 0) rooms.Remove(current);
        else if (current.masterId == local.ID) current.masterId = current.players.Min(p => p.ID);
        current = null;
        local.ID = -1;
    }

    // Clones the object registered under Resources/prefabName; its views get fresh viewIDs, the local owner and the data.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (current == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". The client should be in a room."); return null; }
        // The group argument is ignored here, while PUN sends the instantiation in that interest
        // group.
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". It was not found in Resources."); return null; }
        // The prefab's views carry the values while it is cloned, so the clone's Awake already sees them.
        var prefabViews = prefab.GetComponentsInChildren<PhotonView>();
        var saved = prefabViews.Select(v => (v.viewID, v.ownerId, v.instantiationData)).ToArray();
        var ids = prefabViews.Select(v => ++lastViewId + Math.Max(1, local.ID) * 1000).ToArray();
        for (int i = 0; i < prefabViews.Length; i++) SetView(prefabViews[i], ids[i], data);
        GameObject clone;
        try { clone = UnityEngine.Object.Instantiate(prefab, position, rotation); }
        finally
        {
            for (int i = 0; i < prefabViews.Length; i++)
                (prefabViews[i].viewID, prefabViews[i].ownerId, prefabViews[i].instantiationData) = saved[i];
        }
        var views = clone.GetComponentsInChildren<PhotonView>();
        for (int i = 0; i < views.Length; i++) SetView(views[i], i < ids.Length ? ids[i] : ++lastViewId + Math.Max(1, local.ID) * 1000, data);
        return clone;
    }

    static void SetView(PhotonView view, int id, object[] data)
    {
        view.viewID = id;
        view.ownerId = local.ID;
        view.instantiationData = data;
    }

    // Runs the [PunRPC] method of that name on every component of the view's GameObject that has one.
    internal static void ExecuteRpc(PhotonView view, string methodName, object[] args)
    {
        bool found = false;
        foreach (var behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null) continue;
            // Methods match on name, the [PunRPC] attribute and argument count, with loose
            // conversion of values, whereas PUN also checks each argument's type against its
            // parameter.
            var method = FindMethod(behaviour.GetType(), methodName, m => m.IsDefined(typeof(PunRPC), true) && Fits(m, args.Length));
            if (method == null) continue;
            found = true;
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < values.Length; i++)
                values[i] = i < args.Length ? ConvertArg(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            Invoke(method, behaviour, values);
        }
        if (!found) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with [PunRPC] taking " + args.Length + " arguments");
    }

    static bool Fits(MethodInfo method, int argCount)
    {
        var parameters = method.GetParameters();
        return argCount <= parameters.Length && parameters.Skip(argCount).All(p => p.HasDefaultValue);
    }

    static object ConvertArg(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value)) return value;
        if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        return value;
    }

    // Most derived first, any access level.
    internal static MethodInfo FindMethod(Type type, string name, Func<MethodInfo, bool> accept)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            var method = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && accept(m));
            if (method != null) return method;
        }
        return null;
    }

    // Invokes as a direct call would: the method's own exception comes out unwrapped.
    internal static void Invoke(MethodInfo method, object target, object[] args)
    {
        try { method.Invoke(target, args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }
}
