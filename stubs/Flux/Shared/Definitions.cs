// Stand-in for the vendor's Flux.Chromeleon.Fluspeed.Shared.Definitions: the limits and constants that driver and configuration share.
using System;

namespace Flux.Chromeleon.Fluspeed.Shared
{
    public static class Definitions
    {
        /// <summary>Version of the request format a configuration dialog sends.</summary>
        public const int CurrentVersion = 1;

        /// <summary>Pause (ms) before the device enumeration is sent, once the waiting form shows.</summary>
        public const int DeviceEnumerationDelay = 100;

        /// <summary>Pause (ms) before the hardware capabilities request is sent.</summary>
        public const int HardwareCapabilitiesDelay = 100;

        public const int PumpModuleDeviceNameMaxLength = 32;
        public const int PumpDeviceNameMaxLength = 32;
        public const int SolventNameMaxLength = 32;
        public const int ChannelNameMaxLength = 32;
        public const int InputPortNameMaxLength = 32;

        /// <summary>A host identifier: letters, digits and underscores.</summary>
        public const string ValidDeviceNameRegex = "^[A-Za-z0-9_]+$";

        public static readonly TimeSpan MinHomeTriggerSignalDuration = TimeSpan.FromMilliseconds(1);
        public static readonly TimeSpan MaxHomeTriggerSignalDuration = TimeSpan.FromMilliseconds(1000);

        /// <summary>Name of a new input port; the argument is its one-based number.</summary>
        public const string DefaultInputPortNameFormat = "Input{0}";
    }
}
