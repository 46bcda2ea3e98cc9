using System.Collections.Generic;
using static Brimerel.Vanquish.VWD.DcrCalculation;
using Brimerel.Vanquish.VWD;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// This class controls when the maximal data collection rate is re-checked
    /// </summary>
    internal class ControllerCheckMaxDcr
    {
        #region Members
        private readonly ModelSelectorModelType m_ModelSelector;
        internal bool FoundFirstAcqOn;
        internal bool FoundChangedParamInfluencingMaxDcr;
        internal bool IssuedErrorMaxDcrOnce;
        private readonly int m_MaxUvVisChannels;
        #endregion

        #region Constructor
        internal ControllerCheckMaxDcr(ModelSelectorModelType modelSelector)
        {
            this.m_ModelSelector = modelSelector;
            // VWD03 is checked over 2 channels, every other model over 4.
            m_MaxUvVisChannels = m_ModelSelector == ModelSelectorModelType.DualChannelDetector ? 2 : 4;
        }
        #endregion

        #region Methods

        internal double? GetMaxDcrIfPropertiesChanged(TrackedProperties trackedProperties)
        {
            // The flag is cleared before calculating, so one tracked change triggers at most one
            // recalculation, even if the calculation then returns null.
            if (FoundChangedParamInfluencingMaxDcr)
            {
                FoundChangedParamInfluencingMaxDcr = false;
                // Indexes WavelengthsTable up to m_MaxUvVisChannels, so the table must hold at
                // least that many entries. Missing values only set IssuedErrorMaxDcrOnce; the
                // calculation still runs.
                for (int i = 0; i < m_MaxUvVisChannels; ++i)
                {
                    // Mark if no data collection value is found
                    if (trackedProperties.Dcr == null)
                    {
                        IssuedErrorMaxDcrOnce = true;
                    }

                    // Mark if Wavelength_i is not set for an enabled channel 
                    if (trackedProperties.WavelengthsTable[i].Value == null && trackedProperties.WavelengthsTable[i].IsEnabled)    
                    {
                        IssuedErrorMaxDcrOnce = true;
                    }
                }
                MaxDcrCalculationSettings maxDcrCalculationSettings = GenerateMaxDcrCalculationSettings();
                return CheckForProposedDataRate(trackedProperties.WavelengthsTable, trackedProperties.Dcr, maxDcrCalculationSettings);

            }
            return null;
        }

        internal double? GetMaxDcrIfPropertiesChangedAndAnyAcqOn(TrackedProperties trackedProperties)
        {
            // Same as GetMaxDcrIfPropertiesChanged, but no check happens until acquisition has
            // been switched on at least once.
            if (FoundFirstAcqOn && FoundChangedParamInfluencingMaxDcr)
            {
                FoundChangedParamInfluencingMaxDcr = false;
                for (int i = 0; i < m_MaxUvVisChannels; ++i)
                {
                    // Mark if no data collection value is found
                    if (trackedProperties.Dcr == null)
                    {
                        IssuedErrorMaxDcrOnce = true;
                    }

                    // Mark if Wavelength_i is not set for an enabled channel 
                    if (trackedProperties.WavelengthsTable[i].Value == null && trackedProperties.WavelengthsTable[i].IsEnabled)
                    {
                        IssuedErrorMaxDcrOnce = true;
                    }
                }
                MaxDcrCalculationSettings maxDcrCalculationSettings = GenerateMaxDcrCalculationSettings();
                return CheckForProposedDataRate(trackedProperties.WavelengthsTable, trackedProperties.Dcr, maxDcrCalculationSettings);

            }
            return null;
        }

        /// <summary>
        /// Calculates the maximal data collection rate for the given wavelengths and returns the data rate
        /// proposed for it, or null if the calculation did not succeed.
        /// </summary>
        private double? CheckForProposedDataRate(List<DcrCalculation.EntryWavelength> tableWavelengths, double? dcrRecent,
            MaxDcrCalculationSettings maxDcrCalculationSettings)
        {
            // Calculate maximal data collection rate
            DcrCalculation.CalculationResult maxDcrResult =
                DcrCalculation.CalculateMaxDCR(m_ModelSelector, m_MaxUvVisChannels, maxDcrCalculationSettings,
                    tableWavelengths);

            // Only Success goes on to the proposal; every other result, including a
            // wavelength range failure, yields null, so callers cannot distinguish a failure from
            // "no check due".
            switch (maxDcrResult.code)
            {
                case DcrCalculation.CalculationResultEnum.Failed_CheckWavelengthRange:
                default:
                    return null;
                case DcrCalculation.CalculationResultEnum.Success:
                    break;
            }

            if (maxDcrResult.value == null)
                return null;

            double maxDcrValue = (double)maxDcrResult.value;
            return DcrCalculation.GetProposedDCRFromCalculatedDCR(maxDcrValue, m_ModelSelector);
        }
        #endregion
        #region Helper

        /// <summary>
        /// The grating constants are the same for all models; only the DcrLimit differs, 125 for
        /// VWD03 and 250 otherwise.
        /// </summary>
        private MaxDcrCalculationSettings GenerateMaxDcrCalculationSettings()
        {
            return new MaxDcrCalculationSettings
            {
                GratingConstantGrid = 1800.0,
                GratingConstantTransmissionRatio = 4.2,
                DcrLimit = m_ModelSelector == ModelSelectorModelType.DualChannelDetector ? 125.0 : 250.0
            };
        }
        #endregion

        /// <summary>
        /// FoundChangedParamInfluencingMaxDcr is not cleared here, so a change still pending
        /// carries over into the next batch.
        /// </summary>
        internal void ResetForBatch()
        {
            FoundFirstAcqOn = false;
            IssuedErrorMaxDcrOnce = false;
        }
    }
}
