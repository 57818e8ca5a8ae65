// Stand-in for the game's server (not the real one): read-only look-ups in the game content that
// the update server ships (data/update/data/<table>.json, each a JSON array of records). Every
// look-up tolerates a missing table: the server then falls back to plain defaults.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace StandIn
{
    static class Content
    {
        static readonly Dictionary<string, KeyValuePair<DateTime, List<JsonData>>> tables = new Dictionary<string, KeyValuePair<DateTime, List<JsonData>>>();

        /// <summary>
        /// The records of a table, re-read when its file changed; empty when it is missing or bad.
        /// </summary>
        public static List<JsonData> Table(string name)
        {
            string path = Path.Combine(Path.Combine(Program.DataDir, "data"), name + ".json");
            lock (tables)
            {
                DateTime stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                KeyValuePair<DateTime, List<JsonData>> t;
                if (tables.TryGetValue(name, out t) && t.Key == stamp)
                {
                    return t.Value;
                }
                List<JsonData> rows = new List<JsonData>();
                try
                {
                    if (stamp != DateTime.MinValue)
                    {
                        foreach (JsonData r in JsonMapper.ToObject(File.ReadAllText(path)))
                        {
                            rows.Add(r);
                        }
                    }
                }
                catch (Exception e)
                {
                    Program.Log("content " + name + " unreadable: " + e.Message);
                }
                tables[name] = new KeyValuePair<DateTime, List<JsonData>>(stamp, rows);
                return rows;
            }
        }

        public static JsonData Find(string table, string key, int value, string key2 = null, int value2 = 0)
        {
            foreach (JsonData r in Table(table))
            {
                if (Int(r, key) == value && (key2 == null || Int(r, key2) == value2))
                {
                    return r;
                }
            }
            return null;
        }

        public static int Int(JsonData r, string key, int def = 0)
        {
            if (r == null || !r.IsObject || !r.ContainsKey(key) || r[key] == null)
            {
                return def;
            }
            return Num(r[key], def);
        }

        /// <summary>A number or numeric string as int.</summary>
        public static int Num(JsonData v, int def = 0)
        {
            int i;
            if (v == null) return def;
            if (v.IsInt) return (int)v;
            if (v.IsLong) return (int)(long)v;
            if (v.IsDouble) return (int)(double)v;
            return v.IsString && int.TryParse((string)v, out i) ? i : def;
        }

        public static JsonData Gear(int id)
        {
            return Find("gears", "gear_id", id);
        }

        /// <summary>
        /// Gear.Value(): (class + 1)^2 * level + 40.
        /// </summary>
        public static int GearValue(int id)
        {
            JsonData t = Gear(id);
            int c = Int(t, "classLevel") + 1;
            return c * c * Int(t, "lv") + 40;
        }

        public static string Name(int id)
        {
            JsonData t = Gear(id);
            return t != null && t["name"] != null ? t["name"].ToString() : id.ToString();
        }

        /// <summary>
        /// Lowest template id in [from, to] (at the given slot when pos &gt; 0), or 0.
        /// </summary>
        public static int FirstGear(int from, int to, int pos = 0)
        {
            int best = 0;
            foreach (JsonData r in Table("gears"))
            {
                int id = Int(r, "gear_id");
                if (id >= from && id <= to && (pos == 0 || Int(r, "postion") == pos) && (best == 0 || id < best))
                {
                    best = id;
                }
            }
            return best;
        }
    }
}
