using System.Globalization;
using System.Resources;

namespace Mivotor.Chromeleon.DDK.DriverConfig {
	/// <summary>
	/// The dialog's texts (report labels, demo mode names, detector types, messages), read from
	/// StringResource.resx in the current UI culture.
	/// </summary>
	internal static class StringResource {
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new ResourceManager("Mivotor.Chromeleon.DDK.DriverConfig.StringResource", typeof(StringResource).Assembly);
				return resourceMan;
			}
		}

		internal static CultureInfo Culture { get; set; }

		/// <summary>Looks up a localized string similar to Channel name:</summary>
		internal static string ChannelName {
			get { return ResourceManager.GetString("ChannelName", Culture); }
		}

		/// <summary>Looks up a localized string similar to Demo file:</summary>
		internal static string DemoFileName {
			get { return ResourceManager.GetString("DemoFileName", Culture); }
		}

		/// <summary>Looks up a localized string similar to Mode:</summary>
		internal static string DemoMode {
			get { return ResourceManager.GetString("DemoMode", Culture); }
		}

		/// <summary>Looks up a localized string similar to Demo mode</summary>
		internal static string DemoModeHeader {
			get { return ResourceManager.GetString("DemoModeHeader", Culture); }
		}

		/// <summary>Looks up a localized string similar to Detector type:</summary>
		internal static string DetectorType {
			get { return ResourceManager.GetString("DetectorType", Culture); }
		}

		/// <summary>Looks up a localized string similar to Device name:</summary>
		internal static string DeviceName {
			get { return ResourceManager.GetString("DeviceName", Culture); }
		}

		/// <summary>Looks up a localized string similar to ELS 2100 Ice</summary>
		internal static string ELS2100Ice {
			get { return ResourceManager.GetString("ELS2100Ice", Culture); }
		}

		/// <summary>Looks up a localized string similar to ELS 2100 Standard</summary>
		internal static string ELS2100Standard {
			get { return ResourceManager.GetString("ELS2100Standard", Culture); }
		}

		/// <summary>Looks up a localized string similar to File exists</summary>
		internal static string FileExists {
			get { return ResourceManager.GetString("FileExists", Culture); }
		}

		/// <summary>Looks up a localized string similar to Off</summary>
		internal static string Off {
			get { return ResourceManager.GetString("Off", Culture); }
		}

		/// <summary>Looks up a localized string similar to The demo file already exists. Do you want to overwrite it?</summary>
		internal static string OverwriteDemoFile {
			get { return ResourceManager.GetString("OverwriteDemoFile", Culture); }
		}

		/// <summary>Looks up a localized string similar to Port:</summary>
		internal static string Port {
			get { return ResourceManager.GetString("Port", Culture); }
		}

		/// <summary>Looks up a localized string similar to Read</summary>
		internal static string Read {
			get { return ResourceManager.GetString("Read", Culture); }
		}

		/// <summary>Looks up a localized string similar to Write</summary>
		internal static string Write {
			get { return ResourceManager.GetString("Write", Culture); }
		}

		/// <summary>Looks up a localized string similar to This string is for internal</summary>
		internal static string string_internal {
			get { return ResourceManager.GetString("string_internal", Culture); }
		}
	}
}
