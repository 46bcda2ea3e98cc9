/*
 * Runs the editor page for an injector device's user-defined program (UDP_) commands. Initialize
 * connects the page to the page component, the injector selection, the inject-mode provider and
 * the command grid. The grid offers the device's UDP_ commands other than UDP_Begin, UDP_End and
 * UDP_Execute. Whenever the user changes the grid list, the page adds any missing framing steps:
 * UDP_Begin at the first UDP_ step of Pneumatic1's first time step, UDP_End right after the last
 * one, and UDP_Execute appended in Pneumatic4. When the list becomes empty or the component is
 * disabled, all three are removed. The radio buttons and the first parameter of the first
 * UDP_Begin step are kept in step with each other in both directions.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.Help;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    public class UserDefinedProgramPage : UserControl, IInitPage
    {
        internal static class CMSymbolName
        {
            public const string UDP_Begin = "UDP_Begin";
            public const string UDP_End = "UDP_End";
            public const string UDP_Execute = "UDP_Execute";
        }

        internal static class CMSymbolParameterName
        {
            public const string Mode = "Mode";
        }

        /// <summary>
        /// The two values written into UDP_Begin's first parameter: the Inject button maps to
        /// Inject, and any other checked button maps to LiquidHandling.
        /// </summary>
        internal static class CMSymbolParameterValueName
        {
            public const string Inject = "Inject";
            public const string LiquidHandling = "LiquidHandling";
        }

        /// <summary>
        /// Stays null until Initialize runs, as does m_Page, so no event handler can do its work
        /// before then.
        /// </summary>
        private IEditMethod m_EditMethod;
        /// <summary>
        /// Required; the constructor throws ArgumentNullException when it is null. The device
        /// argument is stored without a check.
        /// </summary>
        private readonly IInjectModeProvider m_InjectModeProvider;
        private IPage m_Page;
        private readonly IInjectorDevice m_InjectorDevice;

        private IContainer components;
        private CommandListControl m_CommandControl;
        private RadioButton rbUdpBeginLiquidHandling;
        private RadioButton rbUdpBeginInject;

        public UserDefinedProgramPage(IInjectModeProvider injectModeProvider, IInjectorDevice device)
        {
            if (injectModeProvider == null)
            {
                throw new ArgumentNullException("injectModeProvider");
            }

            m_InjectModeProvider = injectModeProvider;
            m_InjectorDevice = device;
            InitializeComponent();
        }

        /// <summary>
        /// Must be called once after construction. It stores the page and method, subscribes every
        /// handler, fills the grid and reads the mode of any UDP_Begin step already present in a
        /// loaded method.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            var helpSupport = page as IPageHelpSupport;
            helpSupport.TopicId = HelpTopicId.SeriesInstrumentsUserDefinedProgram_Topic;
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }
            if (editMethod == null)
            {
                throw new ArgumentNullException("editMethod");
            }
            m_EditMethod = editMethod;
            m_Page = page;
            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
            m_Page.Component.EnabledChanged += ComponentEnabledChanged;
            m_Page.Component.SystemComponent.InjectorSubsystem.InjectorDevices.OnApplyInjectorSelection += InjectorDevicesOnApplyInjectorSelection;
            m_CommandControl.ApplyParameterDefaultValues += CommandControl_ApplyParameterDefaultValues;
           

            m_CommandControl.AddCommands(GetUdpGridCommands());
            m_CommandControl.CommandListChanged += OnCommandControlCommandListChanged;
            m_CommandControl.RemoveCommandsOnComponentDeactivated = true;

            m_InjectModeProvider.InjectModeUserDefinedProgramChanged += InjectPageInjectModeUserDefinedProgramChanged;

            // If the method has no UDP_Begin step yet, the designer default, LiquidHandling
            // checked, stays in place.
            UpdateRadioButtonByUdpBeginMode();
        }        

        /// <summary>
        /// For a step just added from the grid, the binding value of every parameter that is not
        /// required is cleared, so only required parameters keep a default value.
        /// </summary>
        private void CommandControl_ApplyParameterDefaultValues(object sender, ApplyParameterDefaultValuesEventArgs e)
        {
            foreach (var stepParameter in e.CommandStep.Parameters)
            {
                if (!stepParameter.Symbol.Required)
                {
                    stepParameter.BindingValue = null;
                }
            }
        }

        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            UpdateRadioButtonByUdpBeginMode();
        }

        /// <summary>
        /// Keeps the framing steps in line with the user's UDP_ commands. For example, if the first
        /// time step of Pneumatic1 holds [A, UDP_X] and the method has no framing steps, UDP_Begin
        /// is inserted at UDP_X with the radio-button mode, UDP_End is placed after the last UDP_
        /// step, and UDP_Execute is appended in Pneumatic4.
        /// </summary>
        private void OnCommandControlCommandListChanged(object sender, CommandListChangedEventArgs eventArgs)
        {
            // Initial changes are skipped, so filling the grid or loading a method neither adds
            // nor removes framing steps.
            if (eventArgs == null || eventArgs.InitialChange)
            {
                return;
            }

            if (eventArgs.NumberOfCommands > 0)
            {
                if (!HasCommandUdpBegin())
                {
                    var mode = rbUdpBeginInject.Checked ? CMSymbolParameterValueName.Inject : CMSymbolParameterValueName.LiquidHandling;
                    var firstUdpEntry = GetFirstUdpEntry();
                    if (firstUdpEntry != null)
                    {
                        AddUdpBeginAhead(firstUdpEntry, mode);
                        // Reads the mode back from the step that was just created, so the buttons
                        // match what the script holds.
                        UpdateRadioButtonByUdpBeginMode();
                    }
                }

                if (!HasCommandUdpEnd())
                {
                    var lastUdpEntry = GetLastUdpEntry();
                    if (lastUdpEntry != null)
                    {
                        // The last-entry search also matches UDP_Begin, because of its prefix, but
                        // that step lies before the first user step, so UDP_End still follows the
                        // last user command.
                        AddUdpEndAt(lastUdpEntry);
                    }
                }
                // This check is independent of the two above, so UDP_Execute is added even when no
                // UDP_ step was found in Pneumatic1.
                if (!HasCommandUdpExecute())
                {
                    AddCommandUdpExecute();
                }
            }
            else
            {
                // no udp commands any more - remove all initial ones (UDP_Begin, UDP_End, UDP_Execute)
                Utils.ScriptRemoveSymbols(m_EditMethod, GetSpecialUdpCommands());
            }
        }

        /// <summary>
        /// Disabling the component, directly or through UpdatePageEnabled(true), removes the three
        /// framing commands from the script.
        /// </summary>
        private void ComponentEnabledChanged(object sender, EnabledChangedEventArgs e)
        {
            if (m_Page.Component.Enabled == false)
            {
                Utils.ScriptRemoveSymbols(m_EditMethod, GetSpecialUdpCommands());
            }
        }

        /// <summary>
        /// A change of inject mode always copies the new enabled state to the component, which can
        /// in turn trigger the removal in ComponentEnabledChanged.
        /// </summary>
        private void InjectPageInjectModeUserDefinedProgramChanged(object sender, EventArgs e)
        {
            UpdatePageEnabled(true);
        }

        /// <summary>
        /// When a device is being added, only the page's enabled state is updated; the component's
        /// Enabled, and through it the script, is left alone.
        /// </summary>
        private void InjectorDevicesOnApplyInjectorSelection(object sender, InjectorSelectionChangeArgs e)
        {
            UpdatePageEnabled(e.Context != DeviceSelectionChangeContext.AddDevice);
        }

        /// <summary>
        /// Both buttons share this handler. CheckedChanged also fires on the button being
        /// unchecked, so only the newly checked one writes its mode. Checking a button from
        /// UpdateRadioButtonByUdpBeginMode also lands here and writes the same value back.
        /// </summary>
        private void RbUdpBeginCheckedChanged(object sender, EventArgs e)
        {
            var rb = sender as RadioButton;

            if (rb == null)
            {
                return;
            }

            if (rb.Checked)
            {
                SetUdpBeginMode((ReferenceEquals(rb, rbUdpBeginInject)) ? CMSymbolParameterValueName.Inject : CMSymbolParameterValueName.LiquidHandling);
            }
        }

        private bool IsInjectoreDeviceSelected
        {
            get { return m_InjectorDevice.Selected; }
        }

        /// <summary>
        /// The page is enabled only when the injector device is selected and the provider reports
        /// user-defined-program mode. When updateScript is true, the same value is pushed to the
        /// component.
        /// </summary>
        private void UpdatePageEnabled(bool updateScript)
        {
            bool enabled = IsInjectoreDeviceSelected && m_InjectModeProvider.IsInjectModeUserDefinedProgram;
            m_Page.Enabled = enabled;
            if (updateScript)
            {
                m_Page.Component.Enabled = m_Page.Enabled;
            }
        }        

        /// <summary>
        /// The grid's commands are sorted by name.
        /// </summary>
        private IEnumerable<ICommand> GetUdpGridCommands()
        {
            return m_InjectorDevice.Symbol.Children.OfType<ICommand>()
                                   .Where(symbol => IsUserDefinedCommand(symbol)
                                                    && !symbol.Name.Equals(CMSymbolName.UDP_Begin)
                                                    && !symbol.Name.Equals(CMSymbolName.UDP_End)
                                                    && !symbol.Name.Equals(CMSymbolName.UDP_Execute))
                                   .OrderBy(symbol => symbol.Name);
        }

        private IEnumerable<ISymbol> GetSpecialUdpCommands()
        {
            return (m_InjectorDevice.Symbol.Children.OfType<ICommand>()
                                    .Where(IsSpecialUserDefinedCommand));
        }

        private static bool IsUserDefinedCommand(ICommand command)
        {
            return command.Name.StartsWith("UDP_");
        }
        
        private static bool IsSpecialUserDefinedCommand(ICommand command)
        {
            return command.Name.Equals(CMSymbolName.UDP_Begin) ||
                   command.Name.Equals(CMSymbolName.UDP_End) ||
                   command.Name.Equals(CMSymbolName.UDP_Execute);
        }

        /// <summary>
        /// Scans only the first time step of Pneumatic1. A step whose symbol is not a command is
        /// skipped. Returns null when that stage has no time step or contains no UDP_ step.
        /// </summary>
        private ISymbolStep GetFirstUdpEntry()
        {
            var firstUdpStage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Pneumatic1, true);
            if (firstUdpStage != null)
            {
                foreach (var step in firstUdpStage.SymbolSteps)
                {
                    var command = step.Symbol as ICommand;
                    if (command != null && IsUserDefinedCommand(command))
                    {
                        return step;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the same scan as GetFirstUdpEntry but keeps overwriting the match, so the UDP_ step
        /// nearest the end wins; null when there is none.
        /// </summary>
        private ISymbolStep GetLastUdpEntry()
        {
            ISymbolStep lastUdpCommand = null;
            var firstUdpStage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Pneumatic1, true);
            if (firstUdpStage != null)
            {
                foreach (var step in firstUdpStage.SymbolSteps)
                {
                    var command = step.Symbol as ICommand;
                    if (command != null && IsUserDefinedCommand(command))
                    {
                        lastUdpCommand = step;
                    }
                }
            }
            return lastUdpCommand;
        }

        /// <summary>
        /// The default mode applies only when the caller passes none. With a null insert point the
        /// new step is appended to the end of the time step.
        /// </summary>
        private void AddUdpBeginAhead(ISymbolStep symbolStepInsertAt, string mode=CMSymbolParameterValueName.LiquidHandling)
        {
            var symbolUdpBegin = m_InjectorDevice.Symbol.Child(CMSymbolName.UDP_Begin);
            var stepDecrementUdpBegin = m_EditMethod.CreateStep(symbolUdpBegin, m_Page.Component) as ICommandStep;
            if (stepDecrementUdpBegin != null)
            {
                // Index 0 holds the mode; SetUdpBeginMode and UpdateRadioButtonByUdpBeginMode read
                // and write the same index.
                stepDecrementUdpBegin.Parameters[0].BindingValue = mode;
                var stageNeg4 = m_EditMethod.Stages.GetStage(SeparationMethodStage.Pneumatic1, false);
                if (symbolStepInsertAt == null)
                {
                    stageNeg4.TimeSteps[0].SymbolSteps.Add(stepDecrementUdpBegin);
                }
                else
                {
                    stageNeg4.TimeSteps[0].SymbolSteps.Insert(stepDecrementUdpBegin, symbolStepInsertAt);
                }
            }
        }

        private void AddUdpEndAt(ISymbolStep symbolStepInsertAt)
        {
            var symbolUdpEnd = m_InjectorDevice.Symbol.Child(CMSymbolName.UDP_End);
            if (symbolUdpEnd != null)
            {
                var stepIncrementUdpEnd = m_EditMethod.CreateStep(symbolUdpEnd, m_Page.Component) as ICommandStep;
                if (stepIncrementUdpEnd != null)
                {
                    var stageNeg4 = m_EditMethod.Stages.GetStage(SeparationMethodStage.Pneumatic1, false);
                    if (symbolStepInsertAt == null)
                    {
                        stageNeg4.TimeSteps[0].SymbolSteps.Add(stepIncrementUdpEnd);
                    }
                    else
                    {
                        // Inserting at the found index plus one places UDP_End directly after the
                        // given step. For example, if the last UDP_ step sits at index 2, UDP_End
                        // goes to index 3.
                        var indexFirstStepUdpCommand = stageNeg4.TimeSteps[0].SymbolSteps.IndexOf(symbolStepInsertAt);
                        stageNeg4.TimeSteps[0].SymbolSteps.Insert(indexFirstStepUdpCommand + 1, stepIncrementUdpEnd);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is added when the stage, the UDP_Execute symbol or the created step is missing;
        /// otherwise the step goes at the end of the stage's first time step.
        /// </summary>
        private void AddCommandUdpExecute()
        {
            var stageNeg1 = m_EditMethod.Stages.GetStage(SeparationMethodStage.Pneumatic4, true);
            if (stageNeg1 != null)
            {
                var symbolUdpExecute = m_InjectorDevice.Symbol.Child(CMSymbolName.UDP_Execute);
                if (symbolUdpExecute != null)
                {
                    var stepUdpExecute = m_EditMethod.CreateStep(symbolUdpExecute, m_Page.Component) as ICommandStep;
                    if (stepUdpExecute != null)
                    {
                        // last position
                        stageNeg1.TimeSteps[0].SymbolSteps.Add(stepUdpExecute);
                    }
                }
            }
        }

        /// <summary>
        /// These three checks look through every stage and time step, matching steps by symbol
        /// path.
        /// </summary>
        private bool HasCommandUdpExecute()
        {
            return Utils.HasMethodSteps(m_InjectorDevice.Symbol, CMSymbolName.UDP_Execute, m_EditMethod);
        }

        private bool HasCommandUdpBegin()
        {
            return Utils.HasMethodSteps(m_InjectorDevice.Symbol, CMSymbolName.UDP_Begin, m_EditMethod);
        }

        private bool HasCommandUdpEnd()
        {
            return Utils.HasMethodSteps(m_InjectorDevice.Symbol, CMSymbolName.UDP_End, m_EditMethod);
        }

        /// <summary>
        /// Only the first UDP_Begin step, in time-step order, is updated. Nothing happens when no
        /// such step exists.
        /// </summary>
        private void SetUdpBeginMode(string mode)
        {
            var symbolUdpBegin = m_InjectorDevice.Symbol.Child(CMSymbolName.UDP_Begin);
            var symbolSteps = Utils.ScriptGetAllSymbolSteps(m_EditMethod, symbolUdpBegin.Path);

            if (symbolSteps.Count > 0)
            {
                var beginStep = symbolSteps[0] as ICommandStep;
                beginStep.Parameters[0].BindingValue = mode;
            }
        }

        /// <summary>
        /// A binding value that equals neither mode leaves both buttons as they are.
        /// </summary>
        private void UpdateRadioButtonByUdpBeginMode()
        {
            var symbolUdpBegin = m_InjectorDevice.Symbol.Child(CMSymbolName.UDP_Begin);
            var symbolSteps = Utils.ScriptGetAllSymbolSteps(m_EditMethod, symbolUdpBegin.Path);

            if (symbolSteps.Count > 0)
            {
                ICommandStep beginStep = symbolSteps[0] as ICommandStep;
                if (beginStep.Parameters[0].BindingValue == CMSymbolParameterValueName.Inject)
                {
                    rbUdpBeginInject.Checked = true;
                }
                else if (beginStep.Parameters[0].BindingValue == CMSymbolParameterValueName.LiquidHandling)
                {
                    rbUdpBeginLiquidHandling.Checked = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// LiquidHandling is checked before the handlers are attached, so building the controls
        /// writes nothing to the method.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(UserDefinedProgramPage));
            m_CommandControl = new CommandListControl();
            rbUdpBeginLiquidHandling = new RadioButton();
            rbUdpBeginInject = new RadioButton();
            SuspendLayout();

            resources.ApplyResources(m_CommandControl, "m_CommandControl");
            m_CommandControl.Name = "m_CommandControl";

            resources.ApplyResources(rbUdpBeginLiquidHandling, "rbUdpBeginLiquidHandling");
            rbUdpBeginLiquidHandling.Checked = true;
            rbUdpBeginLiquidHandling.Name = "rbUdpBeginLiquidHandling";
            rbUdpBeginLiquidHandling.TabStop = true;
            rbUdpBeginLiquidHandling.UseVisualStyleBackColor = true;
            rbUdpBeginLiquidHandling.CheckedChanged += RbUdpBeginCheckedChanged;

            resources.ApplyResources(rbUdpBeginInject, "rbUdpBeginInject");
            rbUdpBeginInject.Name = "rbUdpBeginInject";
            rbUdpBeginInject.UseVisualStyleBackColor = true;
            rbUdpBeginInject.CheckedChanged += RbUdpBeginCheckedChanged;

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(rbUdpBeginInject);
            Controls.Add(rbUdpBeginLiquidHandling);
            Controls.Add(m_CommandControl);
            Name = "UserDefinedProgramPage";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
