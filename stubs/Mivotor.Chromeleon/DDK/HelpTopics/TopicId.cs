// Stand-in for the host kit's HelpTopics.TopicId: the host's help topics that the parts open.
namespace Mivotor.Chromeleon.DDK.HelpTopics
{
    public enum TopicId
    {
        ELS2100Config_General,
        ELS2100Config_Signals,
        GenLCscLpgPcfConfiguringGeneral,
        GenLCscLpgPcfConfiguringDevices,
        GenLCscLpgPcfConfiguringSolvents,
        GenLCscLpgPcfConfiguringSignals,
        GenLCscLpgPcfConfiguringInputs,
        PumpDeviceConfigDlg,
        ferHVF_C,
        ConfigSystemSettings,
        ConfigSignals,
        VanquishPump_General,
        VanquishPump_Pump,
        VanquishPump_Limits,
        VanquishPump_Solvents,
        VanquishPump_EluentConsumption,
        VanquishPump_Oven,
        VanquishPump_Columns,
        VanquishPump_Signals,
        VanquishPump_Relays,
        VanquishPump_Inputs,
    }
}
