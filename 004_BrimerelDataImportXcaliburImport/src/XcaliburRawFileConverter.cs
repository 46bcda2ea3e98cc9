using System;
using System.IO;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using Brimerel.DataImport.Utilities;
using Brimerel.ImportFramework.ImportedResultsFramework;
using BrimerelFisher.Foundation.IO;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    /// <summary>
    /// Class to convert from Xcalibur 3 RAW file to IonX Injection object.
    /// </summary>
    internal class XcaliburRawFileConverter
    {
        /// <summary>
        /// The parent sequence.
        /// </summary>
        private readonly ISequence m_Parent;

        /// <summary>
        /// The Xcalibur raw file.
        /// </summary>
        private readonly BrimerelFisher.Foundation.IO.RawFile m_RawFile;

        /// <summary>
        /// The injection.
        /// </summary>
        private IInjection m_Injection;

        /// <summary>
        /// Initializes a new instance of the <see cref="XcaliburRawFileConverter"/>
        /// class.
        /// </summary>
        /// <param name="rawFile">
        /// The Xcalibur 3 open raw file.
        /// </param>
        /// <param name="parent">
        /// The parent sequence.
        /// This maybe null.
        /// </param>
        public XcaliburRawFileConverter(BrimerelFisher.Foundation.IO.RawFile rawFile, ISequence parent)
        {
            m_RawFile       = rawFile;
            m_Injection = null;
            m_Parent        = parent;
        }

        /// <summary>
        /// Gets the converted injection containing the exisitng Xcalibur data.
        /// </summary>
        public IInjection Injection
        {
            get
            {
                // The injection is built on first read and then cached. m_Injection is assigned
                // before the data items are created and before the commit, so if that later work
                // throws, later reads return the partly built injection and do not rebuild it.
                if (m_Injection == null)
                {
                    CreateInjection();
                }

                return m_Injection;
            }
        }

        /// <summary>
        /// Create the injection from the raw file.
        /// </summary>
        private void CreateInjection()
        {
            // Get the sample information from the SequenceRow.
            SequenceRow sequenceRow = m_RawFile.SeqRow;

            // Get the file name.
            var fileName = m_RawFile.FileName;

            // By default, use the file name as the injection name.
            String injectionName = Path.GetFileNameWithoutExtension(fileName);

            // If there is sample information available, use the sample name from Xcalibur.
            if (sequenceRow != null && !String.IsNullOrWhiteSpace(sequenceRow.SampleName))
            {
                // A non-blank Xcalibur sample name wins over the file name. If the sample name is
                // missing or whitespace, "C:\data\run01.raw" gives the name "run01".
                injectionName = sequenceRow.SampleName;
            }

            // Clean up the name.
            string sanitisedInjectionName = DataItemArgumentTester.SanitiseItemName(injectionName, ItemTypeId.Injection, string.Empty);

            // Create the Chromeleon injection.
            m_Injection = new Injection(sanitisedInjectionName);

            // If there is sample information available, use it for the injection properties.
            if (sequenceRow != null)
            {
                m_Injection.Position.Value = sequenceRow.Vial;
                // The mapped enum is stored as a nullable double because Type holds a numeric
                // value. Unlisted raw types become Undefined.
                m_Injection.Type.Value     = (double?)GetSampleType(sequenceRow.Sample);
                // This passes the name before sanitising, not the sanitised name given to the
                // Injection constructor.
                m_Injection.Comment.Value  = ImportHelper.CheckInjectionComment(this, sequenceRow.Comment, injectionName);
            }

            m_Injection.Status.Value     = 3;

            // Set the injection time.
            m_Injection.InjectTime.Value = m_RawFile.CreationDate;

            // Add the injection to the sequence.
            if (m_Parent != null)
            {
                m_Injection.Parent = m_Parent;
            }

            // Create a data item for the mass spectra, if any were found.
            if (m_RawFile.GetInstrumentCountOfType(InstrumentType.TypeMassSpec) > 0)
            {
                // The MS item name is sanitised separately under MSImportItem rules, so it can
                // differ from the injection name.
                string nameOfMsItem        = DataItemArgumentTester.SanitiseItemName(injectionName, ItemTypeId.MSImportItem, string.Empty);
                var    msRawImportMetadata = new MSRawImportMetadata { Name = nameOfMsItem };
                var    fileInfo            = new FileInfo(fileName);

                // The file stream is disposed as soon as the MSRawItem constructor returns. The
                // item has to read everything it needs during construction.
                using (Stream fileStream = fileInfo.OpenRead())
                {
                    // With the default option this scope joins any ambient transaction. Its
                    // Complete only votes, and the data is kept only if the enclosing scope also
                    // completes.
                    using (var transactionScope = new TransactionScope())
                    {
#pragma warning disable 168
                        var msRawItem = new MSRawItem(fileStream, msRawImportMetadata, m_Injection);
#pragma warning restore 168

                        transactionScope.Complete();
                    }
                }
            }

            // Create channels for data (like analog outputs) which are not mass spec.
            NonMSChannelCreator.CreateNonMSChannels(m_RawFile, m_Injection);

            // A failed commit is reported as an import event and not rethrown, so callers still
            // receive the injection.
            using (var importer = m_Injection.CreateImportInterface())
            {
                try
                {
                    // Commit the newly created injection.
                    importer.Commit();
                }
                catch(Exception e)
                {
                    // Disposing the injection appears to cause lockups, so decided we won't (started after transactions were introduced)

                    // Error raised.
                    ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(e));
                }
            }
        }


        /// <summary>
        /// Maps the Xcalibur raw SampleType to that expected for the chromeleon injection.
        /// </summary>
        /// <param name="sampleType">
        /// The SampleType enumeration from the <see cref="SequenceRow"/>.
        /// </param>
        /// <returns>
        /// A <see cref="Mivotor.Chromeleon.Data.SampleType"/> for the Chromeleon Injection instance.
        /// </returns>
        internal static Mivotor.Chromeleon.Data.SampleType GetSampleType(BrimerelFisher.Foundation.IO.SampleType sampleType)
        {
            // Later code treats Undefined as "no type from the raw file" and fills it from the
            // sequence row.
            switch (sampleType)
            {
                case BrimerelFisher.Foundation.IO.SampleType.Standard:
                case BrimerelFisher.Foundation.IO.SampleType.QC:
                case BrimerelFisher.Foundation.IO.SampleType.SystemSuitabilityQC:
                case BrimerelFisher.Foundation.IO.SampleType.PreStandardCalibration:    
                    return Mivotor.Chromeleon.Data.SampleType.Standard;

                case BrimerelFisher.Foundation.IO.SampleType.Unknown:
                    return Mivotor.Chromeleon.Data.SampleType.Sample;

                case BrimerelFisher.Foundation.IO.SampleType.Blank:
                case BrimerelFisher.Foundation.IO.SampleType.CleaningOrBlank:
                    return Mivotor.Chromeleon.Data.SampleType.Blank;

                case BrimerelFisher.Foundation.IO.SampleType.None:
                case BrimerelFisher.Foundation.IO.SampleType.Solvent:      
                    return Mivotor.Chromeleon.Data.SampleType.Undefined;
                
                default:
                    return Mivotor.Chromeleon.Data.SampleType.Undefined;
            }
        }
    }
}
