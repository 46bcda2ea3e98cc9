using System.Globalization;
using System.Resources;

namespace GalleVan.LC200Series.TalraTra.Properties {
	/// <summary>
	/// The dialog's texts (report lines, name rules, messages), read from Resources.resx in the
	/// current UI culture.
	/// </summary>
	internal static class Resources {
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new ResourceManager("GalleVan.LC200Series.TalraTra.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static CultureInfo Culture { get; set; }

		/// <summary>Looks up a localized string similar to DEVICE NAME:  {0}</summary>
		internal static string MSG_REP_DEVICE_NAME_F {
			get { return ResourceManager.GetString("MSG_REP_DEVICE_NAME_F", Culture); }
		}

		/// <summary>Looks up a localized string similar to DEMO MODE: read</summary>
		internal static string MSG_REP_DEMO_READ {
			get { return ResourceManager.GetString("MSG_REP_DEMO_READ", Culture); }
		}

		/// <summary>Looks up a localized string similar to DEMO MODE: write</summary>
		internal static string MSG_REP_DEMO_WRITE {
			get { return ResourceManager.GetString("MSG_REP_DEMO_WRITE", Culture); }
		}

		/// <summary>Looks up a localized string similar to DEMO MODE: off</summary>
		internal static string MSG_REP_DEMO_OFF {
			get { return ResourceManager.GetString("MSG_REP_DEMO_OFF", Culture); }
		}

		/// <summary>Looks up a localized string similar to DEMO FILE:  {0}</summary>
		internal static string MSG_REP_DEMO_FILE_NAME {
			get { return ResourceManager.GetString("MSG_REP_DEMO_FILE_NAME", Culture); }
		}

		/// <summary>Looks up a localized string similar to PORT:  {0}</summary>
		internal static string MSG_REP_COM_PORT_F {
			get { return ResourceManager.GetString("MSG_REP_COM_PORT_F", Culture); }
		}

		/// <summary>Looks up a localized string similar to CHANNEL UV_VIS</summary>
		internal static string MSG_REP_CHANNEL_TYPE {
			get { return ResourceManager.GetString("MSG_REP_CHANNEL_TYPE", Culture); }
		}

		/// <summary>Looks up a localized string similar to NAME:  {0}</summary>
		internal static string MSG_REP_CHANNEL_NAME {
			get { return ResourceManager.GetString("MSG_REP_CHANNEL_NAME", Culture); }
		}

		/// <summary>Looks up a localized string similar to WAVELENGTH RANGE:  {0}</summary>
		internal static string MSG_REP_WAVELENGTH_RANGE {
			get { return ResourceManager.GetString("MSG_REP_WAVELENGTH_RANGE", Culture); }
		}

		/// <summary>Looks up a localized string similar to not used</summary>
		internal static string MSG_REP_CHANNEL_NOT_USED {
			get { return ResourceManager.GetString("MSG_REP_CHANNEL_NOT_USED", Culture); }
		}

		/// <summary>Looks up a localized string similar to "Demo" is reserved: choose another demo file name.</summary>
		internal static string InvalidDemoFileName {
			get { return ResourceManager.GetString("InvalidDemoFileName", Culture); }
		}

		/// <summary>Looks up a localized string similar to Error</summary>
		internal static string Error {
			get { return ResourceManager.GetString("Error", Culture); }
		}

		/// <summary>Looks up a localized string similar to The name must not be empty.</summary>
		internal static string DeviceNameEmpty {
			get { return ResourceManager.GetString("DeviceNameEmpty", Culture); }
		}

		/// <summary>Looks up a localized string similar to The name must not start with a digit and may contain only letters, digits, '_' and '%'.</summary>
		internal static string DeviceNameInvalid {
			get { return ResourceManager.GetString("DeviceNameInvalid", Culture); }
		}

		/// <summary>Looks up a localized string similar to The name must not be longer than 24 characters.</summary>
		internal static string DeviceNameTooLong {
			get { return ResourceManager.GetString("DeviceNameTooLong", Culture); }
		}
	}
}
