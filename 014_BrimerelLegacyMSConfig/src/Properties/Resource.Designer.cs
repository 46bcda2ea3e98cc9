using System.Globalization;
using System.Resources;

namespace Brimerel.LegacyMSConfig.Properties {
	/// <summary>
	/// The dialog's texts (report lines, connect info, messages), read from Resource.resx in the
	/// current UI culture.
	/// </summary>
	internal static class Resource {
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new ResourceManager("Brimerel.LegacyMSConfig.Properties.Resource", typeof(Resource).Assembly);
				return resourceMan;
			}
		}

		internal static CultureInfo Culture { get; set; }

		/// <summary>Looks up a localized string similar to {0} (simulation)</summary>
		internal static string ConnectInfoSimulation {
			get { return ResourceManager.GetString("ConnectInfoSimulation", Culture); }
		}

		/// <summary>Looks up a localized string similar to The device name must not be longer than 24 characters.</summary>
		internal static string DeviceNameIsTooLong {
			get { return ResourceManager.GetString("DeviceNameIsTooLong", Culture); }
		}

		/// <summary>Looks up a localized string similar to The device name may contain only letters, digits, '_' and '%', and not only digits.</summary>
		internal static string DeviceNameMayContainOnlyLettersDigits {
			get { return ResourceManager.GetString("DeviceNameMayContainOnlyLettersDigits", Culture); }
		}

		/// <summary>Looks up a localized string similar to Device name: {0}</summary>
		internal static string ReportDeviceName {
			get { return ResourceManager.GetString("ReportDeviceName", Culture); }
		}

		/// <summary>Looks up a localized string similar to VI device type: {0}</summary>
		internal static string ReportVIDeviceType {
			get { return ResourceManager.GetString("ReportVIDeviceType", Culture); }
		}

		/// <summary>Looks up a localized string similar to Simulation file: {0}</summary>
		internal static string ReportSimulationFile {
			get { return ResourceManager.GetString("ReportSimulationFile", Culture); }
		}

		/// <summary>Looks up a localized string similar to Temporarily used in XCalibur</summary>
		internal static string ReportTemporarilyUsedInXcalibur {
			get { return ResourceManager.GetString("ReportTemporarilyUsedInXcalibur", Culture); }
		}

		/// <summary>Looks up a localized string similar to Hardware synchronization</summary>
		internal static string ReportHardwareSynchronization {
			get { return ResourceManager.GetString("ReportHardwareSynchronization", Culture); }
		}

		/// <summary>Looks up a localized string similar to Software synchronization</summary>
		internal static string ReportSoftwareSynchronization {
			get { return ResourceManager.GetString("ReportSoftwareSynchronization", Culture); }
		}

		/// <summary>Looks up a localized string similar to The configuration {0} could not be opened: {1}</summary>
		internal static string errCreationException {
			get { return ResourceManager.GetString("errCreationException", Culture); }
		}

		/// <summary>Looks up a localized string similar to The configuration {0} is not registered on this computer.</summary>
		internal static string errCreationGetTypeFromProgID {
			get { return ResourceManager.GetString("errCreationGetTypeFromProgID", Culture); }
		}

		/// <summary>Looks up a localized string similar to No configuration is registered for the device type {0}.</summary>
		internal static string errCreationMissingEntry {
			get { return ResourceManager.GetString("errCreationMissingEntry", Culture); }
		}

		/// <summary>Looks up a localized string similar to No mass spectrometer device is installed.</summary>
		internal static string errNoMSdevicesInstalled {
			get { return ResourceManager.GetString("errNoMSdevicesInstalled", Culture); }
		}

		/// <summary>Looks up a localized string similar to The mass spectrometer can be configured only on the instrument computer, not remotely.</summary>
		internal static string errNoRemoteAccess {
			get { return ResourceManager.GetString("errNoRemoteAccess", Culture); }
		}

		/// <summary>Looks up a localized string similar to The configuration of {0} is open already: only one may be open at a time.</summary>
		internal static string errOnlyOneInstanceAllowed {
			get { return ResourceManager.GetString("errOnlyOneInstanceAllowed", Culture); }
		}

		/// <summary>Looks up a localized string similar to Mass Spectrometer</summary>
		internal static string infoMassSpectrometer {
			get { return ResourceManager.GetString("infoMassSpectrometer", Culture); }
		}
	}
}
