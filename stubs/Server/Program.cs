// Stand-in for the game's server (not the real one): options and start-up of the game protocol
// (TCP) and update (HTTP) listeners, both on 127.0.0.1.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace StandIn
{
    static class Program
    {
        public static int Port = 4103;
        public static int HttpPort = 8080;
        public static string DataDir;
        public static int GameVersion = 1;
        public static int ResourceVersion = 1;
        public static bool RefuseLogin;
        /// <summary>Seconds of time away that make one offline battle.</summary>
        public static int OfflineBattleSecs = 60;

        static readonly object LogLock = new object();

        static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--port": Port = int.Parse(args[++i]); break;
                        case "--http-port": HttpPort = int.Parse(args[++i]); break;
                        case "--data": DataDir = Path.GetFullPath(args[++i]); break;
                        case "--game-version": GameVersion = int.Parse(args[++i]); break;
                        case "--resource-version": ResourceVersion = int.Parse(args[++i]); break;
                        case "--refuse-login": RefuseLogin = true; break;
                        case "--offline-battle-secs": OfflineBattleSecs = int.Parse(args[++i]); break;
                        default: throw new ArgumentException(args[i]);
                    }
                }
            }
            catch (Exception)
            {
                Console.Error.WriteLine("usage: Server.exe [--port 4103] [--http-port 8080] [--data <dir of update files>]\n"
                    + "                  [--game-version 1] [--resource-version 1] [--refuse-login]\n"
                    + "                  [--offline-battle-secs 60]");
                return 2;
            }
            if (DataDir == null)
            {
                DataDir = FindDataDir();
            }
            try
            {
                new GameServer().Start();
                new UpdateServer().Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cannot listen: " + e.Message);
                return 1;
            }
            Log("game server on 127.0.0.1:" + Port + ", update server on http://127.0.0.1:" + HttpPort + "/update/ serving " + DataDir);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// data/update of the repository that holds the exe (searched upwards from the exe, then
        /// from the working folder).
        /// </summary>
        static string FindDataDir()
        {
            foreach (string start in new[] { AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    if (Directory.Exists(Path.Combine(d.FullName, "data", "update")) || File.Exists(Path.Combine(d.FullName, "src", "RC4.cs")))
                    {
                        return Path.Combine(d.FullName, "data", "update");
                    }
                }
            }
            return Path.GetFullPath(Path.Combine("data", "update"));
        }

        /// <summary>
        /// One short line on stdout.
        /// </summary>
        public static void Log(string line)
        {
            line = line.Replace("\n", " ");
            if (line.Length > 200)
            {
                line = line.Substring(0, 200) + "...";
            }
            lock (LogLock)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + line);
            }
        }
    }
}
