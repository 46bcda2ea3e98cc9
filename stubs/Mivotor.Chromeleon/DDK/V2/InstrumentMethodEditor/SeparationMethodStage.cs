// Stand-in for the host kit's stages of a separation method (V2), in the order they run.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public enum SeparationMethodStage
    {
        /// <summary>A sampler's steps before everything else, first of four (pneumatic) stages.</summary>
        Pneumatic1 = -4,
        Pneumatic2 = -3,
        Pneumatic3 = -2,
        /// <summary>A sampler's steps just before the settings.</summary>
        Pneumatic4 = -1,
        /// <summary>The first steps of a method, before the device settings (the stage keyed -10000).</summary>
        Initial = -10000,
        /// <summary>Settings and commands sent to the devices before the run.</summary>
        DeviceCommands,
        /// <summary>Settings for the run put in place before the injection is prepared.</summary>
        Preparation,
        /// <summary>Steps run before the injection, once the settings are sent.</summary>
        InjectPreparation,
        /// <summary>The column's equilibration before the injection; its start may move.</summary>
        Equilibration,
        /// <summary>The mass spectrometer's synchronisation before the injection.</summary>
        MSSync,
        /// <summary>The injection.</summary>
        Inject,
        /// <summary>The start of the run (its steps at time zero).</summary>
        StartRun,
        /// <summary>A data acquisition stage of its own, which methods made here do not have.</summary>
        Acquisition,
        /// <summary>The timed steps of the run.</summary>
        TimeProgram,
        /// <summary>The end of the run (its steps at the run time).</summary>
        StopRun,
        /// <summary>The steps after the run, up to the end of the method.</summary>
        PostRun,
        /// <summary>The steps of a smart startup method (SmartX).</summary>
        SmartStartup,
        /// <summary>The last of the stages.</summary>
        Last = SmartStartup,
    }
}
