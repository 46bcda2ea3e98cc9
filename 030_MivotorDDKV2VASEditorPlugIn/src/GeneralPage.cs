/*
 * Hosts the sampler's general settings for an instrument method editor: text boxes, range labels,
 * a check box and combo boxes, each bound to a device symbol by its symbol path. The constructor
 * rewrites the design-time "Sampler." prefix in those paths to the real device name, or removes it
 * in a dual config. Initialize must then run to wire up the help topic, the session-enter handler,
 * the pump combo box, the wash-mode enabling and the optional inject mode control. The page caches
 * whether the inject mode is custom and raises an event only when that cached flag flips. The pump
 * choice comes from a fluidics connection if one exists, otherwise from the stored name or from
 * the single or primary pump.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.Help;
using Mivotor.DDK.V2.VAS.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
  /// <summary>
  /// Encapsulates the general sampler page of the instrument method editor.
  /// </summary>
  public class GeneralPage : UserControl, IInitPage, IInjectModeProvider
  {
    #region InjectMode enumeration

    /// <summary>
    /// Maps the inject mode symbol value as GetInjectMode reads it: 0 gives Normal and 1 gives
    /// Custom. Any other value, a missing value or an absent control gives Unknown.
    /// </summary>
    private enum InjectMode
    {
      Unknown,
      Normal,
      Custom
    }

    #endregion

    #region PumpComboBoxEntry class

    /// <summary>
    /// Wraps one pump device symbol as a combo box item. ToString supplies both the text shown and
    /// the name compared against the stored pump value. An entry with a null symbol shows as empty
    /// text; InitPumpConnectionController adds one in Edit mode.
    /// </summary>
    private class PumpComboBoxEntry
    {
      public PumpComboBoxEntry( IDevice deviceSymbol )
      {
        DeviceSymbol = deviceSymbol;
      }

      public IDevice DeviceSymbol
      {
        get;
        private set;
      }

      public override string ToString()
      {
        if ( DeviceSymbol != null )
          return DeviceSymbol.Name;
        else
          return string.Empty;
      }
    }

    #endregion

    /// <summary>
    /// Set once in the constructor. A dual config strips the device prefix from symbol paths and
    /// never gets the inject mode control.
    /// </summary>
    readonly bool m_bIsDualConfig;
    /// <summary>
    /// Last value computed by UpdateInjectModeUserDefinedProgram. It starts false, so no event is
    /// raised until the mode first becomes custom.
    /// </summary>
    bool m_InjectModeUserDefinedProgram;
    IInjectorDevice m_InjectorDevice;
    IPage m_Page;
    IEditMethod m_EditMethod;
    EnableController m_WashModeEnableController;
    PropertyStepTextController m_SelectedPumpController;
    /// <summary>
    /// Stays null when the inject mode is not offered; GetInjectMode then always returns Unknown.
    /// </summary>
    RestrictedLegalValuesPropertyControl m_InjectModeControl;

    /// <summary>
    /// The constructor is only there to enable Visual Studio designer support.
    /// </summary>
    public GeneralPage()
      : base()
    {
      // Leaves the injector null, so InitInjectModeController adds nothing and no symbol paths are
      // rewritten.
      InitializeComponent();
      m_InjectorDevice = null;
    }

    /// <summary>
    /// Constructs a general page.
    /// </summary>
    /// <param name="injectorDevice">The injector device the general page is associated with.</param>
    /// <param name="bIsDualConfig">Flag if this page is screen of dual config</param>
    internal GeneralPage( IInjectorDevice injectorDevice, bool bIsDualConfig )
    {
      InitializeComponent();

      m_InjectorDevice = injectorDevice;
      m_bIsDualConfig = bIsDualConfig;

      // With a device named "Injector", "Sampler.DrawSpeed" becomes "Injector.DrawSpeed". In a
      // dual config the empty name turns it into "DrawSpeed".
      AdjustAllDeviceNames( this, "Sampler", bIsDualConfig ? string.Empty : m_InjectorDevice.Symbol.Name );

      // hide the Needle Height control if it is not supported
      if ( !m_bIsDualConfig && injectorDevice.Symbol.Child( "NeedleHeight" ) == null )
      {
        // Only reached outside a dual config when the device has no NeedleHeight child. Both
        // needle height controls then get the bare path without a device prefix.
        m_TextBoxNeedleHeight.SymbolPath = "NeedleHeight";
        m_RangeLabelNeedleHeight.SymbolPath = "NeedleHeight";
      }
    }

    /// <summary>
    /// True only when the inject mode control exists and its symbol value is 1.
    /// </summary>
    public bool IsInjectModeUserDefinedProgram
    {
      get
      {
        return m_InjectModeUserDefinedProgram;
      }
    }

    public event EventHandler<EventArgs> InjectModeUserDefinedProgramChanged;


    /// <summary>
    /// Re-evaluates the inject mode on each device view session enter, so the cached flag follows
    /// the method currently in the session.
    /// </summary>
    void Component_SessionEnterEvent( object sender, SessionEventArgs e )
    {
      UpdateInjectModeUserDefinedProgram();
    }

    void UpdateInjectModeUserDefinedProgram( object sender, EventArgs e )
    {
      UpdateInjectModeUserDefinedProgram();
    }

    /// <summary>
    /// Compares against the cached flag and raises the event only on a change. For example, a value
    /// moving from 0 to 1 sets the flag and fires the event; 1 to 1 fires nothing.
    /// </summary>
    private void UpdateInjectModeUserDefinedProgram()
    {
      var newValue = ( GetInjectMode() == InjectMode.Custom );
      if ( m_InjectModeUserDefinedProgram == newValue )
        return;

      m_InjectModeUserDefinedProgram = newValue;
      if ( InjectModeUserDefinedProgramChanged != null )
        InjectModeUserDefinedProgramChanged( this, EventArgs.Empty );
    }

    /// <summary>
    /// Initializes the general page.
    /// </summary>
    /// <param name="page">The page of the instrument method editor.</param>
    /// <param name="editMethod">The edit method.</param>
    public void Initialize( IPage page, IEditMethod editMethod )
    {
      // Stored first because every controller created below reads m_Page.Component or
      // m_EditMethod.
      m_Page = page;
      m_EditMethod = editMethod;

      // Set the help topic.
      ( page as IPageHelpSupport ).TopicId = (HelpTopicId)34500100; // "HID_IME_Injector_General";

      // Setup a special handling for the sampler's validation
      m_Page.Component.DeviceViewSessionEnterEvent += Component_SessionEnterEvent;

      // Init the connection controller
      InitPumpConnectionController();

      // Init the wash mode enable controller.
      m_WashModeEnableController = new EnableController( page.Component, (PropertyStepController)m_ComboBoxInjectWashMode.Controller );
      // The wash time and wash speed boxes are enabled or disabled by the controller, which
      // follows the wash mode combo box's step controller.
      m_WashModeEnableController.ControlledItems.AddRange( new Control[]
          {
            m_TextBoxInjectWashTime,
            m_TextBoxInjectWashSpeed
          } );

      // Added last, after the pump and wash controllers, and on top of the panel rather than
      // inside it.
      InitInjectModeController();
    }

    private void InitInjectModeController()
    {
      // Null only after the designer constructor.
      if ( m_InjectorDevice != null )
      {
        var injectModeSymbol = m_InjectorDevice.Symbol.Child( "InjectMode" ) as INumericProperty;
        // Show InjectMode only in a non-dual config with UDP commands
        // NOTE: with new configuration file format it could happen that we have a config
        //       that has the InjectMode and the UDP program, but not the BeforeInject program
        if ( injectModeSymbol != null &&
             !m_bIsDualConfig     &&
             Utils.HasChildrenUDPCommands( m_InjectorDevice.Symbol ) )
        {
          // Created only when InjectMode is a numeric property, the config is not dual, and the
          // device has UDP command children. Its selection changes feed
          // UpdateInjectModeUserDefinedProgram.
          m_InjectModeControl =
            new RestrictedLegalValuesPropertyControl( injectModeSymbol, Resources.LabelTextInjectMode, m_Page.Component );
          m_InjectModeControl.AttachToSelectedValueChanged( UpdateInjectModeUserDefinedProgram );
          Controls.Add( m_InjectModeControl );
        }
        else
        { // move content up to remove empty area
          // Subtracting Top from itself sets it to 0, so together with Left the panel moves to the
          // control's top-left corner.
          panelSamplerGeneral.Top -= panelSamplerGeneral.Top;
          panelSamplerGeneral.Left = 0;
        }
      }
    }

    // Overrides the visibility. Not all controls are visible on the automated wizard page, thus we need to override
    // the ShowInAutomatedWizard property.
    internal void ShowInWizard( bool bShow )
    {
      // The page itself is hidden only while a method is being created. In every mode the
      // component's enabled state follows bShow. m_Page is assigned in Initialize, which must run
      // before this.
      if ( ( m_EditMethod != null ) && ( m_EditMethod.Mode == EditMode.Create ) )
        m_Page.Visible = bShow;

      m_Page.Component.Enabled = bShow;
    }

    /// <summary>
    /// Exchanges the device name in all paths of the control.
    /// Beware of the stunt involving the panel, which does not contain any regarded controls but
    /// additional layout purposes. Thus, we need to iterate recursively over all panel containing controls.
    /// </summary>
    /// <param name="parentControl">Parent control containing all controls.</param>
    /// <param name="designDeviceName">Device name in the design time.</param>
    /// <param name="currentDeviceName">Current used device name, which replaces the design time device name.</param>
    private void AdjustAllDeviceNames( Control parentControl, string designDeviceName, string currentDeviceName )
    {
      // Walks direct children only and recurses into panels. Controls of any other type keep their
      // paths.
      foreach ( Control currentControl in parentControl.Controls )
      {
        // Check boxes are rewritten here, then still pass through the type tests below.
        if ( currentControl is PropertyStepCheckBox )
        {
          PropertyStepCheckBox step = (PropertyStepCheckBox)currentControl;
          step.SymbolPath = AdjustDeviceName( step.SymbolPath, designDeviceName, currentDeviceName );
        }

        PropertyStepComboBox comboBox = currentControl as PropertyStepComboBox;
        if ( comboBox != null )
        {
          comboBox.SymbolPath = AdjustDeviceName( comboBox.SymbolPath, designDeviceName, currentDeviceName );
          continue;
        }

        PropertyStepTextBox textBox = currentControl as PropertyStepTextBox;
        if ( textBox != null )
        {
          textBox.SymbolPath = AdjustDeviceName( textBox.SymbolPath, designDeviceName, currentDeviceName );
          continue;
        }

        PropertyRangeLabel rangeLabel = currentControl as PropertyRangeLabel;
        if ( rangeLabel != null )
        {
          rangeLabel.SymbolPath = AdjustDeviceName( rangeLabel.SymbolPath, designDeviceName, currentDeviceName );
          continue;
        }

        Panel panel = currentControl as Panel;
        if ( panel != null )
          AdjustAllDeviceNames( panel, designDeviceName, currentDeviceName );
      }
    }

    /// <summary>
    /// Rewrites only the segment before the first dot, and only when it equals the design name
    /// exactly. With design "Sampler": "Sampler.WashTime" becomes "Injector.WashTime" for current
    /// "Injector", or "WashTime" for an empty current name. "Pump.Drawspeed" and the dotless
    /// "NeedleHeight" are returned unchanged.
    /// </summary>
    private string AdjustDeviceName( string propertyPath, string designDeviceName, string currentDeviceName )
    {
      // path is for example "Pump.Drawspeed"
      int dotPos = propertyPath.IndexOf( '.' );
      if ( dotPos < 0 )
        return propertyPath;

      string pathDeviceName = propertyPath.Substring( 0, dotPos );
      if (pathDeviceName != designDeviceName)
        return propertyPath;

      // if it is 3.x (non-dual config), we need to replace the design device name
      return !String.IsNullOrEmpty( currentDeviceName ) ? (currentDeviceName + propertyPath.Substring( dotPos )) :
                                                          propertyPath.Substring( dotPos + 1 );
    }

    /// <summary>
    /// Binds the pump combo box to the injector's "Pump" string property. In Edit mode an empty
    /// entry comes first so that no pump can be chosen. One entry follows for each pump in the pump
    /// subsystem, in that order. Requires a non-null injector device.
    /// </summary>
    private void InitPumpConnectionController()
    {
      var device = m_InjectorDevice.Symbol as IDevice;
      var pumpProperty = device.Child( "Pump" ) as IStringProperty;

      m_SelectedPumpController = new PropertyStepTextController( m_Page.Component, m_ComboBoxPumpDevice, pumpProperty );
      m_SelectedPumpController.PropertyStepConnected += SelectedPumpController_PropertyStepConnected;

      // Fill the combo box
      if ( m_Page.Component.EditMethod.Mode == EditMode.Edit )
        m_ComboBoxPumpDevice.Items.Add( new PumpComboBoxEntry( null ) );

      foreach ( var currentFlowUnit in m_Page.Component.SystemComponent.PumpSubsystem.Pumps )
        m_ComboBoxPumpDevice.Items.Add( new PumpComboBoxEntry( currentFlowUnit.DeviceSymbol ) );

      // Setup the checkbox for 'SyncWithPump'
      var property = device.Child( "SyncWithPump" ) as INumericProperty;
      // The SyncWithPump check box is shown and enabled only when the device has that numeric
      // property.
      m_stepcheckBoxSyncWithPump.Visible = ( property != null );
      m_stepcheckBoxSyncWithPump.Enabled = ( property != null );
    }

    /// <summary>
    /// Runs once the pump controller connects to its symbol. A pump found through fluidics locks
    /// the combo box, because the connection already fixes the pump.
    /// </summary>
    private void SelectedPumpController_PropertyStepConnected( object sender, EventArgs e )
    {
      // Get the pump connected to the sampler through the fluidics connections
      var connectedFluidicsFlowUnit = GetFlowUnitConnectedThroughFluidics();

      // Enable or ddisable
      m_ComboBoxPumpDevice.Enabled = ( connectedFluidicsFlowUnit == null );

      // Only while creating a method is a pump chosen automatically. In Edit mode the stored value
      // is left as loaded.
      if ( m_Page.Component.EditMethod.Mode == EditMode.Create )
      {
        if ( connectedFluidicsFlowUnit == null )
          connectedFluidicsFlowUnit = GetDefaultFlowUnit();

        if ( connectedFluidicsFlowUnit != null )
        {
          //0x26dd32: Update controller to ensure Symbol gets updated
          m_ComboBoxPumpDevice.SelectedItem = connectedFluidicsFlowUnit;
          // Writing the entry's name into the binding value pushes the choice into the symbol as
          // well as the combo box.
          m_SelectedPumpController.SymbolValue.BindingValue = connectedFluidicsFlowUnit.ToString();
        }
        else
          m_ComboBoxPumpDevice.Text = m_SelectedPumpController.SymbolValue.BindingValue;
      }
    }

    /// <summary>
    /// Tries, in order: an entry whose name matches the stored pump name, ignoring case; the only
    /// entry when there is exactly one; the first pump with a device symbol that IsRightPump
    /// accepts. Returns null for an empty combo box or when none of these match.
    /// </summary>
    private PumpComboBoxEntry GetDefaultFlowUnit()
    {
      string currentPump = m_SelectedPumpController.SymbolValue.BindingValue;
      var pumpEntry = m_ComboBoxPumpDevice.Items
        .OfType<PumpComboBoxEntry>()
        .FirstOrDefault( entry => entry.ToString().Equals( currentPump, StringComparison.InvariantCultureIgnoreCase ) );

      if ( pumpEntry != null )
        return pumpEntry;

      // when there is only one pump connected & no user flow unit defined, show the wizard with this pump connection
      if ( m_ComboBoxPumpDevice.Items.Count == 1 )
        return m_ComboBoxPumpDevice.Items[0] as PumpComboBoxEntry;

      if ( m_ComboBoxPumpDevice.Items.Count > 1 )
        return m_ComboBoxPumpDevice.Items.OfType<PumpComboBoxEntry>()
          .FirstOrDefault( entry => ( entry.DeviceSymbol != null )
                                    && IsRightPump( entry.DeviceSymbol ) );
      return null;
    }

    /// <summary>
    /// A flow unit with a Location property qualifies only when the value is 0.0. Without one, it
    /// qualifies only as the last flow-device child of a dual module, compared by reference.
    /// </summary>
    private bool IsRightPump( IDevice flowUnit )
    {
      // Primary or Single pump
      var location = flowUnit.Child( "Location" ) as INumericProperty;
      if ( location != null )
        return location.Value == 0.0;

      // Must be the second pump, find the last UDP pump

      var pumpModule = flowUnit.Parent as IDevice;
      if ( pumpModule != null && IsDualPumpModule( pumpModule ) )
      {
        var right = pumpModule.Children.Where( child => DeviceHelper.GenericPump.IsFlowDevice( child ) ).LastOrDefault();
        return (object)flowUnit == (object)right;
      }

      return false;
    }

    /// <summary>
    /// A module counts as dual only when its ModelVariant numeric property equals 4.0. A missing
    /// property gives false.
    /// </summary>
    private bool IsDualPumpModule( IDevice pumpModule )
    {
      var modelVariant = pumpModule.Child( "ModelVariant" ) as INumericProperty;
      if ( modelVariant != null )
        return modelVariant.Value == 4.0; // DualUDP

      return false;
    }

    /// <summary>
    /// Returns null when the injector symbol is not an IDevice, the edit method offers no
    /// extensions, or there is no fluidics information. Otherwise it returns the first combo entry
    /// with a device that has a fluidics connection to the injector, in combo box order.
    /// </summary>
    private PumpComboBoxEntry GetFlowUnitConnectedThroughFluidics()
    {
      var injectorDevice = m_InjectorDevice.Symbol as IDevice;
      var editMethodEx = m_EditMethod as IEditMethodExtensions;

      if ( injectorDevice == null
           || editMethodEx == null
           || editMethodEx.FluidicsInformation == null )
        return null;

      var candidates = m_ComboBoxPumpDevice.Items.OfType<PumpComboBoxEntry>()
        .Where( entry => entry.DeviceSymbol != null );

      return candidates.FirstOrDefault( entry => editMethodEx.FluidicsInformation.HasConnection( entry.DeviceSymbol, injectorDevice ) );
    }

    /// <summary>
    /// Reads the symbol value anew for each check. A missing value and any value other than 0 or 1
    /// both give Unknown.
    /// </summary>
    private InjectMode GetInjectMode()
    {
      if ( ( m_InjectModeControl != null ) &&
           ( m_InjectModeControl.GetSymbolValue().Value.HasValue ) )
      {
        if ( m_InjectModeControl.GetSymbolValue().Value.Value == 0 )
          return InjectMode.Normal;
        if ( m_InjectModeControl.GetSymbolValue().Value.Value == 1 )
          return InjectMode.Custom;
      }
      return InjectMode.Unknown;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      // Only the designer's component container is disposed here. The controllers created in
      // Initialize are not disposed here.
      if ( disposing && ( components != null ) )
        components.Dispose();

      base.Dispose( disposing );
    }

    #region Component Designer generated code

    /// <summary>
    /// Designer-created child controls; their symbol paths start with "Sampler." until the
    /// constructor rewrites them.
    /// </summary>
    private IContainer components;
    private PropertyStepComboBox m_ComboBoxInjectWashMode;
    private PropertyRangeLabel m_RangeLabelInjectWashTime;
    private PropertyRangeLabel m_RangeLabelInjectWashMode;
    private PropertyStepTextBox m_TextBoxInjectWashTime;
    private Label m_LabelInjectWashTime;
    private Label m_LabelInjectWashMode;
    private PropertyRangeLabel m_RangeLabelDrawSpeed;
    private PropertyRangeLabel m_RangeLabelDispenseSpeed;
    private PropertyStepTextBox m_TextBoxDispenseSpeed;
    private PropertyStepTextBox m_TextBoxDrawSpeed;
    private Label m_LabelDispenseSpeed;
    private Label m_LabelDrawSpeed;
    private SeparatorLine m_SeparatorLineSpeedOptions;
    private SeparatorLine m_SeparatorLineInjectWash;
    private PropertyRangeLabel m_RangeLabelInjectWashSpeed;
    private PropertyStepTextBox m_TextBoxInjectWashSpeed;
    private Label m_LabelInjectWashSpeed;
    private ComboBox m_ComboBoxPumpDevice;
    private PropertyRangeLabel m_RangeLabelPunctureOffset;
    private PropertyStepTextBox m_TextBoxPunctureOffset;
    private Label m_LabelPunctureOffset;
    private PropertyStepCheckBox m_stepcheckBoxSyncWithPump;
    private PropertyRangeLabel m_RangeLabelNeedleHeight;
    private PropertyStepTextBox m_TextBoxNeedleHeight;
    private Label m_LabelNeedleHeight;
    private SeparatorLine m_SeparatorNeedleHeight;
    private Panel panelSamplerGeneral;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager( typeof( GeneralPage ) );
      m_ComboBoxInjectWashMode = new PropertyStepComboBox();
      m_RangeLabelInjectWashTime = new PropertyRangeLabel();
      m_RangeLabelInjectWashMode = new PropertyRangeLabel();
      m_TextBoxInjectWashTime = new PropertyStepTextBox();
      m_LabelInjectWashTime = new Label();
      m_LabelInjectWashMode = new Label();
      m_RangeLabelDrawSpeed = new PropertyRangeLabel();
      m_RangeLabelDispenseSpeed = new PropertyRangeLabel();
      m_TextBoxDispenseSpeed = new PropertyStepTextBox();
      m_TextBoxDrawSpeed = new PropertyStepTextBox();
      m_LabelDispenseSpeed = new Label();
      m_LabelDrawSpeed = new Label();
      m_SeparatorLineSpeedOptions = new SeparatorLine();
      m_SeparatorLineInjectWash = new SeparatorLine();
      m_RangeLabelInjectWashSpeed = new PropertyRangeLabel();
      m_TextBoxInjectWashSpeed = new PropertyStepTextBox();
      m_LabelInjectWashSpeed = new Label();
      m_ComboBoxPumpDevice = new ComboBox();
      m_RangeLabelPunctureOffset = new PropertyRangeLabel();
      m_TextBoxPunctureOffset = new PropertyStepTextBox();
      m_LabelPunctureOffset = new Label();
      m_stepcheckBoxSyncWithPump = new PropertyStepCheckBox();
      m_RangeLabelNeedleHeight = new PropertyRangeLabel();
      m_TextBoxNeedleHeight = new PropertyStepTextBox();
      m_LabelNeedleHeight = new Label();
      m_SeparatorNeedleHeight = new SeparatorLine();
      panelSamplerGeneral = new Panel();
      Label m_LabelPumpDevice = new Label();
      SeparatorLine separatorPumpConnection = new SeparatorLine();
      SeparatorLine separatorPuncture = new SeparatorLine();
      panelSamplerGeneral.SuspendLayout();
      SuspendLayout();
      //
      // m_LabelPumpDevice
      //
      resources.ApplyResources( m_LabelPumpDevice, "m_LabelPumpDevice" );
      m_LabelPumpDevice.Name = "m_LabelPumpDevice";
      //
      // separatorPumpConnection
      //
      separatorPumpConnection.BackColor = Color.Transparent;
      separatorPumpConnection.LineColor = Color.LightGray;
      resources.ApplyResources( separatorPumpConnection, "separatorPumpConnection" );
      separatorPumpConnection.Name = "separatorPumpConnection";
      separatorPumpConnection.TabStop = false;
      //
      // separatorPuncture
      //
      separatorPuncture.BackColor = Color.Transparent;
      separatorPuncture.LineColor = Color.LightGray;
      resources.ApplyResources( separatorPuncture, "separatorPuncture" );
      separatorPuncture.Name = "separatorPuncture";
      separatorPuncture.TabStop = false;
      //
      // m_ComboBoxInjectWashMode
      //
      m_ComboBoxInjectWashMode.FormattingEnabled = true;
      resources.ApplyResources( m_ComboBoxInjectWashMode, "m_ComboBoxInjectWashMode" );
      m_ComboBoxInjectWashMode.Name = "m_ComboBoxInjectWashMode";
      m_ComboBoxInjectWashMode.SymbolPath = "Sampler.InjectWashMode";
      //
      // m_RangeLabelInjectWashTime
      //
      resources.ApplyResources( m_RangeLabelInjectWashTime, "m_RangeLabelInjectWashTime" );
      m_RangeLabelInjectWashTime.Name = "m_RangeLabelInjectWashTime";
      m_RangeLabelInjectWashTime.SymbolPath = "Sampler.WashTime";
      //
      // m_RangeLabelInjectWashMode
      //
      resources.ApplyResources( m_RangeLabelInjectWashMode, "m_RangeLabelInjectWashMode" );
      m_RangeLabelInjectWashMode.Name = "m_RangeLabelInjectWashMode";
      m_RangeLabelInjectWashMode.SymbolPath = "Sampler.InjectWash";
      //
      // m_TextBoxInjectWashTime
      //
      resources.ApplyResources( m_TextBoxInjectWashTime, "m_TextBoxInjectWashTime" );
      m_TextBoxInjectWashTime.Name = "m_TextBoxInjectWashTime";
      m_TextBoxInjectWashTime.SymbolPath = "Sampler.WashTime";
      //
      // m_LabelInjectWashTime
      //
      resources.ApplyResources( m_LabelInjectWashTime, "m_LabelInjectWashTime" );
      m_LabelInjectWashTime.Name = "m_LabelInjectWashTime";
      //
      // m_LabelInjectWashMode
      //
      resources.ApplyResources( m_LabelInjectWashMode, "m_LabelInjectWashMode" );
      m_LabelInjectWashMode.Name = "m_LabelInjectWashMode";
      //
      // m_RangeLabelDrawSpeed
      //
      resources.ApplyResources( m_RangeLabelDrawSpeed, "m_RangeLabelDrawSpeed" );
      m_RangeLabelDrawSpeed.Name = "m_RangeLabelDrawSpeed";
      m_RangeLabelDrawSpeed.SymbolPath = "Sampler.DrawSpeed";
      //
      // m_RangeLabelDispenseSpeed
      //
      resources.ApplyResources( m_RangeLabelDispenseSpeed, "m_RangeLabelDispenseSpeed" );
      m_RangeLabelDispenseSpeed.Name = "m_RangeLabelDispenseSpeed";
      m_RangeLabelDispenseSpeed.SymbolPath = "Sampler.DispenseSpeed";
      //
      // m_TextBoxDispenseSpeed
      //
      resources.ApplyResources( m_TextBoxDispenseSpeed, "m_TextBoxDispenseSpeed" );
      m_TextBoxDispenseSpeed.Name = "m_TextBoxDispenseSpeed";
      m_TextBoxDispenseSpeed.SymbolPath = "Sampler.DispenseSpeed";
      //
      // m_TextBoxDrawSpeed
      //
      resources.ApplyResources( m_TextBoxDrawSpeed, "m_TextBoxDrawSpeed" );
      m_TextBoxDrawSpeed.Name = "m_TextBoxDrawSpeed";
      m_TextBoxDrawSpeed.SymbolPath = "Sampler.DrawSpeed";
      //
      // m_LabelDispenseSpeed
      //
      resources.ApplyResources( m_LabelDispenseSpeed, "m_LabelDispenseSpeed" );
      m_LabelDispenseSpeed.Name = "m_LabelDispenseSpeed";
      //
      // m_LabelDrawSpeed
      //
      resources.ApplyResources( m_LabelDrawSpeed, "m_LabelDrawSpeed" );
      m_LabelDrawSpeed.Name = "m_LabelDrawSpeed";
      //
      // m_SeparatorLineSpeedOptions
      //
      m_SeparatorLineSpeedOptions.BackColor = Color.Transparent;
      m_SeparatorLineSpeedOptions.LineColor = Color.LightGray;
      resources.ApplyResources( m_SeparatorLineSpeedOptions, "m_SeparatorLineSpeedOptions" );
      m_SeparatorLineSpeedOptions.Name = "m_SeparatorLineSpeedOptions";
      m_SeparatorLineSpeedOptions.TabStop = false;
      //
      // m_SeparatorLineInjectWash
      //
      m_SeparatorLineInjectWash.BackColor = Color.Transparent;
      m_SeparatorLineInjectWash.LineColor = Color.LightGray;
      resources.ApplyResources( m_SeparatorLineInjectWash, "m_SeparatorLineInjectWash" );
      m_SeparatorLineInjectWash.Name = "m_SeparatorLineInjectWash";
      m_SeparatorLineInjectWash.TabStop = false;
      //
      // m_RangeLabelInjectWashSpeed
      //
      resources.ApplyResources( m_RangeLabelInjectWashSpeed, "m_RangeLabelInjectWashSpeed" );
      m_RangeLabelInjectWashSpeed.Name = "m_RangeLabelInjectWashSpeed";
      m_RangeLabelInjectWashSpeed.SymbolPath = "Sampler.WashSpeed";
      //
      // m_TextBoxInjectWashSpeed
      //
      resources.ApplyResources( m_TextBoxInjectWashSpeed, "m_TextBoxInjectWashSpeed" );
      m_TextBoxInjectWashSpeed.Name = "m_TextBoxInjectWashSpeed";
      m_TextBoxInjectWashSpeed.SymbolPath = "Sampler.WashSpeed";
      //
      // m_LabelInjectWashSpeed
      //
      resources.ApplyResources( m_LabelInjectWashSpeed, "m_LabelInjectWashSpeed" );
      m_LabelInjectWashSpeed.Name = "m_LabelInjectWashSpeed";
      //
      // m_ComboBoxPumpDevice
      //
      m_ComboBoxPumpDevice.DropDownStyle = ComboBoxStyle.DropDownList;
      m_ComboBoxPumpDevice.FormattingEnabled = true;
      resources.ApplyResources( m_ComboBoxPumpDevice, "m_ComboBoxPumpDevice" );
      m_ComboBoxPumpDevice.Name = "m_ComboBoxPumpDevice";
      //
      // m_RangeLabelPunctureOffset
      //
      resources.ApplyResources( m_RangeLabelPunctureOffset, "m_RangeLabelPunctureOffset" );
      m_RangeLabelPunctureOffset.Name = "m_RangeLabelPunctureOffset";
      m_RangeLabelPunctureOffset.SymbolPath = "Sampler.PunctureOffset";
      //
      // m_TextBoxPunctureOffset
      //
      resources.ApplyResources( m_TextBoxPunctureOffset, "m_TextBoxPunctureOffset" );
      m_TextBoxPunctureOffset.Name = "m_TextBoxPunctureOffset";
      m_TextBoxPunctureOffset.SymbolPath = "Sampler.PunctureOffset";
      //
      // m_LabelPunctureOffset
      //
      resources.ApplyResources( m_LabelPunctureOffset, "m_LabelPunctureOffset" );
      m_LabelPunctureOffset.Name = "m_LabelPunctureOffset";
      //
      // m_stepcheckBoxSyncWithPump
      //
      resources.ApplyResources( m_stepcheckBoxSyncWithPump, "m_stepcheckBoxSyncWithPump" );
      m_stepcheckBoxSyncWithPump.Name = "m_stepcheckBoxSyncWithPump";
      m_stepcheckBoxSyncWithPump.SymbolPath = "Sampler.SyncWithPump";
      m_stepcheckBoxSyncWithPump.UseVisualStyleBackColor = true;
      //
      // m_RangeLabelNeedleHeight
      //
      resources.ApplyResources( m_RangeLabelNeedleHeight, "m_RangeLabelNeedleHeight" );
      m_RangeLabelNeedleHeight.Name = "m_RangeLabelNeedleHeight";
      m_RangeLabelNeedleHeight.SymbolPath = "Sampler.NeedleHeight";
      //
      // m_TextBoxNeedleHeight
      //
      resources.ApplyResources( m_TextBoxNeedleHeight, "m_TextBoxNeedleHeight" );
      m_TextBoxNeedleHeight.Name = "m_TextBoxNeedleHeight";
      m_TextBoxNeedleHeight.SymbolPath = "Sampler.NeedleHeight";
      //
      // m_LabelNeedleHeight
      //
      resources.ApplyResources( m_LabelNeedleHeight, "m_LabelNeedleHeight" );
      m_LabelNeedleHeight.Name = "m_LabelNeedleHeight";
      //
      // m_SeparatorNeedleHeight
      //
      m_SeparatorNeedleHeight.BackColor = Color.Transparent;
      m_SeparatorNeedleHeight.LineColor = Color.LightGray;
      resources.ApplyResources( m_SeparatorNeedleHeight, "m_SeparatorNeedleHeight" );
      m_SeparatorNeedleHeight.Name = "m_SeparatorNeedleHeight";
      m_SeparatorNeedleHeight.TabStop = false;
      //
      // panelSamplerGeneral
      //
      panelSamplerGeneral.Controls.Add( m_SeparatorLineSpeedOptions );
      panelSamplerGeneral.Controls.Add( m_LabelDrawSpeed );
      panelSamplerGeneral.Controls.Add( m_stepcheckBoxSyncWithPump );
      panelSamplerGeneral.Controls.Add( m_LabelDispenseSpeed );
      panelSamplerGeneral.Controls.Add( separatorPuncture );
      panelSamplerGeneral.Controls.Add( m_TextBoxDrawSpeed );
      panelSamplerGeneral.Controls.Add( m_RangeLabelPunctureOffset );
      panelSamplerGeneral.Controls.Add( m_TextBoxDispenseSpeed );
      panelSamplerGeneral.Controls.Add( m_TextBoxPunctureOffset );
      panelSamplerGeneral.Controls.Add( m_RangeLabelDispenseSpeed );
      panelSamplerGeneral.Controls.Add( m_LabelPunctureOffset );
      panelSamplerGeneral.Controls.Add( m_RangeLabelDrawSpeed );
      panelSamplerGeneral.Controls.Add( m_LabelPumpDevice );
      panelSamplerGeneral.Controls.Add( m_LabelInjectWashMode );
      panelSamplerGeneral.Controls.Add( m_ComboBoxPumpDevice );
      panelSamplerGeneral.Controls.Add( m_LabelInjectWashTime );
      panelSamplerGeneral.Controls.Add( separatorPumpConnection );
      panelSamplerGeneral.Controls.Add( m_TextBoxInjectWashTime );
      panelSamplerGeneral.Controls.Add( m_RangeLabelInjectWashSpeed );
      panelSamplerGeneral.Controls.Add( m_RangeLabelInjectWashMode );
      panelSamplerGeneral.Controls.Add( m_TextBoxInjectWashSpeed );
      panelSamplerGeneral.Controls.Add( m_RangeLabelInjectWashTime );
      panelSamplerGeneral.Controls.Add( m_LabelInjectWashSpeed );
      panelSamplerGeneral.Controls.Add( m_ComboBoxInjectWashMode );
      panelSamplerGeneral.Controls.Add( m_SeparatorLineInjectWash );
      panelSamplerGeneral.Controls.Add( m_SeparatorNeedleHeight );
      panelSamplerGeneral.Controls.Add( m_LabelNeedleHeight );
      panelSamplerGeneral.Controls.Add( m_TextBoxNeedleHeight );
      panelSamplerGeneral.Controls.Add( m_RangeLabelNeedleHeight );
      resources.ApplyResources( panelSamplerGeneral, "panelSamplerGeneral" );
      panelSamplerGeneral.Name = "panelSamplerGeneral";
      //
      // GeneralPage
      //
      resources.ApplyResources( this, "$this" );
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add( panelSamplerGeneral );
      Name = "GeneralPage";
      panelSamplerGeneral.ResumeLayout( false );
      panelSamplerGeneral.PerformLayout();
      ResumeLayout( false );
    }

    #endregion
  }
}
