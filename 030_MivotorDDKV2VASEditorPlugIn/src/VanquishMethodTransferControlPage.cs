/*
 * Adds an instrument method editor page where the user can switch on an idle volume of their own
 * for the linked sampler and have it stored in the method. The constructor looks up a sibling
 * instrument with a given model number and, among its child instruments, a valve marked as
 * extension valve. That lookup decides which volume ranges are accepted and whether a valve
 * position step is written too. Initialize must run before the page is shown: it loads the stored
 * volume and hooks page enter, validation and leave. Edits only mark the page dirty, and only a
 * dirty page leave adds or removes the idle volume, valve position and Wait steps in the first
 * device-commands time step.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VAS.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    /// <summary>
    /// Keeps the volume text in m_IdleVolume rather than in the text box, because SetEditingMode
    /// clears the box whenever the check box is off and refills it from that field when it is on
    /// again.
    /// </summary>
    internal class VanquishMethodTransferControlPage : UserControl, IInitPage
    {
        /// <summary>
        /// Upper limit of the range without extension kit, and also the threshold above which an
        /// entry counts as a high volume that uses the extension kit; the unit is the IdleVolume
        /// property's default unit.
        /// </summary>
        public static readonly double s_NormalRangeValue = 230;
        /// <summary>
        /// Valve position written for entries at or below s_NormalRangeValue; on reading back, this
        /// position adds nothing to the stored volume.
        /// </summary>
        public static readonly string s_PositionNeutral6_1 = "6_1";
        /// <summary>
        /// Valve position written for entries above s_NormalRangeValue; on reading back, only this
        /// position makes ReadSamplerIdleVolumeProperty add m_ExtensionKitVolume.
        /// </summary>
        public static readonly string s_PositionExtensionKit1_2 = "1_2";

        /// <summary>
        /// Passed to the page's help support in Initialize as its topic id.
        /// </summary>
        private const int s_HelpTopicId = 34500500;

        private readonly IEditorPlugIn m_PlugIn;
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        private readonly ISymbol m_SamplerSymbol;
        private ISymbol m_LowerValveSymbol;
        /// <summary>
        /// Set together with m_LowerValveSymbol, so when this is true the valve symbol is non-null.
        /// </summary>
        private bool m_UsedExtensionKitValve;
        /// <summary>
        /// Volume text in the current culture, shown while the check box is checked; it becomes
        /// empty when no value could be found.
        /// </summary>
        private string m_IdleVolume = null;
        /// <summary>
        /// Fixed at construction, and it is 0 when no extension valve was found or its property had
        /// no value.
        /// </summary>
        private readonly double m_ExtensionKitVolume;
        /// <summary>
        /// True only between page enter and page leave, so that text and check box changes made by
        /// code outside that window do not mark the method as modified.
        /// </summary>
        private bool m_PageEntered = false;
        /// <summary>
        /// Decides whether OnPageLeave rewrites the method steps and whether OnPageValidation
        /// checks the input.
        /// </summary>
        private bool m_PageDirty = false;

        private IContainer components = null;
        private Label m_LabelVolume;
        private SeparatorLine separatorLine2;
        private CheckBox m_CheckBoxAdjustableGDV;
        private TextBox m_TextBoxVolume;
        private Label m_LabelMinMax;
        private Label m_LabelExtensionMinMax;
        private ErrorProvider m_ErrorProvider;
        
        public VanquishMethodTransferControlPage(IEditorPlugIn plugIn, ISymbol samplerSymbol)
        {
            m_PlugIn = plugIn;
            m_SamplerSymbol = samplerSymbol;
            // Controls must exist before the calls below, because FormatMinMaxRange writes the
            // labels and the text box.
            InitializeComponent();

            // Find symbol of VaICCS core control valve to update data
            RetrieveVanquishColumnCompartmentSymbols();

            // Retrieve extension kit volume if used in system
            m_ExtensionKitVolume = GetExtensionKitVolume();
            
            // Runs last, because it reads both the extension valve flag and the extension volume
            // set just above.
            FormatMinMaxRange();
        }

        #region IInitPage, PageEventHandler

        /// <summary>
        /// Called by the editor before the page events fire, and it resets both flags so that a new
        /// method starts out clean.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;

            // Provide help topic Id
            (page as IPageHelpSupport).TopicId = (Mivotor.Chromeleon.Help.HelpTopicId)s_HelpTopicId;

            // Initialize for verification in edit / process methods
            m_PageDirty = false;
            m_PageEntered = false;

            // Identify the Idle Volume property of linked sampler
            if (m_EditMethod.Mode == EditMode.Create)
            {
                // Setting Checked raises OnAdjustableGDVChanged, but m_PageEntered is false here,
                // so only the controls are refreshed and nothing is marked modified.
                m_CheckBoxAdjustableGDV.Checked = false;
                m_IdleVolume = string.Empty;

                // In create mode the shown volume comes from the sampler's default driver value,
                // formatted with no decimals; for example, 12.6 is shown as "13".
                INumericProperty idleVolume = m_SamplerSymbol.Child("DefaultIdleVolumeDriver") as INumericProperty;
                if (idleVolume != null)
                {
                    if (idleVolume.Value != null)
                    {
                        // The first Value is a nullable double and the second unwraps it; the
                        // check above keeps this from running on null.
                        m_IdleVolume = idleVolume.Value.Value.ToString("N0", CultureInfo.CurrentCulture);
                    }
                }
            }

            // In edit mode the volume comes from the method itself, with the extension volume
            // added back when the valve step holds position 1_2, and the box is checked only when
            // an IdleVolume property step exists.
            if (m_EditMethod.Mode == EditMode.Edit)
            {
                // Update last independent idle volume read from method
                m_IdleVolume = ReadSamplerIdleVolumeProperty();
                m_CheckBoxAdjustableGDV.Checked = this.HasIdleVolume();
            }

            m_Page.Component.PageEnterEvent += new EventHandler<PageEnterArgs>(OnPageEnter);
            m_Page.Component.PageValidationEvent += new EventHandler<PageValidationArgs>(OnPageValidation);
            m_Page.Component.PageLeaveEvent += new EventHandler<PageLeaveArgs>(OnPageLeave);
        }


        /// <summary>
        /// SetEditingMode runs before m_PageEntered becomes true, so refilling the text box here
        /// does not count as a user change.
        /// </summary>
        private void OnPageEnter(object sender, PageEventArgs e)
        {
            // Update UI component on page
            SetEditingMode();

            // Entering page with setpoint - need to check and update during leaving
            m_PageDirty = (e.Context == PageEventContext.MethodSetpoint);

            // Indicate page was entered for value changes while on this page checking
            m_PageEntered = true;
        }

        /// <summary>
        /// Writes or removes the method steps only when the page is dirty, so simply passing
        /// through the page leaves the method untouched.
        /// </summary>
        private void OnPageLeave(object sender, PageEventArgs e)
        {
            // Stop monitoring any interface changes, because leaving the page
            m_PageEntered = false;

            // if changes are detected locked on modification flag - update method
            if (m_PageDirty)
            {
                // Checked: the idle volume and Wait steps are written or updated. Unchecked: those
                // steps and the valve position step are removed, so the driver's own value
                // applies.
                if (m_CheckBoxAdjustableGDV.Checked)
                {
                    // Update last used user volume
                    m_IdleVolume = m_TextBoxVolume.Text;

                    // If Vanquish extension kit lower valve is connected, lower column volume has only to switch one time the valve position
                    if (m_UsedExtensionKitValve)
                    {
                        // Set Block Read Only property with total idle volume by adapting user's value
                        string adjustedVolume = HighVolumeAdjustment() ? GetAdjustedVolume() : m_TextBoxVolume.Text;
                        // With an extension volume of 300 and an entry of 450,
                        // HighVolumeAdjustment is true and 150 is written, while the valve step
                        // gets 1_2; an entry of 200 is written as 200 with position 6_1.
                        WriteSamplerIdleVolumeProperty(adjustedVolume);

                        // Only first valve position needed for rapid idle volume
                        WriteColumnCompCurrentPosition();
                    }
                    else
                    {
                        // Set Block Read Only property with user defined value
                        WriteSamplerIdleVolumeProperty(m_TextBoxVolume.Text);
                    }

                    // Specific default wait methods for fast idle volume
                    WriteWaitCommand();
                }
                else
                {
                    // Remove Block Read Only property to use driver defined value instead
                    RemoveSamplerIdleVolumeProperty();

                    // first valve position could also be resetted
                    // however when change from 1-2 to 6-1 valve needs to switch any way thus just remove
                    RemoveColumnCompCurrentPosition();

                    // Remove wait command
                    RemoveWaitCommand();
                }
            }
        }

        /// <summary>
        /// Runs only while the text box is enabled and the page is dirty, and e.Fail keeps the user
        /// on the page with the invalid value message for empty or out-of-range text.
        /// </summary>
        private void OnPageValidation(object sender, PageValidationArgs e)
        {
            //Run the validation to show error (if any) when trying to leave the via the tree.
            if (m_TextBoxVolume.Enabled == true && m_PageDirty == true)
            {
                if (InputVolumeTextInvalid() || InputVolumeOutOfRange())
                {
                    e.Fail(Mivotor.DDK.V2.VAS.EditorPlugIn.Properties.Resources.InvalidValue);
                }
            }
        }

        #endregion


        #region Misc Event Handler

        /// <summary>
        /// Any toggle made while on the page marks the method modified, so the steps are written or
        /// removed on leave.
        /// </summary>
        private void OnAdjustableGDVChanged(object sender, EventArgs e)
        {
            // Update UI component on page
            SetEditingMode();

            // Verify all changes when leaving the page
            if (m_PageEntered)
            {
                m_PageDirty = true;
                m_EditMethod.SetModified();
            }
        }

        /// <summary>
        /// Feedback is shown only while the page is entered and the box is checked, and an
        /// unchecked box clears any earlier error.
        /// </summary>
        private void OnVolumeTextChanged(object sender, EventArgs e)
        {
            // Verify text input is alphanumeric and in defined range, otherwise shows a message
            if (m_PageEntered)
            {
                if (m_CheckBoxAdjustableGDV.Checked && (InputVolumeTextInvalid() || InputVolumeOutOfRange()))
                {
                    // A pink background and an error provider message together flag bad input. The
                    // message lists both accepted ranges when the extension range label is
                    // visible.
                    m_TextBoxVolume.BackColor = Color.Pink;
                    if (m_LabelExtensionMinMax.Visible)
                    {
                        m_ErrorProvider.SetError(m_TextBoxVolume, Mivotor.DDK.V2.VAS.EditorPlugIn.Properties.Resources.ValueOutRange + m_LabelMinMax.Text + " , " + m_LabelExtensionMinMax.Text);
                    }
                    else
                    {
                        m_ErrorProvider.SetError(m_TextBoxVolume, Mivotor.DDK.V2.VAS.EditorPlugIn.Properties.Resources.ValueOutRange + m_LabelMinMax.Text);
                    }
                }
                else
                {
                    m_TextBoxVolume.BackColor = Color.White;
                    m_ErrorProvider.SetError(m_TextBoxVolume, string.Empty);
                }

                // Every text change on the page marks the method modified, even invalid ones, and
                // OnPageValidation then stops the leave.
                m_PageDirty = true;
                m_EditMethod.SetModified();
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// In create mode, reports only whether the sampler has an IdleVolume property. Otherwise,
        /// reports whether the first device-commands step holds a property step for it.
        /// </summary>
        private bool HasIdleVolume()
        {
            INumericProperty idleVolume = m_SamplerSymbol.Child("IdleVolume") as INumericProperty;

            if (m_EditMethod.Mode == EditMode.Create)
            {
                return (idleVolume != null);
            }

            ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);
            return GetSymbolStep(firstTimeStep, idleVolume) is IPropertyStep;
        }

        /// <summary>
        /// Linear scan of the step's symbol steps, comparing symbols with ==; it returns the first
        /// match, or null when nothing matches.
        /// </summary>
        private ISymbolStep GetSymbolStep(ITimeStep timeSteps, ISymbol symbol)
        {
            foreach (ISymbolStep symbolStep in timeSteps.SymbolSteps)
            {
                if (symbolStep.Symbol == symbol)
                {
                    return symbolStep;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches only commands on the given symbol whose first parameter binds to the sampler's
        /// Ready path, compared without case, so Wait commands for other conditions are ignored.
        /// </summary>
        private ICommandStep GetCommandStep(ITimeStep timeSteps, ISymbol symbol)
        {
            // Searching in method step for command on sampler symbol, generally Wait command
            foreach (ISymbolStep symbolStep in timeSteps.SymbolSteps)
            {
                ICommandStep commandStep = symbolStep as ICommandStep;
                if (commandStep != null)
                {
                    if (commandStep.Symbol == symbol)
                    {
                        // Specific wait command in mode Ready parameter
                        if (string.Equals(commandStep.Parameters[0].BindingValue, m_SamplerSymbol.Child("Ready").Path, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return commandStep;
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Searches the instruments beside the plug-in's own symbol for a ModelNo of "VC-C10-A",
        /// compared without case, then looks inside that instrument for the first module whose
        /// UsedAsExtensionValve value is above zero. If either search fails, both extension fields
        /// keep their defaults.
        /// </summary>
        private void RetrieveVanquishColumnCompartmentSymbols()
        {
            ISymbol vaICSymbol = null;

            ISymbolCollection siblingSymbols = m_PlugIn.Symbol.Parent.ChildrenOfType(SymbolType.Instrument);
            foreach (ISymbol siblingSymbol in siblingSymbols)
            {
                IStringProperty modelNo = siblingSymbol.Child("ModelNo") as IStringProperty;
                if (modelNo != null)
                {
                    if (string.Equals(modelNo.Value, "VC-C10-A", StringComparison.InvariantCultureIgnoreCase))
                    {
                        vaICSymbol = siblingSymbol;
                        break;
                    }
                }
            }

            // Check connection with extension kit
            if (vaICSymbol != null)
            {
                ISymbolCollection modulesSymbols = vaICSymbol.ChildrenOfType(SymbolType.Instrument);

                foreach (ISymbol moduleSymbol in modulesSymbols)
                {
                    INumericProperty isUsedExtensionValveSymbol = moduleSymbol.Child("UsedAsExtensionValve") as INumericProperty;
                    if (isUsedExtensionValveSymbol != null)
                    {
                        // A null Value compares as false here, so a module without a value is not
                        // treated as the extension valve.
                        if (isUsedExtensionValveSymbol.Value > 0.0)
                        {
                            m_LowerValveSymbol = moduleSymbol;
                            m_UsedExtensionKitValve = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the expression of an existing IdleVolume step, or creates a step for the same
        /// path from the method's symbol table and appends it, so the first time step never gets a
        /// second IdleVolume step from this method.
        /// </summary>
        private void WriteSamplerIdleVolumeProperty(string volume)
        {
            INumericProperty idleVolume = m_SamplerSymbol.Child("IdleVolume") as INumericProperty;

            ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);
            IPropertyStep symbolStep = GetSymbolStep(firstTimeStep, idleVolume) as IPropertyStep;
            if (symbolStep != null)
            {
                symbolStep.ValueExpression.Parse(volume,ExpressionParseOptions.UseCurrentDataType);
            }
            else
            {
                symbolStep = m_Page.Component.CreateStep(m_EditMethod.SymbolTable.Child(idleVolume.Path)) as IPropertyStep;
                symbolStep.ValueExpression.Parse(volume, ExpressionParseOptions.UseCurrentDataType);
                firstTimeStep.SymbolSteps.Add(symbolStep);
            }
        }

        private double GetExtensionKitVolume()
        {
            if (m_LowerValveSymbol != null)
            {
                INumericProperty lowerValveExtensionKitVolumeSymbol = m_LowerValveSymbol.Child("ExtensionKitVolume") as INumericProperty;
                if (lowerValveExtensionKitVolumeSymbol != null)
                {
                    // GetValueOrDefault turns a missing value into 0.
                    return lowerValveExtensionKitVolumeSymbol.Value.GetValueOrDefault();
                }
            }

            return 0;
        }

        /// <summary>
        /// Decides the position from the current text box value, the same value that OnPageLeave
        /// has just written, so the volume and the position stay consistent.
        /// </summary>
        private void WriteColumnCompCurrentPosition()
        {
            if (m_LowerValveSymbol != null)
            {
                INumericProperty lowerValveCurrentPositionSymbol = m_LowerValveSymbol.Child("CurrentPosition") as INumericProperty;

                ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);
                IPropertyStep symbolStep = GetSymbolStep(firstTimeStep, lowerValveCurrentPositionSymbol) as IPropertyStep;

                // For example, 450 with extension volume 300 gives 1_2, and 200 gives 6_1.
                string volumePosition = this.HighVolumeAdjustment() ? s_PositionExtensionKit1_2 : s_PositionNeutral6_1;
                if (symbolStep != null)
                {
                    symbolStep.ValueExpression.Parse(volumePosition, ExpressionParseOptions.UseCurrentDataType);
                }
                else
                {
                    symbolStep = m_Page.Component.CreateStep(m_EditMethod.SymbolTable.Child(lowerValveCurrentPositionSymbol.Path)) as IPropertyStep;
                    symbolStep.ValueExpression.Parse(volumePosition, ExpressionParseOptions.UseCurrentDataType);
                    firstTimeStep.SymbolSteps.Add(symbolStep);
                }
            }
        }

        /// <summary>
        /// Removes the valve position step only when the extension valve and its step exist, so
        /// calling it on a method without one changes nothing.
        /// </summary>
        private void RemoveColumnCompCurrentPosition()
        {
            if (m_LowerValveSymbol != null)
            {
                INumericProperty lowerValveCurrentPositionSymbol = m_LowerValveSymbol.Child("CurrentPosition") as INumericProperty;
                if (lowerValveCurrentPositionSymbol != null)
                {
                    ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);
                    IPropertyStep symbolStep = GetSymbolStep(firstTimeStep, lowerValveCurrentPositionSymbol) as IPropertyStep;
                    if (symbolStep != null)
                    {
                        symbolStep.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the IdleVolume step if present, so the sampler falls back to its driver value.
        /// </summary>
        private void RemoveSamplerIdleVolumeProperty()
        {
            INumericProperty idleVolume = m_SamplerSymbol.Child("IdleVolume") as INumericProperty;
            if (idleVolume != null)
            {
                ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);
                IPropertyStep symbolStep = GetSymbolStep(firstTimeStep, idleVolume) as IPropertyStep;
                if (symbolStep != null)
                {
                    symbolStep.Remove();
                }
            }
        }

        /// <summary>
        /// Removes only a Wait whose first parameter is the sampler's Ready path, because
        /// GetCommandStep filters on that.
        /// </summary>
        private void RemoveWaitCommand()
        {
            ISymbol samplerSymbol = m_EditMethod.SymbolTable.Child("Wait");
            ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);

            ICommandStep commandStep = GetCommandStep(firstTimeStep, samplerSymbol);
            if (commandStep != null)
            {
                commandStep.Remove();
            }
        }

        /// <summary>
        /// Builds Wait(sampler Ready, Hold, Infinite) and appends it only when no such Wait already
        /// exists, so repeated page leaves do not add duplicates.
        /// </summary>
        private void WriteWaitCommand()
        {
            ISymbol samplerSymbol = m_EditMethod.SymbolTable.Child("Wait");
            ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);

            ICommandStep commandStep = m_EditMethod.CreateStep(samplerSymbol as ISymbol, m_Page.Component) as ICommandStep;
            string readyModeParameter = m_SamplerSymbol.Child("Ready").Path;
            commandStep.Parameters[0].ValueExpression.Parse(readyModeParameter, ExpressionParseOptions.None);
            commandStep.Parameters[1].ValueExpression.Parse("Hold", ExpressionParseOptions.None);
            commandStep.Parameters[2].ValueExpression.Parse("Infinite", ExpressionParseOptions.None);

            if (GetCommandStep(firstTimeStep, samplerSymbol) == null)
            {
                firstTimeStep.SymbolSteps.Add(commandStep);
            }
        }


        /// <summary>
        /// Reverses the split made on leave: a stored 150 with the valve step at 1_2 and extension
        /// volume 300 gives "450". With 6_1, no valve step or no extension valve, it gives "150".
        /// Without an IdleVolume step it gives an empty string.
        /// </summary>
        private string ReadSamplerIdleVolumeProperty()
        {
            // Retrieve relative idle volume stored as sampler symbol IdleVolume, directly from method
            ITimeStep firstTimeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);

            INumericProperty idleVolume = m_SamplerSymbol.Child("IdleVolume") as INumericProperty;
            IPropertyStep symbolStep = GetSymbolStep(firstTimeStep, idleVolume) as IPropertyStep;
            if (symbolStep != null)
            {
                double ru = Convert.ToDouble(symbolStep.SymbolValue.BindingValue);

                if (m_LowerValveSymbol != null)
                {
                    INumericProperty lowerValveCurrentPositionSymbol = m_LowerValveSymbol.Child("CurrentPosition") as INumericProperty;
                    IPropertyStep symbolStepValve = GetSymbolStep(firstTimeStep, lowerValveCurrentPositionSymbol) as IPropertyStep;
                    if (symbolStepValve != null)
                    {
                        if (string.Equals(symbolStepValve.SymbolValue.BindingValue,s_PositionExtensionKit1_2, StringComparison.InvariantCultureIgnoreCase))
                        {
                            ru = ru + m_ExtensionKitVolume;
                            return ru.ToString("N0", CultureInfo.CurrentCulture);
                        }
                    }
                }
                return ru.ToString("N0", CultureInfo.CurrentCulture);
            }

            return string.Empty;
        }

        /// <summary>
        /// Also preloads the text box with the sampler's current IdleVolume value before any mode
        /// handling replaces it.
        /// </summary>
        private void FormatMinMaxRange()
        {
            string units = string.Empty;
            INumericProperty idleVolume = m_SamplerSymbol.Child("IdleVolume") as INumericProperty;
            if (idleVolume != null)
            {
                units = idleVolume.DataType.DefaultUnit;
                m_TextBoxVolume.Text = idleVolume.Value.ToString(); ;
            }

            if (m_UsedExtensionKitValve)
            {
                double normalRange = s_NormalRangeValue;
                // With extension volume 300, the extension label shows [300...530] and the normal
                // label [0...230]. With 100, there is no separate range and the normal label shows
                // [0...330].
                if (m_ExtensionKitVolume > s_NormalRangeValue)
                {
                    double totalRange = m_ExtensionKitVolume + s_NormalRangeValue;
                    m_LabelExtensionMinMax.Text = (string.Format("[{0}...{1} {2}]", m_ExtensionKitVolume.ToString(CultureInfo.CurrentCulture), totalRange, units));
                }
                else
                {
                    normalRange = m_ExtensionKitVolume + s_NormalRangeValue;
                }

                m_LabelMinMax.Text = string.Format(CultureInfo.CurrentCulture, " [0...{0} {1}]", normalRange.ToString(CultureInfo.CurrentCulture), units);
            }
            else
            {
                m_LabelMinMax.Text = string.Format(CultureInfo.CurrentCulture, " [0...{0} {1}]", s_NormalRangeValue.ToString(CultureInfo.CurrentCulture), units);
            }
        }

        /// <summary>
        /// True only with an extension valve, non-empty text and a value above s_NormalRangeValue;
        /// for example, 231 is true and 230 is false.
        /// </summary>
        private bool HighVolumeAdjustment()
        {
            if (m_UsedExtensionKitValve)
            {
                if (!string.IsNullOrEmpty(m_TextBoxVolume.Text))
                {
                    if (Convert.ToDouble(m_TextBoxVolume.Text, CultureInfo.CurrentCulture) > s_NormalRangeValue)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Subtracts the extension volume from entries above s_NormalRangeValue; for example, 450
        /// with extension volume 300 gives "150", and 200 is returned unchanged.
        /// </summary>
        private string GetAdjustedVolume()
        {
            string volume = m_TextBoxVolume.Text;

            double rbv = Convert.ToDouble(m_TextBoxVolume.Text, CultureInfo.CurrentCulture);
            if (rbv > s_NormalRangeValue)
            {
                rbv = rbv - m_ExtensionKitVolume;
                volume = rbv.ToString(CultureInfo.CurrentCulture);
            }

            return volume;
        }

        /// <summary>
        /// Only empty or whitespace text counts as invalid here, and parsing is checked in
        /// InputVolumeOutOfRange.
        /// </summary>
        private bool InputVolumeTextInvalid()
        {
            return string.IsNullOrWhiteSpace(m_TextBoxVolume.Text);
        }

        /// <summary>
        /// Text that cannot be parsed lands in the catch and counts as out of range.
        /// </summary>
        private bool InputVolumeOutOfRange()
        {
            try
            {
                double rbv = Convert.ToDouble(m_TextBoxVolume.Text, CultureInfo.CurrentCulture);

                // Check value is in GDV range of:
                // - 0 to 230 --> normal range without extension kit
                // - 0 to extension kit volume + 230 --> high volume range with extension kit
                if (m_UsedExtensionKitValve)
                {
                    // With extension volume 300, the accepted values are 0 to 230 and 300 to 530,
                    // so 250 is rejected. With 100 the middle test can never be true, and 0 to 330
                    // is accepted.
                    return (rbv < 0) || (rbv > m_ExtensionKitVolume + s_NormalRangeValue) ||
                           ((rbv > s_NormalRangeValue) && (rbv < m_ExtensionKitVolume));
                }
                else
                {
                    return (rbv < 0) || (rbv > s_NormalRangeValue);
                }
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Called on page enter and on each check box toggle. The extension label is shown only
        /// when the extension volume exceeds s_NormalRangeValue, the same case in which
        /// FormatMinMaxRange fills it.
        /// </summary>
        private void SetEditingMode()
        {
            m_TextBoxVolume.Enabled = m_CheckBoxAdjustableGDV.Checked;
            m_TextBoxVolume.Text = m_CheckBoxAdjustableGDV.Checked ? m_IdleVolume : string.Empty;
            m_LabelVolume.Enabled = m_CheckBoxAdjustableGDV.Checked;
            m_LabelMinMax.Enabled = m_CheckBoxAdjustableGDV.Checked;
            m_LabelExtensionMinMax.Enabled = m_CheckBoxAdjustableGDV.Checked;
            m_LabelExtensionMinMax.Visible = (m_UsedExtensionKitValve && m_ExtensionKitVolume > s_NormalRangeValue);
        }

        #endregion


        #region Component Designer generated code

        /// <summary>
        /// components holds the error provider, so disposing it here releases that provider too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, position and size of the controls come from the resources. This method also wires
        /// the check box and text box change handlers that drive the dirty tracking above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VanquishMethodTransferControlPage));
            this.m_LabelVolume = new System.Windows.Forms.Label();
            this.separatorLine2 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_CheckBoxAdjustableGDV = new System.Windows.Forms.CheckBox();
            this.m_TextBoxVolume = new System.Windows.Forms.TextBox();
            this.m_LabelMinMax = new System.Windows.Forms.Label();
            this.m_LabelExtensionMinMax = new System.Windows.Forms.Label();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelVolume
            // 
            resources.ApplyResources(this.m_LabelVolume, "m_LabelVolume");
            this.m_LabelVolume.Name = "m_LabelVolume";
            // 
            // separatorLine2
            // 
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // m_CheckBoxAdjustableGDV
            // 
            resources.ApplyResources(this.m_CheckBoxAdjustableGDV, "m_CheckBoxAdjustableGDV");
            this.m_CheckBoxAdjustableGDV.Name = "m_CheckBoxAdjustableGDV";
            this.m_CheckBoxAdjustableGDV.UseVisualStyleBackColor = true;
            this.m_CheckBoxAdjustableGDV.CheckedChanged += new System.EventHandler(this.OnAdjustableGDVChanged);
            // 
            // m_TextBoxVolume
            // 
            resources.ApplyResources(this.m_TextBoxVolume, "m_TextBoxVolume");
            this.m_TextBoxVolume.Name = "m_TextBoxVolume";
            this.m_TextBoxVolume.TextChanged += new System.EventHandler(this.OnVolumeTextChanged);
            // 
            // m_LabelMinMax
            // 
            resources.ApplyResources(this.m_LabelMinMax, "m_LabelMinMax");
            this.m_LabelMinMax.Name = "m_LabelMinMax";
            // 
            // m_LabelExtensionMinMax
            // 
            resources.ApplyResources(this.m_LabelExtensionMinMax, "m_LabelExtensionMinMax");
            this.m_LabelExtensionMinMax.Name = "m_LabelExtensionMinMax";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // VanquishMethodTransferControlPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_LabelExtensionMinMax);
            this.Controls.Add(this.m_LabelMinMax);
            this.Controls.Add(this.m_TextBoxVolume);
            this.Controls.Add(this.m_CheckBoxAdjustableGDV);
            this.Controls.Add(this.m_LabelVolume);
            this.Controls.Add(this.separatorLine2);
            this.Name = "VanquishMethodTransferControlPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
