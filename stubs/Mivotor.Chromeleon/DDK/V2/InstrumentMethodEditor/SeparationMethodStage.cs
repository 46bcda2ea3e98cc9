// Stand-in for the host kit's stages of a separation method (V2), in the order they run.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum SeparationMethodStage
    {
        /// <summary>The first steps of a method, before the device settings (the stage keyed -10000).</summary>
        Initial = -10000,
        /// <summary>Settings and commands sent to the devices before the run.</summary>
        DeviceCommands,
        /// <summary>Steps run before the injection, once the settings are sent.</summary>
        InjectPreparation,
        /// <summary>The timed steps of the run.</summary>
        TimeProgram,
        /// <summary>The steps after the run, up to the end of the method.</summary>
        PostRun,
        /// <summary>The steps of a smart startup method (SmartX).</summary>
        SmartStartup,
    }
}
