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
        TraceConfigurationGeneral,
        TraceConfigurationTimebase,
        TraceConfigurationOven,
        TraceConfigurationInlets,
        TraceConfigurationDetectors,
        TraceConfigurationAuxHeaters,
        TraceConfigurationAuxCarriers,
        TraceConfigurationRelays,
        TraceConfigurationSignals,
        GENERAL_TABGENERAL,
        GENERAL_TABHANDSHAKE,
        GENERAL_TABINLETS,
        GENERAL_TABDETECTORS,
        GENERAL_TABVALVEOVEN,
        GENERAL_TABAUXCARRIER,
        GENERAL_TABAUXTEMP,
    }
}
