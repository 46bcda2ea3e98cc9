using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Data;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    /// <summary>
    /// Xcalibur RAW Sequence (*.sld) importer.
    /// </summary>
    internal class XcaliburSldImporter : ImportPluginBase
    {
        /// <summary>
        /// Perform the actual import.
        /// </summary>
        /// <param name="sources">
        /// The source file names.
        /// </param>
        /// <param name="parent">
        /// The parent container into which the imported <see cref="IDataItem"/>
        /// object should be placed.
        /// </param>
        /// <param name="requiresLock">
        /// Should this plugin lock the import?
        /// </param>
        /// <returns>
        /// The imported data item.
        /// This may be null if there was a problem importing the data.
        /// </returns>
        protected override IDataItem Import(IEnumerable<string> sources, IParentItem parent, out bool requiresLock)
        {
            requiresLock = false;

            // The privilege is checked before any file is opened. Without it, the user sees an
            // event and nothing is imported.
            if (!Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.HasPrivilege("ImportNonChromeleonData"))
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Brimerel.DataImport.Utilities.Properties.Resources.NoPrivilege_NonCMBX));
                return null;
            }


            ISequence sequence = null;

            string[] array = sources.ToArray();
            // Exactly one .sld path is accepted. Any other count throws instead of raising an
            // import event.
            if (array.Length != 1)
            {
                throw new InvalidOperationException();
            }

            var xcaliburSequence = new BrimerelFisher.Foundation.IO.Sequence();
            // If the sequence file cannot be opened, null is returned without an import event.
            if (xcaliburSequence.Open(array[0]))
            {
                String procMethodName = Path.GetFileNameWithoutExtension(xcaliburSequence.FileName);

                // The comment is passed on so the converter can stamp it on each batch transaction
                // it opens.
                var converter = new XcaliburSequenceConverter(xcaliburSequence, parent, procMethodName){TransactionComment=TransactionComment};
                sequence = converter.Sequence;
            }

            requiresLock = false;

            return sequence;
        }

        /// <summary>
        /// Indicates whether this import plugin creates its own transaction.
        /// </summary>
        public override bool RequiresTransactionWrapper
        {
            // This is false because the sequence converter opens and commits its own scope per
            // batch.
            get { return false; }
        }
    }
}
