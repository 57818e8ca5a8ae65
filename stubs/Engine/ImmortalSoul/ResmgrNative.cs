// Replacement (stand-in) of the ImmortalSoul hot-update library's ResmgrNative: fetches the update
// server's version.json, tells which files of the wanted groups differ from the local copies, and
// downloads them for real over HTTP ({remoteURL}/{name}) on background threads. Everything the
// caller sees (onInit, onDown, the finish action) runs on the main thread: onInit through
// EngineHost.Post, onDown and the finish action inside Update(), which the caller polls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;

namespace ImmortalSoul
{
    public class ResmgrNative
    {
        public class TaskState
        {
            public int downloadsize; // bytes received so far (grows from the download threads)
            internal int total, done, failed, totalsize;

            public void Clear()
            {
                downloadsize = total = done = failed = totalsize = 0;
            }

            public float per()
            {
                if (total == 0) return 0f;
                if (done == total) return 1f;
                if (totalsize > 0) return Math.Min(1f, downloadsize / (float)totalsize);
                return done / (float)total;
            }

            public override string ToString()
            {
                string text = string.Format("正在更新资源 {0}/{1}  {2:F1}KB/{3:F1}KB", done, total, downloadsize / 1024f, totalsize / 1024f);
                return failed > 0 ? text + "  失败" + failed : text;
            }
        }

        private class Task
        {
            public LocalVersion.ResInfo res;
            public Action<LocalVersion.ResInfo, Exception> onDown;
            public byte[] data;
            public Exception error;
            public volatile bool finished;
        }

        private static readonly ResmgrNative instance = new ResmgrNative();
        private readonly TaskState state = new TaskState();
        private readonly Queue<Task> waiting = new Queue<Task>();
        private readonly List<Task> running = new List<Task>();
        private string remoteURL = string.Empty;
        private int taskcount = 1;
        private LocalVersion remote = new LocalVersion();
        private LocalVersion local = new LocalVersion();
        private Action finish;

        public static ResmgrNative Instance
        {
            get { return instance; }
        }

        public TaskState taskState
        {
            get { return state; }
        }

        // checkRemote: the game always passes true (the remote list is always fetched).
        public void BeginInit(string remoteURL, Action<Exception> onInit, IEnumerable<string> groups, int taskcount, bool checkRemote)
        {
            this.remoteURL = (remoteURL ?? string.Empty).TrimEnd('/');
            this.taskcount = Math.Max(1, taskcount);
            local = LocalVersion.Load();
            string url = this.remoteURL + "/version.json";
            Thread thread = new Thread(() =>
            {
                LocalVersion list = null;
                Exception err = null;
                try { list = LocalVersion.Parse(Fetch(url, null)); }
                catch (Exception e) { err = e; }
                EngineHost.Post(() =>
                {
                    if (list != null) remote = list;
                    onInit(err);
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }

        // The remote files of these groups whose hash differs from the local record.
        public IEnumerable<LocalVersion.ResInfo> GetNeedDownloadRes(IEnumerable<string> groups)
        {
            List<string> wanted = groups == null ? null : groups.ToList();
            return remote.files.Where(f => (wanted == null || wanted.Contains(f.group))
                && !string.Equals(local.HashOf(f.name), f.hash, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        // Tasks not finished yet (waiting or running).
        public int GetTaskCount()
        {
            return waiting.Count + running.Count;
        }

        public int GetRunnerCount()
        {
            return running.Count;
        }

        // Called once, inside Update, when every task has finished without error. A failed task
        // (reported to its onDown) holds it back, so the caller does not take the update as done.
        public void WaitForTaskFinish(Action finish)
        {
            this.finish = finish;
        }

        internal void AddTask(LocalVersion.ResInfo res, Action<LocalVersion.ResInfo, Exception> onDown)
        {
            waiting.Enqueue(new Task { res = res, onDown = onDown });
            state.total++;
            state.totalsize += res.size;
        }

        public void Update()
        {
            foreach (Task task in running.Where(t => t.finished).ToList())
            {
                running.Remove(task);
                Complete(task);
            }
            while (running.Count < taskcount && waiting.Count > 0)
            {
                Task task = waiting.Dequeue();
                running.Add(task);
                Run(task);
            }
            if (finish != null && running.Count == 0 && waiting.Count == 0)
            {
                if (state.failed > 0)
                {
                    Debug.Log("ResmgrNative: " + state.failed + " file(s) failed, the update is not complete");
                    finish = null;
                    return;
                }
                Action f = finish;
                finish = null;
                f();
            }
        }

        private void Run(Task task)
        {
            string url = remoteURL + "/" + task.res.name;
            Thread thread = new Thread(() =>
            {
                try
                {
                    string name = task.res.name ?? string.Empty;
                    if (name.Length == 0 || name.Contains("..") || Path.IsPathRooted(name)) throw new Exception("bad file name: " + name);
                    task.data = Fetch(url, n => Interlocked.Add(ref state.downloadsize, n));
                }
                catch (Exception e) { task.error = e; }
                task.finished = true;
            });
            thread.IsBackground = true;
            thread.Start();
        }

        // On the main thread: check, save, hand to onDown, then record the copy as current (so a file
        // that onDown fails to take is downloaded again next time).
        private void Complete(Task task)
        {
            LocalVersion.ResInfo res = task.res;
            Exception err = task.error;
            if (err == null && !string.Equals(Md5(task.data), res.hash, StringComparison.OrdinalIgnoreCase))
                err = new Exception("hash mismatch: " + res.name);
            if (err == null)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(res.LocalPath));
                    File.WriteAllBytes(res.LocalPath, task.data);
                }
                catch (Exception e) { err = e; }
            }
            try
            {
                task.onDown(res, err);
                if (err == null) local.Record(res);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (err == null) err = e;
            }
            if (err != null)
            {
                Debug.Log("ResmgrNative: " + res.name + " failed: " + err.Message);
                state.failed++;
            }
            state.done++;
        }

        private static byte[] Fetch(string url, Action<int> onBytes)
        {
            using (WebClient client = new WebClient())
            using (Stream stream = client.OpenRead(url))
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] buffer = new byte[16384];
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, n);
                    if (onBytes != null) onBytes(n);
                }
                return ms.ToArray();
            }
        }

        // Lowercase hex of the data's MD5 (also the channel SDK's and SystemInfo's stand-ins use it).
        internal static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(data)) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
