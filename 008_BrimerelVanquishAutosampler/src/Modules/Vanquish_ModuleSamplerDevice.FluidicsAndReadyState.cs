/*
 * Fills the fluidics XML template from the resources with this sampler's device names, serial
 * number, device path prefix and a rounded loop volume, falling back to an empty Fluidics element
 * if any step throws. UpdateReadyProperty publishes ReadyForInject into the Ready property only on
 * change, on request, or periodically while on hold, with m_lastReadyUpdate holding the time of
 * the last write. CheckForUserBarcodePositionExchange reads the current or next sample under
 * m_spfSyncObject, then validates its barcode rack detection and returns the detected vial
 * position.
 */
using System;
using System.Globalization;
using System.Xml;
using Utils = Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Autosampler.Helper_Classes;
using Brimerel.Vanquish.Autosampler.Interfaces;

using Mivotor.Chromeleon.DDK;
using Brimerel.Vanquish.Utils;

using Mivotor.Chromeleon.Symbols;


namespace Brimerel.Vanquish.Autosampler.Modules
{
    internal partial class Vanquish_ModuleSamplerDevice : IVanquishSampler_InjectionUnit, Utils.IVanquish_Module, Interfaces.IUDPInformation
    {
        /// <summary>
        /// With isCheckForLength set, the serial number and loop volume stay as in the template and
        /// only names and path prefixes are filled in. Any missing node or attribute throws, which
        /// the catch below turns into the fallback element.
        /// </summary>
        private string GetFluidicDescription(bool isCheckForLength = false)
        {
            string fluid = Resources.Sampler_Fluidics;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(fluid);

                XmlElement bubble = (XmlElement)doc.DocumentElement.SelectSingleNode("Driver");
                bubble.Attributes["name"].Value = m_DDKMainDevice.Name;
                if (!isCheckForLength)
                {
                    bubble.Attributes["serial"].Value = m_DriverInfo.Main.SerialNumberModule;
                }
                XmlElement obj = (XmlElement)bubble.SelectSingleNode("Objects");
                obj.Attributes["name"].Value = m_DDKSamplerDevice.Name;

                // The valve and plunger symbols point at the combined device name, main device
                // then sampler, joined by a dot.
                obj.SelectNodes("Valve[@name=\"InjectValve\"]/Symbol")[0].Attributes["device"].Value = m_DDKMainDevice.Name + "." + m_DDKSamplerDevice.Name;
                XmlNodeList tok = obj.SelectNodes("Valve[@name=\"InjectValve\"]/Token");

                // A single trailing dot is dropped from the USB id for the token prefix, e.g.
                // "A1." becomes "A1"; an id of just "." or one without a trailing dot is used as
                // is.
                string devPath = m_internalUSBId.Length > 1 &&
                    m_internalUSBId.EndsWith(".") ? m_internalUSBId.Substring(0, m_internalUSBId.Length - 1)
                    : m_internalUSBId;
                tok[0].Attributes["prefix"].Value = devPath;

                obj.SelectNodes("Plunger[@name=\"MeteringDevice\"]/Symbol")[0].Attributes["device"].Value = m_DDKMainDevice.Name + "." + m_DDKSamplerDevice.Name;
                obj.SelectNodes("Plunger[@name=\"MeteringDevice\"]/Token")[0].Attributes["prefix"].Value = devPath;

                if (!isCheckForLength)
                {
                    XmlNodeList loop = obj.SelectNodes("Capillary[@name=\"SampleLoop\"]");

                    // DCMS-1358: do not try to update the loop volume if the property does not give any value
                    if (m_prop_LoopVolume.Property.Value != null)
                    {
                        // Need to update the volume of the loop to be equal to the expected
                        double theValue = m_prop_LoopVolume.Property.Value.Value;
                        // The loop volume is rounded up to the next of 23, 50 or 130, e.g. 40
                        // becomes 50 and 10 becomes 23; values above 130 are kept, so 250 stays
                        // 250.
                        if (theValue <= 23)
                        {
                            theValue = 23;
                        }
                        else if (theValue <= 50)
                        {
                            theValue = 50;
                        }
                        else if (theValue <= 130)
                        {
                            theValue = 130;
                        }

                        // Invariant culture keeps a dot as decimal separator, e.g. "50.0 µl",
                        // whatever the machine's locale.
                        loop[0].Attributes["volume"].Value = String.Format(CultureInfo.InvariantCulture, "{0:F1} µl", theValue);
                    }

                }

                XmlElement con = (XmlElement)bubble.SelectSingleNode("Connections");
                con.Attributes["name"].Value = m_DDKSamplerDevice.Name;

                fluid = doc.DocumentElement.OuterXml;
            }
            catch (Exception e)
            {
                // Failures are logged against the sampler device and a minimal empty Fluidics
                // element is returned instead of the partial result.
                m_DriverInfo.DumpWithSource(m_DDKSamplerDevice.Name,
                    "Error creating the fluidic description: {0}", e);
                fluid = "<Fluidics />";
            }

            return fluid;
        }

        public void ForceReadyPropertyUpdate()
        {
            UpdateReadyProperty(true);
        }

