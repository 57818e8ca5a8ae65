// Replacement (stand-in) of the ImmortalSoul hot-update library's LocalVersion: the list of content
// files, as the update server gives it in {remoteURL}/version.json
//   {"ver":N,"files":[{"name":"data/stages.json","group":"data","size":N,"hash":"<md5 hex>"}]}
// and as it is kept locally, in the same format, for the copies under persistentDataPath/res/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using UnityEngine;

namespace ImmortalSoul
{
    [DataContract]
    public class LocalVersion
    {
        [DataMember(Name = "ver")] public int ver;
        [DataMember(Name = "files")] public List<ResInfo> files = new List<ResInfo>();

        [DataContract]
        public class ResInfo
        {
            [DataMember(Name = "name")] public string name;
            [DataMember(Name = "group")] public string group;
            [DataMember(Name = "size")] public int size;
            [DataMember(Name = "hash")] public string hash;

            // Where the downloaded copy is saved.
            public string LocalPath
            {
                get { return ResDir + "/" + name; }
            }

            // Queues the download; ResmgrNative.Update runs it, checks its hash (the game always asks
            // to: checkHash is always true) and calls onDown on the main thread.
            public void Download(Action<ResInfo, Exception> onDown, bool checkHash)
            {
                ResmgrNative.Instance.AddTask(this, onDown);
            }
        }

        internal static string ResDir
        {
            get { return Application.persistentDataPath + "/res"; }
        }

        private static string LocalFile
        {
            get { return ResDir + "/version.json"; }
        }

        internal static LocalVersion Parse(byte[] json)
        {
            using (MemoryStream ms = new MemoryStream(json))
            {
                LocalVersion v = (LocalVersion)new DataContractJsonSerializer(typeof(LocalVersion)).ReadObject(ms);
                if (v.files == null) v.files = new List<ResInfo>();
                return v;
            }
        }

        // The local record; empty when there is none yet (or it cannot be read).
        internal static LocalVersion Load()
        {
            try
            {
                if (File.Exists(LocalFile)) return Parse(File.ReadAllBytes(LocalFile));
            }
            catch (Exception e)
            {
                Debug.Log("LocalVersion: local record unreadable, starting empty: " + e.Message);
            }
            return new LocalVersion();
        }

        internal string HashOf(string name)
        {
            ResInfo r = files.Find(f => f.name == name);
            return r == null ? null : r.hash;
        }

        internal void Record(ResInfo res)
        {
            files.RemoveAll(f => f.name == res.name);
            files.Add(new ResInfo { name = res.name, group = res.group, size = res.size, hash = res.hash });
            Directory.CreateDirectory(ResDir);
            using (MemoryStream ms = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(LocalVersion)).WriteObject(ms, this);
                File.WriteAllBytes(LocalFile, ms.ToArray());
            }
        }
    }
}
