// Stand-in for the Grasshopper SDK: GH_IO, the chunked key/value store that definitions are
// written to and read from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetBoolean(string name, bool value);
        void SetInt32(string name, int value);
        void SetDouble(string name, double value);
        void SetDecimal(string name, decimal value);
        void SetDecimal(string name, int index, decimal value);
        void SetString(string name, string value);
        void SetGuid(string name, Guid value);
        GH_IWriter CreateChunk(string name);
    }

    public interface GH_IReader
    {
        bool ItemExists(string name);
        bool GetBoolean(string name);
        int GetInt32(string name);
        double GetDouble(string name);
        decimal GetDecimal(string name);
        string GetString(string name);
        Guid GetGuid(string name);
        bool TryGetBoolean(string name, ref bool value);
        bool TryGetDecimal(string name, ref decimal value);
        bool TryGetDecimal(string name, int index, ref decimal value);
        GH_IReader FindChunk(string name);
    }

    /// <summary>A named chunk of items and sub-chunks, written as XML.</summary>
    public class GH_LooseChunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, string> _items = new Dictionary<string, string>();
        private readonly Dictionary<string, GH_LooseChunk> _chunks = new Dictionary<string, GH_LooseChunk>();
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public GH_LooseChunk(string name) { Name = name; }
        public string Name { get; }
        public int ItemCount => _items.Count;

        public void SetBoolean(string name, bool value) => _items[name] = value.ToString(Inv);
        public void SetInt32(string name, int value) => _items[name] = value.ToString(Inv);
        public void SetDouble(string name, double value) => _items[name] = value.ToString("R", Inv);
        public void SetDecimal(string name, decimal value) => _items[name] = value.ToString(Inv);
        public void SetDecimal(string name, int index, decimal value) => SetDecimal(name + "[" + index + "]", value);
        public void SetString(string name, string value) => _items[name] = value ?? "";
        public void SetGuid(string name, Guid value) => _items[name] = value.ToString();
        public GH_IWriter CreateChunk(string name) => _chunks[name] = new GH_LooseChunk(name);

        public bool ItemExists(string name) => _items.ContainsKey(name);
        private string Item(string name)
        {
            if (!_items.TryGetValue(name, out var v)) throw new KeyNotFoundException($"Item '{name}' does not exist in chunk '{Name}'");
            return v;
        }
        public bool GetBoolean(string name) => bool.Parse(Item(name));
        public int GetInt32(string name) => int.Parse(Item(name), Inv);
        public double GetDouble(string name) => double.Parse(Item(name), Inv);
        public decimal GetDecimal(string name) => decimal.Parse(Item(name), Inv);
        public string GetString(string name) => Item(name);
        public Guid GetGuid(string name) => Guid.Parse(Item(name));
        public bool TryGetBoolean(string name, ref bool value)
        {
            if (!_items.TryGetValue(name, out var v) || !bool.TryParse(v, out var b)) return false;
            value = b; return true;
        }
        public bool TryGetDecimal(string name, ref decimal value)
        {
            if (!_items.TryGetValue(name, out var v) || !decimal.TryParse(v, NumberStyles.Number, Inv, out var d)) return false;
            value = d; return true;
        }
        public bool TryGetDecimal(string name, int index, ref decimal value) => TryGetDecimal(name + "[" + index + "]", ref value);
        public GH_IReader FindChunk(string name) => _chunks.TryGetValue(name, out var c) ? c : null;

        public string Serialize_Xml() => ToXml().ToString();
        /// <summary>
        /// This XML has its own plain layout: chunk elements with name attributes and untyped text
        /// items. It is not the typed archive layout that GH_IO writes and reads.
        /// </summary>
        private XElement ToXml() => new XElement("chunk", new XAttribute("name", Name),
            _items.Select(kv => new XElement("item", new XAttribute("name", kv.Key), kv.Value)),
            _chunks.Values.Select(c => c.ToXml()));
        public bool Deserialize_Xml(string xml)
        {
            _items.Clear(); _chunks.Clear();
            Load(XElement.Parse(xml));
            return true;
        }
        private void Load(XElement e)
        {
            foreach (var i in e.Elements("item")) _items[(string)i.Attribute("name")] = i.Value;
            foreach (var c in e.Elements("chunk")) { var chunk = new GH_LooseChunk((string)c.Attribute("name")); chunk.Load(c); _chunks[chunk.Name] = chunk; }
        }
    }
}
