/*
 * Declares shared constants, enums and interfaces for the sampler driver, including the
 * driver-info interface that gives access to the main device, port interfaces, configuration and
 * logging, and the contract each injection unit implements.
 */
using System;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Autosampler.Modules;
using Mivotor.Chromeleon.DDK;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Communication;

namespace Brimerel.Vanquish.Autosampler
{
    /// <summary>
    /// read-only data structure
    /// </summary>
    internal struct RackSegmentColours
    {
        /// <summary>
        /// Only string constants, so the struct has no instance data; each value is the colour's
        /// name as text.
        /// </summary>
        internal const String Red = "Red";
        internal const String Green = "Green";
        internal const String Blue = "Blue";
        internal const String Yellow = "Yellow";
    };

	public enum LeakSensorMode
	{
		Disabled	= 0,
		Enabled		= 1,
	};

	public enum LeakStatus
	{
		NoLeak		= 0,
		Leak		= 1,
	};

	public enum InjectResponseSignalTimes
	{
		NoSignal = 0,
	}

	internal enum LoopCoverStatus
	{
		Removed = 0,
		Ok		= 1,
	}

    internal enum SampleHeight
    {
        NotAvailable = -1,
        Safe = 2000,
    }

    internal enum AlarmValues
    {
        Off = 0,
        On = 1,
    }

    internal enum EServiceMessageTarget
    {
        MainDevice = 0,
        LeftInjectionUnit = 1,
        RightInjectionUnit = 2,
    /// <summary>
    /// Main is an alias with the same value as MainDevice, so both compare equal, and converting
    /// the value to a string may yield either name.
    /// </summary>
    Main = MainDevice,
    }

    /// <summary>
    /// Interface to access DriverInfo object in base class
    /// </summary>
    internal interface IVanquishSampler_DriverInfo : IDriverInfo
    {
        /// <summary>
        /// ChargerStatus.Init obtains this interface with an as cast, so a driver info object that
        /// does not implement it gives a null reference there; its DumpWithSource logs the charger
        /// flag changes.
        /// </summary>
        VanquishSampler_MainDevice Main { get; }
        IPortProvidingDriver PortProvidingDriverInterface { get; }
        IPortUsingDriver PortUsingDriverInterface { get; }

        SamplerConfigurationParser Cfg { get; }

        String SamplingAppendix(int idx);
        void DumpWithSource(String source, String format, params Object[] args);
        void DumpException(String source, Exception ex);
    }
    // Common interface for one sampling modules...
    public interface IVanquishSampler_InjectionUnit : IVanquish_Module
    {
        Vanquish_ModuleSamplerStatus SamplerStatus { get; }
        bool SequenceRunning { get; }
        bool ValveSwitching { get; }

        InstrumentID Instrument { get; }    // required to send Chromeleon syringe volume drawn & ready info

      void Reset();
      void HandleBusyCommands(VanquishCommPackage cmd, String busyReason);
      void FreePumpStrokeSyncPort();    // enable direct syringe control for injection module
      void HandleAbortError();          // report that the sampling module has an abort / error
      void OnAutomaticCleanupAfterDraw();
	  void ForceReadyPropertyUpdate();
	  void UpdateLockInjectionUnit(bool locked);
      bool ReadyForRackTransfer { get; }
	  bool IsCore { get; }
	}
}
