/*
 * Lets the user choose whether and when an injection is prepared, and stores that choice in the
 * edited method as a single command step. Initialize must run first: it keeps the page and method
 * and subscribes the page, component and injector-selection handlers. On page enter the existing
 * PrepareNextInjection or PrepareThisInjection step is read back into the radio buttons and the
 * time box. Edits set m_Modified, and on page leave every preparation step is deleted and, unless
 * the mode is None, one step is written at the chosen time. The allowed time range depends on the
 * mode.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.Help;
using Mivotor.Common;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    internal partial class InjectPreparationControlPage : UserControl, IInitPage
    {
        #region Fields

        /// <summary>
        /// Only the device's symbol is used, to find the two preparation commands; their paths
        /// identify the steps this page reads, deletes and writes.
        /// </summary>
        private readonly IInjectorDevice m_InjectorDevice;
        private readonly ICommand m_CmdPrepareThisInjection;
        private readonly ICommand m_CmdPrepareNextInjection;

        private IPage m_Page;
        private IEditMethod m_EditMethod;

        /// <summary>
        /// Numeric type that limits and parses the time text; null in None mode, which turns off
        /// parsing in PreparationTimeTextChanged.
        /// </summary>
        private ITypeNumeric m_TypePreparationTime;

        private PreparationMode m_PreparationMode;
        private double m_PreparationTime;

        /// <summary>
        /// False while ComponentOnPageEnter fills the controls, so the CheckedChanged and
        /// TextChanged events raised by that code neither change the mode nor set m_Modified.
        /// </summary>
        private bool m_PageEntered;
        private bool m_Modified;

        #endregion Fields

        #region Consructor

        public InjectPreparationControlPage(IInjectorDevice device)
        {
            this.m_InjectorDevice = device;
            // Both commands must exist on the device symbol, or the constructor throws; later code
            // uses their Path without null checks.
            this.m_CmdPrepareThisInjection = device.Symbol.Child("PrepareThisInjection") as ICommand;
            this.m_CmdPrepareNextInjection = device.Symbol.Child("PrepareNextInjection") as ICommand;
            if (this.m_CmdPrepareThisInjection == null || this.m_CmdPrepareNextInjection == null)
            {
                throw new ArgumentException("device");
            }

            this.InitializeComponent();
        }

        #endregion Constructor

        #region IInitPage

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_PageEntered = false;
            var helpPage = page as IPageHelpSupport;
            if (helpPage != null)
                helpPage.TopicId = (HelpTopicId)34500600;
            this.m_Page = page;
            m_Page.Component.PageEnterEvent += ComponentOnPageEnter;
            m_Page.Component.PageLeaveEvent += ComponentOnPageLeave;
            m_Page.Component.EnabledChanged += ComponentOnEnabledChanged;
            m_Page.Component.SystemComponent.InjectorSubsystem.InjectorDevices.OnApplyInjectorSelection
                += InjectorDevicesOnOnApplyInjectorSelection;
            this.m_EditMethod = editMethod;
        }

        #endregion IInitPage

        #region Event handling        

        private void ComponentOnPageEnter(object sender, PageEnterArgs e)
        {
            this.ReadPreparationParametersFromMethod();
            // Exactly one button matches the mode read from the method; the handlers raised by
            // these assignments return early because m_PageEntered is still false.
            this.m_RadioNone.Checked = (m_PreparationMode == PreparationMode.None);
            this.m_RadioNonOverlapped.Checked = (m_PreparationMode == PreparationMode.InEquilibration);
            this.m_RadioOverlapped.Checked = (m_PreparationMode == PreparationMode.InRun);
            // Three decimals match the precision of the numeric types, e.g. 2.5 becomes "2.500".
            this.m_TextBoxPreparationTime.Text = m_PreparationTime.ToString("F3");
            // Runs while m_PageEntered is false, so a time read from the method that lies outside
            // the new range is shown as is and not replaced.
            this.AdaptToPreparationMode();

            m_PageEntered = true;
            m_Modified = false;
        }

        private void ComponentOnPageLeave(object sender, PageLeaveArgs e)
        {
            this.m_PageEntered = false;

            // An unmodified page leaves the script untouched, even if its steps differ from what
            // the page would write.
            if (this.m_Modified)
            {
                this.WritePreparationCommands();
            }
        }

        private void ComponentOnEnabledChanged(object sender, EnabledChangedEventArgs e)
        {
            // Disabling the component removes every preparation step, whatever mode the page
            // shows.
            if (this.m_Page.Component.Enabled == false)
            {
                this.DeleteInjectPreparationSteps();
            }
        }

        private void InjectorDevicesOnOnApplyInjectorSelection(object sender, InjectorSelectionChangeArgs e)
        {
            bool selected = m_InjectorDevice.Selected;
            m_Page.Enabled = selected;
            // Selecting the device always enables the component; deselecting disables it, and so
            // deletes the steps, only when the event asks for a script update.
            if (e.UpdateScript || selected)
                m_Page.Component.Enabled = selected;
        }

        private void PreparationTimeTextChanged(object sender, EventArgs e)
        {
            if (m_PageEntered && m_TypePreparationTime != null)
            {
                try
                {
                    double? time = m_TypePreparationTime.Parse(m_TextBoxPreparationTime.Text,
                        new NumericFormatInfo(), this.m_PreparationMode == PreparationMode.None);
                    // A null result keeps the previous time but still clears the error and marks
                    // the page modified.
                    if (time.HasValue)
                        m_PreparationTime = time.Value;
                    m_ErrorProvider.Clear();
                    this.m_Modified = true;
                }
                catch (FormatException exception)
                {
                    this.m_ErrorProvider.SetError(this.m_TextBoxPreparationTime, exception.Message);
                }
                catch (Exception)
                {
                    this.m_ErrorProvider.SetError(this.m_TextBoxPreparationTime, Properties.Resources.InvalidValue);
                }
            }
        }

        #endregion Event handling

        #region Methods

        private void ReadPreparationParametersFromMethod()
        {
            // PrepareNextInjection is checked first, so if both commands are present the page
            // shows InRun. Only the first step found supplies the time.
            var instructionPrepareNextInjection =
                Utils.ScriptGetAllSymbolSteps(m_EditMethod, m_CmdPrepareNextInjection.Path).FirstOrDefault();
            if (instructionPrepareNextInjection != null)
            {
                m_PreparationMode = PreparationMode.InRun;
                m_PreparationTime = instructionPrepareNextInjection.TimeStep.Time.Minutes;
                return;
            }

            var instructionPrepareCurrentInjection =
                Utils.ScriptGetAllSymbolSteps(m_EditMethod, m_CmdPrepareThisInjection.Path).FirstOrDefault();
            if (instructionPrepareCurrentInjection != null)
            {
                m_PreparationMode = PreparationMode.InEquilibration;
                m_PreparationTime = instructionPrepareCurrentInjection.TimeStep.Time.Minutes;
                return;
            }

            m_PreparationMode = PreparationMode.None;
            m_PreparationTime = 0.0;
        }

        private void PreparationMode_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_PageEntered)
            {
                return;
            }
            // All three buttons share this handler; comparing with the previous mode means only a
            // real change updates the controls and sets m_Modified.
            PreparationMode mode = this.m_PreparationMode;
            if (this.m_RadioNone.Checked)
            {
                this.m_PreparationMode = PreparationMode.None;
            }
            else if (this.m_RadioNonOverlapped.Checked)
            {
                this.m_PreparationMode = PreparationMode.InEquilibration;
            }
            else if (this.m_RadioOverlapped.Checked)
            {
                this.m_PreparationMode = PreparationMode.InRun;
            }

            if (mode != this.m_PreparationMode)
            {
                this.AdaptToPreparationMode();
                this.m_Modified = true;
            }
        }

        private void AdaptToPreparationMode()
        {
            this.m_LabelDescription.Visible = this.m_PreparationMode != PreparationMode.None;
            this.m_TextBoxPreparationTime.Visible = this.m_PreparationMode != PreparationMode.None;
            this.m_UnitLabelPreparationTime.Visible = this.m_PreparationMode != PreparationMode.None;

            NumericFormatInfo settings = new NumericFormatInfo(false)
            {
                UseUnits = true,
            };

            if (this.m_PreparationMode == PreparationMode.InRun)
            {
                this.m_LabelDescription.Text = Properties.Resources.DescriptionPrepareNextInjection;
                // InRun times lie from 0.01 minutes up to the time-program duration.
                double duration = m_EditMethod.Stages.GetStage(SeparationMethodStage.TimeProgram).Duration.Minutes;
                m_TypePreparationTime = m_EditMethod.ChromeleonTypes.CreateNumericType(
                    0.01,
                    duration,
                    3,
                    PhysicalUnits.GetLocalizedName(PhysicalUnits.Unit.Time));

                this.m_UnitLabelPreparationTime.Text = m_TypePreparationTime.FormatRange(settings);
                // Only when the user switches modes is an out-of-range time replaced. For a
                // 10-minute program it becomes max(8, 9) = 9; for 3 minutes, max(2.4, 2) = 2.4.
                // Setting the text raises PreparationTimeTextChanged, which parses the value and
                // marks the page modified.
                if (m_PageEntered &&
                    (this.m_PreparationTime < this.m_TypePreparationTime.Range.Minimum ||
                     this.m_PreparationTime > this.m_TypePreparationTime.Range.Maximum))
                {
                    // change to valid value
                    this.m_PreparationTime = Math.Max(duration * 0.8, duration - 1);
                    this.m_TextBoxPreparationTime.Text = this.m_PreparationTime.ToString("F3");
                }
            }
            else if (this.m_PreparationMode == PreparationMode.InEquilibration)
            {
                this.m_LabelDescription.Text = Properties.Resources.DescriptionPrepareThisInjection;
                // InEquilibration times are negative, from -60 to -0.01 minutes.
                m_TypePreparationTime = m_EditMethod.ChromeleonTypes.CreateNumericType(
                    -60,
                    -0.01,
                    3,
                    PhysicalUnits.GetLocalizedName(PhysicalUnits.Unit.Time));

                this.m_UnitLabelPreparationTime.Text = m_TypePreparationTime.FormatRange(settings);
                if (m_PageEntered &&
                    (this.m_PreparationTime < this.m_TypePreparationTime.Range.Minimum ||
                     this.m_PreparationTime > this.m_TypePreparationTime.Range.Maximum))
                {
                    // change to valid value
                    var equilibrationStage = this.m_EditMethod.Stages.GetStage(SeparationMethodStage.Equilibration);
                    Double maxEquilibrationDurationInMinutes = 0.0;
                    if (equilibrationStage != null)
                        maxEquilibrationDurationInMinutes = equilibrationStage.Time.Minutes;

                    // Places the time just after the equilibration stage start, capped at -0.01.
                    // With the stage at -5 minutes: min(-0.01, -4.99) = -4.99; with no stage:
                    // min(-0.01, 0.01) = -0.01.
                    this.m_PreparationTime = Math.Min(0 - 0.01, maxEquilibrationDurationInMinutes + 0.01);
                    this.m_TextBoxPreparationTime.Text = this.m_PreparationTime.ToString("F3");
                }
            }
            else
            {
                this.m_LabelDescription.Text = String.Empty;
                this.m_TypePreparationTime = null;
                this.m_UnitLabelPreparationTime.Text = String.Empty;
            }
        }

        private void WritePreparationCommands()
        {
            // Deleting first means the script holds at most one preparation step after writing,
            // and changing the mode also removes the other command's step.
            this.DeleteInjectPreparationSteps();
            if (this.m_PreparationMode != PreparationMode.None)
            {
                if (this.m_PreparationMode == PreparationMode.InEquilibration)
                {
                    // The stage is moved before the step is added, so the step does not fall
                    // before the start of equilibration.
                    this.AdjustEquilibrationStage();
                }

                ICommand command = this.m_PreparationMode == PreparationMode.InRun
                                        ? this.m_CmdPrepareNextInjection
                                        : this.m_CmdPrepareThisInjection;
                
                // A time step already at that time is reused, so the command joins any steps
                // there.
                ITimeStep timestep = this.m_EditMethod.GetOrCreateTimeStep(MethodTime.FromMinutes(m_PreparationTime));
                var symbolStep = this.m_EditMethod.CreateStep(command, m_Page.Component) as ICommandStep;
                timestep.SymbolSteps.Add(symbolStep);
            }
        }

        private void DeleteInjectPreparationSteps()
        {
            // Both command types are gathered into a list before anything is removed, so the
            // script is not changed while its steps are being enumerated.
            var commandSteps = Utils.ScriptGetAllSymbolSteps(m_EditMethod, this.m_CmdPrepareThisInjection.Path).ToList();
            commandSteps.AddRange(Utils.ScriptGetAllSymbolSteps(m_EditMethod, this.m_CmdPrepareNextInjection.Path));
            foreach ( var symbolStep in commandSteps )
            {
                var timeStep = symbolStep.TimeStep;
                symbolStep.Remove();
                // A time step that held nothing else is removed too, so deleting leaves no empty
                // time steps.
                if ( timeStep.SymbolSteps.Count == 0 )
                {
                    timeStep.Remove();
                }
            }
        }

        private void AdjustEquilibrationStage()
        {
            IStage stage = this.m_EditMethod.Stages.GetStage(SeparationMethodStage.Equilibration, true);

            // Only moves the stage earlier. With a preparation at -5 and the stage at -3, the
            // stage becomes -5.01; a stage already at -6 stays.
            if (m_PreparationTime <= stage.Time.Minutes)
            {
                stage.Time = MethodTime.FromMinutes(m_PreparationTime - 0.01); //minus 0.01 minute means 600ms
            }
        }

        #endregion Methods

        /// <summary>
        /// None writes no step; InEquilibration writes PrepareThisInjection at a negative time;
        /// InRun writes PrepareNextInjection within the time program.
        /// </summary>
        internal enum PreparationMode
        {
            None = 0,
            InEquilibration,
            InRun,
        }
    }
}
