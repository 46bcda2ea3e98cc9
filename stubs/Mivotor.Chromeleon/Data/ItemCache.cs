// Stand-in for the host's item cache (Mivotor.Chromeleon.Data): the data store's items by URL; the host stand-in puts in what it read from files, each thread works through a cache of its own.
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>The kind of item a URL names, by its extension (seq for a sequence).</summary>
    public class ItemType
    {
        public ItemType(string extension)
        {
            Extension = extension;
        }

        public string Extension { get; private set; }
    }

    public sealed class ItemCache : IDisposable
    {
        private static readonly Dictionary<Uri, IDataItem> s_Store = new Dictionary<Uri, IDataItem>();
        [ThreadStatic]
        private static ItemCache s_Current;

        public static ItemCache Current
        {
            get { return s_Current ?? (s_Current = new ItemCache()); }
            set { s_Current = value; }
        }

        /// <summary>Puts an item and the items below it in the store, each at its URL (set here from the parent's where it has none).</summary>
        public static void Add(DataItem item, Uri url)
        {
            item.Url = url;
            lock (s_Store)
                s_Store[url] = item;
            foreach (var child in item.Children)
            {
                var data = child as DataItem;
                if (data != null)
                    Add(data, data.Url ?? new Uri(url.AbsoluteUri.TrimEnd('/') + "/" + Uri.EscapeDataString(data.Name)));
            }
        }

        /// <summary>The item at the URL, or null; a sequence folder on this machine (and so its injections) is read the first time it is asked for.</summary>
        public static IDataItem GetItem(Uri url)
        {
            IDataItem item;
            lock (s_Store)
            {
                if (url == null)
                    return null;
                if (!s_Store.TryGetValue(url, out item) && url.IsFile)
                {
                    string path = url.LocalPath.TrimEnd('/', '\\');
                    string folder = path.EndsWith(".seq") ? path : Path.GetExtension(path) == ".inj" ? Path.GetDirectoryName(path) : null;
                    if (folder != null && Directory.Exists(folder))
                    {
                        Add(SequenceFolder.Read(folder), new Uri(folder));
                        s_Store.TryGetValue(url, out item);
                    }
                }
                return item;
            }
        }

        public static ItemType GetItemTypeFromUri(Uri url)
        {
            return new ItemType(Path.GetExtension(url.AbsolutePath).TrimStart('.'));
        }

        public void Dispose()
        {
            if (s_Current == this)
                s_Current = null;
        }
    }
}
