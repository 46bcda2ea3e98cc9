/****************************************************************
 *  DO NOT REMOVE the following two #pragma warning lines
 *  They are required for embedding info into the resource dll
 *  SIGNATURE VERSION 14
 ****************************************************************/
#pragma warning disable 0592
#pragma warning restore 0592

using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;

namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
	/// <summary>
	/// GetDeviceProperties compares against this same driver ID, so the two strings must change
	/// together.
	/// </summary>
	[DriverID("Brimerel.Vanquish.VWD")]
	public class PlugIn : IInitSmartXPlugIn
	{
		/// <summary>
    /// See Driver Development Kit help
    /// </summary>
		public void Initialize(ISmartXPlugIn plugIn)
		{
      // initialize the startup part of the smartX plug in
      new SmartStartup(plugIn);
      // The constructors do all the registration, so the instances need not be kept.
      new SmartShutdown(plugIn);
		}
  }
}
