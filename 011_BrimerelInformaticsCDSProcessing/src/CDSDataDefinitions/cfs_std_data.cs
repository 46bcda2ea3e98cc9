/*
 * Holds a single standard identifier string, with an empty constructor, a value constructor, a
 * copy constructor that goes through CopyValues, and an export that writes a constructor call as
 * C# text.
 */
namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{

    [System.Serializable()]
    internal class cfs_std_data
    {
        #region Fields
        private string _std_id;
        #endregion Fields

        #region Properties
        public string std_id { get { return _std_id;}
            set { _std_id = value;} 
        }
		#endregion Properties

		#region Construction
		public cfs_std_data()
		{
		}

        public cfs_std_data(
            string std_id)
        {
            _std_id = std_id;
        }


        /// <summary>
        /// Uses CopyValues, so a null source throws a NullReferenceException.
        /// </summary>
        public cfs_std_data(cfs_std_data from)
        {
            CopyValues(from);
        }

        #endregion Construction

        #region Support Procedures
        public void CopyValues(cfs_std_data from)
        {
            _std_id = from.std_id;
        }

        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_std_data(");
            // The identifier is written as an @"..." verbatim literal, and WriteLine ends the
            // output line.
            writer.WriteLine("@\"" + _std_id + "\"");
        }
        #endregion Support Procedures
    }
}
