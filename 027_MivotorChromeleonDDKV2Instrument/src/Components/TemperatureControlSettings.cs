using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
  /// <summary>
  /// Describes the properties which are used to control a temperature.
  /// </summary>
  public struct TemperatureControlDescription
  {
    /// <summary>
    /// A description whose Property is null means the device lacks that setting.
    /// </summary>
    public NumericPropertyDescription Nominal
    {
      get;
      set;
    }

    public NumericPropertyDescription UpperLimit
    {
      get;
      set;
    }

    public NumericPropertyDescription LowerLimit
    {
      get;
      set;
    }

    public NumericPropertyDescription ReadyTempDelta
    {
      get;
      set;
    }

    public NumericPropertyDescription TempCtrl
    {
      get;
      set;
    }

    /// <summary>
    /// True, if both the lower and the upper limit property are available.
    /// </summary>
    public bool HasUpperLowerLimitSymbols
    {
      // Both limits are needed because the min/nominal/max constraint ties all three together.
      get { return ( LowerLimit.Property != null && UpperLimit.Property != null ); }
    }

    /// <summary>
    /// Returns all property descriptions
    /// </summary>
    public IEnumerable<NumericPropertyDescription> GetAllPropertyDescriptions()
    {
      // This yields all five descriptions, including those whose Property is null.
      yield return Nominal;
      yield return LowerLimit;
      yield return UpperLimit;
      yield return ReadyTempDelta;
      yield return TempCtrl;
    }
  }

  /// <summary>
  /// Settings components for TempCtrl, Nominal, and Lower/Upper limit are used to control the 
  /// temperaturejust because a device has a certain temperature option does not necessarily
  /// require the implementation of all the settings. This component menages the creation and
  /// handling of this options.
  /// </summary>
  public class TemperatureControlSettings
  {
    /// <summary>
    /// Child names looked up on the device symbol (TempCtrl, ReadyTempDelta) or on the temperature
    /// symbol (the others).
    /// </summary>
    private const string TempCtrlPropertyName = "TempCtrl";
    private const string NominalPropertyName = "Nominal";
    private const string UpperLimitPropertyName = "UpperLimit";
    private const string LowerLimitPropertyName = "LowerLimit";
    private const string ReadyTempDeltaPropertyName = "ReadyTempDelta";

    /// <summary>
    /// the SmartX class
    /// </summary>
    private ISmartX m_SmartX;
    /// <summary>
    /// the settings handle
    /// </summary>
    private ISmartXSettings m_Settings;
    /// <summary>
    /// the node to connect to
    /// </summary>
    private ISmartXSettingsNode m_ParentSettingsNode;

    public INumericProperty TempCtrlProperty
    {
      get;
      private set;
    }

    public ISmartXCategoryNode TempCtrl
    {
      get;
      private set;
    }

    public ISmartXPropertyNode Nominal
    {
      get;
      private set;
    }

    public ISmartXPropertyNode UpperLimit
    {
      get;
      private set;
    }

    public ISmartXPropertyNode LowerLimit
    {
      get;
      private set;
    }

    public ISmartXPropertyNode ReadyTempDelta
    {
      get;
      private set;
    }

    /// <summary>
    /// Constructor. Creates the object with the given description.
    /// </summary>
    public TemperatureControlSettings( ISmartX smartX,
                                       ISmartXSettingsNode parentSettingsNode,
                                       TemperatureControlDescription description )
    {
      // Only the nominal temperature is mandatory; every other description may lack its property.
      if ( smartX == null )
        throw new ArgumentNullException( "smartX" );
      if ( parentSettingsNode == null )
        throw new ArgumentNullException( "parentSettingsNode" );
      if ( description.Nominal.Property == null )
        throw new ArgumentException( "Description must at least contain a valid nominal temperature", "description" );

      m_SmartX = smartX;
      // m_Settings must be set before Init, because node creation goes through it.
      m_Settings = smartX.Settings;
      m_ParentSettingsNode = parentSettingsNode;
      Init( description );
    }

    /// <summary>
    /// Constructor. Creates the object with the set device and the symbol of the given temperature.
    /// </summary>
    /// <param name="smartX">Required parameter.</param>
    /// <param name="parentSettingsNode">Required parameter.</param>
    /// <param name="deviceSymbol">Can be null for thermostated devices (e.g. uview devices).</param>
    /// <param name="tempSymbol">Required parameter. Will throw exception if null.</param>
    public TemperatureControlSettings( ISmartX smartX, 
                                       ISmartXSettingsNode parentSettingsNode,
                                       ISymbol deviceSymbol,
                                       ISymbol tempSymbol )
    : this( smartX, parentSettingsNode, CreateDescriptionFromDevice( deviceSymbol, tempSymbol ) )
    {
    }

    /// <summary>
    /// Returns all correspondend values nodes
    /// </summary>
    public IEnumerable<ISmartXPropertyNode> GetAllValueNodes()
    {
      if ( Nominal != null )
        yield return Nominal;
      if ( LowerLimit != null )
        yield return LowerLimit;
      if ( UpperLimit != null )
        yield return UpperLimit;
      if ( ReadyTempDelta != null )
        yield return ReadyTempDelta;
    }

    private static TemperatureControlDescription CreateDescriptionFromDevice( ISymbol deviceSymbol,
                                                                              ISymbol tempSymbol )
    {
      // With no device symbol, TempCtrl and ReadyTempDelta keep their default, so their Property
      // is null and they are skipped. A child that is missing or not numeric also yields null
      // through "as".
      if ( tempSymbol == null )
        throw new ArgumentNullException( "tempSymbol" );

      TemperatureControlDescription desc = new TemperatureControlDescription();
      if ( deviceSymbol != null )
        desc.TempCtrl = new NumericPropertyDescription( deviceSymbol.Child( TempCtrlPropertyName ) as INumericProperty,
                                                              Resources.TemperatureControl );
      desc.Nominal = new NumericPropertyDescription( tempSymbol.Child( NominalPropertyName ) as INumericProperty,
                                                           Resources.TemperatureNominal );
      desc.LowerLimit = new NumericPropertyDescription( tempSymbol.Child( LowerLimitPropertyName ) as INumericProperty,
                                                              Resources.StartupSettingTempLowerLimit );
      desc.UpperLimit = new NumericPropertyDescription( tempSymbol.Child( UpperLimitPropertyName ) as INumericProperty,
                                                              Resources.StartupSettingTempUpperLimit );
      if ( deviceSymbol != null )
        desc.ReadyTempDelta = new NumericPropertyDescription( deviceSymbol.Child( ReadyTempDeltaPropertyName ) as INumericProperty,
                                                             Resources.ReadyTempDelta );
      return desc;
    }

    private void Init( TemperatureControlDescription desc )
    {
      // workaround for the case that there exists only a nominal property
      TempCtrlProperty = desc.TempCtrl.Property;
      // The category node must exist before the property nodes, because CreateComponent nests them
      // under it. Without it they go straight under the parent node.
      if ( TempCtrlProperty != null )
      {
        SettingsID tempID = new SettingsID( TempCtrlProperty );
        TempCtrl = m_Settings.CreateCategoryNode( tempID, desc.TempCtrl.DisplayName );
        TempCtrl.SetSelectable( false );
        TempCtrl.OnUpdateSelected += tempCtrlNode_OnUpdateSelected;
        m_ParentSettingsNode.Children.Add( TempCtrl );
      }

      // Nominal gets no fallback help text. The other nodes get theirs only when the description
      // has none.
      Nominal = CreateComponent( desc.Nominal );
      LowerLimit = CreateComponent( desc.LowerLimit, Resources.SmartXTemperatureLowerLimitHelpText );
      UpperLimit = CreateComponent( desc.UpperLimit, Resources.SmartXTemperatureUpperLimitHelpText );
      ReadyTempDelta = CreateComponent( desc.ReadyTempDelta, Resources.SmartXSettingsReadyTempDeltaHelpText );

      // workaround for "min < nominal < max" constraint
      if ( LowerLimit != null && UpperLimit != null )
        PriorityConstraintChecker.CreateMinimumMaximumNominalConstraint( LowerLimit,
                                                                         UpperLimit,
                                                                         Nominal );
    }

    private void ApplyCustomHelpText( TemperatureControlDescription desc, ISmartXPropertyNode node, string helpText )
    {
      if ( node != null )
      {
        // only apply help text if there is no text existing
        if ( string.IsNullOrEmpty( desc.LowerLimit.HelpText ) )
          LowerLimit.HelpText = helpText;
      }
    }

    /// <summary>
    /// Updates the default selection of the temperature control node from the base method.
    /// </summary>
    void tempCtrlNode_OnUpdateSelected( object sender, SmartXUpdateValueArgs e )
    {
      // The node counts as selected by default only when the last valid TempCtrl value in the base
      // method is exactly 1.0. A null or any other value gives false.
      ISmartXCategoryNode node = sender as ISmartXCategoryNode;

      // Use of BaseMethod is availale
      double? lastValidTempCtrl = node.BaseMethod.GetLastValidPropertyValue( TempCtrlProperty );

      node.UpdateDefaultSelected( ( lastValidTempCtrl == 1.0 ) );
      e.Handled = true;
    }

    private bool IsSelected( double value )
    {
      return ( value != 0.0 );
    }

    /// <summary>
    /// The fallback help text is applied only to a node that was created and has no help text in
    /// its description.
    /// </summary>
    private ISmartXPropertyNode CreateComponent( NumericPropertyDescription desc, string customHelpText )
    {
      ISmartXPropertyNode node = CreateComponent( desc );
      if ( node!=null && string.IsNullOrEmpty( desc.HelpText ) )
        node.HelpText = customHelpText;

      return node;
    }

    private ISmartXPropertyNode CreateComponent( NumericPropertyDescription desc )
    {
      // An absent property gives no node. GetAllValueNodes and Init check for null.
      if ( desc.Property == null )
        return null;

      ISmartXPropertyNode node;
      // This depends on Init having created TempCtrl before any property node.
      ISmartXSettingsNode parentNode = (TempCtrl == null) ? m_ParentSettingsNode : TempCtrl;
      node = m_Settings.CreatePropertyNode( desc.Property, desc.DisplayName, null );
      parentNode.Children.Add( node );

      return node;
    }
  }
}
