/*
 * Preflight checks that report problems as audit messages on a device instead of through return
 * values. OtherInstrumentNotIdleCheck walks the program steps. For each command or property
 * assignment that targets one of the shared devices, it asks OtherInstrumentNotIdle whether a flow
 * unit is running a sequence for a different instrument during a manual run, and warns at most
 * once. PreflightCheckForMaximumRampTime reports an error when the program's start or end time,
 * multiplied by ten, falls outside the int range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump.Helper_Classes
{
    /// <summary> Class containing common preflight tests.
    /// </summary>
    internal static class CommonPreflightChecks
    {
        /// <summary> Perform a test, if another instrument is in a defined condition (mostly idle).
        /// </summary>
        ///<param name="sharedDevices">All devices in fluidics connectivity file, that otherInstrumentNotIdleCheck should be applied for.</param> 
        ///<param name="runContext">The preflight run context.</param>
        ///<param name="flowUnits">flow units of devices.</param> 
        ///<param name="ddk">Mivotor Device Development Kit <see cref="IDDK"/> created by the ChromeleonDeviceLoader.</param>  
        internal static void OtherInstrumentNotIdleCheck(ICollection<IDevice> sharedDevices,IRunContext runContext,IVanquishPump_FlowHandlerModule[] flowUnits,IDDK ddk)
        {
            foreach (IProgramStep step in runContext.ProgramSteps)
            {
                ICommandStep commandStep = step as ICommandStep;
                IPropertyAssignmentStep propertyStep = step as IPropertyAssignmentStep;
                // The command's symbol is taken first and the assigned property otherwise; any
                // other step kind yields null and is skipped.
                ISymbol symbol = (ISymbol)commandStep?.Command ?? propertyStep?.Property;
                if (symbol != null)
                {
                    // For a symbol on a fluidics component, the device is found one owner further
                    // up; otherwise the symbol's own owner is taken as the device.
                    IDevice device =symbol.Owner.Type==SymbolType.FLUIDICS_COMPONENT? symbol.Owner.Owner as IDevice:symbol.Owner as IDevice;
                    if (device != null && sharedDevices.Contains(device))
                    {
                        string notIdleInstrumentName = OtherInstrumentNotIdle(runContext, flowUnits, ddk);
                        if (!string.IsNullOrEmpty(notIdleInstrumentName))
                        {
                            device.AuditMessage(AuditLevel.WARNING,string.Format(Properties.Resources.Warn_AffectsOtherInstrument,notIdleInstrumentName));
                            // Returning after the first warning keeps the message from repeating
                            // for later steps on shared devices.
                            return;
                        }
                    }
                }
            }

        }
        /// <summary> The other instrument, that is currently running, resulting in a not idle state of this instrument.
        /// </summary> 
        private static string OtherInstrumentNotIdle(IRunContext runContext, IVanquishPump_FlowHandlerModule[] flowUnits, IDDK ddk)
        {
            string otherInstrumentName = string.Empty;
            // Flow unit one is indexed without a null check, so flowUnits must hold it. A null
            // flow unit two counts as not running.
            InstrumentID instrumentIDFlowUnitOne = flowUnits[(int)VanquishFlowUnitIndex.FlowUnit01].SequenceRunning ? flowUnits[(int)VanquishFlowUnitIndex.FlowUnit01].Instrument : InstrumentID.RunContext_InstrumentID_NONE;
            InstrumentID instrumentIDFlowUnitTwo = flowUnits[(int)VanquishFlowUnitIndex.FlowUnit02] == null ? InstrumentID.RunContext_InstrumentID_NONE : flowUnits[(int)VanquishFlowUnitIndex.FlowUnit02].SequenceRunning ? flowUnits[(int)VanquishFlowUnitIndex.FlowUnit02].Instrument : InstrumentID.RunContext_InstrumentID_NONE;
            // Only manual runs are checked; for any other run the returned name stays empty.
            if (runContext.IsManual)
            {
                if ((runContext.InstrumentID != instrumentIDFlowUnitOne && instrumentIDFlowUnitOne != InstrumentID.RunContext_InstrumentID_NONE) || (runContext.InstrumentID != instrumentIDFlowUnitTwo && instrumentIDFlowUnitTwo != InstrumentID.RunContext_InstrumentID_NONE))
                {
                    // Together with the test above, a name is returned only when exactly one flow
                    // unit is running and its instrument differs from this run's. For example,
                    // unit one running for instrument A, unit two idle, and a manual run on B
                    // return A's name; when both units run, the name stays empty.
                    if (instrumentIDFlowUnitOne == InstrumentID.RunContext_InstrumentID_NONE || instrumentIDFlowUnitTwo == InstrumentID.RunContext_InstrumentID_NONE)
                    {
                        InstrumentID otherInstrumentId = instrumentIDFlowUnitOne != InstrumentID.RunContext_InstrumentID_NONE ? instrumentIDFlowUnitOne : instrumentIDFlowUnitTwo;
                        otherInstrumentName = ddk.GetInstrumentName((InstrumentID)(Convert.ToInt32(otherInstrumentId)));
                    }
                }
            }
            return otherInstrumentName;
        }

        /// <summary>
        /// <para>Check run params against device constraints</para>
        /// </summary>
        /// <param name="args">Chromeleon preflight event args <see cref="PreflightEventArgs"/></param>
        /// <param name="pumpDev">The Pump's DDK device <see cref="IDevice"/></param>
        internal static void PreflightCheckForMaximumRampTime(PreflightEventArgs args, IDevice pumpDev)
        {
            // Nothing is checked when the context, program time or pump device is missing, or when
            // the program time is the initial one.
            if (args == null || args.RunContext == null || args.RunContext.ProgramTime == null || args.RunContext.ProgramTime.Initial || pumpDev == null)
            {
                return;
            }
            RunContextInfo rCinfo = new RunContextInfo(args.RunContext);
            if (rCinfo.PGMStartTime != null)
            {
                // A start time of 300000000 gives 3000000000, which is above int.MaxValue
                // (2147483647) and raises the error.
                double start10 = rCinfo.PGMStartTime.Value * 10;
                if (start10 < int.MinValue || start10 > int.MaxValue)
                {
                    pumpDev.AuditMessage(AuditLevel.ERROR, Properties.Resources.Pf_Err_RampRetentionTimeOutOfRange);
                    // Returning here skips the end-time check, so at most one range error is
                    // reported.
                    return;
                }
            }
            if (rCinfo.PGMEndTime != null)
            {
                double endp10 = rCinfo.PGMEndTime.Value * 10;
                if (endp10 < int.MinValue || endp10 > int.MaxValue)
                {
                    pumpDev.AuditMessage(AuditLevel.ERROR, Properties.Resources.Pf_Err_RampRetentionTimeOutOfRange);
                }
            }
        }
        
    }
}
