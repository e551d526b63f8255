using UnityEngine;
using Steamworks;

/// <summary>
/// The Steam lobby that shadows an online room, on the _NetworkManager object. The host opens a
/// friends-only lobby holding the Photon room password and lobby type, so Steam friends can join
/// through an invite or the friends list; players who joined through Photon are sent the lobby id
/// (NetworkManager.InviteToSteamLobby) and enter it too. Does nothing unless Steam is initialized.
/// </summary>
public class NetworkSteam : MonoBehaviour
{
	public static bool overlay = false; //true while the Steam overlay is open

	private const int maxMembers = 4;
	private const string passwordKey = "password";
	private const string lobbyTypeKey = "lobbyType";

	private CSteamID currentLobby = new CSteamID(0);
	private bool creatingLobby = false;
	private bool joinRequested = false; //the lobby being entered was picked in Steam (invite or friends list)
	private bool blockedInputs = false; //the overlay blocked the game's input

	private NetworkManager networkManager;

	private Callback<LobbyCreated_t> lobbyCreated;
	private Callback<LobbyEnter_t> lobbyEntered;
	private Callback<GameLobbyJoinRequested_t> gameLobbyJoinRequested;
	private Callback<GameOverlayActivated_t> gameOverlayActivated;

	void Start()
	{
		networkManager = GetComponent<NetworkManager>();
		if (SteamManager.Initialized)
		{
			lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
			lobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
			gameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
			gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
		}
	}

	/// <summary>
	/// Opens a lobby for the room this player hosts; the room's password and lobby type are put
	/// on it once Steam reports it created.
	/// </summary>
	public void CreateSteamRoom()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		LeaveSteamRoom();
		creatingLobby = true;
		SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, maxMembers);
	}

	public void JoinSteamRoom(CSteamID lobbyID)
	{
		if (!SteamManager.Initialized || lobbyID.m_SteamID == 0 || lobbyID.m_SteamID == currentLobby.m_SteamID)
		{
			return;
		}
		LeaveSteamRoom();
		SteamMatchmaking.JoinLobby(lobbyID);
	}

	public void LeaveSteamRoom()
	{
		if (SteamManager.Initialized && currentLobby.m_SteamID != 0)
		{
			SteamMatchmaking.LeaveLobby(currentLobby);
		}
		currentLobby = new CSteamID(0);
		creatingLobby = false;
		joinRequested = false;
	}

	/// <summary>
	/// The current lobby's id (0 when in none); its decimal text is what InviteToSteamLobby
	/// parses.
	/// </summary>
	public CSteamID GetSteamID()
	{
		return currentLobby;
	}

	private void OnLobbyCreated(LobbyCreated_t result)
	{
		if (!creatingLobby)
		{
			return;
		}
		creatingLobby = false;
		if (result.m_eResult != EResult.k_EResultOK)
		{
			Debug.Log("Steam lobby could not be created: " + result.m_eResult);
			return;
		}
		currentLobby = new CSteamID(result.m_ulSteamIDLobby);
		if (networkManager)
		{
			SteamMatchmaking.SetLobbyData(currentLobby, passwordKey, networkManager.getPassword());
			SteamMatchmaking.SetLobbyData(currentLobby, lobbyTypeKey, networkManager.myLobbyType.ToString());
		}
	}

	private void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t request)
	{
		Debug.Log("Steam lobby join requested");
		CSteamID lobbyID = request.m_steamIDLobby;
		if (lobbyID.m_SteamID == 0 || lobbyID.m_SteamID == currentLobby.m_SteamID)
		{
			return;
		}
		LeaveSteamRoom();
		joinRequested = true;
		SteamMatchmaking.JoinLobby(lobbyID);
	}

	/// <summary>
	/// Entering a lobby picked in Steam joins the Photon room its host set on it. Entering the
	/// lobby of a room already joined through Photon only records it.
	/// </summary>
	private void OnLobbyEntered(LobbyEnter_t entered)
	{
		currentLobby = new CSteamID(entered.m_ulSteamIDLobby);
		if (!joinRequested)
		{
			return;
		}
		joinRequested = false;
		string password = SteamMatchmaking.GetLobbyData(currentLobby, passwordKey);
		int lobbyType;
		if (!int.TryParse(SteamMatchmaking.GetLobbyData(currentLobby, lobbyTypeKey), out lobbyType))
		{
			Debug.Log("Steam lobby holds no game to join");
			LeaveSteamRoom();
			return;
		}
		if (networkManager)
		{
			GameManager.instance.RestartAllVariables();
			NetworkManager.joinedThroughSteam = true;
			networkManager.JoinSteamGame(password, lobbyType);
		}
	}

	private void OnGameOverlayActivated(GameOverlayActivated_t overlayState)
	{
		overlay = overlayState.m_bActive != 0;
		// Game input is blocked while the overlay is open (CostumesManager keeps the block until
		// it closes), and the block set here is lifted again when it closes.
		if (overlay && !CustomInput.blockInputs)
		{
			CustomInput.blockInputs = true;
			blockedInputs = true;
		}
		else if (!overlay && blockedInputs)
		{
			CustomInput.blockInputs = false;
			blockedInputs = false;
		}
	}
}
