// PUN classic stand-in (not Photon): the in-process server's hooks for the host and tests (not PUN API),
// and the delivery of PUN's callbacks by name on the next frame (offline mode's at once, as PUN sends them).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public sealed record SentRpc(PhotonView View, string Name, PhotonTargets Targets, object[] Args);

public static class PhotonServer
{
    // Every RPC sent, whatever its targets (Others reach nobody here, so this is where they show).
    public static readonly List<SentRpc> SentRpcs = new List<SentRpc>();

    static readonly List<KeyValuePair<string, object[]>> pending = new List<KeyValuePair<string, object[]>>();
    static Dispatcher dispatcher;

    // Runs as the client joins a lobby, given its name: where a test adds the rooms other clients made in it.
    public static Action<string> LobbyJoined;

    internal static void ResetState()
    {
        LobbyJoined = null;
        SentRpcs.Clear();
        pending.Clear();
        dispatcher = null;
    }

    // The server's rooms, our own included.
    public static Room[] Rooms => PhotonNetwork.rooms.ToArray();

    // A room as if another client had created it: playerCount remote players, the first one (its creator) master.
    public static Room AddRoom(string name, Hashtable customProperties = null, bool open = true, bool visible = true,
        int maxPlayers = 0, int playerCount = 1, string lobby = "")
    {
        if (PhotonNetwork.rooms.Any(r => r.name == name)) throw new ArgumentException("a room named " + name + " exists");
        var room = new Room(name, customProperties, open, visible, maxPlayers, lobby ?? "");
        for (int i = 0; i < playerCount; i++) room.players.Add(new PhotonPlayer(room.nextActor++));
        if (playerCount > 0) room.masterId = room.players[0].ID;
        PhotonNetwork.rooms.Add(room);
        PhotonNetwork.RoomListChanged();
        return room;
    }

    // Another client joins the room we are in (src implements no OnPhotonPlayerConnected, so none is sent).
    public static PhotonPlayer AddRemotePlayer()
    {
        var room = PhotonNetwork.room ?? throw new InvalidOperationException("not in a room");
        var player = new PhotonPlayer(room.nextActor++);
        room.players.Add(player);
        return player;
    }

    // A remote client leaves the room we are in; if it was master, the lowest remaining ID takes over (OnMasterClientSwitched).
    public static void RemoveRemotePlayer(PhotonPlayer player)
    {
        var room = PhotonNetwork.room ?? throw new InvalidOperationException("not in a room");
        if (player == PhotonNetwork.player || !room.players.Remove(player)) throw new ArgumentException("not a remote player in this room");
        if (room.masterId != player.ID) return;
        room.masterId = room.players.Min(p => p.ID);
        Send("OnMasterClientSwitched", room.master);
    }

    // Online: the connection drops (OnConnectionFail, OnDisconnectedFromPhoton). Otherwise the next
    // ConnectUsingSettings fails (OnFailedToConnectToPhoton, OnDisconnectedFromPhoton).
    public static void FailConnection(DisconnectCause cause)
    {
        if (!PhotonNetwork.connected || PhotonNetwork.offlineMode) { PhotonNetwork.failNextConnect = cause; return; }
        PhotonNetwork.Drop();
        Send("OnConnectionFail", cause);
        Send("OnDisconnectedFromPhoton");
    }

    // One serialization pass: OnPhotonSerializeView on writer's GameObject with a writing stream, then on
    // reader's (default: the same view, as a remote copy would) with a reading stream over those values.
    public static object[] Serialize(PhotonView writer, PhotonView reader = null)
    {
        var values = new List<object>();
        CallSerialize(writer, new PhotonStream(true, values));
        CallSerialize(reader ?? writer, new PhotonStream(false, values));
        return values.ToArray();
    }

    static void CallSerialize(PhotonView view, PhotonStream stream)
    {
        foreach (var behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            var method = behaviour == null ? null : PhotonNetwork.FindMethod(behaviour.GetType(), "OnPhotonSerializeView", m => m.GetParameters().Length == 2);
            if (method != null) PhotonNetwork.Invoke(method, behaviour, new object[] { stream, new PhotonMessageInfo() });
        }
    }

    // Queues a PUN callback; the dispatcher delivers it on its next Update.
    internal static void Send(string callback, params object[] args)
    {
        pending.Add(new KeyValuePair<string, object[]>(callback, args));
        if (dispatcher == null)
        {
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            dispatcher = go.AddComponent<Dispatcher>();
        }
    }

    // Delivers what was queued before this call, in order, to every live, active, enabled MonoBehaviour that has
    // a method of that name (any access level, with or without the parameter). Callbacks they queue go next time.
    internal static void Dispatch()
    {
        var batch = pending.ToArray();
        pending.Clear();
        Deliver(batch);
    }

    // Offline mode answers at once, as PUN does.
    internal static void SendNow(string callback, params object[] args) => Deliver(new KeyValuePair<string, object[]>(callback, args));

    static void Deliver(params KeyValuePair<string, object[]>[] batch)
    {
        foreach (var message in batch)
        {
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
            {
                if (behaviour == null || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy) continue;
                var method = PhotonNetwork.FindMethod(behaviour.GetType(), message.Key, m => m.GetParameters().Length == message.Value.Length)
                    ?? PhotonNetwork.FindMethod(behaviour.GetType(), message.Key, m => m.GetParameters().Length <= 1);
                if (method == null) continue;
                int count = method.GetParameters().Length;
                try { method.Invoke(behaviour, count == 0 ? null : new[] { message.Value.Length > 0 ? message.Value[0] : null }); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    sealed class Dispatcher : UnityEngine.MonoBehaviour
    {
        void Update() => Dispatch();
    }
}
