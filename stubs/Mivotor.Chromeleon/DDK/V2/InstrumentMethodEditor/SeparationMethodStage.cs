// Stand-in for the host kit's stages of a separation method (V2), in the order they run.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum SeparationMethodStage
    {
        /// <summary>Settings and commands sent to the devices before the run.</summary>
        DeviceCommands,
        /// <summary>Settings for the run put in place before the injection is prepared.</summary>
        Preparation,
        /// <summary>Steps run before the injection, once the settings are sent.</summary>
        InjectPreparation,
        /// <summary>A data acquisition stage of its own, which methods made here do not have.</summary>
        Acquisition,
        /// <summary>The timed steps of the run.</summary>
        TimeProgram,
        /// <summary>The steps of a smart startup method (SmartX).</summary>
        SmartStartup,
    }
}
