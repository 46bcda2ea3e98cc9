using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler
{
    /// <summary>
    /// What the module reports of its own build in "Sampler.Config": bit 8 barcode reader, bit 9 cooling, bit 10 HPG
    /// sync, the low byte the sampler line (1 HPLC, 2 and more UHPLC).
    /// </summary>
    internal class SamplerActualCfgInfo
    {
        private int? m_Config;

        public bool ConfigurationIsKnown { get { return m_Config.HasValue; } }
        /// <summary>Null until the module has reported its configuration.</summary>
        public bool? HasBarcode { get { return Bit(0x100); } }
        public bool? HasCooling { get { return Bit(0x200); } }
        public bool? HasHPGSync { get { return Bit(0x400); } }

        private bool? Bit(int mask)
        {
            return m_Config.HasValue ? (m_Config.Value & mask) != 0 : (bool?)null;
        }

        public VAS_ModelIDs ModelID
        {
            get
            {
                int line = m_Config.GetValueOrDefault() & 0xFF;
                return !m_Config.HasValue || line == 0 ? VAS_ModelIDs.VASU_unknown : line == 1 ? VAS_ModelIDs.VASL_HPLC : VAS_ModelIDs.VASL_UHPLC;
            }
        }

        /// <summary>Takes the value of a "Sampler.Config" status; other packages are ignored.</summary>
        public void UpdateConfig(VanquishCommPackage package)
        {
            if (package == null || !package.IsStatusFromProperty("Sampler.Config"))
                return;
            int? value = VanquishUtilities.GetIntParameterFromResponse(package.Response);
            if (value.HasValue)
                m_Config = value;
        }

        public void Reset()
        {
            m_Config = null;
        }
    }
}
