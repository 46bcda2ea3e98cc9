/*
 * Saves and loads WorkbookData objects as BinaryFormatter files named
 * "<Project>_<Instrument>_<Workbook>.dat" inside a folder. The Get/SetStaticWorkbookData overloads
 * wrap DeserializeWorkbookData and SerializeWorkbookData and use SerializedFilePath when no folder
 * is given. GetAtlasWorkbookTestData derives the three names from a workbook path before loading.
 * Streams are closed in finally blocks, and a SerializationException is written to the console and
 * rethrown.
 */
using System;
using System.Text;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;

using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;



namespace Brimerel.Informatics.CDS.Processing.AtlasWorkbookDataManager
{
    class WorkbookDataManager
    {
        /// <summary>
        /// These paths are relative, so they resolve against the current working directory, and
        /// each ends in a backslash so file names can be appended directly. The two derived paths
        /// are computed once at type initialization, so assigning TestDataFilePath later does not
        /// change them.
        /// </summary>
        public static String TestDataFilePath = @"..\Processing\ProcessingTests\Data\";
        public static String SerializedFilePath = TestDataFilePath + @"Serialized\";
        public static String TestAtlasWorkbookFilePath = TestDataFilePath + @"AtlasProjects\";


        /// <summary>
        /// Writes "&lt;OutputFolder&gt;&lt;Project&gt;_&lt;Instrument&gt;_&lt;Workbook&gt;.dat"
        /// and overwrites any existing file. As in GetFullSerializedFileName, the file name follows
        /// OutputFolder directly, so the folder ends in its separator, as SerializedFilePath does.
        /// </summary>
        public static void SerializeWorkbookData(WorkbookData WbData, String OutputFolder)
        {

            StringBuilder sb = new StringBuilder();
            sb.Append(OutputFolder);
            sb.AppendFormat(
                @"{0}_{1}_{2}.dat",
                 WbData.ProjectName,
                 WbData.InstrumentName,
                 WbData.WorkbookName
            );

            // The stream is opened outside the try, so a failure to open, such as a missing
            // folder, propagates without the console message. Exceptions other than
            // SerializationException also skip the message but still close the file.
            FileStream FileToWriteTo = new FileStream(sb.ToString(), FileMode.Create);
            BinaryFormatter BinFormatter = new BinaryFormatter();
            try
            {
                BinFormatter.Serialize(FileToWriteTo, WbData);
            }
            catch (SerializationException e)
            {
                Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                FileToWriteTo.Close();
            }

        }

        public static WorkbookData DeserializeWorkbookData(String dataFile)
        {
            WorkbookData myWorkbookData;
            // An absent file throws FileNotFoundException here, before the try. A file holding
            // another type fails the cast with InvalidCastException, which is not logged, though
            // the stream is still closed.
            FileStream DataToRead = new FileStream(dataFile, FileMode.Open, FileAccess.Read);
            try
            {
                BinaryFormatter BinFormatter = new BinaryFormatter();
                myWorkbookData = (WorkbookData)BinFormatter.Deserialize(DataToRead);
            }
            catch (SerializationException e)
            {
                Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                DataToRead.Close();
            }

            return myWorkbookData;
        }

        public static WorkbookData GetStaticWorkbookData(String ProjectName, String InstrumentName, String WorkbookName)
        {
            return GetStaticWorkbookData(SerializedFilePath, ProjectName, InstrumentName, WorkbookName);
        }
        public static WorkbookData GetStaticWorkbookData(String SerializedFolder, String ProjectName, String InstrumentName, String WorkbookName)
        {
            String fullSerializedName = GetFullSerializedFileName(SerializedFolder, ProjectName, InstrumentName, WorkbookName);
            return DeserializeWorkbookData(fullSerializedName);
        }

        public static void SetStaticWorkbookData(WorkbookData WbData)
        {
            SetStaticWorkbookData(WbData, SerializedFilePath);
        }
        public static void SetStaticWorkbookData(WorkbookData WbData, String SerializedFolder)
        {
            SerializeWorkbookData(WbData, SerializedFolder);
        }


        /// <summary>
        /// Uses the same name pattern as SerializeWorkbookData, so data saved into a folder is
        /// found again with the same folder and names; for example, "Out\", "P", "I" and "W" give
        /// "Out\P_I_W.dat".
        /// </summary>
        public static String GetFullSerializedFileName(String SerializedFolder, String ProjectName, String InstrumentName, String WorkbookName)
        {
            String serializedFileName = string.Format("{0}_{1}_{2}.dat", ProjectName, InstrumentName, WorkbookName);
            return string.Format("{0}{1}", SerializedFolder, serializedFileName);
        }

        /// <summary>
        /// Splits on backslash and dot and takes the fourth-, third- and second-last tokens. For
        /// example, "Root\Alpha\Inst1\Wb2.wb" gives five tokens, which yields project Alpha,
        /// instrument Inst1 and workbook Wb2. Fewer than four tokens throws
        /// IndexOutOfRangeException, and an extra dot or a trailing backslash shifts which tokens
        /// are picked. The data is read from SerializedFilePath, not from workbookFolder.
        /// </summary>
        public static WorkbookData GetAtlasWorkbookTestData(String workbookFolder)
        {
            String projectName, instrumentName, workbookName;
            String[] pathTokens = workbookFolder.Split('\\', '.');
            int n = pathTokens.Length;
            projectName = pathTokens[n - 4];
            instrumentName = pathTokens[n - 3];
            workbookName = pathTokens[n - 2];
            return GetStaticWorkbookData(projectName, instrumentName, workbookName);
        }
    }
}
