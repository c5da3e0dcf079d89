/*
 * Connects Steam matchmaking to Mirror's NetworkManager on the same GameObject. Start registers
 * the Steam callbacks. Hosting creates a public lobby sized to maxConnections; once Steam confirms
 * it, the Mirror host starts and the host's Steam ID, a display name and the host name are written
 * into lobby data. Joining, from the UI or a Steam invite, enters the lobby, and on entry non-host
 * peers read the stored host address and start a Mirror client. Listing fills lobbyIDs from a
 * lobby list request, asks Steam for each lobby's data and forwards every data update to the
 * MainMenue on the "Manager"-tagged object.
 */
using System.Collections.Generic;
using Mirror;
using Steamworks;
using UnityEngine;

public class SteamLobby : MonoBehaviour
{
    /// <summary>
    /// Set in Start only while empty, so a second SteamLobby leaves it pointing at the first.
    /// </summary>
    public static SteamLobby Instance;

    //Callbacks
    protected Callback<LobbyCreated_t> LobbyCreated;
    protected Callback<GameLobbyJoinRequested_t> JoinRequest;
    protected Callback<LobbyEnter_t> LobbyEntered;

    //Varaiblen
    [HideInInspector] public ulong CurrentLobbyID;
    /// <summary>
    /// Its value is the host's Steam ID as text, which clients use as Mirror's networkAddress.
    /// </summary>
    private const string HostAdressKey = "HostAddress"; //the key to access lobby data
    private NetworkManager manager;

    #region Join
    public List<CSteamID> lobbyIDs = new List<CSteamID>();
    protected Callback<LobbyMatchList_t> LobbyList; //all lobby's on the server
    protected Callback<LobbyDataUpdate_t> LobbyDataUpdated; //allow acces to lobby data
    #endregion

    void Start()
    {
        if (Instance == null)
            Instance = this;

        manager = GetComponent<NetworkManager>();
        // Each Callback is kept in a field so it stays referenced; an unreferenced Callback can be
        // collected and stop firing.
        LobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated); //inedtify callback (Callback / delegate / delegat must be the same with alle functions that use it!)
        JoinRequest = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequest);
        LobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
        LobbyList = Callback<LobbyMatchList_t>.Create(OnGetLobbyList);
        LobbyDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnGetLobbyData);
    }

    #region HOST
    public void HostLobby()
    {
        // Asynchronous; the outcome arrives in OnLobbyCreated.
        SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, manager.maxConnections);
    }

    private void OnLobbyCreated(LobbyCreated_t _callback)
    {
        //make sure the lobby created
        if (_callback.m_eResult != EResult.k_EResultOK)
            return;
        Debug.Log("Lobby Created");
        //if we created the lobby we are the host
        manager.StartHost();
        // The lobby ID comes from the callback, so the data is written to the lobby Steam just
        // confirmed.
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), HostAdressKey, SteamUser.GetSteamID().ToString());
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "name", SteamFriends.GetPersonaName() + "'s Lobby");
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "hostName", SteamFriends.GetPersonaName());
    }
    #endregion

    #region JOIN
    private void OnJoinRequest(GameLobbyJoinRequested_t _callback)
    {
        Debug.Log("Request to join Lobby");
        JoinLobby(_callback.m_steamIDLobby);
    }

    private void OnLobbyEntered(LobbyEnter_t _callback)
    {
        //Everyone
        CurrentLobbyID = _callback.m_ulSteamIDLobby;

        //clients
        if (NetworkServer.active)
            return;

        manager.networkAddress = SteamMatchmaking.GetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), HostAdressKey);
        manager.StartClient();
    }

    //call this method from the UI
    public void JoinLobby(CSteamID lobbyID) //update ui
    {
        // Relies on a "Manager"-tagged object carrying MainMenue to show the loading screen before
        // the join request goes out.
        GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().JoinLobby();
        SteamMatchmaking.JoinLobby(lobbyID);
    }

    public void GetLobbiesList()
    {
        // Emptied before each request so IDs from an earlier listing are not handled twice.
        if (lobbyIDs.Count > 0)
            lobbyIDs.Clear();

        SteamMatchmaking.AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault);
        SteamMatchmaking.RequestLobbyList();
    }

    private void OnGetLobbyList(LobbyMatchList_t result)
    {
        //clean up ui
        GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().DestroyLobbies();

        // GetLobbyByIndex reads from the latest list result, so that result's count bounds the
        // indices.
        for (int i = 0; i < result.m_nLobbiesMatching; i++) {
            CSteamID lobbyID = SteamMatchmaking.GetLobbyByIndex(i);
            lobbyIDs.Add(lobbyID);
            SteamMatchmaking.RequestLobbyData(lobbyID);
        }
    }

    private void OnGetLobbyData(LobbyDataUpdate_t result)
    {
        // Updates are ignored when the tagged object has no MainMenue component.
        if (GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>() == null)
            return;

        GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().DisplayLobbies(lobbyIDs, result);
    }


    #endregion
}
