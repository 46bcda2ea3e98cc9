/*
 * Tracks one eluent channel's solvent consumption for a pump flow unit and extends the base class
 * with optional bottles shared with a second flow unit. With sharing on, the other unit's status
 * replies fill the second slot of the per-unit arrays, and both slots feed the level and
 * remaining-time calculations. Batch preflight updates are added to the needed solvent, and on one
 * instrument the checks wait until both units have reported. A level reset sends one command per
 * sharing unit, and limit checks pause until the second unit answers.
 */
using System;
using System.Globalization;
using CmHelpers;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump
{
    internal class Pump4000_ModuleEluentConsumption : Pump4000_ModuleEluentConsumptionBase, IVanquish_Module, IEluentConsumptionModule
    {
        private const int CWasteIndex = 5;
        /// <summary>
        /// True only when sharing was requested and a second flow handler exists; it decides
        /// whether the second slot is filled and used.
        /// </summary>
        private readonly bool _sharedBottles;
        /// <summary>
        /// Also requires both units' devices to report the same InstrumentMap; only then does Init
        /// subscribe to the other unit's preflight updates and the handler wait for two of them.
        /// </summary>
        private readonly bool _sharedBottlesSameInstrument;
        /// <summary>
        /// Set by SendResetCommand when bottles are shared, and cleared by Connect or by the reply
        /// to the second unit's reset; UpdateValues skips the limit check while it is set.
        /// </summary>
        private bool _blockCheckForSharedSync;
        /// <summary>
        /// Marks that the first of the two preflight updates of a batch has arrived.
        /// </summary>
        private bool _firstUpdateReceived;
        private IVanquishPump_DriverInfo m_pumpDriverInfo;

        internal Pump4000_ModuleEluentConsumption(IVanquishPump_FlowHandlerModule[] flowHandlerModule, int eluentIndex,
                                        int flowUnitIndex, bool sharedBottles, SlmConnection slmConnection)
            : base(flowHandlerModule, eluentIndex, slmConnection)
        {
            m_flowUnitIndex = flowUnitIndex;
            // For example, eluent index 2 gives "%C".
            m_SolventName = string.Format("%{0}", (char)('A' + m_eluentIndex));
            _sharedBottles = sharedBottles && m_flowHandlerModule[SecondFlowUnitIndex] != null;
            _sharedBottlesSameInstrument = _sharedBottles && m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.InstrumentMap == m_flowHandlerModule[SecondFlowUnitIndex].DDKDevice.InstrumentMap;
        }

        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            // Stays null if the driver info is not a pump driver info; the preflight handler uses
            // it for its log line.
            m_pumpDriverInfo = driverInfo as IVanquishPump_DriverInfo;

            // Subscribing here means the other unit's preflight results also reach this module,
            // which is why the handler tells the two senders apart.
            if (_sharedBottlesSameInstrument)
            {
                // Register our handler
                m_flowHandlerModule[SecondFlowUnitIndex].MyEluentConsumptionHandler.OnBatchPreflightEluentConsumptionUpdate += MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate;
            }
        }

        public bool Connect()
        {
            _blockCheckForSharedSync = false;

            return base.Connect();
        }

        public void OnStatusChange(VanquishCommPackage package)
        {
            base.OnStatusChange(package);

            // The base class handles this unit's replies, and the other unit's replies go into the
            // second slot.
            if (_sharedBottles)
            {
                bool updateValues = false;
                int? intValue;

                if (package.IsStatusFromProperty(m_internalWellnessPolicyName[SecondFlowUnitIndex]))
                {
                    // Reads response parameter 3; a null parameter stays null through the nullable
                    // division.
                    intValue = VanquishUtilities.GetIntParameterFromResponse(package.Response, 3);
                    m_lastResetTotalConsumptionInLiter[SecondFlowUnitIndex] = intValue / CMilliLitersPerLiter;
                    updateValues = true;
                }
                else if (package.IsStatusFromProperty(m_totalConsumptionName[SecondFlowUnitIndex]))
                {
                    intValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    m_currentTotalConsumptionInLiter[SecondFlowUnitIndex] = intValue / CMilliLitersPerLiter;
                    updateValues = true;
                }
                else if (package.IsStatusFromProperty(m_internalFlowStr[SecondFlowUnitIndex]))
                {
                    intValue = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                    // For example, a reported 500000 gives 0.5.
                    m_currentFlow[SecondFlowUnitIndex] = intValue / 1e6; //unit conversion
                    updateValues = true;
                }
                else if (package.IsStatusFromProperty(m_solventString[SecondFlowUnitIndex]))
                {
                    m_relativeEluent[SecondFlowUnitIndex] = GetRelativeEluent(package.Response);

                    updateValues = true;
                }

                if (updateValues && m_connected)
                {
                    UpdateValues();
                }
            }
        }

        public void ResetForBatchPreflightBegin()
        {
            base.ResetForBatchPreflightBegin();
            _firstUpdateReceived = false;
        }

        protected override void MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate(object sender, ConsumptionCalculationArgs args)
        {
            if (!m_connected)
            {
                return;
            }
            if (args != null &&
                args.ConsumptionRateAfterBatch != null &&
                args.ConsumptionRateAfterBatch.Length > m_eluentIndex)
            {
                IEluentConsumptionCalculation handler = sender as IEluentConsumptionCalculation;
                // The sender is compared with this unit's own handler, because with shared bottles
                // on one instrument the other unit's handler also raises this event.
                bool thisHandlersUpdate = handler != null && handler == m_flowHandlerModule[ThisFlowUnitIndex].MyEluentConsumptionHandler;

                // The last field reads No, Two instruments, First or Second, depending on the
                // sharing mode and on whether an update has already arrived.
                m_pumpDriverInfo.DumpWithSource("EluentConsumption",
                                                "BatchPreflightSolventUpdate in FlowUnit {0:d}: Eluent {1:d}, Solvent {2:f3} + {3:f3}, Update from {4} pump, Shared: {5}",
                                                (ThisFlowUnitIndex + 1), m_eluentIndex, m_solventNeeded, args.EluentConsumptionInBatch[m_eluentIndex],
                                                thisHandlersUpdate ? "this" : "other",
                                                _sharedBottles ? _sharedBottlesSameInstrument ? _firstUpdateReceived ? "Second" : "First" : "Two instruments" : "No");

                if (thisHandlersUpdate)
                {
                    m_estimatedSolventUseCalculatedByQueueReadyCheck = args.EluentConsumptionInBatch[m_eluentIndex];
                }
                // Both units' shares add up, e.g. 0.3 from this pump and 0.2 from the other raise
                // m_solventNeeded by 0.5.
                m_solventNeeded = m_solventNeeded + args.EluentConsumptionInBatch[m_eluentIndex];

                // On one instrument the first update only adds its share, and the checks run on
                // the second update, when the sum covers both pumps.
                if (_sharedBottlesSameInstrument && !_firstUpdateReceived)
                {
                    _firstUpdateReceived = true;
                    return;  // We will only perform the check once calculation is completed in shared bottle configuration
                }

                PublishErrorWarningMessageIfNotEnoughSolventForQueue();
                PublishWarningIfPumpChannelNotMonitoredByVSM();
                PublishWarningIfBottleChangeUnconfirmed();
            }
        }

        protected override void SendResetCommand(string userName, double newLevel)
        {
            // With shared bottles, limit checks pause until the second unit's reset is answered,
            // so no check runs between the two resets.
            _blockCheckForSharedSync = _sharedBottles;

            // The level is scaled by CMilliLitersPerLiter and rounded half up for non-negative
            // values by adding 0.5 before the int cast. With shared bottles each unit gets half,
            // and UpdateValues adds the two units' values back together.
            int valueForReset = !_sharedBottles ? (int)((newLevel * CMilliLitersPerLiter) + 0.5) : (int)((newLevel * CMilliLitersPerLiter / 2) + 0.5);

            // The argument is the quoted user name, a comma and the value, formatted with the
            // invariant culture.
            VanquishCommPackage package =
                new VanquishCommPackage(m_resetCommand[ThisFlowUnitIndex],
                                        "\"" + userName + "\"," + Convert.ToString(valueForReset, CultureInfo.InvariantCulture),
                                        OnSendResetCommandCallback);
            m_CommLink.TaskSend(package);

            if (_sharedBottles)
            {
                package = new VanquishCommPackage(m_resetCommand[SecondFlowUnitIndex],
                                                  "\"" + userName + "\"," + Convert.ToString(valueForReset, CultureInfo.InvariantCulture),
                                                  OnSendResetCommandCallback);
                m_CommLink.TaskSend(package);
            }
        }

        private void OnSendResetCommandCallback(VanquishCommPackage cmd)
        {
            // A reply aborted by the device has its response parsed and written out as an error
            // message.
            if (cmd.Result == ECommunicationResults.CommunicationAbortedByDevice)
            {
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
            }
            // Any reply to the second unit's reset lifts the block, a failed one too.
            if (cmd.IsStatusFromProperty(m_resetCommand[SecondFlowUnitIndex]))
            {
                _blockCheckForSharedSync = false;
            }
        }

        protected override void UpdateValues()
        {
            if (!_sharedBottles)
            {
                UpdateFluidLevelRemainingTimeNonSharedBottle();
            }
            else
            {
                // In SLM mode the level is not recalculated here; only the remaining time is.
                if (!SlmModeActive)
                {
                    if (m_currentTotalConsumptionInLiter[ThisFlowUnitIndex].HasValue &&
                        m_lastResetTotalConsumptionInLiter[ThisFlowUnitIndex].HasValue &&
                        m_currentTotalConsumptionInLiter[SecondFlowUnitIndex].HasValue &&
                        m_lastResetTotalConsumptionInLiter[SecondFlowUnitIndex].HasValue)
                    {
                        // Each unit adds its last-reset value minus its current total; e.g. 1.5 −
                        // 1.0 and 1.2 − 1.0 give 0.5 + 0.2 = 0.7, and a sum of zero or below is
                        // shown as 0.
                        double lastResetDivTwo = m_lastResetTotalConsumptionInLiter[ThisFlowUnitIndex].Value - m_currentTotalConsumptionInLiter[ThisFlowUnitIndex].Value;
                        double currResetDivTwo = m_lastResetTotalConsumptionInLiter[SecondFlowUnitIndex].Value - m_currentTotalConsumptionInLiter[SecondFlowUnitIndex].Value;

                        double displayValueMinusResetThisUnit = lastResetDivTwo + currResetDivTwo;

                        if (displayValueMinusResetThisUnit > 0.0d)
                        {
                            UpdateSolventLevel(displayValueMinusResetThisUnit);
                        }
                        else
                        {
                            UpdateSolventLevel(0d);
                        }
                    }
                    else
                    {
                        UpdateSolventLevel(null);
                    }
                }

                double? totalFlowRelativeToEluent;

                // Flow times relative eluent, e.g. 1.0 × 0.4 = 0.4. If this unit's part is null,
                // the sum below stays null, because adding to a null nullable gives null.
                if ((m_currentFlow[ThisFlowUnitIndex].HasValue) &&
                    (m_relativeEluent[ThisFlowUnitIndex].HasValue))
                {
                    totalFlowRelativeToEluent = m_currentFlow[ThisFlowUnitIndex].Value * m_relativeEluent[ThisFlowUnitIndex].Value;
                }
                else
                {
                    totalFlowRelativeToEluent = null;
                }

                // calculate theoretical flow of this eluent for remaining time:
                if ((m_currentFlow[SecondFlowUnitIndex].HasValue) &&
                    (m_relativeEluent[SecondFlowUnitIndex].HasValue))
                {
                    // equals to current flow of second pump multiplied by the eluent content of the second pump
                    totalFlowRelativeToEluent = totalFlowRelativeToEluent + m_currentFlow[SecondFlowUnitIndex].Value * m_relativeEluent[SecondFlowUnitIndex].Value;
                }
                else
                {
                    // A missing value on the other unit also makes the rate null, so no rate from
                    // one pump alone is passed on.
                    totalFlowRelativeToEluent = null;
                }
                CalculateRemainingTimeUpdateProperty(totalFlowRelativeToEluent, m_prop_EluentValue.Value);
            }

            // check solvent levels when not in SLM mode, otherwise skip the check
            if (!SlmModeActive && !_blockCheckForSharedSync)
            {
                CheckCurrentSolventLevelAgainstLimits();
            }
        }

        private int SecondFlowUnitIndex
        {
            // Unit 0 maps to 1 and every other unit maps to 0, so with two units each index names
            // the other unit.
            get { return m_flowUnitIndex != 0 ? 0 : 1; }
        }

        protected override int WasteIndex => CWasteIndex;
    }
}
