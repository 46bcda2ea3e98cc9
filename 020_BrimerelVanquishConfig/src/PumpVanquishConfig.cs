/*
 * Registers three pump configuration plugins, one per pump type, each tagged with its own driver
 * ID and the shared pump icon. Each class only passes its pump type and its caption resource to
 * VanquishPump_CommonConfig, so all other behaviour comes from that base class.
 */
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK;

namespace Brimerel.Vanquish.Config
{
    /// <summary>
    /// The DriverID string is what tells the three plugins apart.
    /// </summary>
    [DriverID("Brimerel.Vanquish.DualPump")]
    [CustomIcon("VanquishPump.bmp")]
    public class PumpVanquishDGPConfig : VanquishPump_CommonConfig, IConfigurationPluginSharedInstruments, IConfigurationPlugin, IConfigurationDescriptors
    {
        public PumpVanquishDGPConfig()
            : base(CfgPumpType.DGP, Properties.Resources.Caption_DualPump)
        {
        }
    }

    [DriverID("Brimerel.Vanquish.IsocraticPump")]
    [CustomIcon("VanquishPump.bmp")]
    public class PumpVanquishISOConfig : VanquishPump_CommonConfig, IConfigurationPluginSharedInstruments, IConfigurationPlugin, IConfigurationDescriptors
    {
        public PumpVanquishISOConfig()
            : base(CfgPumpType.Isocratic, Properties.Resources.Caption_IsocraticPump)
        {
        }
    }

    [DriverID("Brimerel.Vanquish.QuaternaryPump")]
    [CustomIcon("VanquishPump.bmp")]
    public class PumpVanquishLPGConfig : VanquishPump_CommonConfig, IConfigurationPluginSharedInstruments, IConfigurationPlugin, IConfigurationDescriptors
    {
        public PumpVanquishLPGConfig()
            : base(CfgPumpType.LPG, Properties.Resources.Caption_QuaternaryPump)
        {
        }
    }
}
