using System;
using CmHelpers;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump
{
	/// <summary>
	/// Eluent Consumption implementation for Pump 4000 module with HPG
	/// </summary>
	internal class Pump4000_ModuleHPGEluentConsumption : Pump4000_ModuleEluentConsumptionBase
	{
        // HPG has the low pressure remaining eluent flow in this unit (unit 1)
        const Int32 CFlowUnitIndex = 0;

        // HPG has waste in this unit (8)
        const Int32 CWasteIndex = 7;

        #region Constructor/Destructor
		/// <summary>
		/// Instantiates a new <see cref="Pump4000_ModuleHPGEluentConsumption"/> with the
		/// solvent estimation concatenated on the path map.
		/// </summary>
		/// <param name="flowHandlerModule">The flow handler</param>
        /// <param name="eluentIndex">The eluent index into eluents with monitoring enabled</param>
		/// <param name="slmConnection">The SLM Connection</param>
		internal Pump4000_ModuleHPGEluentConsumption(IVanquishPump_FlowHandlerModule flowHandlerModule, Int32 eluentIndex, SlmConnection slmConnection) :
		    base(new IVanquishPump_FlowHandlerModule[] { flowHandlerModule }, eluentIndex, slmConnection)
		{
            // Eluent index maps to solvent name by alternating letter and pairing number: index 3
            // gives 'B' (3 % 2 = 1) and 2 (3 / 2 + 1), so "%B2"; index 0 gives "%A1".
            m_flowUnitIndex = CFlowUnitIndex;
            // A1B1 at index 0, A2B2 at index 1, and so on
            m_SolventName = string.Format("%{0}{1:d}",m_eluentIndex % 2 == 0 ? 'A' : 'B',m_eluentIndex / 2 + 1);
		}
        #endregion // Constructor/Destructor

		#region IPump_ModuleSolventConsumption Implementation

		/// <summary>
		/// Handles the scenario when the event is fired to notify preflight remaining solvent null calculation
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="args">The argument for the event</param>
		protected override void MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate(object sender, ConsumptionCalculationArgs args)
		{
            // Discard event if channel is disconnected
            if (!m_connected)
                return;

			// Events with null args, or whose rate array has no entry for this eluent, are
			// ignored.
			if ((args != null) && (args.ConsumptionRateAfterBatch != null)
                && (args.ConsumptionRateAfterBatch.Length > m_eluentIndex))
			{
                // Logs the total before this batch is added, plus the amount being added.
                m_Driver.DumpWithSource("EluentConsumptionCalculation", "BatchPreflightSolventUpdate HPG: Eluent {0:d}, Solvent {1:f3} + {2:f3}", 
                    m_eluentIndex, m_solventNeeded, args.EluentConsumptionInBatch[m_eluentIndex]);

				// This field holds only the latest batch's amount, while m_solventNeeded below
				// keeps adding each batch to the running total.
				m_estimatedSolventUseCalculatedByQueueReadyCheck = args.EluentConsumptionInBatch[m_eluentIndex]; // Keep along with new value always here

                // Update consumption only from a single module
                m_solventNeeded = m_solventNeeded + args.EluentConsumptionInBatch[m_eluentIndex];

                // These checks run after m_solventNeeded is updated, so they see the total
                // including this batch.
                PublishErrorWarningMessageIfNotEnoughSolventForQueue();
				PublishWarningIfPumpChannelNotMonitoredByVSM();
				PublishWarningIfBottleChangeUnconfirmed();
			}
		}

        /// <summary>
        /// Send the command to set the proper information regarding the fluid level
        /// </summary>
        /// <param name="userName">The user name responsible to modify the values from the fluid level</param>
        /// <param name="newLevel">The new level to set to</param>
        protected override void SendResetCommand(string userName, double newLevel)
        {
            // HPG module has only one flow ramp handler that serves all.
            // Value is scaled by thousands to avoid using decimal parameters
            int newLevelMl = (int)(newLevel * CMilliLitersPerLiter + 0.5);
            // Rounds half up: 1.2345 gives 1234.5 + 0.5 = 1235, sent as "\"user\",1235"; invariant
            // culture keeps the number's text the same on every system locale.
            VanquishCommPackage cmdSendValveCommands = new VanquishCommPackage(m_resetCommand[ThisFlowUnitIndex],
                "\"" + userName + "\"," + Convert.ToString(newLevelMl, System.Globalization.CultureInfo.InvariantCulture),
                new VanquishCommandCallback(OnSendResetCommandCallback));
            m_CommLink.TaskSend(cmdSendValveCommands);
        }

        /// <summary>
        /// Callback for when the reset command is completed.
        /// </summary>
        /// <param name="cmd">the command</param>
        private void OnSendResetCommandCallback(VanquishCommPackage cmd)
        {
            // Only command errors are parsed and written; other results are ignored.
            if (cmd.Result == ECommunicationResults.Cm_ErrorCommand)
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
        }
		#endregion // IPump_ModuleSolventConsumption Implementation

        /// <summary>
        /// Update the fluid level values
        /// </summary>
        protected override void UpdateValues()
        {
            UpdateFluidLevelRemainingTimeNonSharedBottle();

            // Remaining time is updated in every mode; level limits are checked only outside SLM
            // mode.
            if (!SlmModeActive)
                CheckCurrentSolventLevelAgainstLimits();
        }

        /// <summary>
        /// Get the waste index
        /// </summary>
        protected override int WasteIndex
        {
            get { return CWasteIndex; }
        }
    }
}
