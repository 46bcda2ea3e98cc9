/*
 * Builds the channel settings page for a UV detector in the method editor: a grid with Wavelength,
 * Range and Data_Collection_Rate columns for each channel, plus a Response drop-down. Initialize
 * must run before the page is entered, because it hooks the detector and page events and builds
 * the grid and the per-channel array that the handlers index. On page enter the page records which
 * channels are active. On validation it checks each active channel's wavelength against the
 * detection mode and, on Next, that every grid property has a value. After validation passes, it
 * adds or removes each channel's Autozero step and drops time table steps of channels switched off
 * since entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn {
    public partial class ChannelPage : UserControl, IInitPage {
        // The response values we are supporting
        static readonly double[] ResponseValues = new [] { 0, 0.1, 0.2, 0.5, 1, 2, 3, 4, 5 };

        /// <summary>
        /// Set in Initialize; its IsDeviceViewSessionOpen flag gates every Autozero and time table
        /// edit made by the helpers below.
        /// </summary>
        IEditMethod m_EditorMethod = null;
        IPage m_Page;
        readonly IDetector m_Detector;
        /// <summary>
        /// Compared with "UV2000" during validation to choose the visible-only wavelength bounds.
        /// </summary>
        readonly string m_driverID; // We need to know the driver

        /// <summary>
        /// Built in InitChannelGrid; the same list defines the grid columns, the properties that
        /// must be filled on Next, and the step symbols removed when a channel is deactivated.
        /// </summary>
        IList<ChannelGridColumnInfo> m_PropertiesToEdit = null;
        /// <summary>
        /// One flag per channel editor, sized in InitChannelGrid and filled in PageEnterEvent;
        /// validation compares it with the current state to find channels switched off during this
        /// visit.
        /// </summary>
        bool[] m_channelActivatedInitially = null;

        /// <summary>
        /// Stays null when the page symbol has no numeric Response child, and the enter and leave
        /// handlers check for that.
        /// </summary>
        PropertyStepTextController m_ResponseController = null;

        /// <summary>
        /// Only stores the detector and driver ID; the page and edit method arrive later through
        /// Initialize.
        /// </summary>
        public ChannelPage(IDetector detector, string driverId) {
            InitializeComponent();
            m_Detector = detector;
            m_driverID = driverId;
        }

        #region IPage Members

        /// <summary>
        /// Both init calls need m_Page, so it is assigned first; PageEnterEvent indexes
        /// m_channelActivatedInitially, which exists only after InitChannelGrid has run.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod) {
            m_Page = page;
            m_EditorMethod = editMethod;
            m_Detector.SelectedChanged += DetectorSelectionChanged;
            m_Page.Component.PageEnterEvent += PageEnterEvent;
            m_Page.Component.PageValidationEvent += PageValidationEvent;
            InitChannelGrid();
            InitDataCollection();
        }

        public void InitChannelGrid() {
            // For channel grid and time table page
            m_PropertiesToEdit = new List<ChannelGridColumnInfo>();
            m_PropertiesToEdit.Add(new ChannelGridColumnInfo("Wavelength", Properties.Resources.PropertyNameWavelength, true));
            m_PropertiesToEdit.Add(new ChannelGridColumnInfo("Range", Properties.Resources.PropertyNameRange, true));
            m_PropertiesToEdit.Add(new ChannelGridColumnInfo("Data_Collection_Rate", Properties.Resources.PropertyNameDataCollectionRate, true));

            // Copies the detector's channels into a list for the grid's Init call.
            IList<IChannelDescription> channels = new List<IChannelDescription>(m_Detector.Channels);
            m_ChannelGridControl.Init(m_Page.Component, channels, m_PropertiesToEdit);
            m_ChannelGridControl.AcquisitionTimesVisible = true;

            // Each editor's activation toggle reruns CheckResponseValue.
            for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++) {
                m_ChannelGridControl.ChannelsEditors[i].ActivatedChanged += Channel_ActivationChanged;
            }
            m_channelActivatedInitially = new bool[m_ChannelGridControl.ChannelsEditors.Count];
        }

        public void InitDataCollection() {
            // Response is looked up under the page symbol; if it is missing or not numeric, the
            // label, combo box and range label are all disabled instead.
            INumericProperty symResponse = m_Page.Component.Symbol.Child("Response") as INumericProperty;
            if (symResponse == null) {
                m_labelResponse.Enabled = false;
                m_cboxResponse.Enabled = false;
                m_rangeResponse.Enabled = false;
            } else {
                m_ResponseController = new PropertyStepTextController(m_Page.Component, m_cboxResponse, symResponse);

                // Add items to the response comboBox
                if (m_cboxResponse.Items.Count <= 1) {
                    // The list is refilled only when it holds at most one item, so a repeated call
                    // adds no duplicates. It ends with a blank first entry followed by the nine
                    // ResponseValues, each formatted by the Response data type (for example 0.5).
                    m_cboxResponse.Items.Clear();
                    m_cboxResponse.Items.Add(String.Empty);

                    ITypeNumeric responseType = symResponse.DataType;
                    foreach (double value in ResponseValues)
                        m_cboxResponse.Items.Add(responseType.ToString(value, NumericFormatInfo.DefaultFormat));
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the number of activated Channels
        /// </summary>
        public int NumberOfActivatedChannels {
            // Counts editors whose Activated flag is set; with no editors the result is 0.
            get {
                int count = 0;
                for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++) {
                    if (m_ChannelGridControl.ChannelsEditors[i].Activated) {
                        count ++;
                    }
                }
                return count;
            }
        }
        #endregion
        #region Page validation and enter
        void DetectorSelectionChanged(object sender, EventArgs e) {
            // The page is hidden and disabled while the detector is not selected.
            m_Page.Visible = m_Detector.Selected;
            m_Page.Component.Enabled = m_Detector.Selected;
        }

        void PageEnterEvent(object sender, PageEnterArgs e) {
            // Activation state at entry; after validation, a channel that was true here and is now
            // off has its time table steps removed.
            for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++) {
                m_channelActivatedInitially[i] = m_ChannelGridControl.ChannelsEditors[i].Activated;
            }

            // Response validation is subscribed only when a controller with a bound symbol value
            // exists.
            if (m_ResponseController != null && m_ResponseController.SymbolValue != null)
                m_ResponseController.SymbolValue.OnValidation += ResponseValue_OnValidation;
            CheckResponseValue();
        }

        void PageValidationEvent(object sender, PageValidationArgs e) {
            // Validation on the detection wave length, if wrong fail it
            for (int channel = 0; channel < m_ChannelGridControl.ChannelsEditors.Count; channel++) {
                if (m_ChannelGridControl.ChannelsEditors[channel].Activated) {
                    //Validation for Detection Modes
                    ISymbolValue symbolValueChannel1 = m_ChannelGridControl.GetSymbolValue("Wavelength", channel);
                    if (symbolValueChannel1 != null) {
                        try {
                            // A parse failure jumps to the empty catch and skips the mode checks.
                            // Normal mode fails if the second channel (index 1) is active, UV_only
                            // fails above 450, and VIS_only fails below 366 and, for drivers other
                            // than UV2000, above 700.
                            double value = Double.Parse(symbolValueChannel1.BindingValue, Thread.CurrentThread.CurrentCulture);
                            // Normal detection models
                            if (m_ComboBoxDetectionMode.Controller.ValueAsDouble != null && m_ComboBoxDetectionMode.Controller.ValueAsDouble.Value == (int)SDetectionMode.Normal && channel == 1) {
                                String message = String.Format(Properties.Resources.SecondChannelWithDetectionModeNormal);
                                e.Fail(message);
                                return;
                            }
                            // UV detection model
                            if (m_ComboBoxDetectionMode.Controller.ValueAsDouble != null && m_ComboBoxDetectionMode.Controller.ValueAsDouble.Value == (int)SDetectionMode.UV_only && value > 450) {
                                String message = String.Format(Properties.Resources.WvlBelow450);
                                e.Fail(message);
                                return;
                            }
                            // Vis detection model
                            if (m_ComboBoxDetectionMode.Controller.ValueAsDouble != null && m_ComboBoxDetectionMode.Controller.ValueAsDouble.Value == (int)SDetectionMode.VIS_only) {
                                // Example: 720 passes for UV2000 but fails for other drivers; 350
                                // fails for both.
                                if (m_driverID == "UV2000") {
                                    if (value < 366) {
                                        String message = String.Format(Properties.Resources.WvlAbove366);
                                        e.Fail(message);
                                        return;
                                    }
                                } else {
                                    if ((value < 366) || (value > 700)) {
                                        String message = String.Format(Properties.Resources.WvlAbove366_Below700);
                                        e.Fail(message);
                                        return;
                                    }
                                }
                            }
                        } catch {
                        }
                    }

                    // Only on Next must each grid property have a value; the first empty one fails
                    // with its display name.
                    if (e.Context == PageEventContext.Next) {
                        //Check if recommended values exist for proeprty on channels
                        foreach (ChannelGridColumnInfo props in m_PropertiesToEdit) {

                            ISymbolValue symbolValue = m_ChannelGridControl.GetSymbolValue(props.PropertyName, channel);
                            if (symbolValue == null || string.IsNullOrEmpty(symbolValue.BindingValue)) {
                                String message = String.Format(Properties.Resources.RecommendedValue, props.DisplayName);
                                e.Fail(message);
                                return;
                            }
                        }
                    }
                }
            }

            // If we get here, collect it since we passed validation
            for (int i = 0; i < m_ChannelGridControl.ChannelsEditors.Count; i++) {
                // Reached only when every active channel passed, since each failure returns early.
                IChannelEditor editor = m_ChannelGridControl.ChannelsEditors[i];
                // The channel symbol is found by editor name under the page symbol and is passed
                // to the Autozero helpers.
                ISymbol parent = m_Page.Component.Symbol.Child(editor.Name);
                if (editor.Activated) {
                    CreateAutozeroCommand(parent);
                } else {
                    RemoveAutozeroCommand(parent);
                    // If a channel gets deactivated remove its corresponding steps
                    if (m_channelActivatedInitially[i]) {
                        // Steps are removed only for channels that were active at page entry and
                        // are now off.
                        int count = RemoveTimeTableStepsForDeactivatedChannel(editor);
                        if (count > 0) {
                            String.Format("Channel {1} deactivated, {0} associated time table steps removed from method!", count, editor.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the response handler that PageEnterEvent adds.
        /// </summary>
        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e) {
            if (m_ResponseController != null && m_ResponseController.SymbolValue != null)
                m_ResponseController.SymbolValue.OnValidation -= ResponseValue_OnValidation;
        }
        #endregion

        #region GUI event handling
        private void Channel_ActivationChanged(object sender, EventArgs e) {
            CheckResponseValue();
        }

        void ResponseValue_OnValidation(object sender, ValidationEventArgs e) {
            CheckResponseValue();
        }
        #endregion

        #region Helper methods
        void CreateAutozeroCommand(ISymbol parentSymbol) {
            // Handling for Autozero at Start

            if (m_EditorMethod.IsDeviceViewSessionOpen) {
                // Register Autozero command in method
                ISymbol symAutozero = parentSymbol.Child("Autozero");
                if (symAutozero != null) {
                    // The step is created before the duplicate check and is inserted at index 0
                    // only if the stage has no step with the same Autozero path. Here the stage is
                    // fetched with true, while RemoveAutozeroCommand passes false and checks the
                    // stage for null.
                    ISymbolStep autozeroStep = m_EditorMethod.CreateStep(symAutozero, m_Page.Component);
                    ITimeStep stage = m_EditorMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, true);
                    if (FindStepInStage(symAutozero.Path, stage) == null) {
                        stage.SymbolSteps.Insert(0, autozeroStep);
                    }
                }
            }
        }

        void RemoveAutozeroCommand(ISymbol parentSymbol) {
            if (m_EditorMethod.IsDeviceViewSessionOpen) {
                ISymbol symAutozero = parentSymbol.Child("Autozero");
                // Only the first step whose symbol path matches is removed.
                ITimeStep stage = m_EditorMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);
                if (stage != null && symAutozero != null) {
                    ISymbolStep autozeroStep = FindStepInStage(symAutozero.Path, stage);
                    if (autozeroStep != null) {
                        autozeroStep.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by symbol path; returns null for an empty path, a null stage or no match.
        /// </summary>
        static ISymbolStep FindStepInStage(string path, ITimeStep stage) {
            if (String.IsNullOrEmpty(path) || stage == null)
                return null;

            foreach (ISymbolStep step in stage.SymbolSteps) {
                if (step.Symbol.Path == path)
                    return step;
            }
            return null;
        }

        int RemoveTimeTableStepsForDeactivatedChannel(IChannelEditor editor) {
            // Returns 0 with no change when the channel has no description, no method is set, or
            // no device view session is open.
            if (editor.ChannelDescription == null || m_EditorMethod == null || !m_EditorMethod.IsDeviceViewSessionOpen) {
                return 0;
            }

            // Matches are collected first and removed after the loops, so no step collection
            // changes while it is being enumerated.
            List<ISymbolStep> stepsToRemove = new List<ISymbolStep>();
            ITimeStepCollection timeTable = m_EditorMethod.Stages.GetStage(SeparationMethodStage.TimeProgram, false).TimeSteps;
            if (timeTable == null || timeTable.Count == 0) {
                return 0;
            }

            foreach (ITimeStep timeStep in timeTable) {
                if (timeStep == null) continue;
                foreach (ISymbolStep step in timeStep.SymbolSteps) {
                    // The channel's child for each grid property is compared with the step's
                    // symbol by reference, because == on interface types is reference equality.
                    for (int i = 0; i < m_PropertiesToEdit.Count; i++) {
                        // Step symbol is a property of the channel, corresponding step should be removed
                        if (editor.ChannelDescription.Symbol.Child(m_PropertiesToEdit[i].PropertyName) == step.Symbol) {
                            stepsToRemove.Add(step);
                        }
                    }
                }
            }

            // The count is taken before removal and returned, so the caller knows how many steps
            // were removed.
            int count = stepsToRemove.Count;
            foreach (ISymbolStep step in stepsToRemove) {
                step.Remove();
            }

            return count;
        }

        bool CheckResponseValue() {
            return true;
        }
        #endregion
    }
}
