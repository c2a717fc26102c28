// Stand-in for the PD1460 programmer's memory card: an in-memory FAT-like file system with a
// current directory, as the programmer's file system service (SAPI 0x14) works on it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pd1460StandIn
{
    /// <summary>
    /// A file or directory of the stand-in's drive.
    /// </summary>
    public class StandInNode
    {
        public string Name { get; set; }
        public bool IsDirectory { get; set; }
        public StandInNode Parent { get; set; }
        public List<StandInNode> Children { get; } = new List<StandInNode>();
        public byte[] Data { get; set; } = new byte[0];

        /// <summary>
        /// Seconds since 2000-01-01, as the programmer keeps its times.
        /// </summary>
        public uint Modified { get; set; }

        public string FullName
        {
            get
            {
                if (Parent == null)
                {
                    return "/";
                }
                return Parent.Parent == null ? "/" + Name : Parent.FullName + "/" + Name;
            }
        }

        public StandInNode Find(string name)
        {
            return Children.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The drive: a root directory, a current directory and a fixed size.
    /// </summary>
    public class StandInFileSystem
    {
        public const uint TotalSize = 64 * 1024 * 1024;

        public StandInNode Root { get; private set; }
        public StandInNode Current { get; set; }

        /// <summary>
        /// Source of modification times (the programmer's clock).
        /// </summary>
        public Func<uint> Clock { get; set; } = () => 0;

        public StandInFileSystem()
        {
            Format();
        }

        public void Format()
        {
            Root = new StandInNode { Name = string.Empty, IsDirectory = true };
            Current = Root;
        }

        public uint UsedSize
        {
            get { return (uint)All(Root).Where(n => !n.IsDirectory).Sum(n => (long)n.Data.Length); }
        }

        private static IEnumerable<StandInNode> All(StandInNode node)
        {
            yield return node;
            foreach (var child in node.Children)
            {
                foreach (var n in All(child))
                {
                    yield return n;
                }
            }
        }

        /// <summary>
        /// Resolves a name or path relative to the current directory ("..", "/A/B", "B").
        /// </summary>
        public StandInNode Resolve(string path)
        {
            var node = path.StartsWith("/") ? Root : Current;
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part == ".")
                {
                    continue;
                }
                if (part == "..")
                {
                    node = node.Parent ?? node;
                    continue;
                }
                node = node.IsDirectory ? node.Find(part) : null;
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        public StandInNode CreateDirectory(string path)
        {
            int slash = path.LastIndexOf('/');
            var parent = slash < 0 ? Current : Resolve(slash == 0 ? "/" : path.Substring(0, slash));
            string name = slash < 0 ? path : path.Substring(slash + 1);
            if (parent == null || !parent.IsDirectory || parent.Find(name) != null)
            {
                return null;
            }
            var node = new StandInNode { Name = name, IsDirectory = true, Parent = parent, Modified = Clock() };
            parent.Children.Add(node);
            return node;
        }

        /// <summary>
        /// Creates the file or empties the existing one.
        /// </summary>
        public StandInNode CreateFile(string path, byte[] data)
        {
            int slash = path.LastIndexOf('/');
            var parent = slash < 0 ? Current : Resolve(slash == 0 ? "/" : path.Substring(0, slash));
            string name = slash < 0 ? path : path.Substring(slash + 1);
            if (parent == null || !parent.IsDirectory || string.IsNullOrEmpty(name))
            {
                return null;
            }
            var node = parent.Find(name);
            if (node == null)
            {
                node = new StandInNode { Name = name, Parent = parent };
                parent.Children.Add(node);
            }
            else if (node.IsDirectory)
            {
                return null;
            }
            node.Data = data ?? new byte[0];
            node.Modified = Clock();
            return node;
        }

        /// <summary>
        /// Deletes the files of the current directory that match the pattern ("*.*", "*.BMC",
        /// a name); returns how many were deleted.
        /// </summary>
        public int DeleteFiles(string pattern)
        {
            var files = Current.Children.Where(c => !c.IsDirectory && Matches(c.Name, pattern)).ToList();
            foreach (var file in files)
            {
                Current.Children.Remove(file);
            }
            return files.Count;
        }

        private static bool Matches(string name, string pattern)
        {
            if (pattern == "*.*" || pattern == "*")
            {
                return true;
            }
            if (pattern.StartsWith("*."))
            {
                return name.EndsWith(pattern.Substring(1), StringComparison.OrdinalIgnoreCase);
            }
            return string.Equals(name, pattern, StringComparison.OrdinalIgnoreCase);
        }
    }
}
