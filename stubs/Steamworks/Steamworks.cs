// Stand-in for Steamworks.NET, a sign-in and matchmaking service: one in-process Steam with the
// signed-in user, a friends list and the open lobbies with their data. Requests answer at once
// through the registered Callback<T> handlers, in Steam's order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() => m_SteamID.ToString();
    }

    public enum EResult { k_EResultOK = 1 }
    public enum ELobbyType { k_ELobbyTypePublic = 2 }
    public enum ELobbyDistanceFilter { k_ELobbyDistanceFilterDefault = 1 }
    public enum EFriendFlags { k_EFriendFlagAll = 0xFFFF }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }
    public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
    public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; }

    public class Callback<T>
    {
        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly Action<T> func;
        Callback(Action<T> _func) => func = _func;

        static Callback() => UnityEngine.World.reset += registered.Clear;

        public static Callback<T> Create(Action<T> func)
        {
            Callback<T> c = new Callback<T>(func);
            registered.Add(c);
            return c;
        }

        // Steam meldet ein Ereignis allen registrierten Handlern (auch die Einladung eines Freundes)
        public static void Post(T value) { foreach (Callback<T> c in registered.ToList()) c.func(value); }
    }

    public class Lobby
    {
        public CSteamID id;
        public int maxMembers;
        public readonly Dictionary<string, string> data = new Dictionary<string, string>();
    }

    public static class SteamUser
    {
        public static CSteamID user = new CSteamID(76561190000000001);
        public static CSteamID GetSteamID() => user;
    }

    public static class SteamFriends
    {
        public static string personaName = "Quizmaster";
        public static readonly List<(CSteamID id, string name)> friends = new List<(CSteamID, string)>();

        static SteamFriends() => UnityEngine.World.reset += friends.Clear;

        public static string GetPersonaName() => personaName;
        public static int GetFriendCount(EFriendFlags iFriendFlags) => friends.Count;
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) => friends[iFriend].id;
        public static string GetFriendPersonaName(CSteamID steamIDFriend) => friends.FirstOrDefault(f => f.id.m_SteamID == steamIDFriend.m_SteamID).name ?? "";
    }

    public static class SteamMatchmaking
    {
        public static readonly List<Lobby> lobbies = new List<Lobby>();
        static List<Lobby> matches = new List<Lobby>();
        static ulong nextLobby = 109775240000000001;

        static SteamMatchmaking() => UnityEngine.World.reset += lobbies.Clear;

        static Lobby Find(CSteamID id) => lobbies.FirstOrDefault(l => l.id.m_SteamID == id.m_SteamID);

        public static Lobby AddLobby(int maxMembers)
        {
            Lobby lobby = new Lobby { id = new CSteamID(nextLobby++), maxMembers = maxMembers };
            lobbies.Add(lobby);
            return lobby;
        }

        public static void CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            Lobby lobby = AddLobby(cMaxMembers);
            Callback<LobbyCreated_t>.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.id.m_SteamID });
            Callback<LobbyEnter_t>.Post(new LobbyEnter_t { m_ulSteamIDLobby = lobby.id.m_SteamID });
        }

        public static void JoinLobby(CSteamID steamIDLobby)
        {
            if (Find(steamIDLobby) != null) Callback<LobbyEnter_t>.Post(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            Lobby lobby = Find(steamIDLobby);
            if (lobby != null) lobby.data[pchKey] = pchValue;
            return lobby != null;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) => Find(steamIDLobby)?.data.GetValueOrDefault(pchKey) ?? "";

        /// <summary>
        /// The filter is ignored here: RequestLobbyList lists every lobby created in this process,
        /// whatever its distance, unlike Steam.
        /// </summary>
        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter) { }

        public static void RequestLobbyList()
        {
            matches = lobbies.ToList();
            Callback<LobbyMatchList_t>.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)matches.Count });
        }

        public static CSteamID GetLobbyByIndex(int iLobby) => matches[iLobby].id;

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            Callback<LobbyDataUpdate_t>.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
            return true;
        }
    }
}
