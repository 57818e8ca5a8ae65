// Stand-in for the game's server (not the real one): the TCP game protocol on 127.0.0.1. One frame
// per line, UTF-8: the client sends command + {"t":token,"m":payload,"sn":serial}, the reply is the
// same command + {"t":..,"sn":serial,"m":payload JSON text}. This file holds the connections, the
// logins and the shared state; Commands.cs applies the w/u requests to the player's profile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace StandIn
{
    partial class GameServer
    {
        class Session
        {
            public int Uid;
            public string Rc4;
        }

        /// <summary>Guards everything below: one request is applied at a time.</summary>
        static readonly object Sync = new object();
        static readonly Random Rnd = new Random();

        readonly Dictionary<string, int> accounts = new Dictionary<string, int>();
        readonly Dictionary<int, Profile> profiles = new Dictionary<int, Profile>();
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        /// <summary>PvP ladder, best first.</summary>
        readonly List<int> ladder = new List<int>();
        readonly List<JsonData> news = new List<JsonData>();
        /// <summary>Players waiting for a cultivation partner, with the time they last asked.</summary>
        readonly Dictionary<int, long> waiting = new Dictionary<int, long>();
        int nextUid = 10001;

        public GameServer()
        {
            // A few fighters of the stand-in's own, so that a lone player has PvP enemies.
            string[] names = { "青城剑客", "峨眉女侠", "昆仑道长" };
            for (int i = 0; i < names.Length; i++)
            {
                int lv = 30 - i * 10;
                Profile b = new Profile { Uid = 900001 + i, Bot = true, Name = names[i], School = i + 1, Exp = 50L * lv * (lv - 1) };
                profiles[b.Uid] = b;
                ladder.Add(b.Uid);
            }
        }

        public void Start()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, Program.Port);
            listener.Start();
            new Thread(delegate ()
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(delegate () { Serve(client); }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true, Name = "accept" }.Start();
        }

        void Serve(TcpClient client)
        {
            string peer = client.Client.RemoteEndPoint.ToString();
            Program.Log("connect " + peer);
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                    StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string reply = Handle(line.Trim());
                        if (reply != null)
                        {
                            writer.WriteLine(reply);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Program.Log("connection " + peer + " failed: " + e);
            }
            Program.Log("disconnect " + peer);
        }

        /// <summary>
        /// One request frame in, one reply frame out (null for none: logout and bad frames).
        /// </summary>
        string Handle(string line)
        {
            if (line.Length == 0)
            {
                return null;
            }
            string cmd = line.Length >= 4 ? line.Substring(0, 4) : line;
            if (cmd == "i999")
            {
                Program.Log("<- i999 logout");
                return null;
            }
            JsonData req;
            try
            {
                req = JsonMapper.ToObject(line.Substring(4));
            }
            catch (Exception)
            {
                Program.Log("<- bad frame: " + line);
                return null;
            }
            string t = Str(req, "t"), sn = Str(req, "sn"), m = Str(req, "m");
            Program.Log("<- " + cmd + " sn=" + sn + " " + m);
            string replyT = string.Empty;
            string text;
            lock (Sync)
            {
                object payload;
                try
                {
                    payload = Dispatch(ref cmd, t, m, ref replyT);
                }
                catch (Exception e)
                {
                    Program.Log("   " + cmd + " failed: " + e);
                    payload = J("ret", -1, "err", e.Message);
                }
                text = payload as string ?? ((JsonData)payload).ToJson();
            }
            JsonData frame = new JsonData();
            frame["t"] = replyT;
            frame["sn"] = sn;
            frame["m"] = text;
            Program.Log("-> " + cmd + " sn=" + sn + " " + text);
            return cmd + frame.ToJson();
        }

        /// <summary>
        /// The reply payload: a JsonData, or a string already encoded (i002).
        /// </summary>
        object Dispatch(ref string cmd, string t, string m, ref string replyT)
        {
            char kind = cmd[0];
            int id;
            int.TryParse(cmd.Substring(1), out id);
            if (kind == 'i')
            {
                return Login(id, t, ref replyT);
            }
            if (kind == 's')
            {
                return id == 1 ? SystemInfo() : Empty();
            }
            Session s;
            if (t == null || !sessions.TryGetValue(t, out s))
            {
                cmd = kind + "000";
                return J("ret", -1, "err", "invalid token");
            }
            Profile p = profiles[s.Uid];
            p.NewDay();
            p.LastSeen = Now();
            JsonData q = null;
            if (!string.IsNullOrEmpty(m) && (m[0] == '{' || m[0] == '['))
            {
                q = JsonMapper.ToObject(m);
            }
            switch (kind)
            {
                case 'w':
                    return W(id, p, q, m);
                case 'u':
                    return U(id, p, q);
                case 'g':
                    // Battle messages (GameCommand): RC4 base64 with the session key; only logged.
                    Program.Log("   " + cmd + " decoded: " + RC4.decode(m, s.Rc4));
                    return Empty();
                case 'x':
                    if (id == 999)
                    {
                        Cost(p, JsonMapper.ToObject(RC4.DecodeHex(m, s.Rc4)));
                    }
                    return Empty();
            }
            return Empty();
        }

        object Login(int id, string t, ref string replyT)
        {
            if (id == 1 || id == 3)
            {
                string key = RSAUtil.decode(t);
                if (Program.RefuseLogin)
                {
                    return J("ret", 1);
                }
                key = (id == 1 ? "sso:" : "channel:") + key;
                int uid;
                if (!accounts.TryGetValue(key, out uid))
                {
                    uid = nextUid++;
                    accounts[key] = uid;
                    Program.Log("   new account " + key + " uid=" + uid);
                }
                replyT = RSAUtil.encode(uid.ToString());
                return J("ret", 0);
            }
            if (id == 2)
            {
                int uid = int.Parse(RSAUtil.decode(t));
                Profile p;
                if (!profiles.TryGetValue(uid, out p))
                {
                    p = new Profile { Uid = uid };
                    profiles[uid] = p;
                    nextUid = Math.Max(nextUid, uid + 1);
                }
                if (p.LastSeen > 0)
                {
                    p.OfflineSecs += Now() - p.LastSeen;
                }
                p.LastSeen = Now();
                foreach (string old in new List<string>(sessions.Keys))
                {
                    if (sessions[old].Uid == uid)
                    {
                        sessions.Remove(old);
                    }
                }
                string token = Guid.NewGuid().ToString("N");
                string rc4 = Guid.NewGuid().ToString("N").Substring(0, 16);
                sessions[token] = new Session { Uid = uid, Rc4 = rc4 };
                replyT = RSAUtil.encode(rc4);
                return RC4.EncodeHex(J("n", p.Name, "token", token, "tvaild", 86400).ToJson(), rc4);
            }
            return Empty();
        }

        JsonData SystemInfo()
        {
            // SystemCommandHandler parses "slist" with JsonMapper.ToObject(msg["slist"].ToString()),
            // so the list travels as JSON text in a string.
            string slist = V(new[] { "1,电信一服,127.0.0.1," + Program.Port + ",0" }).ToJson();
            return J("slist", slist, "t", Now(), "h", 0, "v", Program.GameVersion, "r", Program.ResourceVersion,
                "acc", "0", "a2", "100", "a456", new[] { 100, 100, 100 });
        }

        /// <summary>x999 (SwordmanCommand.CostSomething): t 1 cash, 2 coin, 3 power, 4 godpoint.</summary>
        void Cost(Profile p, JsonData q)
        {
            long c = Math.Max(0, Int(q, "c"));
            switch (Int(q, "t"))
            {
                case 1: p.Cash = Math.Max(0, p.Cash - c); break;
                case 2: p.Coin = Math.Max(0, p.Coin - c); break;
                case 3: p.Power = Math.Max(0, p.Power - c); break;
                case 4: p.Godpoint = Math.Max(0, p.Godpoint - c); break;
            }
            Program.Log("   x999 cost " + q.ToJson());
        }

        void AddNews(string from, string text)
        {
            news.Add(J("f", from, "n", text, "id", news.Count + 1));
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        // ---- JSON helpers ----

        /// <summary>An object from key/value pairs: J("a", 1, "b", "x").</summary>
        public static JsonData J(params object[] kv)
        {
            JsonData d = Empty();
            for (int i = 0; i + 1 < kv.Length; i += 2)
            {
                d[(string)kv[i]] = V(kv[i + 1]);
            }
            return d;
        }

        public static JsonData Empty()
        {
            JsonData d = new JsonData();
            d.SetJsonType(JsonType.Object);
            return d;
        }

        /// <summary>Numbers, strings and bools as they are, dictionaries as objects, lists as arrays.</summary>
        public static JsonData V(object o)
        {
            if (o == null || o is JsonData)
            {
                return (JsonData)o;
            }
            if (o is string || o is int || o is long || o is bool || o is double)
            {
                return new JsonData(o);
            }
            JsonData d = new JsonData();
            if (o is IDictionary)
            {
                d.SetJsonType(JsonType.Object);
                foreach (DictionaryEntry e in (IDictionary)o)
                {
                    d[e.Key.ToString()] = V(e.Value);
                }
                return d;
            }
            d.SetJsonType(JsonType.Array);
            foreach (object x in (IEnumerable)o)
            {
                d.Add(V(x));
            }
            return d;
        }

        static int Int(JsonData q, string key)
        {
            return Content.Int(q, key);
        }

        static string Str(JsonData q, string key)
        {
            if (q == null || !q.IsObject || !q.ContainsKey(key) || q[key] == null)
            {
                return null;
            }
            return q[key].IsString ? (string)q[key] : q[key].ToJson();
        }
    }
}
