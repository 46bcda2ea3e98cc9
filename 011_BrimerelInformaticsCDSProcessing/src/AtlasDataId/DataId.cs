/*
 * Holds the identity of one stored data item (project, instrument, file name, sample, injection,
 * channel and revision numbers, file type and workbook folder) and fills it from one of two text
 * forms. GetDataIdFromFilename first resets every field through Init. It then reads a
 * backslash-separated path: an optional revision suffix, a three-character extension that picks
 * the file type, and for some types the sample, channel and injection digits. Last, it walks
 * backslashes leftwards to find the file name, instrument and project. GetDataIdFromAtlasDataId
 * instead splits a comma, period or semicolon separated id and does not reset first. ShortId
 * writes the form that this second parser reads back.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataId
{
    [Serializable]
    class DataId
    {
        #region member variables
        string _project;
        string _instrument;
        string _fileName;
        int _sample;
        int _injection;
        int _channel;
        int _revision;
        WorkbookFileType _fileType;
        string _workbookFolder;
        #endregion

        #region Properties
        public string Project
        {
            get { return _project; }
            set
            { _project = value; }
        }

        public string Instrument
        {
            get { return _instrument; }
            set
            { _instrument = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            { _fileName = value; }
        }

        public int Sample
        {
            get { return _sample; }
            set
            { _sample = value; }
        }

        public int Injection
        {
            get { return _injection; }
            set
            { _injection = value; }
        }

        public int Channel
        {
            get { return _channel; }
            set
            { _channel = value; }
        }

        public int Revision
        {
            get { return _revision; }
            set
            { _revision = value; }
        }

        public WorkbookFileType FileType
        {
            get { return _fileType; }
            set
            { _fileType = value; }
        }

        public string WorkbookFolder
        {
            get { return _workbookFolder; }
            set { _workbookFolder = value; }
        }
        #endregion
        /// <summary>
        /// Parses a workbook path into this object, throwing "Bad file name." when the extension is
        /// not recognised. Digits the extension does not carry keep the Init defaults.
        /// </summary>
        public void GetDataIdFromFilename(string workbookFileName)
        {

            int intPeriodPositionLastOccurance;
            int intPeriodPositionFirstOccurance;

            // Reset first, so a value the path does not supply ends as Init's default and not as a
            // value left from an earlier parse.
            Init();

            // remove the .ver### if exists
            workbookFileName = workbookFileName.ToLower();
            int iPos = 0;
            // The three characters just before ".ver" become Revision, and eight characters
            // starting at them are cut out before the extension is examined. The name is
            // lower-cased first, so ".VER" also matches.
            if ((iPos = workbookFileName.LastIndexOf(".ver")) != -1)   // got .VER###
            {
                iPos -= 3;
                String revNo = workbookFileName.Substring(iPos, 3);
                Revision = Convert.ToInt32(revNo);

                workbookFileName = workbookFileName.Remove(iPos, 8);
            }
            bool sampleInfoInFilename = false;
            // The last period must exist and be followed by exactly three characters, so "run.ana"
            // passes while "run.an" and "run" throw.
            intPeriodPositionLastOccurance = workbookFileName.LastIndexOf(".");
            if (intPeriodPositionLastOccurance == -1)
                throw (new Exception("Bad file name."));
            if (workbookFileName.Length - 1 - intPeriodPositionLastOccurance != 3)
                throw (new Exception("Bad file name."));
            switch (workbookFileName[intPeriodPositionLastOccurance + 1])
            {
                // ".dir" leaves sampleInfoInFilename false, so the last period stays in use and
                // the workbook folder is the named file itself. The other accepted extensions are
                // "mth", "ana" and a letter r, p, i or s followed by two digits.
                case 'd':
                    if (workbookFileName[intPeriodPositionLastOccurance + 2] == 'i' && workbookFileName[intPeriodPositionLastOccurance + 3] == 'r')
                    {
                        FileType = WorkbookFileType.AnalysisId;
                        sampleInfoInFilename = false;
                    }
                    else
                        throw new Exception("Bad file name.");
                    break;
                case 'm':
                    if (workbookFileName[intPeriodPositionLastOccurance + 2] == 't' && workbookFileName[intPeriodPositionLastOccurance + 3] == 'h')
                    {
                        FileType = WorkbookFileType.MethodId;
                        sampleInfoInFilename = true;
                    }
                    else
                        throw (new Exception("Bad file name."));
                    break;
                case 'a':
                    if (workbookFileName[intPeriodPositionLastOccurance + 2] == 'n' && workbookFileName[intPeriodPositionLastOccurance + 3] == 'a')
                    {
                        FileType = WorkbookFileType.AnalysisId;
                        sampleInfoInFilename = true;
                    }
                    else
                        throw (new Exception("Bad file name."));
                    break;
                case 'r':
                    // For r, p, i and s the two characters after the letter must be digits. For p,
                    // i and s these digits are later read as the injection number.
                    if (Char.IsDigit(workbookFileName[intPeriodPositionLastOccurance + 2]) &&
                        Char.IsDigit(workbookFileName[intPeriodPositionLastOccurance + 3]))
                    {
                        FileType = WorkbookFileType.RawDataId;
                        sampleInfoInFilename = true;
                    }
                    else
                        throw (new Exception("Bad file name."));
                    break;
                case 'p':
                    if (Char.IsDigit(workbookFileName[intPeriodPositionLastOccurance + 2]) &&
                        Char.IsDigit(workbookFileName[intPeriodPositionLastOccurance + 3]))
                    {
                        FileType = WorkbookFileType.PeakId;
                        sampleInfoInFilename = true;
                    }
                    else
                        throw (new Exception("Bad file name."));
                    break;
                case 'i':
                    if (Char.IsDigit(workbookFileName[intPeriodPositionLastOccurance + 2]) &&
                        Char.IsDigit(workbookFileName[intPeriodPositionLastOccurance + 3]))
                    {
                        FileType = WorkbookFileType.InjectId;
                        sampleInfoInFilename = true;
                    }
                    else
                        throw (new Exception("Bad file name."));
                    break;
                case 's':
                    if (Char.IsDigit(workbookFileName[intPeriodPositionLastOccurance + 2]) &&
                        Char.IsDigit(workbookFileName[intPeriodPositionLastOccurance + 3]))
                    {
                        FileType = WorkbookFileType.SnapshotId;
                        sampleInfoInFilename = true;
                    }
                    else
                        throw (new Exception("Bad file name."));
                    break;
                default:
                    throw (new Exception("Bad file name."));
            }
            if (sampleInfoInFilename)
            {
                // Raw, method and analysis names leave sample, injection and channel at the Init value 1.
                if (FileType != WorkbookFileType.RawDataId && FileType != WorkbookFileType.MethodId && FileType != WorkbookFileType.AnalysisId)
                {
                    // deal with saving prm and qut which just have conc in the filename.
                    // Just read last 2 digits as injection number
                    String injection = workbookFileName.Substring(intPeriodPositionLastOccurance + 2, 2);
                    // For "...\\00020005.p03" this gives Injection 3, and the next two reads give
                    // Sample 5 and Channel 2. Only the injection digits were checked earlier;
                    // non-numeric sample or channel characters make Convert.ToInt32 throw.
                    Injection = Convert.ToInt32(injection);

                    // read 4 chars before last occurance of . which is the sample number
                    String sample = workbookFileName.Substring(intPeriodPositionLastOccurance - 4, 4);
                    Sample = Convert.ToInt32(sample);

                    // read 4 before this which is the channel number
                    String channel = workbookFileName.Substring(intPeriodPositionLastOccurance - 8, 4);
                    Channel = Convert.ToInt32(channel);
                }
                // find the first period to the left
                intPeriodPositionLastOccurance = workbookFileName.LastIndexOf("\\");
                // The search runs backwards from the last backslash, so it lands on the extension
                // of the containing folder. For "proj\\inst\\run.ana\\00020005.p03" it finds the
                // period of "run.ana", and that folder becomes the workbook.
                intPeriodPositionLastOccurance = workbookFileName.LastIndexOf(".", intPeriodPositionLastOccurance);
            }

            intPeriodPositionFirstOccurance = intPeriodPositionLastOccurance;
            // The workbook folder runs from the start through the period plus three extension
            // characters. For "proj\\inst\\run.ana" the period is at index 13, so the length is 17
            // and the whole folder path is kept.
            int subStrIndex = 0;

            // populate the workbook folder
            WorkbookFolder = workbookFileName.Substring(subStrIndex, (int)(intPeriodPositionFirstOccurance - subStrIndex + 4));

            // populate the file name
            subStrIndex = (int)(workbookFileName.LastIndexOf("\\", intPeriodPositionFirstOccurance));
            // The file name lies between the backslash before the chosen period and the period,
            // giving "run". With no backslash, LastIndexOf returns -1 and the name starts at index
            // 0.
            FileName = workbookFileName.Substring(subStrIndex + 1, intPeriodPositionFirstOccurance - (subStrIndex + 1));

            intPeriodPositionFirstOccurance = subStrIndex;
            subStrIndex = (int)(workbookFileName.LastIndexOf("\\", intPeriodPositionFirstOccurance - 1));
            // Instrument is the segment before the file name ("inst") and is set only when a
            // further backslash exists; otherwise it stays "".
            if ((subStrIndex != -1) && (intPeriodPositionFirstOccurance != -1))
            {
                Instrument = workbookFileName.Substring(subStrIndex + 1, intPeriodPositionFirstOccurance - (subStrIndex + 1));
            }
            intPeriodPositionFirstOccurance = subStrIndex;
            if (intPeriodPositionFirstOccurance != -1)
            {
                // Project is the next segment to the left ("proj"). Anything further left is
                // ignored, and a missing segment leaves Project as "".
                subStrIndex = (int)(workbookFileName.LastIndexOf("\\", intPeriodPositionFirstOccurance - 1));
                if (subStrIndex != -1)
                {
                    Project = workbookFileName.Substring(subStrIndex + 1, intPeriodPositionFirstOccurance - (subStrIndex + 1));
                }
            }
        }

        /// <summary>
        /// Reads an id such as "proj,inst.run,2,3,0,1". The parts split to proj, inst, run, 2, 3,
        /// 0, 1, giving Sample 2, Injection 3, Channel 1 (0 becomes 1) and Revision 1.
        /// </summary>
        public void GetDataIdFromAtlasDataId(string dataId)
        {
            // Returns before touching any field, so a null or empty id leaves the object exactly
            // as it was. Unlike GetDataIdFromFilename, this method never calls Init.
            if (dataId == null || string.IsNullOrEmpty(dataId))
                return;
            char[] splitChar ={ ',', '.', ';' };
            string[] splitStr = dataId.Split(splitChar);

            if (splitStr.Length == 0)
                return;

            // Three or more parts set the names, so ShortId's "proj,inst.run" alone restores
            // project, instrument and file name.
            if (splitStr.Length >= 3)
            {
                Project = splitStr[0];
                Instrument = splitStr[1];
                FileName = splitStr[2];
            }

            // Numbers are read only when there are exactly seven parts. Each one is set only if it
            // parses, so a bad part keeps that field's previous value.
            if (splitStr.Length == 7)
            {
                int number;
                if (int.TryParse(splitStr[3], out number))
                    Sample = number;
                if (int.TryParse(splitStr[4], out number))
                    Injection = number;
                if (int.TryParse(splitStr[5], out number))
                    Channel = (number == 0) ? 1 : number; // Default 0 channel is 1!
                if (int.TryParse(splitStr[6], out number))
                    Revision = number;
            }

            // These two are set whenever the early returns are passed, whatever the part count.
            FileType = WorkbookFileType.AnalysisId; // Assume AnalysisId
            WorkbookFolder = String.Empty;
        }
        /// <summary>
        /// Defaults shared by GetDataIdFromFilename: names empty, sample, injection and channel 1,
        /// revision 0, type AnalysisId.
        /// </summary>
        private void Init()
        {
            Project = "";
            Instrument = "";
            FileName = "";
            Sample = 1;
            Injection = 1;
            Channel = 1;
            Revision = 0;
            FileType = WorkbookFileType.AnalysisId;
            WorkbookFolder = "";
        }

        /// <summary>
        /// Copies all nine properties one by one; a null source throws at the first read.
        /// </summary>
        public void CopyFrom(DataId source)
        {
            Project = source.Project;
            Instrument = source.Instrument;
            FileName = source.FileName;
            Sample = source.Sample;
            Injection = source.Injection;
            Channel = source.Channel;
            Revision = source.Revision;
            FileType = source.FileType;
            WorkbookFolder = source.WorkbookFolder;
        }

        /// <summary>
        /// Gives "project,instrument.filename", the data id form that GetDataIdFromAtlasDataId
        /// splits back into three parts.
        /// </summary>
        public string ShortId()
        {
            return String.Format("{0},{1}.{2}", Project, Instrument, FileName);
        }
    }
}