        private void UpdateReadyProperty(bool bForce = false)
        {
            // A Ready property with no value counts as not ready.
            bool wasReady = m_prop_Ready.Value.HasValue && m_prop_Ready.Value.Value == (int)(Vanquish_ReadyState.READY);
            bool isReady = ReadyForInject();

            TimeSpan sinceLastUpdate = DateTime.Now - m_lastReadyUpdate;

            //
            // DCMS-2473: While on hold, every 5 seconds we need to update the Ready property to clear any inject rejects where DDK 
            // rejected the Injects because of time-to-ready being too long.
            //
            if (bForce || isReady != wasReady || m_OnHold && sinceLastUpdate.TotalSeconds > 5)
            {
                // Because && binds tighter than ||, the five-second rule applies only while
                // m_OnHold is set; e.g. on hold with the last write 6 s ago, the same value is
                // written again.
                m_prop_Ready.Update(isReady
                    ? (int)Vanquish_ReadyState.READY
                    : (int)Vanquish_ReadyState.NOTREADY);
                // The timestamp moves only when a value is actually written, so the on-hold
                // interval is measured from the last write.
                m_lastReadyUpdate = DateTime.Now;

                string message = String.Format("Updated Ready: {0}", isReady
                    ? "Ready"
                    : "NotReady");

                m_DDKSamplerDevice.AuditMessage(AuditLevel.Debug, message);
            }
        }

        public void UpdateLockInjectionUnit(bool locked)
        {
            m_bUnitLockedForExternalRackTransfer = locked;
        }

        /// <summary>
        /// All three must hold: the unit locked for external transfer, no sampling thread running
        /// and the sampler idle.
        /// </summary>
        public bool ReadyForRackTransfer
        {
            get
            {
                return m_bUnitLockedForExternalRackTransfer
                    && !m_bSamplingThreadRunning && m_samplerStatus.SamplerIsIdle;
            }
        }

        /// <summary>
        /// Check if an automaticRackDetection (aka userbarcoding) is ongoing.
        /// For the current sample (when requested from Runnable_SetupSamplePosition)
        /// and for the next sample (when requested from Runnable_Install_Prepare)
        /// </summary>
        /// <param name="bNext">false: check the running sample; true: check the last preparing sample because the command is asynchronous from the setup</param>
        private int? CheckForUserBarcodePositionExchange(bool bNext = false)
        {
            // Stays null unless a detection run is validated and its rack is available, so callers
            // keep the planned position otherwise.
            int? vanquishPosInRack = null;
            string rackBarcode = null;
            string samplePositionOnTrayGuid = null;
            bool bMustCheckGuid = false;
            ISamplePreflight currentSample = null;

            // Only the sample lookup is done under the lock; the audit and tray calls below run
            // outside it using the copied barcode and GUID.
            lock (m_spfSyncObject)
            {
                if (m_currentSequencePf != null)
                {
                    if (bNext)
                    {
                        // The next sample is taken only when LastPreparingIndex is past
                        // RunningIndex, e.g. running 2 and last preparing 3 gives entry 3; equal
                        // indices leave it null. An entry that is not an ISamplePreflight also
                        // yields null.
                        if (m_currentSequencePf.LastPreparingIndex != null && m_currentSequencePf.LastPreparingIndex.HasValue && m_currentSequencePf.LastPreparingIndex > m_currentSequencePf.RunningIndex)
                        {
                            currentSample = m_currentSequencePf.Entries[m_currentSequencePf.LastPreparingIndex.Value] as ISamplePreflight;
                        }
                    }
                    else
                    {
                        currentSample = m_currentSequencePf.RunningSample;
                    }

                    if (currentSample != null)
                    {
                        bMustCheckGuid = UserBarCodeRackDetection.IsAutomaticRackDetectionRun(currentSample, out rackBarcode, out samplePositionOnTrayGuid);
                    }
                }
            }

            if (bMustCheckGuid)
            {
                AuditMessageToCorrectInjectionAuditTrail(bNext ? InjectionReference.Next : InjectionReference.Current, AuditLevel.Information,
                    String.Format(AuditMessages.Message_RackGuid_Run_F,
                        rackBarcode, samplePositionOnTrayGuid));

                string errorMessage;
                if (UserBarCodeRackDetection.IsValidAutomaticRackDetectionRun(currentSample, rackBarcode, samplePositionOnTrayGuid, out errorMessage))
                {
                    if (m_trayCfg.CheckRackWithGuidAvailability(rackBarcode, m_DDKSamplerDevice, bForceError: true))
                    {
                        TrayColorIndex colorIndex;
                        m_trayCfg.IsRackWithGuidAvailable(rackBarcode, out colorIndex);
                        AuditMessageToCorrectInjectionAuditTrail(bNext ? InjectionReference.Next : InjectionReference.Current, AuditLevel.Information,
                            String.Format(AuditMessages.Message_RackGuid_Detected_F, rackBarcode, colorIndex.ToString()));

                        // we have the validated real position in the rack (different from the planned one)
                        vanquishPosInRack = m_trayCfg.RetrieveVialPositionFromGuidAndRelativePosition(rackBarcode, samplePositionOnTrayGuid);
                    }
                }
                else
                {
                    // An invalid detection run is logged as a warning and the method returns null.
                    AuditMessageToCorrectInjectionAuditTrail(bNext ? InjectionReference.Next : InjectionReference.Current, AuditLevel.Warning, errorMessage);
                }
            }

            return vanquishPosInRack;
        }
    }
}
