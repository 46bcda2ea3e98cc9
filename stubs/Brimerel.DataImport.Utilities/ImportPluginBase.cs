// Stand-in for the maker's import framework (Brimerel.DataImporter): the base class of an import plug-in, and the host's call into it.
using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.Data;

namespace Brimerel.DataImporter
{
    public abstract class ImportPluginBase
    {
        /// <summary>The comment the host gives the import's transactions.</summary>
        public string TransactionComment { get; set; }

        /// <summary>Several files go to one Import call (else one call a file).</summary>
        public virtual bool SupportsMultiFileImport { get { return false; } }

        /// <summary>The host opens the cache transaction around Import.</summary>
        public virtual bool RequiresTransactionWrapper { get { return true; } }

        protected abstract IDataItem Import(IEnumerable<string> sources, IParentItem parent, out bool requiresLock);

        /// <summary>The sets of files to import together, by name; all files in one set unless the plug-in says otherwise.</summary>
        public virtual IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> PreImport(IEnumerable<FileInfo> allFiles)
        {
            yield return new KeyValuePair<string, IEnumerable<FileInfo>>(string.Empty, allFiles);
        }

        /// <summary>When the file was made; the file system's time unless the plug-in reads it.</summary>
        public virtual DateTime GetDateTime(FileInfo file)
        {
            return file.CreationTime;
        }

        /// <summary>The host's call: Import, within a cache transaction when the plug-in asks for one.</summary>
        public IDataItem ImportSources(IEnumerable<string> sources, IParentItem parent, out bool requiresLock)
        {
            if (!RequiresTransactionWrapper)
                return Import(sources, parent, out requiresLock);
            using (var scope = new CacheTransactionScope())
            {
                var item = Import(sources, parent, out requiresLock);
                scope.Complete();
                return item;
            }
        }
    }
}
