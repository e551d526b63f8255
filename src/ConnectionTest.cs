/*
 * Connects to Photon on start, persists across scene loads, and on entering the lobby either
 * creates the Beeparty room or joins a random one, while OnGUI displays the detailed connection
 * state.
 */
using UnityEngine;

public class ConnectionTest : MonoBehaviour {

    TextMesh photonTime;

    void Start()
    {
        PhotonNetwork.ConnectUsingSettings("0.0");
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        foreach (RoomInfo rm in PhotonNetwork.GetRoomList())
        {
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName != "Loading")
        {
            if (PhotonNetwork.connectedAndReady)
            {

            }
        }
    }

    void OnJoinedLobby()
    {
        if (PhotonNetwork.countOfRooms == 0)
        {
            PhotonNetwork.CreateRoom("Beeparty");
        } else
        {
            PhotonNetwork.JoinRandomRoom();
        }
    }


    /// <summary>
    /// Covers the case where rooms exist but none could be joined, by creating Beeparty instead.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        PhotonNetwork.CreateRoom("Beeparty");
    }

    void OnJoinedRoom()
    {

    }

    void OnGUI()
    {
        GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());
    }
}
