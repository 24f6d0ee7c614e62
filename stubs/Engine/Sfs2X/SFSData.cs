// Stand-in for the SmartFoxServer 2X client's data containers (SFSObject, SFSArray): typed values, JSON on the wire.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Only six members are declared here; the client library's ISFSObject also has others, such as
    /// PutInt, GetBool and ContainsKey.
    /// </summary>
    public interface ISFSObject
    {
        int GetInt(string key);
        long GetLong(string key);
        string GetUtfString(string key);
        ISFSArray GetSFSArray(string key);
        void PutLong(string key, long val);
        void PutUtfString(string key, string val);
    }

    public interface ISFSArray
    {
        int Count { get; }
        int Size();
        int GetInt(int index);
        long GetLong(int index);
        string GetUtfString(int index);
        ISFSArray GetSFSArray(int index);
    }

    /// <summary>A value with its wire type tag: bool, int, long, double, utf, obj or arr.</summary>
    internal sealed class SFSDataWrapper
    {
        /// <summary>
        /// The library tags values with its SFSDataType enum, which also has byte, short, float,
        /// null and typed-array types; only these seven string tags exist here.
        /// </summary>
        public readonly string Tag;
        public readonly object Value;

        public SFSDataWrapper(string tag, object value)
        {
            Tag = tag;
            Value = value;
        }

        public T As<T>(string tag, string where)
        {
            if (Tag != tag)
            {
                throw new InvalidCastException(where + " holds a " + Tag + ", not a " + tag);
            }
            return (T)Value;
        }

        public JsonNode ToJson()
        {
            JsonNode val;
            if (Tag == "obj") val = ((SFSObject)Value).ToJson();
            else if (Tag == "arr") val = ((SFSArray)Value).ToJson();
            else if (Tag == "int") val = JsonValue.Create((int)Value);
            else if (Tag == "long") val = JsonValue.Create((long)Value);
            else if (Tag == "double") val = JsonValue.Create((double)Value);
            else if (Tag == "bool") val = JsonValue.Create((bool)Value);
            else val = JsonValue.Create((string)Value);
            return new JsonArray(Tag, val);
        }

        public static SFSDataWrapper FromJson(JsonNode node)
        {
            string tag = node[0].GetValue<string>();
            JsonNode val = node[1];
            switch (tag)
            {
                case "obj": return new SFSDataWrapper(tag, SFSObject.FromJson(val.AsObject()));
                case "arr": return new SFSDataWrapper(tag, SFSArray.FromJson(val.AsArray()));
                case "int": return new SFSDataWrapper(tag, val.GetValue<int>());
                case "long": return new SFSDataWrapper(tag, val.GetValue<long>());
                case "double": return new SFSDataWrapper(tag, val.GetValue<double>());
                case "bool": return new SFSDataWrapper(tag, val.GetValue<bool>());
                case "utf": return new SFSDataWrapper(tag, val == null ? null : val.GetValue<string>());
            }
            throw new FormatException("unknown type tag " + tag);
        }
    }

    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, SFSDataWrapper> m_data = new Dictionary<string, SFSDataWrapper>();

        private SFSDataWrapper Get(string key)
        {
            SFSDataWrapper w;
            if (!m_data.TryGetValue(key, out w))
            {
                throw new KeyNotFoundException("SFSObject has no key " + key);
            }
            return w;
        }

        public int GetInt(string key) { return Get(key).As<int>("int", key); }
        public long GetLong(string key) { return Get(key).As<long>("long", key); }
        public string GetUtfString(string key) { return Get(key).As<string>("utf", key); }
        public ISFSArray GetSFSArray(string key) { return Get(key).As<SFSArray>("arr", key); }

        public void PutLong(string key, long val) { m_data[key] = new SFSDataWrapper("long", val); }
        public void PutUtfString(string key, string val) { m_data[key] = new SFSDataWrapper("utf", val); }

        internal JsonObject ToJson()
        {
            JsonObject o = new JsonObject();
            foreach (KeyValuePair<string, SFSDataWrapper> kv in m_data)
            {
                o[kv.Key] = kv.Value.ToJson();
            }
            return o;
        }

        internal static SFSObject FromJson(JsonObject o)
        {
            SFSObject obj = new SFSObject();
            foreach (KeyValuePair<string, JsonNode> kv in o)
            {
                obj.m_data[kv.Key] = SFSDataWrapper.FromJson(kv.Value);
            }
            return obj;
        }
    }

    /// <summary>
    /// No Add methods exist here, so an SFSArray gets items only from FromJson; the library's class
    /// has AddInt, AddUtfString and the like.
    /// </summary>
    public class SFSArray : ISFSArray
    {
        private readonly List<SFSDataWrapper> m_data = new List<SFSDataWrapper>();

        public int Count { get { return m_data.Count; } }
        public int Size() { return m_data.Count; }

        public int GetInt(int index) { return m_data[index].As<int>("int", "item " + index); }
        public long GetLong(int index) { return m_data[index].As<long>("long", "item " + index); }
        public string GetUtfString(int index) { return m_data[index].As<string>("utf", "item " + index); }
        public ISFSArray GetSFSArray(int index) { return m_data[index].As<SFSArray>("arr", "item " + index); }


        internal JsonArray ToJson()
        {
            JsonArray a = new JsonArray();
            foreach (SFSDataWrapper w in m_data)
            {
                a.Add(w.ToJson());
            }
            return a;
        }

        internal static SFSArray FromJson(JsonArray a)
        {
            SFSArray arr = new SFSArray();
            foreach (JsonNode n in a)
            {
                arr.m_data.Add(SFSDataWrapper.FromJson(n));
            }
            return arr;
        }
    }
}
