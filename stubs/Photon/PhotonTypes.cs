// PUN classic stand-in (not Photon): players, rooms, views, RPCs and streams, as src uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        // The PhotonView on this GameObject.
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All = 0, Others = 1, MasterClient = 2, AllBuffered = 3, OthersBuffered = 4 }

public enum DisconnectCause { DisconnectByClientTimeout = 1040, AuthenticationTicketExpired = 32753 }

public enum LobbyType : byte { Default = 0 }

public enum ClientState { Disconnected, ConnectedToMaster, JoinedLobby, Joined }

public class TypedLobby
{
    internal readonly string Name;
    public TypedLobby(string name, LobbyType type) { Name = name ?? ""; }
}

public class RoomOptions
{
    public bool isVisible { get; set; } = true;
    public bool isOpen { get; set; } = true;
    public byte maxPlayers { get; set; }
    public Hashtable customRoomProperties { get; set; }
    public string[] customRoomPropertiesForLobby { get; set; }
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    internal PhotonPlayer(int id) { ID = id; }
    public override string ToString() => "#" + ID;
}

public class RoomInfo
{
    public string name { get; }
    public Hashtable customProperties { get; } = new Hashtable();
    internal RoomInfo(string name) { this.name = name; }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly bool visible;
    internal readonly int maxPlayers;  // 0: no limit
    internal readonly string lobby;    // null: the offline room, on no server
    internal int masterId, nextActor = 1;

    internal Room(string name, Hashtable properties, bool open, bool visible, int maxPlayers, string lobby) : base(name)
    {
        ExitGames.Client.Photon.Extensions.Merge(customProperties, properties);
        this.open = open; this.visible = visible; this.maxPlayers = maxPlayers; this.lobby = lobby;
    }

    public bool open { get; set; }
    public int playerCount => players.Count;
    internal bool full => maxPlayers > 0 && players.Count >= maxPlayers;
    internal PhotonPlayer master => players.FirstOrDefault(p => p.ID == masterId);

    // Merges the given properties (a null value removes its key); with expectedValues, only when they all still hold.
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        if (expectedValues != null && expectedValues.Any(e => !Equals(customProperties[e.Key], e.Value))) return;
        foreach (var entry in propertiesToSet.ToList())
        {
            if (entry.Value == null) customProperties.Remove(entry.Key);
            else customProperties[entry.Key] = entry.Value;
        }
    }
}

public struct PhotonMessageInfo { }

// Carries what OnPhotonSerializeView writes (SendNext) to what a remote copy reads (ReceiveNext).
public class PhotonStream
{
    readonly List<object> data;
    int readIndex;
    internal PhotonStream(bool writing, List<object> data) { isWriting = writing; this.data = data; }

    public bool isWriting { get; }
    public void SendNext(object obj) => data.Add(obj);
    public object ReceiveNext()
    {
        if (readIndex < data.Count) return data[readIndex++];
        Debug.LogError("PhotonStream: reading more values than were sent");
        return null;
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    // Public fields, so that cloning a prefab carries them (as PUN serializes them).
    public int viewID;
    public int ownerId;           // 0: a scene view, owned by the master client
    public object[] instantiationData;

    // Ours when the local player owns it, or when we are master and its owner is not in the room (scene views, offline).
    public bool isMine =>
        (ownerId != 0 && ownerId == PhotonNetwork.player.ID)
        || (PhotonNetwork.isMasterClient && (PhotonNetwork.room == null || PhotonNetwork.room.players.All(p => p.ID != ownerId)));

    public void TransferOwnership(int newOwnerId) => ownerId = newOwnerId;

    public static PhotonView Get(Component component) => component == null ? null : component.GetComponent<PhotonView>();
    public static PhotonView Get(GameObject gameObj) => gameObj == null ? null : gameObj.GetComponent<PhotonView>();

    // Every call is recorded in PhotonServer.SentRpcs; targets that include this client run the [PunRPC] method at once.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.offlineMode && PhotonNetwork.room == null)
        {
            Debug.LogError("RPC " + methodName + " not sent: the client is not in a room");
            return;
        }
        parameters = parameters ?? new object[0];
        PhotonServer.SentRpcs.Add(new SentRpc(this, methodName, target, parameters));
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient))
            PhotonNetwork.ExecuteRpc(this, methodName, parameters);
    }
}
