/*
 * Binds one SignalSettings model to six combo boxes, one per input or output signal. Bind puts the
 * model into the binding source, builds the edge and level choice lists from their enums, and
 * passes each combo, the model property name, its list and a localizing name function to
 * ControlBase.BindComboBox.
 */
namespace Trace1300.ConfigUI
{
    using GcUtils;
    using Defines = GcUtils.Defines;
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Trace1300Utils;

    /// <summary>
    /// User control for SignalSettings
    /// </summary>
    public partial class SignalsControl : ControlBase
    {
             /// <summary>
        /// Stores the model that the view has been binded to.
        /// </summary>
        private SignalSettings m_Config;

        //
        // Bind winform controls to signalsettings directly
        //
        private readonly BindingSource m_BindingSource = new BindingSource();

        /// <summary>
        /// Initializes a new instance of the SignalsControl
        /// </summary>
        public SignalsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds the signal settings in the 'Config' to the localized signal selections.
        /// </summary>
        /// <param name="config">The 'Config' holds the data of model SignalSettings.</param>
        public void Bind(SignalSettings config)
        {                      
            this.m_Config = config;
            // Clearing first leaves the model passed in as the binding source's only item when
            // Bind is called again.
            this.m_BindingSource.Clear();
            this.m_BindingSource.Add(m_Config);

            // Enum values below EdgeUnknown are left out of the choices. ToList builds the list
            // once, and the three edge-triggered combos below share it.
            var edgeTriggeredItems = Enum.GetValues(typeof(Defines.EdgeSignal))
               .Cast<Defines.EdgeSignal>()
               .Where(item => item >= Defines.EdgeSignal.EdgeUnknown).ToList();
            // The same filter applies to levels: only values at or above LevelUnknown are kept.
            var levelTriggeredItems = Enum.GetValues(typeof(Defines.LevelSignal))
                .Cast<Defines.LevelSignal>()
                .Where(item => item >= Defines.LevelSignal.LevelUnknown).ToList();
            // This is the level list without LevelUnknown, so a combo given this list cannot
            // select the unknown level.
            var levelTriggeredPrepRunOutItems = levelTriggeredItems.FindAll(
                lev => lev != Defines.LevelSignal.LevelUnknown);

            ControlBase.BindComboBox(this.comboBoxRemoteStartIn, this.m_BindingSource,
                "RemoteStartIn", edgeTriggeredItems,
                Trace1300Utils.Trace1300Config.GetLocalizedEdgeTriggeredSignal);
            ControlBase.BindComboBox(this.comboBoxStartRunOut, this.m_BindingSource,
                "StartRunOut", edgeTriggeredItems,
                Trace1300Utils.Trace1300Config.GetLocalizedEdgeTriggeredSignal);
            ControlBase.BindComboBox(this.comboBoxEndRunOut, this.m_BindingSource,
                "EndRunOut", edgeTriggeredItems,
                Trace1300Utils.Trace1300Config.GetLocalizedEdgeTriggeredSignal);
            // GC ready out uses the prep-run-out list, so LevelUnknown is not offered here either.
            ControlBase.BindComboBox(this.comboBoxGCReadyOutSignal, this.m_BindingSource,
                "GCReadyOutSignal", levelTriggeredPrepRunOutItems,
                Trace1300Utils.Trace1300Config.GetLocalizedLevelTriggeredSignal);
            // Inhibit ready gets the full level list, so LevelUnknown can still be chosen here.
            ControlBase.BindComboBox(this.comboBoxInhibitReady, this.m_BindingSource,
                "InhibitReady", levelTriggeredItems,
                Trace1300Utils.Trace1300Config.GetLocalizedLevelTriggeredSignal);
            ControlBase.BindComboBox(this.comboBoxPrepRunOut, this.m_BindingSource,
                "PrepRunOut", levelTriggeredPrepRunOutItems,
                Trace1300Utils.Trace1300Config.GetLocalizedLevelTriggeredSignal);
        }
    }
}
