// Stand-in for UNET in host mode: identities, behaviours with SyncVar hooks, commands and RPCs, messages over an in-process loopback, NetworkManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }

    public struct NetworkInstanceId
    {
        public readonly uint Value;
        public NetworkInstanceId(uint value) { Value = value; }
        public override string ToString() => Value.ToString();
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
    }

    public static class NetworkCRC
    {
        public static readonly Dictionary<string, int> behaviours = new Dictionary<string, int>();
        public static void RegisterBehaviour(string name, int channel) => behaviours[name] = channel;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        static readonly Dictionary<int, (Type type, CmdDelegate call)> invokers = new Dictionary<int, (Type, CmdDelegate)>();
        static readonly Dictionary<Type, (FieldInfo field, string hook)[]> hookedFields = new Dictionary<Type, (FieldInfo, string)[]>();
        readonly Dictionary<FieldInfo, object> seen = new Dictionary<FieldInfo, object>();

        static NetworkBehaviour() { Engine.frameEnded += RunSyncVarHooks; }

        NetworkIdentity identity => GetComponent<NetworkIdentity>();
        public bool isServer => identity != null && identity.isServer;
        public bool isClient => identity != null && identity.isClient;
        public bool isLocalPlayer => identity != null && identity.isLocalPlayer;
        public NetworkInstanceId netId => identity != null ? identity.netId : default(NetworkInstanceId);
        public ulong syncVarDirtyBits { get; private set; }

        public virtual void OnStartLocalPlayer() { }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        protected void SetSyncVar<T>(T value, ref T fieldValue, ulong dirtyBit)
        {
            if (Equals(value, fieldValue)) return;
            fieldValue = value;
            syncVarDirtyBits |= dirtyBit;
        }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => invokers[cmdHash] = (invokeClass, func);
        protected static void RegisterRpcDelegate(Type invokeClass, int rpcHash, CmdDelegate func) => invokers[rpcHash] = (invokeClass, func);

        /// <summary>
        /// The channelId and the name are ignored. The call runs at once, in this process, on the
        /// object with the encoded netId, where UNET would send it over the connection on that
        /// channel.
        /// </summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) => Deliver(writer);
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName) => Deliver(writer);

        /// <summary>Reads the header the CallCmd/CallRpc forms write and hands the rest to the delegate registered for its id, on the object with that netId.</summary>
        static void Deliver(NetworkWriter writer)
        {
            var reader = new NetworkReader(writer.ToArray());
            reader.ReadInt16();
            reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            GameObject target = NetworkServer.FindLocalObject(reader.ReadNetworkId());
            if (target == null || !invokers.TryGetValue(hash, out var invoker)) return;
            if (target.GetComponent(invoker.type) is NetworkBehaviour behaviour) invoker.call(behaviour, reader);
        }

        static (FieldInfo, string)[] HookedFields(Type type)
        {
            if (!hookedFields.TryGetValue(type, out var list))
            {
                var found = new List<(FieldInfo, string)>();
                for (Type t = type; t != typeof(NetworkBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetCustomAttribute<SyncVarAttribute>()?.hook is string hook) found.Add((f, hook));
                hookedFields[type] = list = found.ToArray();
            }
            return list;
        }

        internal void RecordSyncVars()
        {
            foreach (var (field, _) in HookedFields(GetType())) seen[field] = field.GetValue(this);
        }

        /// <summary>As the weaver's setter does on a host: a SyncVar with a hook that changed on the server gets the hook with the new value.</summary>
        static void RunSyncVarHooks()
        {
            if (!NetworkServer.active) return;
            foreach (NetworkBehaviour nb in Engine.behaviours.OfType<NetworkBehaviour>().ToList())
                foreach (var (field, hook) in HookedFields(nb.GetType()))
                {
                    object value = field.GetValue(nb);
                    // A field not yet recorded counts as changed, so its hook runs at the first
                    // frame end that sees it, unless RecordSyncVars ran first. UNET calls a hook
                    // only when the value is set.
                    if (nb.seen.TryGetValue(field, out object old) && Equals(old, value)) continue;
                    nb.seen[field] = value;
                    Engine.Send(nb, hook, value);
                    nb.seen[field] = field.GetValue(nb);
                }
        }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;
        public NetworkWriter() { writer = new BinaryWriter(stream); }

        public byte[] ToArray() => stream.ToArray();
        public void Write(short value) => writer.Write(value);
        public void Write(ushort value) => writer.Write(value);
        public void Write(int value) => writer.Write(value);
        public void Write(uint value) => writer.Write(value);
        public void Write(float value) => writer.Write(value);
        public void Write(bool value) => writer.Write(value);
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            writer.Write((ushort)bytes.Length);
            writer.Write(bytes);
        }
        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);
        public void Write(GameObject value)
        {
            NetworkIdentity id = value == null ? null : value.GetComponent<NetworkIdentity>();
            WritePackedUInt32(id == null ? 0 : id.netId.Value);
        }
        public void Write(MessageBase msg) => msg.Serialize(this);
        public void WritePackedUInt32(uint value) => WritePackedUInt64(value);

        /// <summary>Seven bits a byte, the high bit set while more follow.</summary>
        public void WritePackedUInt64(ulong value)
        {
            // UNET's own packed integers use a different format, in which the first byte sets the
            // length. These bytes do not match it, and only this stub's reader reads them back.
            do
            {
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                writer.Write(value != 0 ? (byte)(b | 0x80) : b);
            } while (value != 0);
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;
        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }

        public short ReadInt16() => reader.ReadInt16();
        public ushort ReadUInt16() => reader.ReadUInt16();
        public int ReadInt32() => reader.ReadInt32();
        public uint ReadUInt32() => reader.ReadUInt32();
        public float ReadSingle() => reader.ReadSingle();
        public bool ReadBoolean() => reader.ReadBoolean();
        public string ReadString() => Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16()));
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
        public GameObject ReadGameObject() => NetworkServer.FindLocalObject(ReadNetworkId());
        public uint ReadPackedUInt32() => checked((uint)ReadPackedUInt64());
        public ulong ReadPackedUInt64()
        {
            ulong value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = reader.ReadByte();
                value |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(this);
            return msg;
        }
    }

    /// <summary>By default a message writes and reads its public fields in order, as the weaver's generated code does.</summary>
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { foreach (FieldInfo f in Fields(GetType())) WriteValue(writer, f.FieldType, f.GetValue(this)); }
        public virtual void Deserialize(NetworkReader reader) { foreach (FieldInfo f in Fields(GetType())) f.SetValue(this, ReadValue(reader, f.FieldType)); }

        static IEnumerable<FieldInfo> Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.MetadataToken);

        static void WriteValue(NetworkWriter w, Type t, object v)
        {
            if (t == typeof(int)) w.Write((int)v);
            else if (t == typeof(uint)) w.Write((uint)v);
            else if (t == typeof(short)) w.Write((short)v);
            else if (t == typeof(ushort)) w.Write((ushort)v);
            else if (t == typeof(float)) w.Write((float)v);
            else if (t == typeof(bool)) w.Write((bool)v);
            else if (t == typeof(string)) w.Write((string)v);
            else if (t.IsArray)
            {
                var a = (Array)v;
                w.Write((ushort)(a?.Length ?? 0));
                for (int i = 0; i < (a?.Length ?? 0); i++) WriteValue(w, t.GetElementType(), a.GetValue(i));
            }
            else foreach (FieldInfo f in Fields(t)) WriteValue(w, f.FieldType, f.GetValue(v));
        }

        static object ReadValue(NetworkReader r, Type t)
        {
            if (t == typeof(int)) return r.ReadInt32();
            if (t == typeof(uint)) return r.ReadUInt32();
            if (t == typeof(short)) return r.ReadInt16();
            if (t == typeof(ushort)) return r.ReadUInt16();
            if (t == typeof(float)) return r.ReadSingle();
            if (t == typeof(bool)) return r.ReadBoolean();
            if (t == typeof(string)) return r.ReadString();
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), r.ReadUInt16());
                for (int i = 0; i < a.Length; i++) a.SetValue(ReadValue(r, t.GetElementType()), i);
                return a;
            }
            object o = Activator.CreateInstance(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(o, ReadValue(r, f.FieldType));
            return o;
        }
    }

    public class EmptyMessage : MessageBase { }

    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() => reader.ReadMessage<TMsg>();
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    /// <summary>One end of an in-process connection; what it sends arrives at its peer a frame later (at once on the host's own).</summary>
    public class NetworkConnection
    {
        static int count;
        /// <summary>
        /// Ids count up from 1 over every connection made in the process, so the host's own
        /// connection is not numbered 0 as it is in UNET.
        /// </summary>
        public int connectionId = ++count;
        internal NetworkConnection peer;
        internal Dictionary<short, NetworkMessageDelegate> handlers;
        internal bool local, open = true;
        internal NetworkClient owner;
        internal NetworkServerSimple server;

        public bool Send(short msgType, MessageBase msg)
        {
            if (!open) return false;
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] data = writer.ToArray();
            NetworkConnection target = peer;
            if (local) target.Receive(msgType, data); else Engine.Post(() => target.Receive(msgType, data));
            return true;
        }

        internal void Receive(short msgType, byte[] data)
        {
            if ((open || msgType == MsgType.Disconnect) && handlers.TryGetValue(msgType, out NetworkMessageDelegate handler))
                handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(data) });
        }
    }

    /// <summary>A server listening on a loopback port in this process.</summary>
    public class NetworkServerSimple
    {
        internal static readonly Dictionary<int, NetworkServerSimple> listening = new Dictionary<int, NetworkServerSimple>();
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        public List<NetworkConnection> connections = new List<NetworkConnection>();
        public int listenPort;

        public bool Listen(int port)
        {
            if (listening.ContainsKey(port)) return false;
            listenPort = port;
            listening[port] = this;
            return true;
        }

        public void Stop()
        {
            if (listening.TryGetValue(listenPort, out NetworkServerSimple s) && s == this) listening.Remove(listenPort);
            foreach (NetworkConnection c in connections.ToList()) c.peer.owner.Disconnect();
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;
        public void UnregisterHandler(short msgType) => handlers.Remove(msgType);

        internal void Accept(NetworkClient client, bool local)
        {
            var server = new NetworkConnection { handlers = handlers, local = local };
            var toServer = new NetworkConnection { handlers = client.handlers, local = local, peer = server, owner = client, server = this };
            server.peer = toServer;
            connections.Add(server);
            client.connection = toServer;
            client.isConnected = true;
            server.Receive(MsgType.Connect, new byte[0]);
            toServer.Receive(MsgType.Connect, new byte[0]);
        }

        internal void Drop(NetworkConnection server)
        {
            if (!connections.Remove(server)) return;
            server.open = false;
            server.Receive(MsgType.Disconnect, new byte[0]);
        }

        /// <summary>
        /// The constructor is internal here, while UNET's is public, so scripts cannot create their
        /// own server. The host instance held by NetworkServer is the one used.
        /// </summary>
        internal NetworkServerSimple() { }
    }

    public class NetworkClient
    {
        public static bool active;
        internal readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        public NetworkConnection connection;
        public bool isConnected;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;
        public void UnregisterHandler(short msgType) => handlers.Remove(msgType);
        public bool Send(short msgType, MessageBase msg) => isConnected && connection.Send(msgType, msg);

        /// <summary>Connects to the server listening on that port in this process; Disconnect's handler runs when there is none.</summary>
        public void Connect(string serverIp, int serverPort)
        {
            // The serverIp is ignored, so only a server listening on that port in this process can
            // be reached.
            Engine.Post(() =>
            {
                if (NetworkServerSimple.listening.TryGetValue(serverPort, out NetworkServerSimple server)) server.Accept(this, false);
                else if (handlers.TryGetValue(MsgType.Disconnect, out NetworkMessageDelegate handler))
                    handler(new NetworkMessage { msgType = MsgType.Disconnect, reader = new NetworkReader(new byte[0]) });
            });
        }

        // Opens next frame, unless the client has stopped by then.
        internal void ConnectLocal(NetworkServerSimple server) => Engine.Post(() => { if (active) server.Accept(this, true); });

        public void Disconnect()
        {
            if (!isConnected) return;
            isConnected = false;
            connection.open = false;
            connection.server.Drop(connection.peer);
            connection.Receive(MsgType.Disconnect, new byte[0]);
        }

        /// <summary>The loopback's round trip in ms: a frame each way, none for the host's own client.</summary>
        public int GetRTT() => connection == null || connection.local ? 0 : (int)(2 * Engine.frameTime * 1000);
    }

    public static class NetworkServer
    {
        public static bool active;
        internal static readonly NetworkServerSimple host = new NetworkServerSimple();
        static readonly Dictionary<uint, GameObject> spawned = new Dictionary<uint, GameObject>();
        static uint nextId = 1;

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) => host.RegisterHandler(msgType, handler);

        /// <summary>
        /// This only assigns the next netId and records the object. Unlike UNET, no spawn message
        /// reaches clients, no start callbacks run, and a server that is not active is not refused.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            id.netId = new NetworkInstanceId(nextId++);
            id.isServer = active;
            id.isClient = NetworkClient.active;
            spawned[id.netId.Value] = obj;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId) => spawned.TryGetValue(netId.Value, out GameObject go) && go ? go : null;

        internal static void Shutdown()
        {
            foreach (NetworkConnection c in host.connections.ToList()) c.peer.owner.Disconnect();
            spawned.Clear();
            active = false;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public GameObject playerPrefab;
        /// <summary>
        /// Both scene names have fixed defaults here, while UNET's are empty.
        /// </summary>
        public string onlineScene = "Client_Game";
        public string offlineScene = "Client_Lobby";
        public NetworkClient client;

        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>Host mode: the server and this client in one process; the online scene loads and the local player is spawned in it.</summary>
        public NetworkClient StartClient()
        {
            // The networkAddress and networkPort are not used. UNET's StartClient connects a
            // client to them and leaves the server off, and StartHost is the call that also starts
            // the server.
            NetworkServer.active = true;
            NetworkClient.active = true;
            client = new NetworkClient();
            client.ConnectLocal(NetworkServer.host);
            SceneManager.sceneLoaded += OnOnlineSceneLoaded;
            SceneManager.LoadScene(onlineScene);
            return client;
        }

        void OnOnlineSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= OnOnlineSceneLoaded;
            foreach (GameObject go in Engine.objects.Where(g => g.GetComponent<NetworkIdentity>() != null).ToList()) NetworkServer.Spawn(go);
            GameObject player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.Spawn(player);
            player.GetComponent<NetworkIdentity>().isLocalPlayer = true;
            foreach (NetworkBehaviour nb in player.GetComponents<NetworkBehaviour>()) nb.OnStartLocalPlayer();
        }

        public void StopClient()
        {
            client?.Disconnect();
            NetworkServer.Shutdown();
            NetworkClient.active = false;
            SceneManager.LoadScene(offlineScene);
        }
    }
}
