// Stand-in for the engine's WWW download: http(s):// over System.Net, file:// and plain paths from
// disk, on a background thread; a coroutine yielding it resumes once it is done.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    public class WWW
    {
        private volatile bool _done;
        private volatile float _progress;
        private byte[] _bytes;
        private string _error;

        public WWW(string url)
        {
            Thread t = new Thread(() => Fetch(url));
            t.IsBackground = true;
            t.Start();
        }

        private void Fetch(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadProgressChanged += (s, e) => _progress = e.ProgressPercentage / 100f;
                        Exception failure = null;
                        using (ManualResetEvent finished = new ManualResetEvent(false))
                        {
                            client.DownloadDataCompleted += (s, e) =>
                            {
                                if (e.Error != null) failure = e.Error; else _bytes = e.Result;
                                finished.Set();
                            };
                            client.DownloadDataAsync(new Uri(url));
                            finished.WaitOne();
                        }
                        if (failure != null) throw failure;
                    }
                }
                else
                {
                    _bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
                _bytes = new byte[0];
            }
            _progress = 1f;
            _done = true;
        }

        public bool isDone { get { return _done; } }
        public float progress { get { return _progress; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }

        public void Dispose() { }
    }
}
