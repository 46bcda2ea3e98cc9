/*
 * Imports Xcalibur raw files as a Chromeleon sequence through the plugin base. PreImport groups
 * the chosen files by folder and orders each group by creation date. Import first checks the
 * user's privilege, then builds either a one-injection sequence from a single file or hands
 * several files to XcaliburSequenceConverter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Brimerel.DataImporter;
using Brimerel.DataImport.Utilities;
using BrimerelFisher.Foundation.IO;
using Brimerel.DataImport.XcaliburImportPlugin.Properties;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    class XcaliburRawImporter : ImportPluginBase
    {
        #region Methods

        /// <summary>
        /// Does xcalibur raw file import.
        /// </summary>
        /// <param name="sources">The list of file names</param>
        /// <param name="parent">The parent data item in the data tree</param>
        /// <param name="requiresLock">Flags whether the import requires locking or not</param>
        /// <returns>The resultant new data item.</returns>
        protected override IDataItem Import(IEnumerable<string> sources, IParentItem parent, out bool requiresLock)
        {
            // The lock flag is false on every path.
            requiresLock = false;
            if (!LogonData.HasPrivilege("ImportNonChromeleonData"))
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Brimerel.DataImport.Utilities.Properties.Resources.NoPrivilege_NonCMBX));
                return null;
            }

            var files = sources.Select(s => new FileInfo(s)).ToArray();

            ISequence converter = null;

            // Zero files throws, one file is converted directly, and two or more go through the
            // sequence converter.
            if (files.Length == 1)
            {
                // The scope is completed only after the sequence is built, so an early return when
                // the file cannot be opened leaves it uncompleted.
                using (var scope = new CacheTransactionScope())
                {
                    TransactionHelper.SetTransactionComment(System.Transactions.Transaction.Current, this.TransactionComment);
                    using (var rawFile = new RawFile())
                    {
                        if (!rawFile.Open(files[0].FullName, BrimerelFisher.Foundation.IO.OpenFlag.ReadOnly))
                        {
                            ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(string.Format(Resources.UnableToOpenRawFile, files[0].FullName)));
                            requiresLock = false;
                            return null;
                        }

                        var seq = new Mivotor.Chromeleon.Data.Sequence { Parent = parent };
                        converter = seq;
                        // Keep track of this proc method...            
                        var procMethod = converter.ProcessingMethods.AddNew() as IProcessingMethod;
                        if (procMethod != null)
                        {
                            procMethod.Name = XcaliburSequenceConverter.DefaultProcessingMethodName;
                        }
                        var xcalRaw = new XcaliburRawFileConverter(rawFile, converter);
                        var injection = xcalRaw.Injection;
                        converter.Injections.Add(injection);
                        injection.ProcessingMethod = procMethod;

                        rawFile.Close();
                    }
                    scope.Complete();
                }
            }
            else if (files.Length > 1)
            {
                // The multi-file path has no transaction scope of its own here; the comment is
                // passed on through TransactionComment instead.
                converter = new XcaliburSequenceConverter(files, parent, null) { TransactionComment = TransactionComment }.Sequence;
            }
            else
            {
                // This should not ever happen
                throw new InvalidOperationException();
            }

            return converter;
        }
        
        #endregion

        /// <summary>
        /// Results are yielded lazily, one folder at a time, and each file is opened by GetDateTime
        /// during sorting.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> PreImport(IEnumerable<FileInfo> allFiles)
        {
            var fileSets = ImportHelper.GroupByFolder(allFiles).
                ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            foreach (var folder in fileSets.Keys)
            {
                IEnumerable<FileInfo> sortedFiles = fileSets[folder].ToArray();
                sortedFiles = ImportHelper.SortByDate(sortedFiles, GetDateTime);
                yield return new KeyValuePair<string, IEnumerable<FileInfo>>(folder, sortedFiles);
            }
        }

        public override DateTime GetDateTime(FileInfo file)
        {
            var rawFile = new RawFile();
            DateTime openDate;
            if (rawFile.Open(file.FullName, OpenFlag.ReadOnly))
            {
                openDate = rawFile.CreationDate;
                rawFile.Close();
            }
            else
            {
                openDate = default(DateTime);
            }

            // Both an unreadable file and a file whose creation date is the default value end up
            // with DateTime.MaxValue, the latest possible date.
            if (openDate == default(DateTime))
            {
                openDate = DateTime.MaxValue;
            }

            return openDate;
        }

        /// <summary>
        /// Gets a value indicating whether this plugin supports the MultiFile property in IImportPlugin.
        /// </summary>
        public override bool SupportsMultiFileImport 
        {
            get { return true; }
        }

        public override bool RequiresTransactionWrapper
        {
            get
            {
                // Import opens its own CacheTransactionScope on the single-file path, so no outer
                // wrapper is requested.
                return false;
            }
        }

        /// <summary>
        /// Pairs a chromatogram trace type with the display name used in channel names. Both values
        /// are fixed at construction because only code inside the class can set them.
        /// </summary>
        internal class TraceChannel
        {
            public TraceChannel(ChromatogramSettings.TraceType type, string channelName)
            {
                TraceType = type;
                ChannelName = channelName;
            }
            public ChromatogramSettings.TraceType TraceType { get; private set; }
            public String ChannelName { get; private set; }
        }
    }
}
