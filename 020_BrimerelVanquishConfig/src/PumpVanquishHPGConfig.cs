using Mivotor.Chromeleon.DDK;

namespace Brimerel.Vanquish.Config
{
	/// <summary>
	/// External device type IDentification
	/// </summary>
	[DriverID("Brimerel.Vanquish.BinaryPump")]
	[CustomIcon("VanquishPump.bmp")]
	public class PumpVanquishHPGConfig : VanquishPump_CommonConfig, IConfigurationPluginSharedInstruments
	{
		#region Instance Construction

		/// <summary>
		/// Class constructor
		/// </summary>
		public PumpVanquishHPGConfig()
			: base(CfgPumpType.HPG, Properties.Resources.Caption_BinaryPump)
		{
		}
		#endregion .ctor
	}
}
