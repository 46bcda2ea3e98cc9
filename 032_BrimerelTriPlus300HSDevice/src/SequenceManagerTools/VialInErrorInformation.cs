namespace Brimerel.TriPlus300HS.Device.SequenceManagerTools
{
	/// <summary>
	/// Contains information of a vial in an Error Status in the handler
	/// </summary>
	public class VialInErrorInformation
	{
		/// <summary>
		/// Number of the Vial in error
		/// </summary>
		public int ErrorVialNumber { get; set; }

		/// <summary>
		/// Error message of the vial in error
		/// </summary>
		public string ErrorMessage { get; set; }
	}
}
