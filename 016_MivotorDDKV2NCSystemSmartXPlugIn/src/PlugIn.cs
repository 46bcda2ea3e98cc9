/*
 * Binds the SmartX plug-in to the pump driver ID. Initialize builds a startup object and then a
 * shutdown object from the same plug-in host; each one registers its devices and components inside
 * its own constructor.
 */
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Common;

namespace Mivotor.DDK.V2.NC_System.SmartXPlugIn
{
  [DriverID ( "Mivotor.PumpNCS3500RS" )]
  public class PlugIn : IInitSmartXPlugIn
  {
    //*************************************************************************
    // * Constructor
    //*************************************************************************
    public PlugIn( )
    {
    }

    //*************************************************************************
    // * Public Methods
    //*************************************************************************
    public void Initialize( ISmartXPlugIn plugIn )
    {
      // Neither object is kept, because its work is finished once its constructor returns.
      new SmartStartup( plugIn );
      new SmartShutdown( plugIn );
    }
  }
}
