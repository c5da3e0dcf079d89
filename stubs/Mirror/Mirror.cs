// Stand-in for Mirror networking: several peers (the host and its players) in one process.
// Mirror's build-time rewriting of [Command], [ClientRpc] and [TargetRpc] methods is done at
// run time by Harmony prefixes that route each call to the behaviours of the right peers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    /// <summary>
    /// requiresAuthority is never read: Route runs every command on the host, whereas Mirror
    /// refuses a command marked requiresAuthority from a client without authority over the object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)] public sealed class CommandAttribute : Attribute { public bool requiresAuthority = true; }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class TargetRpcAttribute : Attribute { }

    public class NetworkConnection
    {
        internal Peer peer;
    }

    public class NetworkConnectionToClient : NetworkConnection { }

    // Ein Rechner im Prozess: der Host (Server und erster Client) oder ein Client
    internal class Peer
    {
        internal static Peer current = new Peer();
        internal static Peer host;
        internal static readonly List<Peer> all = new List<Peer>();
        internal readonly NetworkConnectionToClient connection = new NetworkConnectionToClient();
        internal Peer() => connection.peer = this;

        static Peer()
        {
            SceneManager.severalPeers = () => all.Count > 1;
            World.reset += () => { all.Clear(); host = null; current = new Peer(); NetworkServer.active = false; NetworkBehaviour.live.Clear(); };
        }
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        public int maxConnections = 16;
        public string networkAddress = "localhost";
        const int onlineScene = 1;

        void Awake() => DontDestroyOnLoad(gameObject);

        public void StartHost()
        {
            NetworkServer.active = true;
            Peer.host = Peer.current = new Peer();
            Peer.all.Add(Peer.host);
            SceneManager.LoadScene(onlineScene);
        }

        // Neben einem Host baut der neue Client seine eigene Kopie der Online-Szene
        public void StartClient()
        {
            Peer old = Peer.current;
            Peer.current = new Peer();
            Peer.all.Add(Peer.current);
            if (Peer.host == null)
            {
                SceneManager.LoadScene(onlineScene);
                return;
            }
            SceneManager.requests.Add(onlineScene);
            SceneManager.builders[onlineScene]();
            Peer.current = old;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal static readonly List<NetworkBehaviour> live = new List<NetworkBehaviour>();
        internal readonly Peer peer = Peer.current;

        public bool isServer => peer == Peer.host && NetworkServer.active;

        static NetworkBehaviour()
        {
            Harmony harmony = new Harmony("stubs.mirror");
            HarmonyMethod prefix = new HarmonyMethod(typeof(NetworkBehaviour).GetMethod(nameof(Route), BindingFlags.Static | BindingFlags.NonPublic));
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "Stubs")))
                foreach (Type t in a.GetTypes().Where(t => t.IsSubclassOf(typeof(NetworkBehaviour))))
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.IsDefined(typeof(CommandAttribute)) || m.IsDefined(typeof(ClientRpcAttribute)) || m.IsDefined(typeof(TargetRpcAttribute)))
                            harmony.Patch(m, prefix);
        }

        protected NetworkBehaviour() => live.Add(this);

        static MethodBase passing;
        static NetworkBehaviour passingTarget;

        // Prefix: der weitergeleitete Aufruf laeuft durch, jeder andere wird zu den Peers geleitet
        static bool Route(NetworkBehaviour __instance, MethodBase __originalMethod, object[] __args)
        {
            if (passing == __originalMethod && passingTarget == __instance)
            {
                passing = null;
                return true;
            }
            if (__originalMethod.IsDefined(typeof(CommandAttribute)))
            {
                object[] args = (object[])__args.Clone();
                ParameterInfo[] ps = __originalMethod.GetParameters();
                for (int i = 0; i < ps.Length; i++)
                    if (ps[i].ParameterType == typeof(NetworkConnectionToClient)) args[i] = __instance.peer.connection;
                if (NetworkServer.active) Run(Peer.host, __instance, __originalMethod, args);
            }
            else if (__originalMethod.IsDefined(typeof(TargetRpcAttribute)))
                Run(((NetworkConnection)__args[0]).peer, __instance, __originalMethod, __args);
            else if (__instance.isServer)
                foreach (Peer p in Peer.all.ToList()) Run(p, __instance, __originalMethod, __args);
            return false;
        }

        static void Run(Peer p, NetworkBehaviour from, MethodBase method, object[] args)
        {
            // The target is the first live behaviour of the same type on that peer. With several
            // instances of one type, every call reaches the first one, unlike Mirror, which routes
            // to the same networked object on each peer.
            NetworkBehaviour target = live.FirstOrDefault(b => b.peer == p && b.GetType() == from.GetType() && !b.destroyed);
            if (target == null) return;
            // Argumente wie ueber das Netz kopiert
            object[] copy = args.Select(a => a is Array arr ? arr.Clone() : a).ToArray();
            Peer old = Peer.current;
            Peer.current = p;
            passing = method;
            passingTarget = target;
            try { method.Invoke(target, copy); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
            finally { Peer.current = old; passing = null; }
        }
    }
}
