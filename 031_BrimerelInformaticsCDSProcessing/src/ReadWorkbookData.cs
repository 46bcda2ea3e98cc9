using System;
using System.Collections.Generic;
using System.Text;

using Brimerel.Informatics.CDS.Processing;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using System.Collections;
using System.Linq;




namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
    class ReadWorkbookData : IDisposable
    {
        private AtlasDataReader _ADR;
        private DataId _Id;
        private WorkbookData _wbData;
        /// <summary>
        /// Holds the method aliases seen so far, compared case-insensitively by addId.
        /// </summary>
        private ArrayList _pmMethodArr = new ArrayList();

        // constructor
        public ReadWorkbookData(DataId id)
        {
            Id = id;
        }

        /// <summary>
        /// Id stays null with this constructor, so it must be set before ReadData.
        /// </summary>
        public ReadWorkbookData()
        {
            WbData = new WorkbookData();
        }

        public DataId Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        public Brimerel.Informatics.CDS.Processing.AtlasWorkbookData.WorkbookData WbData
        {
            get
            {
                return _wbData;
            }
            set
            {
                _wbData = value;
            }
        }

        #region IDisposable Members

        // map into Open() and CloseWorkbook()
        public void Dispose()
        {
            CloseWorkbook();
            // The channels' temporary raw data files go with the data read. A read that failed
            // partway leaves null the entries it did not reach.
            if (_wbData != null && _wbData.SampleDataEntries != null)
            {
                foreach (SampleData sample in _wbData.SampleDataEntries.Where(s => s != null))
                {
                    foreach (InjectionData injection in sample.InjectionDataEntries.Where(i => i != null))
                    {
                        foreach (ChannelData channel in injection.ChannelDataEntries.Where(c => c != null))
                        {
                            ((ReadChannelData)channel.ReaderHelper).Cleanup();
                        }
                    }
                }
            }
            this._ADR = null;
            this._Id = null;
            this._pmMethodArr = null;
            this._wbData = null;

            //force system to remove unused objects
            GC.Collect();
        }

        #endregion

        /// Start the process of reading the data from the workbook.
        /// 
        /// \Param No parameters are needed, because Id is pased via the constructor.
        public bool ReadData()
        {
            // This replaces WbData on each call, so data from earlier reads is not kept.
            ProgressUpdater.Trace("ReadWorkbookData.ReadData");
            WbData = new WorkbookData();
            WbData.ProjectName = Id.Project;
            WbData.InstrumentName = Id.Instrument;
            WbData.WorkbookName = Id.FileName;

            _ADR = new Brimerel.Informatics.CDS.Processing.AtlasDataReaders.AtlasDataReader();

            // If the open fails, nothing is read and WbData holds only the project, instrument and
            // workbook names.
            bool openResult = _ADR.Open(Id.ShortId(), Id.WorkbookFolder);
            if (openResult)
            {
                ReadAnalysisHeader(_ADR);
                SendUpdateMessage(Properties.Resources.MSG_ReadAnlaysisHeader);
                // This runs before ReadSampleSequence changes Id, so it uses the sample, injection
                // and channel from the DataId passed to the constructor.
                ReadChannelProcessingStatus(_ADR);
                SendUpdateMessage(Properties.Resources.MSG_ReadChannelProcStatus);
                ReadSampleSequence(_ADR, Id);
                SendUpdateMessage(Properties.Resources.MSG_ReadSampleSequence);
                // ReadSampleSequence leaves Id.Sample at the last sample number and, once any
                // method is added, Id.Channel at 1. The later reads keyed on Id therefore use
                // those values, so moving them above ReadSampleSequence changes which rows they
                // read.
                ReadProcessingLog(Id);
                SendUpdateMessage(Properties.Resources.MSG_ReadProcessingLog);
                ReadWorkbookMethodInfo(_ADR);
                SendUpdateMessage(Properties.Resources.MSG_ReadWorkbookMethodInfo);
                ReadExtendedDictionary(_ADR);
                SendUpdateMessage(Properties.Resources.MSG_ReadExtendedDictionary);
                ReadChangeHistory(_ADR);
                SendUpdateMessage(Properties.Resources.MSG_ReadWorkbookChangeHistory);
                ReadAuditEventHistory(_ADR);
                // This message announces the instrument method read below, so it is sent after the
                // audit history read.
                SendUpdateMessage(Properties.Resources.MSG_ReadInstrumentMethods);
                ReadInstrumentMethods(_ADR);
            }
            return openResult;
        }

        /// Close workbook if it is open
        /// 
        /// \Param No parameters.
        public void CloseWorkbook()
        {
            ProgressUpdater.Trace("ReadWorkbookData.CloseWorkbook");
            if (_ADR != null)
            {
                
                _ADR.Close();
            }
        }

        /// Send an informational message to the ProgressUpdate deletgate
        /// 
        /// \Param INPUT - msg = string data to send to the progress update delegate.
        private void SendUpdateMessage(string msg)
        {
            ProgressUpdater.ShowMessage(msg, ProgressUpdater.UpdateFlags.None);
        }

        /// Reads the entire sample sequence of a workbook.
        /// 
        /// \Param INPUT - ADR = instance of the DLL to allow access to the CDS database.
        /// \Param INOUT - id  = specific iteration of the section of data to read.
        public void ReadSampleSequence(AtlasDataReader ADR, DataId id)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadSampleSequence");
            // ADR get readset
            ADR_VSAMTable vsam = (ADR_VSAMTable)ADR.GetSpecificRS(DRSID.VSAM, 0, 0, 0);
            vsam.MoveFirst();
            // With zero VSAM rows this is an empty array, and no methods are added.
            WbData.SampleDataEntries = new SampleData[vsam.GetRowCount()];

            for (int sam = 0; sam < vsam.GetRowCount(); sam++)
            {
                vsam.Move(sam);
                // Sample numbers are 1-based, so row 0 is sample 1. Id keeps the last value after
                // the loop.
                id.Sample = sam + 1;

                // Determine is "IstdMethod" or is "RegularMethod"
                bool isIstdMethod = IsIstdMethod(ADR, sam + 1);

                // Get sample level data.
                ReadSampleData samData = new ReadSampleData(ADR, id, vsam.current, isIstdMethod);
                WbData.SampleDataEntries[sam] = samData.ReadData();

                // Get the method data for this sample
                ReadMethod(ADR, Id, vsam);
            }

            // ADR get readset(8)
            ADR_INJSTTable tmpInjst;
            // INJST is read once for the whole workbook, not per sample.
            tmpInjst = (ADR_INJSTTable)ADR.GetSpecificRS(DRSID.INJST, 1, 1, 1);
            tmpInjst.MoveFirst();
            WbData.InjstEntries = tmpInjst.GetArray();
        }
    
        /// <summary>
        /// Reads the first CALM row for the given 1-based sample number.
        /// </summary>
        static private bool IsIstdMethod(AtlasDataReader ADR, int samNo)
        {
            ProgressUpdater.Trace("ReadWorkbookData.IsIstdMethod");

            ADR_CALMTable AdrCalm;

            // ADR get readset
            AdrCalm = (ADR_CALMTable)ADR.GetSpecificRS(DRSID.CALM, samNo, 1, 1);
            AdrCalm.MoveFirst();
            bool isIstd = false;
            // True only for the internal-standard types: a calibration type is set and is not
            // external standard.
            if (AdrCalm.current.cal_type != CalibrationTypeEnum.Uncalibrated &&
                AdrCalm.current.cal_type != CalibrationTypeEnum.ExternalStandard)
                isIstd = true;

            return isIstd;
        }

        /// Reads all of the SETTMTH chromatography channel data for the given sample.
        /// 
        /// \Param INPUT - AtlasDataReader atlasDataReader = connection to the CDS database.
        /// \Param INPUT - DataId dataId = specific workbook number, sample, injection and channel to read.
        /// \Param INPUT - ADR_VSAMTable vsamRset = sample level data from the read set 1.
        public void ReadMethod(AtlasDataReader atlasDataReader, DataId dataId, ADR_VSAMTable vsamRset)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadMethod");

            // ReadADRCalib.bas(method):ReadMethod()
            // + SR_1:VSAM(0,0,0)
            bool addIt = CompareMthIds(vsamRset.current);
            if (addIt)
            {
                // + GrpMethod:SR_0:SETTMTH(Sam,inj,Chan)
                DataId id = new DataId();
                id.CopyFrom(dataId);
                id.Channel = 1;    // only channel listed
                // This also sets the caller's DataId, which is the shared Id field when called
                // from ReadSampleSequence, so later reads keyed on Id use channel 1.
                dataId.Channel = 1;

                ReadMethodData methodData = new ReadMethodData(atlasDataReader, id);
                MethodData tmpMethod = methodData.ReadData();
                tmpMethod.MethodName = MakeMethodNamesAlias(vsamRset.current);
                int upper_index = 0;

                // Append new data to the end
                if (this.WbData.MethodDataEntries == null)
                {
                    upper_index = 1;
                    WbData.MethodDataEntries = new MethodData[upper_index];
                }
                else
                {
                    // The array grows by one for each new method. A length of 2 becomes 3, and the
                    // new entry goes at index 2.
                    upper_index = this.WbData.MethodDataEntries.Length + 1;
                     Array.Resize<MethodData>(ref WbData.MethodDataEntries, upper_index);
                 }
                WbData.MethodDataEntries[upper_index - 1] = tmpMethod;
           }
        }

        /// Reads the processing log and returns true if it was able to read it.
        /// 
        /// \Param INPUT - id = specific RS iteration to read; not all data is unique within a given RS.
        public bool ReadProcessingLog(DataId id)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadProcessingLog");
            bool readLogResult = true;

            // The log is read from ProcessLog.txt in the workbook folder, not through the CDS
            // connection.
            try
            {
                string procLogPath = string.Format("{0}\\{1}", id.WorkbookFolder, "ProcessLog.txt");
                System.IO.FileInfo fi = new System.IO.FileInfo(procLogPath);
                // A missing log file leaves ProcessingLog unset and still returns true. Blank
                // lines are dropped.
                if (fi.Exists == true)
                {
                    String line;
                    System.IO.TextReader tr = (System.IO.TextReader)fi.OpenText();
                    WbData.ProcessingLog = new ArrayList();
                    while ((line = tr.ReadLine()) != null)
                        if (line.Length > 0)
                            WbData.ProcessingLog.Add(line);

                    tr.Close();
                }
            }
            catch (Exception)
            {
                // Any I/O or read error returns false instead of throwing.
                readLogResult = false;
            }

            return readLogResult;
        }

        /// Reads all of the instrument method and status logs
        /// 
        /// \Param INPUT - AtlasDataReader atlasDataReader = connection to the CDS database.
        public void ReadInstrumentMethods(AtlasDataReader atlasDataReader)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadInstrumentMethods");

            bool readMethods = false;

            string instrumentId;
            if (TryReadInstrumentId(atlasDataReader, out instrumentId))
            {
                List<string> methodIds = new List<string>();

                ADR_VSAMTable vsam = (ADR_VSAMTable)atlasDataReader.GetSpecificRS(DRSID.VSAM, 0, 0, 0);
                ADR_INJSTTable injst = (ADR_INJSTTable)atlasDataReader.GetSpecificRS(DRSID.INJST, 1, 1, 1);

                int samCount = vsam.GetRowCount();
                int methodCount = 0;
                int snapshotCount = 0;
                vsam.MoveFirst();
                injst.MoveFirst();
                // The INJST cursor moves once per injection across all samples, so it stays
                // matched to samIndex and injectionNumber only while INJST rows run in
                // sample-then-injection order and their count equals the sum of num_inj over all
                // VSAM rows.
                for (int samIndex = 1; samIndex <= samCount; ++samIndex)
                {
                    int injectionNumber = 1;

                    // first try the snapshot of the instrument method (per sample).
                    uint snapshotType = 0u;
                    string methodId;
                    string methodCfsml;
                    if (TryReadInstrumentMethod(atlasDataReader, instrumentId, samIndex, injectionNumber, snapshotType, out methodId, out methodCfsml))
                    {
                        // Per-sample methods are stored once per methodId, and the Contains check
                        // is case-sensitive. The id is remembered only after a successful store,
                        // so a later sample with the same id tries again.
                        if (!methodIds.Contains(methodId))    // bug 2894
                        {
                            if (TryStoreInstrumentMethod(methodId, snapshotType, samIndex, injectionNumber, methodCfsml))
                            {
                                methodIds.Add(methodId);
                                ++methodCount;
                            }
                        }
                    }

                    // next try the snapshot of the instrument state (per injection).
                    snapshotType = 1u;
                    // The inner loop runs num_inj times for this VSAM row, so a sample with zero
                    // injections gets no snapshots or placeholders and does not advance the INJST
                    // cursor.
                    int injectionCount = vsam.current.num_inj;
                    for (injectionNumber = 1; injectionNumber <= injectionCount; ++injectionNumber)
                    {
                        if (TryReadInstrumentMethod(atlasDataReader, instrumentId, samIndex, injectionNumber, snapshotType, out methodId, out methodCfsml))
                        {
                            if (TryStoreInstrumentMethod(methodId, snapshotType, samIndex, injectionNumber, methodCfsml))
                            {
                                ++snapshotCount;
                            }
                        }
                        else
                        {
                            // couldn't read the snapshot from the database.  could be that the injection wasn't on the instrument, or
                            // ch.FOM -add- didn't complete successfully.
                            // create a placeholder instrument method with some indication why one isn't there.
                            StoreInstrumentMethodPlaceholderNoSnapshot(atlasDataReader, injst.current, methodCfsml);
                        }
                        injst.MoveNext();
                    }

                    vsam.MoveNext();
                }
                // Only per-sample methods count here; snapshots and placeholders do not. With one
                // method shared by every sample, methodCount is 1. The warning below also fires
                // when the instrument id cannot be determined.
                readMethods = (methodCount > 0);
            }

            if (!readMethods)
            {
                string msg = Properties.Resources.WARN_ReadInstrumentMethodsFailed;
                ProgressUpdater.ShowWarning(msg);
            }
        }

        /// Try to read the instrument id from the workbook.
        /// 
        /// \Param INPUT - AtlasDataReader atlasDataReader - connection to the CDS database.
        /// \Param OUTPUT - out string instrumentId - true if successful, the method's instrument id.
        private bool TryReadInstrumentId(AtlasDataReader atlasDataReader, out string instrumentId)
        {
            ProgressUpdater.Trace("ReadWorkbookData.TryReadInstrumentId");

            bool instrumentIdDetermined = false;

            instrumentId = null;
            // Starts at uint.MaxValue, so if the call leaves it unset, the warning shows that
            // value rather than one of the known sources 1 to 3.
            uint method_id_source = uint.MaxValue;

            // Any exception is swallowed and handled like a null id, and the warning below reports
            // it.
            try
            {
                instrumentId = atlasDataReader.GetInstrumentId(ref method_id_source);
                instrumentIdDetermined = (instrumentId != null);
            }
            catch (Exception)
            {
            }

            if (instrumentId == null)
            {
                string msg = string.Format(Properties.Resources.WARN_ReadInstrumentIdFormat, method_id_source);
                ProgressUpdater.ShowWarning(msg);
            }
            else if (ProgressUpdater.DebugNeeded)
            {
                string sourceName = "unknown source";
                // Only sources 1 to 3 have resource names. Any other value shows the literal
                // "unknown source".
                switch (method_id_source)
                {
                    case 1: sourceName = Properties.Resources.InstrIdSourceDsmDataId; break;
                    case 2: sourceName = Properties.Resources.InstrIdSourceSnapshot; break;
                    case 3: sourceName = Properties.Resources.InstrIdSourceFolderName; break;
                };
                string msg = string.Format(Properties.Resources.MSG_ReadInstrIdFromFormat, instrumentId, sourceName);
                ProgressUpdater.ShowMessage(msg, ProgressUpdater.UpdateFlags.None);
            }

            return instrumentIdDetermined;
        }

        /// Try to read the specified "instrument" method from the specified workbook.
        /// 
        /// \Param INPUT - AtlasDataReader atlasDataReader - connection to the CDS database.
        /// \Param INPUT - string instrumentId = instrument from which the method was taken, specified via ch.MethodDataSource
        /// \Param INPUT - int sampleNumber = sample from whose acquisition that method snapshot was taken
        /// \Param INPUT - int injectionNumber = injection in that sample when the method snapshot was taken
        /// \Param INPUT - uint snapshotType = indicates whether this is a "per sample" or "per injection" snapshot.
        /// \Param OUTPUT - out string methodId = name of the sensor method.
        /// \Param OUTPUT - out string methodCfsml = the actual CFSML of the method, or the read error message when the method cannot be read.
        private bool TryReadInstrumentMethod(AtlasDataReader atlasDataReader, string instrumentId, int sampleNumber, int injectionNumber, uint snapshotType, out string methodId, out string methodCfsml)
        {
            ProgressUpdater.Trace("ReadWorkbookData.TryReadInstrumentMethod");

            bool methodRead = false;

            methodId = null;
            methodCfsml = null;
            string msgText;
            ProgressUpdater.UpdateType msgType;
            try
            {
                methodCfsml = atlasDataReader.GetInstrMethodCfsml(instrumentId, sampleNumber, injectionNumber, snapshotType, ref methodId);
                methodRead = true;
                msgText = MakeReadInstrumentMethodMessage(methodId, snapshotType, sampleNumber, injectionNumber);
                msgType = ProgressUpdater.UpdateType.Message;
            }
            catch (Exception ex)
            {
                msgText = MakeReadInstrumentMethodWarning(ex, methodId, snapshotType, sampleNumber, injectionNumber);
                msgType = ProgressUpdater.UpdateType.Warning;

                // preserve the exception message from the connection.
                // will be stored in place of a method, don't want to lose why the method wasn't there.
                methodCfsml = ex.Message;
            }

            // Per-sample (type 0) failures always reach the user. Per-injection failures are shown
            // only in debug mode because a placeholder records them instead.
            bool reportToUser = (msgType == ProgressUpdater.UpdateType.Warning && snapshotType == 0u);
            if (reportToUser || ProgressUpdater.DebugNeeded)
            {
                ProgressUpdater.UpdateProgress(msgText, msgType, ProgressUpdater.UpdateFlags.None);
            }

            return methodRead;
        }

        private string MakeReadInstrumentMethodMessage(string methodId, uint snapshotType, int sampleNumber, int injectionNumber)
        {
            bool isSnapshot = (snapshotType != 0u);
            string message = isSnapshot
                ? string.Format(Properties.Resources.MSG_ReadInstrumentMethodSnapshotSuccessFormat, sampleNumber, injectionNumber)
                : string.Format(Properties.Resources.MSG_ReadInstrumentMethodSuccessFormat, methodId);
            return message;
        }

        private string MakeReadInstrumentMethodWarning(Exception ex, string methodId, uint snapshotType, int sampleNumber, int injectionNumber)
        {
            bool hasMethodId = !string.IsNullOrWhiteSpace(methodId);
            bool isSnapshot = (snapshotType != 0u);
            // A snapshot is always named generically. A per-sample method uses its id when one is
            // known, otherwise the generic method name.
            string name0 = isSnapshot
                            ? Properties.Resources.InstrumentMethodSnapshot
                            : hasMethodId
                                ? string.Format(Properties.Resources.InstrumentMethodWithNameFormat, methodId)
                                : Properties.Resources.InstrumentMethod;
            string preamble = string.Format(Properties.Resources.WARN_ReadSpecificInstrumentMethodFailed, name0, sampleNumber, injectionNumber);
            StringBuilder sb = new StringBuilder(preamble);

            if (ex != null && !string.IsNullOrWhiteSpace(ex.Message))
            {
                // The read warning appends the exception text on the same line. The add warning
                // below puts it on a new line indented by two spaces.
                sb.Append(":  ");
                sb.Append(ex.Message);
            }

            return sb.ToString();
        }

        private string MakeAddInstrumentMethodWarning(Exception ex, string methodId, uint snapshotType, int sampleNumber, int injectionNumber)
        {
            bool hasMethodId = !string.IsNullOrWhiteSpace(methodId);
            bool isSnapshot = (snapshotType != 0u);
            string name0 = isSnapshot
                            ? Properties.Resources.InstrumentMethodSnapshot
                            : hasMethodId
                                ? string.Format(Properties.Resources.InstrumentMethodWithNameFormat, methodId)
                                : Properties.Resources.InstrumentMethod;
            string preamble = string.Format(Properties.Resources.WARN_AddSpecificInstrumentMethodFailed, name0, sampleNumber, injectionNumber);
            StringBuilder sb = new StringBuilder(preamble);

            if (ex != null && !string.IsNullOrWhiteSpace(ex.Message))
            {
                sb.AppendLine();
                sb.Append("  ");
                sb.Append(ex.Message);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Any exception from storing is reported as a warning and turned into false, so one bad
        /// method does not stop the loop.
        /// </summary>
        private bool TryStoreInstrumentMethod(string methodId, uint snapshotType, int sampleNumber, int injectionNumber, string methodCfsml)
        {
            ProgressUpdater.Trace("ReadWorkbookData.TryStoreInstrumentMethod");

            bool modalityAdded = false;
            try
            {

                WbData.AddInstrumentMethodInfo(methodId, snapshotType, sampleNumber, injectionNumber, methodCfsml);
                modalityAdded = true;
            }
            catch (Exception ex)
            {
                string msg = MakeAddInstrumentMethodWarning(ex, methodId, snapshotType, sampleNumber, injectionNumber);
                ProgressUpdater.ShowWarning(msg);
            }

            return modalityAdded;
        }

        /// <summary>
        /// Records why the snapshot for this INJST row's sample and injection is absent, so each
        /// injection still has an entry.
        /// </summary>
        private void StoreInstrumentMethodPlaceholderNoSnapshot(AtlasDataReader atlasDataReader, INJSTData injst, string readErrorMessage)
        {
            int sampleNumber = injst.sam_no;
            int injectionNumber = injst.sam_inj_no;

            bool reasonIsWarning;
            string reasonMessage = MakeSnapshotNotPresentReasonMessage(atlasDataReader, injst, readErrorMessage, out reasonIsWarning);
            string methodCfsml = MakeSnapshotNotPresentMessage(sampleNumber, injectionNumber, reasonMessage);
            WbData.AddInstrumentMethodInfoMessagePlaceholder(sampleNumber, injectionNumber, methodCfsml, reasonIsWarning);
        }

        /// <summary>
        /// Builds the reason a per-injection snapshot is missing and reports whether it should be
        /// flagged as a warning.
        /// </summary>
        private string MakeSnapshotNotPresentReasonMessage(AtlasDataReader atlasDataReader, INJSTData injst, string readErrorMessage, out bool isWarning)
        {
            string reasonMessage = null;

            isWarning = false;

            int sampleNumber = injst.sam_no;
            int injectionNumber = injst.sam_inj_no;

            // check to see if the injection was not acquired.
            if (injst.acq_status != AcquisitionState.Acquired)
            {
                reasonMessage = Properties.Resources.WARN_InjectionNotAcquired;
            }

            if (reasonMessage == null)
            {
                reasonMessage = readErrorMessage;
                isWarning = true;
            }

            return reasonMessage;
        }

        private string MakeSnapshotNotPresentMessage(int sampleNumber, int injectionNumber, string reasonMessage)
        {
            string preamble = string.Format(Properties.Resources.WARN_InstrMethodSnapshotNotImported, sampleNumber, injectionNumber);
            StringBuilder sb = new StringBuilder(preamble);

            // A null or empty reason leaves only the preamble, with no trailing separator.
            if (!string.IsNullOrEmpty(reasonMessage))
            {
                sb.Append(": ");
                sb.Append(reasonMessage);
            }

            return sb.ToString();
        }






        /// Reads the header portion of a workbook.
        /// 
        /// \Param INPUT - AtlasDataReader ADR = connection to the CDS database.
        private void ReadAnalysisHeader(AtlasDataReader ADR)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadAnalysisHeader");

            ADR_ANATable tmpAna;
            ADRTable<FIELDData> tmpField;
            ADRTable<ANASTData> tmpAnast;
         
            // ADR:readset(0)
            tmpAna = (ADR_ANATable)ADR.GetSpecificRS(DRSID.ANA, 1, 1, 1);
            tmpAna.MoveFirst();
            // Only the first ANA row is kept.
            WbData.SetAnaData(tmpAna.current);

            // ADR:readset(7)
            tmpAnast = (ADRTable<ANASTData>)ADR.GetSpecificRS(DRSID.ANAST, 1, 1, 1);
            tmpAnast.MoveFirst();
            WbData.AnastEntries = new ArrayList(tmpAnast.GetArray());

            // ADR:readset(131)
            // The field data is unique in that it is NOT a "by injection" value.
            tmpField = (ADRTable<FIELDData>)ADR.GetSpecificRS(DRSID.FIELD, 1, 1, 1);
            tmpField.MoveFirst();
            WbData.FieldEntries = tmpField.GetArray();
        }


        /// Reads the channel processing status log from the database.
        /// 
        /// \Param INPUT - AtlasDataReader ADR = connection to the CDS database.
        private void ReadChannelProcessingStatus(AtlasDataReader ADR)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadChannelProcessingStatus");

            ADR_CPSTable tmpCPS;
            
            // ADR:readset(17) get process channel data
            tmpCPS = (ADR_CPSTable)ADR.GetSpecificRS(DRSID.CPS, Id.Sample, Id.Injection, Id.Channel);
            tmpCPS.MoveFirst();
            WbData.CpsEntries = tmpCPS.GetArray();
        }


        /// Initiates comparison of the integ, calib method IDs to delete redundants
        /// (typcal MS instrument configuration: TUV, UV, DET, SAM)
        /// process funcs!
        /// 
        /// \Param vsam INPUT - by reference CDS vsam data from the workbook.
        private bool CompareMthIds(VSAMData vsam)
        {
            ProgressUpdater.Trace("ReadWorkbookData.CompareMthIds");
            string idString = MakeMethodNamesAlias(vsam);
            bool addIt = addId(idString);
            return addIt;
        }

        private string MakeMethodNamesAlias(VSAMData vsamData)
        {
            // An empty integration or calibration id falls back to mth_id. For example, integ "A",
            // calib empty and mth_id "M" give "Alias::A:M|||Name::M".
            string integMth = string.IsNullOrEmpty(vsamData.integ_mth_id) ? vsamData.mth_id : vsamData.integ_mth_id;
            string calibMth = string.IsNullOrEmpty(vsamData.calib_mth_id) ? vsamData.mth_id : vsamData.calib_mth_id;
            string idString = string.Format("Alias::{0}:{1}|||Name::{1}", integMth, calibMth);
            return idString;
        }

        /// Adds a method id to the list and returns if it can!
        /// 
        /// \Param id INPUT - method id string to add.
        private bool addId(string id)
        {
            ProgressUpdater.Trace("ReadWorkbookData.addId");
            bool mthAdded = false;

            if (_pmMethodArr.Count == 0)
            {
                _pmMethodArr.Add(id);
                mthAdded = true;
            }
            else
            {
                bool found = false;
                for (int i = 0; i < _pmMethodArr.Count; i++)
                {
                    // Duplicates are matched case-insensitively, so "Alias::A:M|||Name::M" and
                    // "alias::a:m|||name::m" count as the same method.
                    if (_pmMethodArr[i].ToString().ToLower() == id.ToLower())
                    {
                        found = true;
                        break;
                    }
                }

                if (found == false)
                {
                    _pmMethodArr.Add(id);
                    mthAdded = true;
                }
            } 
            return mthAdded;
        }
  
        /// Returns the number of channels across which that particular
        /// sample-injection dataset is processed
        /// 
        /// \Param ADR INPUT - by reference connection to the CDS database.
        private int GetNumberOfChannels(AtlasDataReader ADR)
        {
            ProgressUpdater.Trace("ReadWorkbookData.GetNumberOfChannels");
            
            ADR_VCHANNELTable tmpVChannel;

            // get the number of channel.
            tmpVChannel = (ADR_VCHANNELTable)ADR.GetSpecificRS(DRSID.VCHANNEL, Id.Sample, Id.Injection, 1);
            tmpVChannel.MoveFirst();
            return tmpVChannel.GetRowCount();
        }




        /// Reads the workbook method information for the current workbook.
        /// 
        /// \Param ADR INPUT - instance of the DLL to allow access to the CDS database.
        private void ReadWorkbookMethodInfo(AtlasDataReader ADR)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadWorkbookMethodInfo");

            ADR_WbMthTable wbTable;

            // Read WbMthTable
            wbTable = (ADR_WbMthTable)ADR.GetSpecificRS(DRSID.WBMT, Id.Sample, Id.Injection, Id.Channel);
            wbTable.MoveFirst();
            this.WbData.SetWorkbookMethodInfo(wbTable.current);
        }
 



  
        private void ReadExtendedDictionary(AtlasDataReader ADR)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadExtendedDictionary");
           
            ADRTable<EXDDData> tmpExdd;
            ADRTable<EXDDData> tmpExdm;
            ADRTable<EXDIData> tmpExdi;

            // ADR get readset(128)
            tmpExdd = (ADRTable<EXDDData>)ADR.GetSpecificRS(DRSID.EXDD, Id.Sample, Id.Injection, Id.Channel);
            tmpExdd.MoveFirst();
            this.WbData.ExtendedDictionary = tmpExdd.GetArray();

            // ADR get readset
            tmpExdm = (ADRTable<EXDDData>)ADR.GetSpecificRS(DRSID.EXDM, Id.Sample, Id.Injection, Id.Channel);
            tmpExdm.MoveFirst();
            this.WbData.ExtendedDictionaryMth = tmpExdm.GetArray();

            // ADR get readset(129)
            tmpExdi = (ADRTable<EXDIData>)ADR.GetSpecificRS(DRSID.EXDI, Id.Sample, Id.Injection, Id.Channel);
            tmpExdi.MoveFirst();
            this.WbData.ExtendedDictionaryDisplayInformation = tmpExdi.GetArray();
        }

        /// Read the workbook change history entries.
        /// 
        /// \Param adr - the pointer to the ADR connection to use for reading from the workbook.
        private void ReadChangeHistory(AtlasDataReader adr)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadChangeHistory");
            // Change and audit history are read once per workbook at 1,1,1 and do not depend on
            // the current sample.
            AdrVhistTable tmpVhist = (AdrVhistTable)adr.GetSpecificRS(DRSID.VHIST, 1, 1, 1);
            tmpVhist.MoveFirst();
            WbData.VhistEntries = new ArrayList(tmpVhist.GetArray());
        }

        /// Read audit event history for this workbook
        /// 
        /// \Param adr - the pointer to the ADR connection to use for reading from the workbook.
        private void ReadAuditEventHistory(AtlasDataReader adr)
        {
            ProgressUpdater.Trace("ReadWorkbookData.ReadAuditEventHistory");
            AdrAudevtTable tmpAudevt = (AdrAudevtTable)adr.GetSpecificRS(DRSID.AUDEVT, 1, 1, 1);
            tmpAudevt.MoveFirst();
            WbData.AudevtEntries = new ArrayList(tmpAudevt.GetArray());
        }




      
    }
}
