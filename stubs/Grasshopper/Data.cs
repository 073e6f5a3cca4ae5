// Stand-in for the Grasshopper SDK: data trees (GH_Path, GH_Structure, DataTree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    /// <summary>An address in a data tree, written {0;1;2}.</summary>
    public class GH_Path : IComparable<GH_Path>
    {
        private readonly int[] _indices;
        public GH_Path() : this(0) { }
        public GH_Path(params int[] indices) { _indices = (indices ?? new int[0]).ToArray(); }
        public GH_Path(GH_Path other) { _indices = other._indices.ToArray(); }
        public int[] Indices => _indices.ToArray();
        public int Length => _indices.Length;
        public int this[int index] => _indices[index];
        public GH_Path AppendElement(int element) => new GH_Path(_indices.Concat(new[] { element }).ToArray());
        public GH_Path CullElement() => new GH_Path(_indices.Take(Math.Max(0, _indices.Length - 1)).ToArray());
        public override string ToString() => "{" + string.Join(";", _indices) + "}";
        public override bool Equals(object obj) => obj is GH_Path p && p._indices.SequenceEqual(_indices);
        public override int GetHashCode() => _indices.Aggregate(17, (h, i) => h * 31 + i);
        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
                if (_indices[i] != other._indices[i]) return _indices[i].CompareTo(other._indices[i]);
            return Length.CompareTo(other.Length);
        }
        public static bool operator ==(GH_Path a, GH_Path b) => ReferenceEquals(a, b) || (!(a is null) && a.Equals(b));
        public static bool operator !=(GH_Path a, GH_Path b) => !(a == b);
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int PathCount { get; }
        int DataCount { get; }
        bool IsEmpty { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        string TopologyDescription { get; }
    }

    /// <summary>A tree of goo, branches kept in path order.</summary>
    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        private readonly SortedDictionary<GH_Path, List<T>> _data = new SortedDictionary<GH_Path, List<T>>();
        public GH_Structure() { }
        /// <summary>
        /// The shallowCopy argument is ignored here: the copy always gets new branch lists that
        /// hold the same item objects. In the SDK, passing false duplicates each item, so Duplicate
        /// here shares its goo with the source tree.
        /// </summary>
        public GH_Structure(GH_Structure<T> other, bool shallowCopy)
        {
            foreach (var p in other.Paths) AppendRange(other.get_Branch(p).Cast<T>(), p);
        }
        public IList<GH_Path> Paths => _data.Keys.ToList();
        public IList<List<T>> Branches => _data.Values.ToList();
        public int PathCount => _data.Count;
        public int DataCount => _data.Values.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;
        public List<T> EnsurePath(GH_Path path)
        {
            if (!_data.TryGetValue(path, out var list)) _data[path] = list = new List<T>();
            return list;
        }
        public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));
        public List<T> get_Branch(GH_Path path) => _data.TryGetValue(path, out var l) ? l : null;
        public List<T> get_Branch(int index) => Branches[index];
        IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);
        public bool PathExists(GH_Path path) => _data.ContainsKey(path);
        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void Append(T data) => Append(data, new GH_Path(0));
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public void Insert(T data, GH_Path path, int index) => EnsurePath(path).Insert(index, data);
        public void RemovePath(GH_Path path) => _data.Remove(path);
        public void Clear() => _data.Clear();
        public IEnumerable<T> AllData(bool skipNulls) => _data.Values.SelectMany(b => b).Where(g => !skipNulls || g != null);
        IEnumerable<IGH_Goo> IGH_Structure.AllData(bool skipNulls) => AllData(skipNulls).Cast<IGH_Goo>();
        public string TopologyDescription => DataTreeText.Topology(_data.Select(kv => new KeyValuePair<GH_Path, int>(kv.Key, kv.Value.Count)));
        public GH_Structure<T> Duplicate() => new GH_Structure<T>(this, false);

        /// <summary>Removes the leading path elements that every branch shares (a single branch keeps its last).</summary>
        public void Simplify(GH_SimplificationMode mode)
        {
            // The mode argument is ignored in this stub, and the same leading trim is applied
            // every time, stopping one element short of the shortest path. The SDK acts on the
            // chosen mode instead, and with CollapseAllOverlaps it also collapses shared elements
            // past the leading ones.
            if (_data.Count == 0) return;
            var paths = Paths;
            int common = 0;
            int min = paths.Min(p => p.Length);
            while (common < min - 1 && paths.All(p => p[common] == paths[0][common])) common++;
            if (common == 0) return;
            var old = _data.ToList();
            _data.Clear();
            foreach (var kv in old) _data[new GH_Path(kv.Key.Indices.Skip(common).ToArray())] = kv.Value;
        }
        public void Flatten(GH_Path path = null)
        {
            var all = AllData(false).ToList();
            _data.Clear();
            _data[path ?? new GH_Path(0)] = all;
        }
        public void Graft(GH_GraftMode mode)
        {
            // The graft mode is ignored in this stub, so null items get their own branches as
            // well. The SDK honours the mode and treats nulls differently under GraftNonNull.
            var old = _data.ToList();
            _data.Clear();
            foreach (var kv in old)
                for (int i = 0; i < kv.Value.Count; i++) _data[kv.Key.AppendElement(i)] = new List<T> { kv.Value[i] };
        }
        public IEnumerator<T> GetEnumerator() => AllData(false).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum GH_SimplificationMode { None, CollapseLeadingOverlaps, CollapseAllOverlaps }
    public enum GH_GraftMode { None, GraftAll, GraftNonNull }

    internal static class DataTreeText
    {
        public static string Topology(IEnumerable<KeyValuePair<GH_Path, int>> branches)
        {
            var lines = branches.Select(b => $"{b.Key} (N = {b.Value})").ToList();
            return $"Tree contains {lines.Count} branches:\n" + string.Join("\n", lines);
        }
    }
}

