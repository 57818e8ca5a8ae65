// Stand-in for the game's update server (not the real one): serves the files of data/update over
// HTTP on 127.0.0.1. GET /update/version.json lists them, GET /update/<group>/<file> gives one.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LitJson;

namespace StandIn
{
    class UpdateServer
    {
        static readonly Regex SafeName = new Regex(@"^[A-Za-z0-9_\-][A-Za-z0-9_.\-]*$");

        readonly HttpListener listener = new HttpListener();

        public void Start()
        {
            listener.Prefixes.Add("http://127.0.0.1:" + Program.HttpPort + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "http" }.Start();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext ctx = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(delegate { Serve(ctx); });
                }
                catch (Exception e)
                {
                    Program.Log("http accept failed: " + e.Message);
                }
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            int status = 200;
            byte[] body;
            try
            {
                string[] parts = path.Trim('/').Split('/');
                if (ctx.Request.HttpMethod != "GET" || parts.Length < 2 || parts[0] != "update")
                {
                    status = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
                else if (parts.Length == 2 && parts[1] == "version.json")
                {
                    ctx.Response.ContentType = "application/json";
                    body = Encoding.UTF8.GetBytes(VersionList());
                }
                else if (parts.Length == 3 && SafeName.IsMatch(parts[1]) && SafeName.IsMatch(parts[2])
                    && File.Exists(Path.Combine(Program.DataDir, parts[1], parts[2])))
                {
                    ctx.Response.ContentType = "application/octet-stream";
                    body = File.ReadAllBytes(Path.Combine(Program.DataDir, parts[1], parts[2]));
                }
                else
                {
                    status = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            Program.Log("http GET " + path + " -> " + status + " " + body.Length + " bytes");
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                Program.Log("http write failed: " + e.Message);
            }
        }

        /// <summary>
        /// {"ver":r,"files":[{"name":"group/file","group":..,"size":..,"hash":"md5 hex"}]} over
        /// data/update/&lt;group&gt;/&lt;file&gt;, sorted by name.
        /// </summary>
        static string VersionList()
        {
            JsonData files = new JsonData();
            files.SetJsonType(JsonType.Array);
            if (Directory.Exists(Program.DataDir))
            {
                string[] groups = Directory.GetDirectories(Program.DataDir);
                Array.Sort(groups, StringComparer.Ordinal);
                foreach (string g in groups)
                {
                    string[] names = Directory.GetFiles(g);
                    Array.Sort(names, StringComparer.Ordinal);
                    foreach (string f in names)
                    {
                        string group = Path.GetFileName(g), name = Path.GetFileName(f);
                        if (!SafeName.IsMatch(group) || !SafeName.IsMatch(name))
                        {
                            continue;
                        }
                        byte[] data = File.ReadAllBytes(f);
                        JsonData e = new JsonData();
                        e["name"] = group + "/" + name;
                        e["group"] = group;
                        e["size"] = data.Length;
                        using (MD5 md5 = MD5.Create())
                        {
                            e["hash"] = BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant();
                        }
                        files.Add(e);
                    }
                }
            }
            JsonData v = new JsonData();
            v["ver"] = Program.ResourceVersion;
            v["files"] = files;
            return v.ToJson();
        }
    }
}
