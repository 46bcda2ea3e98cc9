namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
	using ADODB;
	using Brimerel.Informatics.CDS.Processing.Common;

	/// <summary>
	///  This class represents the "Temp copy" of the GIDG table within a Data Set. It inherits from the 
	///  GIDGTable important for the Edit functionality.
	/// </summary>
	internal class GIDGTempTable : GIDGTable
	{
		/// <summary>
		///  Public instance of the data structure to read/update a row in the 
		///  table.
		/// </summary>
		public cfs_gidg_data TRset = new cfs_gidg_data();

	}

}
