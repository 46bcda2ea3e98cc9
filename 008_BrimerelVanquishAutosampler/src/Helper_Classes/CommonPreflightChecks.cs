/*
 * Warns, before a run starts, when the run uses a device shared with a sampler that is already
 * running a sequence for a different instrument. OtherInstrumentNotIdleCheck scans the run's
 * program steps for commands or property assignments whose owning device is in the shared set. At
 * the first such step where OtherInstrumentNotIdle returns a busy instrument's name, it audits one
 * warning on that device and stops. The busy check depends only on the run context and sampler
 * states, not on the step, so every matching step gives the same answer.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    internal static class CommonPreflightChecks
    {
        /// <summary>
        /// Some devices hardware cannot run concurrent to this sampler -> audit a warning message if check fails.
        /// </summary>
        internal static void OtherInstrumentNotIdleCheck(ICollection<IDevice> sharedDevices,
            IRunContext runContext, IVanquishSampler_InjectionUnit[] samplers, IDDK ddk)
        {
            // loop all program steps for commands or properties on the shared devices
            foreach (IProgramStep ps in runContext.ProgramSteps)
            {
                // A step is either a command or a property assignment; the other cast yields null,
                // so symbol ends up as whichever one applies, or null for other step kinds.
                ICommandStep commandStep = ps as ICommandStep;
                IPropertyAssignmentStep propertyStep = ps as IPropertyAssignmentStep;
                ISymbol symbol = commandStep?.Command;
                symbol = symbol ?? propertyStep?.Property;

                if (symbol != null)
                {
                    IDevice device;
                    // A command on a service sub-node is owned by a container, so the device is
                    // one level further up; otherwise the symbol's direct owner is the device.
                    if (symbol.Owner.Type == SymbolType.Container /* cmd on service */)
                    {
                        device = symbol.Owner.Owner as IDevice;
                    }
                    else
                    {
                        device = symbol.Owner as IDevice;
                    }

                    // Steps on devices outside the shared set are skipped, as are owners that are
                    // not devices.
                    if (device != null && sharedDevices.Contains(device))
                    {
                        string otherInstr = OtherInstrumentNotIdle(runContext, samplers, ddk);
                        if (!string.IsNullOrEmpty(otherInstr))
                        {
                            device.AuditMessage(AuditLevel.MessageLevel_Warning, string.Format(AuditMessages.Warn_AffectsOtherInstrument, otherInstr));
                            return; /* one message per program is sufficient */
                        }
                    }
                }
            }
        }

        /// <returns>Sampler which is busy otherwise string.Empty</returns>
        private static string OtherInstrumentNotIdle(IRunContext runContext, IVanquishSampler_InjectionUnit[] samplers, IDDK ddk)
        {
            // Returns a name only for manual programs and only when exactly one sampler runs a
            // sequence for an instrument other than the run's; otherwise it returns string.Empty.
            string otherInstrumentsRunning = string.Empty;
            // samplers must hold at least one element; a sampler not running a sequence is
            // recorded as InstrumentID.Undefined.
            var s1RunningAs = samplers[0].SequenceRunning ? samplers[0].Instrument : InstrumentID.Undefined;
            // A single-sampler array treats the missing second sampler as idle.
            var s2RunningAs =
                (samplers.Length > 1) ? (samplers[1].SequenceRunning ? samplers[1].Instrument : InstrumentID.Undefined) : InstrumentID.Undefined;
            bool isManualProgram = runContext.IsManual;
            if (isManualProgram)
            {
                // True when either sampler is running as an instrument different from the one this
                // run belongs to.
                if (runContext.InstrumentID != s1RunningAs && InstrumentID.Undefined != s1RunningAs ||
                    runContext.InstrumentID != s2RunningAs && InstrumentID.Undefined != s2RunningAs)
                {
                    // at least one is running as instrument and the program is run on the other

                    if ((InstrumentID.Undefined == s1RunningAs) ||
                        (InstrumentID.Undefined == s2RunningAs))
                    {
                        InstrumentID instrument = InstrumentID.Undefined != s1RunningAs ? s1RunningAs : s2RunningAs;
                        otherInstrumentsRunning = ddk.GetInstrumentName((InstrumentID)System.Convert.ToInt32(instrument));
                    }
                }
            }
            return otherInstrumentsRunning;
        }
    }
}