namespace Grasshopper
{
    using Grasshopper.Kernel.Data;

    public interface IGH_DataTree
    {
        IList<GH_Path> Paths { get; }
        IEnumerable<object> AllItems { get; }
        IList BranchOf(GH_Path path);
    }

    /// <summary>A data tree of plain values.</summary>
    public class DataTree<T> : IGH_DataTree
    {
        private readonly SortedDictionary<GH_Path, List<T>> _data = new SortedDictionary<GH_Path, List<T>>();
        public DataTree() { }
        public DataTree(DataTree<T> other)
        {
            foreach (var kv in other._data) _data[kv.Key] = kv.Value.ToList();
        }
        public DataTree(IEnumerable<T> data, GH_Path path) { AddRange(data, path); }
        public IList<GH_Path> Paths => _data.Keys.ToList();
        public List<List<T>> Branches => _data.Values.ToList();
        public int BranchCount => _data.Count;
        public int DataCount => _data.Values.Sum(b => b.Count);
        public IEnumerable<object> AllItems => AllData().Cast<object>();
        IList IGH_DataTree.BranchOf(GH_Path path) => Branch(path);
        public List<T> EnsurePath(GH_Path path)
        {
            if (!_data.TryGetValue(path, out var list)) _data[path] = list = new List<T>();
            return list;
        }
        public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));
        public List<T> Branch(GH_Path path) => _data.TryGetValue(path, out var l) ? l : null;
        public List<T> Branch(params int[] path) => Branch(new GH_Path(path));
        public List<T> Branch(int index) => Branches[index];
        public T this[GH_Path path, int index] { get => _data[path][index]; set => _data[path][index] = value; }
        public GH_Path Path(int index) => Paths[index];
        public bool PathExists(GH_Path path) => _data.ContainsKey(path);
        private GH_Path LastPath => BranchCount == 0 ? new GH_Path(0) : _data.Keys.Last();
        public void Add(T data) => Add(data, LastPath);
        public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AddRange(IEnumerable<T> data) => AddRange(data, LastPath);
        public void AddRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public void Insert(T data, GH_Path path, int index) => EnsurePath(path).Insert(index, data);
        public bool RemovePath(GH_Path path) => _data.Remove(path);
        public void Clear() => _data.Clear();
        public List<T> AllData() => _data.Values.SelectMany(b => b).ToList();
        public void Flatten(GH_Path path = null)
        {
            var all = AllData();
            _data.Clear();
            _data[path ?? new GH_Path(0)] = all;
        }
        public void Graft(bool ignoreNulls)
        {
            // The ignoreNulls flag is ignored in this stub, so every item, null or not, gets its
            // own branch. The SDK takes the flag into account.
            var old = _data.ToList();
            _data.Clear();
            foreach (var kv in old)
                for (int i = 0; i < kv.Value.Count; i++) _data[kv.Key.AppendElement(i)] = new List<T> { kv.Value[i] };
        }
        /// <summary>Removes the leading path elements that every branch shares.</summary>
        public void SimplifyPaths()
        {
            var paths = Paths.ToList();
            if (paths.Count == 0) return;
            int common = 0, min = paths.Min(p => p.Length);
            while (common < min - 1 && paths.All(p => p[common] == paths[0][common])) common++;
            if (common == 0) return;
            var old = _data.ToList();
            _data.Clear();
            foreach (var kv in old) _data[new GH_Path(kv.Key.Indices.Skip(common).ToArray())] = kv.Value;
        }

        /// <summary>Numbers the branches {0}, {1}, ... in their present order.</summary>
        public void RenumberPaths()
        {
            var old = _data.Values.ToList();
            _data.Clear();
            for (int i = 0; i < old.Count; i++) _data[new GH_Path(i)] = old[i];
        }
        public string TopologyDescription => DataTreeText.Topology(_data.Select(kv => new KeyValuePair<GH_Path, int>(kv.Key, kv.Value.Count)));
        public override string ToString() => $"Tree (Branches: {BranchCount}, Items: {DataCount})";
    }
}
