using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VAS.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// Vanquish AS specifc method translation page.
    /// The page is invisible and does nothing but adding automated actions in the method translation.
    /// </summary>
    public class TranslatePageUltimateVanquishAS : UserControl, IInitTransferDevicePage
    {
        private IMethodTransferPage m_Page;
        private IDevice m_SourceMainDevice;
        private IDevice m_TargetMainDevice;
        private IEditMethod m_EditMethod;
        private readonly TranslationFlags m_TranslationFlags;
        private readonly MethodTransferBase m_MethodTranslation;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes the translate page instance.
        /// </summary>
        public TranslatePageUltimateVanquishAS(MethodTransferBase methodTranslation)
        {
            InitializeComponent();
            m_TranslationFlags = new TranslationFlags();
            m_MethodTranslation = methodTranslation;
        }

        #region IInitDevice implementation

        /// <summary>
        /// Initializes Vanquish AS specifc method translation page. 
        /// </summary>
        /// <param name="page">The Method transfer page</param>
        /// <param name="plugInSymbol">The target main device</param>
        /// <param name="editMethod">The method which has be transferred</param>
        /// <param name="sourceDeviceSymbol">The source main device</param>
        public void Initialize(IMethodTransferPage page, ISymbol plugInSymbol, IEditMethod editMethod, ISymbol sourceDeviceSymbol)
        {
            // keep these for lator use while transfering the method
            m_Page = page;
            // Either symbol may fail the IDevice cast and become null. GetModelNo and the
            // description below turn a null device into an empty string.
            m_TargetMainDevice = plugInSymbol as IDevice;
            string targetModelNo = GetModelNo(m_TargetMainDevice);
            m_EditMethod = editMethod;
            m_SourceMainDevice = sourceDeviceSymbol as IDevice;
            string sourceModelNo = GetModelNo(m_SourceMainDevice);

            // initialize page object
            page.Title = Resources.TranslationUltimateTitle;
            page.Description = String.Format(Resources.TranslationUltimateDescription,
                m_SourceMainDevice == null ? String.Empty : m_SourceMainDevice.Name, sourceModelNo,
                m_TargetMainDevice == null ? String.Empty : m_TargetMainDevice.Name, targetModelNo);

            page.PageValidationEvent += OnPageValidationEvent;
            page.PageLeaveEvent += OnPageLeaveEvent;

            IPageHelpSupport helpPage = page as IPageHelpSupport;
            if (helpPage != null)
            {
                helpPage.TopicId = HelpTopicId.PlugInUltimateTranslate;
            }

            // The actions are added here, during Initialize. The page is hidden, so the user never
            // interacts with it.
            AddAutomaticActions();

            Visible = false;
        }

	    private void OnPageValidationEvent(object sender, PageValidationArgs args)
	    {
	    }

	    /// <summary>
	    /// When the user leaves this page backwards, every stored action on the page is removed.
	    /// The automatic actions are then added again, so they reflect the current source, target
	    /// and method.
	    /// </summary>
	    private void OnPageLeaveEvent(object sender, PageLeaveArgs args)
	    {
	        if (args.Context == PageEventContext.Previous)
	        {
	            m_Page.StoredActions.RemoveAll();
	            AddAutomaticActions();
	        }
	    }

	    #endregion

        /// <summary>
        /// Returns an empty string when the device is null or has no string property named ModelNo.
        /// </summary>
        private string GetModelNo(ISymbol mainDevice)
        {
            if (mainDevice != null)
            {
                IStringProperty p = mainDevice.Child("ModelNo") as IStringProperty;
                if (p != null)
                {
                    return p.Value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Order matters: the inject-wash and valve translations run first, then the pump name
        /// mapping, then the range adjustments. Everything is rebuilt together when the user goes
        /// back.
        /// </summary>
        private void AddAutomaticActions()
        {
            //For special actions that could only be included in the special page.
            AddSpecialTranslationActions();

            AddPumpDeviceNameActions();

            AddRangeAdjustmentActions();
        }

        /// <summary>
        /// Add translations which could no be made by the MethodTransferBase class.
        /// The properties have specific ranges when adding a value. This values are valid also for the new target devices. 
        /// </summary>
        private void AddRangeAdjustmentActions()
        {
            IDevice srcDevice = m_SourceMainDevice;
            // Runs only when the source device has a PumpDevice string property. Otherwise no
            // range actions are added at all.
            if (!(srcDevice.Child("PumpDevice") is IStringProperty))
            {
                return; // nothing to do in case of no device type, no PumpDevice and no Pump device found
            }

            // The target is the default mapping of the source main device path. Without a mapping
            // there is nothing to write to.
            IDevice targetDevice = m_Page.DefaultTargetDevice(srcDevice.Path);
            if (targetDevice == null)
            {
                return; // nothing we can do if no target was found
            }

            foreach (IStage stage in m_EditMethod.Stages)
            {
                foreach (ITimeStep ts in stage.TimeSteps)
                {
                    //all code mappings
                    foreach (IPropertyStep step in from s in ts.SymbolSteps where s is IPropertyStep select s)
                    {
                        // An action is stored only if both a target property and an adjusted value
                        // were found. A value already inside the target range leaves adjustedValue
                        // null and produces no action. Example: DrawSpeed 50 against a target
                        // range of 1 to 30 stores 30.
                        INumericProperty targetChild = null;
                        double? adjustedValue = null;
                        switch (step.Symbol.Name)
                        {
                            case "DrawSpeed":
                                {
                                    targetChild = targetDevice.Child("DrawSpeed") as INumericProperty;
                                    if (targetChild == null) break;
                                    double? value = ((INumericSymbolValue)step.SymbolValue).Value;
                                    // A null source value compares false with both limits, so it
                                    // is left unchanged.
                                    if (value < targetChild.DataType.Range.Minimum)
                                        adjustedValue = targetChild.DataType.Range.Minimum;
                                    if (value > targetChild.DataType.Range.Maximum)
                                        adjustedValue = targetChild.DataType.Range.Maximum;
                                    break;
                                }
                            case "WashSpeed":
                                {
                                    targetChild = targetDevice.Child("WashSpeed") as INumericProperty;
                                    if (targetChild == null) break;

                                    double? value = ((INumericSymbolValue)step.SymbolValue).Value;
                                    if (value < targetChild.DataType.Range.Minimum)
                                        adjustedValue = targetChild.DataType.Range.Minimum;
                                    if (value > targetChild.DataType.Range.Maximum)
                                        adjustedValue = targetChild.DataType.Range.Maximum;
                                    break;
                                }
                            case "WasteSpeed":
                                {
                                    // WasteSpeed has no counterpart of the same name; it is
                                    // written to the target DispenseSpeed.
                                    targetChild = targetDevice.Child("DispenseSpeed") as INumericProperty;
                                    if (targetChild == null) break;

                                    double? value = ((INumericSymbolValue)step.SymbolValue).Value;
                                    if (value < targetChild.DataType.Range.Minimum)
                                        adjustedValue = targetChild.DataType.Range.Minimum;
                                    if (value > targetChild.DataType.Range.Maximum)
                                        adjustedValue = targetChild.DataType.Range.Maximum;
                                    break;
                                }
                            case "DrawDelay":
                                {
                                    targetChild = targetDevice.Child("DrawDelay") as INumericProperty;
                                    if (targetChild == null) break;

                                    double? value = ((INumericSymbolValue)step.SymbolValue).Value;
                                    if (value < targetChild.DataType.Range.Minimum)
                                        adjustedValue = targetChild.DataType.Range.Minimum;
                                    if (value > targetChild.DataType.Range.Maximum)
                                        adjustedValue = targetChild.DataType.Range.Maximum;
                                    break;
                                }
                            case "Nominal":
                                {
                                    // Only a Nominal under a Temperature parent is clamped. Other
                                    // Nominal symbols fall through without an action. The target
                                    // Temperature is looked up as a sibling of the target device,
                                    // under its parent.
                                    if (step.Symbol.Parent.Name == "Temperature")
                                    {
                                        ISymbol tempDevice = ((ISymbol)targetDevice).Parent.Child("Temperature");
                                        if (tempDevice != null)
                                        {
                                            targetChild = tempDevice.Child("Nominal") as INumericProperty;
                                            if (targetChild == null) break;
                                            double? value = ((INumericSymbolValue)step.SymbolValue).Value;
                                            if (value < targetChild.DataType.Range.Minimum)
                                                adjustedValue = targetChild.DataType.Range.Minimum;
                                            if (value > targetChild.DataType.Range.Maximum)
                                                adjustedValue = targetChild.DataType.Range.Maximum;
                                        }
                                    }
                                    break;
                                }
                            case "LeakSensorMode":
                                {
                                    targetChild = ((ISymbol)targetDevice).Parent.Child("LeakSensorMode") as INumericProperty;
                                    // Source value 2 is written as 1; every other value is kept as
                                    // it is.
                                    if (((INumericSymbolValue)step.SymbolValue).Value == 2)
                                    {
                                        adjustedValue = 1;
                                    }
                                    break;
                                }

                            case "PunctureOffset":
                                {
                                    targetChild = targetDevice.Child("PunctureOffset") as INumericProperty;
                                    double? value = ((INumericSymbolValue)step.SymbolValue).Value;
                                    // Scaled by 1000 without clamping, for example 0.5 becomes
                                    // 500. A null value stays null and adds no action.
                                    adjustedValue = 1000 * value;
                                    break;
                                }
                            case "SampleHeight":
                                {
                                    // SampleHeight is written to NeedleHeight, a sibling of the
                                    // target device, scaled by 1000 like PunctureOffset.
                                    targetChild = ((ISymbol)targetDevice).Parent.Child("NeedleHeight") as INumericProperty;
                                    double? value = ((INumericSymbolValue)step.SymbolValue).Value;
                                    adjustedValue = 1000 * value;
                                    break;
                                }
                        }
                        if (targetChild != null && adjustedValue.HasValue)
                        {
                            // The action is keyed by the source stage name and time step time, so
                            // it lands at the same position in the translated method.
                            m_Page.StoredActions.AddPropertyStepAction(stage.Name, ts.Time, targetChild, adjustedValue, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In the source CC isocratic pump method the pump device isn't specified but inside the method there is a device name.
        /// The pump device name must be adjusted by finding out which one is the target pump device.
        /// </summary>
        private void AddPumpDeviceNameActions()
        {
            // Rewrites user-entered pump device names in the method to the name of the mapped
            // target device.
            IDevice srcDevice = m_SourceMainDevice;
            IStringProperty srcPumpProp = srcDevice.Child("PumpDevice") as IStringProperty;

            // if there is a pump device property then we dont need to adjust anything: it would have been mapped
            // if not then we search the instrument configuration for things that can be pumps (ie, have "Pump" property)
            if (srcPumpProp == null)
            {
                // Takes the first child of the source device that has a Pump child. Further
                // candidates are ignored.
                srcDevice = (IDevice)srcDevice.Children.FirstOrDefault(c => c.Child("Pump") != null);
                if (srcDevice == null)
                {
                    return; // no pump devices found
                }
                srcPumpProp = srcDevice.Child("Pump") as IStringProperty;
                if (srcPumpProp == null)
                {
                    return; // the Pump device found has no  Pump property, strange but can't happen
                }
            }

            // find the target device and property to feed to translation page
            IDevice targetDevice = m_Page.DefaultTargetDevice(srcDevice.Path);
            IStringProperty targetPumpProp = targetDevice == null ? null : targetDevice.Child("Pump") as IStringProperty;
            if ( targetPumpProp == null )
            {
                return;
            }

            // find user references to source pump device inside method and transfer as user value
            foreach (var stage in m_EditMethod.Stages)
            {
                foreach (var ts in stage.TimeSteps)
                {
                    // Only steps on the source pump property are considered, matched by a
                    // culture-invariant path comparison.
                    foreach (var step in ts.SymbolSteps.Where(s => s.Symbol.Path.Equals(srcPumpProp.Path, StringComparison.InvariantCulture)))
                    {
                        // The step value is the constant name of the pump device that the method
                        // refers to.
                        string srcDeviceName = (step as IPropertyStep).ValueExpression.ValueAsConstantString;

                        //Find (recursively) in the source method driver symbol tree for the same name device as the one used in the method
                        ISymbol foundSourceDevice = FindSourceDeviceByName(srcDeviceName);
                        // This return leaves the whole method, so any steps after it in this and
                        // later stages get no action.
                        if (foundSourceDevice == null)
                            return;

                        //Look for target device, if there is one. If we find it, make the transfer action else do nothing (if device not found)
                        IDevice foundTargetDevice = m_Page.DefaultTargetDevice(foundSourceDevice.Path);
                        if (foundTargetDevice == null)
                            return;

                        // The target Pump property is set to the name of the device that the
                        // referenced source device maps to.
                        m_Page.StoredActions.AddPropertyStepAction(stage.Name, ts.Time, targetPumpProp, foundTargetDevice.Name, null);
                    }
                }
            }
        }

        /// <summary>
        /// Determines if any translation action steps will need to be added during
        /// the transfer of commands.  This is done now because some commands can
        /// affect how the flags are set later.
        /// </summary>
        private void AddSpecialTranslationActions()
        {
            // The flags are recomputed on every call, so a rebuild after going back sees the
            // current method.
            m_TranslationFlags.Init(m_SourceMainDevice, m_EditMethod);
            //For CC: this happens when the Method inside with an InjectWash command need to be synchronized Hardware inject device: sample position. 
            if (m_TranslationFlags.EditMethodHasInjectWash)
            {
                m_MethodTranslation.TranslateSymbolValueInjectWash(m_Page, m_SourceMainDevice, m_TargetMainDevice, m_EditMethod);
            }
            //For CC & VAS: this happens when commands in method are SwitchValve.
            if (m_TranslationFlags.EditMethodHasSwitchValve)
            {
                // Both InjectValveToLoad and InjectValveToInject steps set this flag.
                m_MethodTranslation.TranslateCommandParameterSwitchValve(m_Page, m_SourceMainDevice, m_TargetMainDevice, m_EditMethod);
            }
        }

        /// <summary>
        /// Walks up from the source main device to the root of its symbol tree. The source device
        /// must not be null.
        /// </summary>
        private ISymbol SourceSymbolTable()
        {
            ISymbol symbol = m_SourceMainDevice;
            while (symbol.Parent != null)
            {
                symbol = symbol.Parent;
            }
            return symbol;
        }

        private ISymbol FindSourceDeviceByName(String deviceName)
        {
            ISymbol srcDevicesTable = SourceSymbolTable();
            return RecursiveFindDeviceByName(srcDevicesTable, deviceName);
        }

        /// <summary>
        /// Checks all direct device children before descending, so a match at a shallower level
        /// wins over one deeper in an earlier branch. The root itself is never compared, and only
        /// Device children are followed. Returns null when no device has that name.
        /// </summary>
        private ISymbol RecursiveFindDeviceByName(ISymbol root, String deviceName)
        {
            //First search for the device name in the children
            ISymbol foundSymbol = root.ChildrenOfType(SymbolType.Device).FirstOrDefault(s => s.Name.Equals(deviceName, StringComparison.InvariantCulture));
            if (foundSymbol != null)
                return foundSymbol;

            //If the device is not found, follow each device child within the tree
            foreach (ISymbol deviceChild in root.ChildrenOfType(SymbolType.Device))
            {
                foundSymbol = RecursiveFindDeviceByName(deviceChild, deviceName);
                if (foundSymbol != null)
                    return foundSymbol;
            }

            return null;
        }
        
	    protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TranslatePageUltimateVanquishAS));
			this.SuspendLayout();
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "TranslatePageUltimateVanquishCC";
			this.ResumeLayout(false);
		}

        private class TranslationFlags
        {
            internal bool EditMethodHasInjectWash { get; private set; }
            internal bool EditMethodHasSwitchValve { get; private set; }

            private void ResetAll()
            {
                EditMethodHasInjectWash = false;
                EditMethodHasSwitchValve = false;
            }

            /// <summary>
            /// Both flags are fully reassigned from the current method, so a repeated Init never
            /// keeps stale values.
            /// </summary>
            internal void Init(ISymbol sourceMainSymbol, IEditMethod editMethod)
            {
                ResetAll();
                EditMethodHasInjectWash = Utils.HasMethodSteps(sourceMainSymbol as IDevice, "InjectWash", editMethod);
                EditMethodHasSwitchValve = Utils.HasMethodSteps(sourceMainSymbol as IDevice, "InjectValveToLoad", editMethod) ||
                    Utils.HasMethodSteps(sourceMainSymbol as IDevice, "InjectValveToInject", editMethod);
            }

            
        }
    }
}
