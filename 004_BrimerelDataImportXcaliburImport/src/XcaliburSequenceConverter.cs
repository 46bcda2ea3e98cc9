using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Brimerel.DataImport.Utilities;
using BrimerelFisher.Foundation.IO;
using Transaction = System.Transactions.Transaction;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    /// <summary>
    /// Class to convert from Xcalibur 3 Sequence to IonX Sequence object.
    /// </summary>
    internal class XcaliburSequenceConverter
    {
        /// <summary>
        /// Files to convert
        /// </summary>
        private readonly IEnumerable<FileInfo> m_Files;

        /// <summary>
        /// Parent item
        /// </summary>
        private readonly IParentItem m_ParentItem;

        /// <summary>
        /// Name of the processing method for this conversion.
        /// </summary>
        private readonly string m_ProcessingMethodName;
        
        /// <summary>
        /// Xcalibur sequence
        /// </summary>
        private readonly BrimerelFisher.Foundation.IO.Sequence m_XSequence;

        /// <summary>
        /// Chromeleon sequence
        /// </summary>
        private ISequence m_Sequence;

        static int NumberOfFilesPerBatch = 50;

        /// <summary>
        /// Xcalibur raw file format indicating result files.
        /// </summary>
        public static readonly string RawFileExtension = "raw";

        internal static readonly string DefaultProcessingMethodName = "procmeth";

        #region Properties
        
        /// <summary>
        /// Get/Set Transaction comment for XcaliburSequenceConverter
        /// </summary>
        public string TransactionComment { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="XcaliburSequenceConverter"/>
        /// class.
        /// </summary>
        /// <param name="xSequence">
        /// An Xcalibur 3 sequence.
        /// </param>
        /// <param name="parentItem">
        /// The parent container for the sequence to be created.
        /// </param>
        /// <param name= "processingMethodName">
        /// The name of the processing method to create. If this parameter is
        /// <c>null</c> then a name will be automatically generated for the item.
        /// </param>
        public XcaliburSequenceConverter(BrimerelFisher.Foundation.IO.Sequence xSequence, IParentItem parentItem, string processingMethodName)
            : this(parentItem, processingMethodName)
        {
            m_XSequence = xSequence;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XcaliburSequenceConverter"/>
        /// class.
        /// </summary>
        /// <param name="files">
        /// Files to create the sequence from.
        /// </param>
        /// <param name="parentItem">
        /// The parent container for the sequence to be created.
        /// </param>
        /// <param name= "processingMethodName">
        /// The name of the processing method to create. If this parameter is
        /// <c>null</c> then a name will be automatically generated for the item.
        /// </param>
        public XcaliburSequenceConverter(IEnumerable<FileInfo> files, IParentItem parentItem, string processingMethodName)
            : this(parentItem, processingMethodName)
        {
            m_Files = files;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XcaliburSequenceConverter"/>
        /// class.
        /// </summary>
        /// <param name="parentItem">
        /// The parent container for the sequence to be created.
        /// </param>
        /// <param name= "processingMethodName">
        /// The name of the processing method to create. If this parameter is
        /// <c>null</c> then a name will be automatically generated for the item.
        /// </param>
        private XcaliburSequenceConverter(IParentItem parentItem, string processingMethodName)
        {
            m_ParentItem             = parentItem;
            // Only null falls back to the default name; an empty string is kept as given.
            m_ProcessingMethodName   = processingMethodName ?? DefaultProcessingMethodName;
        }

        /// <summary>
        /// Gets the converted sequence containing the exisitng Xcalibur data.
        /// </summary>
        public ISequence Sequence
        {
            get
            {
                if (m_Sequence == null)
                {
                    // A sequence source takes precedence over a file list. If neither was
                    // supplied, the result stays null and every read tries again.
                    if (m_XSequence != null)
                    {
                        CreateFromSequence();
                    }
                    else if (m_Files != null)
                    {
                        CreateFromFiles();
                    }
                }
                return m_Sequence;
            }
        }

        /// <summary>
        /// Create the sequence from a set of files.
        /// This may be null if the creation was not possible.
        /// </summary>
        private void CreateFromFiles()
        {
            // Create the Chromeleon sequence
            m_Sequence = new Mivotor.Chromeleon.Data.Sequence();
            var cacheTransactionScope = new CacheTransactionScope();
            TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
            TransactionHelper.SetTransactionComment(System.Transactions.Transaction.Current, TransactionComment);

            // Add the sequence to the parent
            m_Sequence.Parent = m_ParentItem;

            // Add a processing method (required by the injections)
            IProcessingMethod processingMethod = m_Sequence.ProcessingMethods.AddNew() as IProcessingMethod;
            if (processingMethod != null)
            {
                processingMethod.Name = m_ProcessingMethodName;
            }

            // Counting starts at 1 for the first batch, so the first batch closes after 49 files.
            // Later batches restart at 0 and close after 50. For example, 120 files commit as 49,
            // 50 and 21.
            int batchCount = 1;

            // With no files the loop never runs, so the scope opened above has to be completed and
            // disposed here. Otherwise it would be left open.
            if (!m_Files.Any())
            {
                cacheTransactionScope.Complete();
                cacheTransactionScope.Dispose();
            }

            // For each file in the set add it as an injection
            foreach (FileInfo file in m_Files)
            {
                // A count of zero means the previous batch's scope was just closed, so a fresh
                // scope is needed before adding more work.
                if (batchCount == 0)
                {
                    cacheTransactionScope = new CacheTransactionScope();
                }

                batchCount++; 

                // This is repeated on every pass because a new scope may have been opened. The
                // settings must be applied to whichever transaction is current now.
                TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
                TransactionHelper.SetTransactionComment(System.Transactions.Transaction.Current, TransactionComment);

                // Create a conversion object to create the injection.
                using (var rawFile = new BrimerelFisher.Foundation.IO.RawFile())
                {
                    // A file that fails to open is skipped without an import event, but it still
                    // counts toward the batch size.
                    if (rawFile.Open(file.FullName))
                    {
                        var conversion = new XcaliburRawFileConverter(rawFile, m_Sequence);

                        IInjection injection = null;
                        try
                        {
                            // A conversion failure is reported and the file skipped. The injection
                            // stays null, so nothing is added to the sequence.
                            injection = conversion.Injection;
                        }
                        catch (Exception e)
                        {
                            // Disposing the injection appears to cause lockups, so decided we won't (started after transactions were introduced)
                            ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(e));
                        }

                        if (injection != null)
                        {
                            // Add the injection to the sequence
                            m_Sequence.Injections.Add(injection);

                            // Assign the processing method
                            injection.ProcessingMethod = processingMethod;
                        }
                    }
                }

                // To save memory, every 50 files we complete the transaction, and create a new transaction
                if (batchCount == NumberOfFilesPerBatch || m_Files.Last().Equals(file))
                {
                    // Every batch ends here, either at the batch size or at the last file. Last()
                    // compares by Equals, so only the final element triggers the tail commit.
                    if (cacheTransactionScope != null)
                    {
                        cacheTransactionScope.Complete();
                        cacheTransactionScope.Dispose();
                    }

                    batchCount = 0;
                }
            }
        }

        /// <summary>
        /// Create the sequence from an Xcalibur sequence.
        /// This may be null if the creation was not possible.
        /// </summary>
        private void CreateFromSequence()
        {
            // Create the Chromeleon sequence
            m_Sequence = new Mivotor.Chromeleon.Data.Sequence();
            var cacheTransactionScope = new CacheTransactionScope();
            TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
            TransactionHelper.SetTransactionComment(System.Transactions.Transaction.Current, TransactionComment);

            // Add the sequence to the parent
            m_Sequence.Parent = m_ParentItem;

            // Add a processing method (required by the injections)
            IProcessingMethod processingMethod = m_Sequence.ProcessingMethods.AddNew() as IProcessingMethod;
            // On this path the method is named after the .sld file, so m_ProcessingMethodName is
            // not used.
            string sequenceName = Path.GetFileNameWithoutExtension(m_XSequence.FileName);
            // GetFileNameWithoutExtension returns null for a null file name, leaving the method
            // unnamed.
            if (sequenceName != null && processingMethod != null)
            {
                processingMethod.Name = sequenceName;
            }

            int batchCount = 1;

            int numberOfSequenceRows = m_XSequence.RowCount;

            // A sequence with no rows never enters the loop, so the first scope is closed here.
            if (numberOfSequenceRows == 0)
            {
                cacheTransactionScope.Complete();
                cacheTransactionScope.Dispose();
            }

            for (int i = 0; i < numberOfSequenceRows; ++i)
            {
                if (batchCount == 0)
                {
                    cacheTransactionScope = new CacheTransactionScope();
                }

                batchCount++;

                TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
                TransactionHelper.SetTransactionComment(System.Transactions.Transaction.Current, TransactionComment);

                SequenceRow row = m_XSequence.GetRow(i);

                string sequenceRowFilePathFolder = row.Path;
                // For a row with Path "D:\runs" and RawFile "s01", this gives "D:\runs\s01.raw".
                string rawFileName = string.Format("{0}.{1}", row.RawFile, RawFileExtension);
                string filePath = Path.Combine(sequenceRowFilePathFolder, rawFileName);

                string resolvedFilePath = null;
                if (File.Exists(filePath))
                {
                    resolvedFilePath = filePath;
                }
                else
                {
                    // Unable to locate file by the full path in the sequence row.  Try to locate in raw directory.
                    // I.e. if sequence file open was x:\data\test.sld
                    // check x:\data\test.raw
                    string sldDir = Path.GetDirectoryName(m_XSequence.FileName);
                    // GetDirectoryName returns null for a root path, and then the fallback lookup
                    // is skipped.
                    if (sldDir != null)
                    {
                        filePath = Path.Combine(sldDir, rawFileName);
                        if (File.Exists(filePath))
                        {
                            resolvedFilePath = filePath;
                        }
                    }
                }

                // A row whose file cannot be found is reported and skipped, but it still counts
                // toward the batch size.
                if (resolvedFilePath == null)
                {
                    var args = ImportEventArgs.GeneralError(string.Format(Properties.Resources.UnableToLocateRawFile, rawFileName));
                    ImportHelper.RaiseImportEvent(this, args);
                }
                else
                {
                    // Convert raw file to an Injection.
                    using (var rawFile = new BrimerelFisher.Foundation.IO.RawFile())
                    {
                        if (rawFile.Open(resolvedFilePath))
                        {
                            var converter = new XcaliburRawFileConverter(rawFile, m_Sequence);

                            IInjection injection = null;
                            try
                            {
                                injection = converter.Injection;

                                // Values from the raw file win. Row values only fill a comment or
                                // position that is empty, or a type that is still Undefined.
                                if (string.IsNullOrEmpty(injection.Comment.Value))
                                {
                                    injection.Comment.Value = ImportHelper.CheckInjectionComment(this, row.Comment, injection.Name);
                                }

                                if (injection.Type.Value == (double) Mivotor.Chromeleon.Data.SampleType.Undefined)
                                {
                                    injection.Type.Value = (double)XcaliburRawFileConverter.GetSampleType(row.Sample);
                                }

                                if (string.IsNullOrEmpty(injection.Position.Value))
                                {
                                    injection.Position.Value = row.Vial;
                                }
                            }
                            catch (Exception e)
                            {
                                // Disposing the injection appears to cause lockups, so decided we won't (started after transactions were introduced)
                                ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(e));
                            }

                            if (injection != null)
                            {
                                // Now add the injection to the sequence
                                m_Sequence.Injections.Add(injection);

                                // Assign the processing method
                                injection.ProcessingMethod = processingMethod;
                            }
                        }
                        else
                        {
                            // Unlike the file-list path, a failed open is reported here.
                            ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(string.Format(Properties.Resources.UnableToOpenRawFile, resolvedFilePath)));
                        }
                    }
                }

                // To save memory, every 50 files we complete the transaction, and create a new transaction
                if (batchCount == NumberOfFilesPerBatch || i == numberOfSequenceRows - 1)
                {
                    // The batch closes at the batch size or on the last row, so the trailing
                    // partial batch is always committed.
                    if (cacheTransactionScope != null)
                    {
                        cacheTransactionScope.Complete();
                        cacheTransactionScope.Dispose();
                    }

                    batchCount = 0;
                }
            }
        }
    }
}
