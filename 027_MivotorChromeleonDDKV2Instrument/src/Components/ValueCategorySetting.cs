using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
  /// <summary>
  /// Pairs a numeric property with a fixed value.
  /// </summary>
  public class ValueCategorySetting
  {
    /// <summary>
    /// Gets the smart X object.
    /// </summary>
    private ISmartX SmartX
    {
      get;
      set;
    }

    /// <summary>
    /// Both arguments are required. The event subscription keeps this object reachable for as long
    /// as the plug-in holds the handler.
    /// </summary>
    public ValueCategorySetting( ISmartX smartX, INumericProperty property, double value, bool defaultSelected )
    {
      if ( property == null )
        throw new ArgumentNullException( "property" );
      if ( smartX == null )
        throw new ArgumentNullException( "smartX" );

      Property = property;
      SmartX = smartX;
      Value = value;
      SmartX.PlugIn.BaseMethodChanged += new EventHandler<SmartXMethodChangedArgs>( PlugIn_BaseMethodChanged );
    }

    private void PlugIn_BaseMethodChanged( object sender, SmartXMethodChangedArgs e )
    {
      double? v = e.Method.GetLastValidPropertyValue( Property );
    }


    /// <summary>
    /// Gets the property corresponding to this setting.
    /// </summary>
    public INumericProperty Property
    {
      get;
      private set;
    }
    /// <summary>
    /// Gets the node of this setting.
    /// </summary>
    public ISmartXCategoryNode Node
    {
      get;
      private set;
    }
    /// <summary>
    /// Gets the value of this setting.
    /// </summary>
    public double Value
    {
      get;
      private set;
    }
  }
}
