// Stand-in for the host kit's help topic id: the editor parts give each page a topic by number.
namespace Mivotor.Chromeleon.Help
{
    public enum HelpTopicId
    {
        DD_DLGD_MainPage_Channels_VM = 35001100,
        DD_21LD_ChannelPage_LearnMore_CMD = 35001200,
        SeqTranslationDialog = 35001500,
        PlugInUltimateTranslate = 35001600,
        SeriesInstrumentsUserDefinedProgram_Topic = 35001700,
        TheInstrumentComponentChannelsPage = 15700200,
        TimetablePage_HTMLHelp = 15700300,
        FlourescenceDetector_3D = 15700400,
        UVConfigurationChannels = 16600100,
        UVVSVYConfigurationChannels = 16600200,
        UVConfigurationTimetable = 16600300,
        MsSettings = 20400200,
        UvPageChannels = 16400100,
        Ioc_IntroQD = 10400100,
        EQCACODT_Ovw_GdInSETwnIndividualComponents_VWDChannel = 16500300,
        FractionCollectionPreview = 16700100,
    }
}
