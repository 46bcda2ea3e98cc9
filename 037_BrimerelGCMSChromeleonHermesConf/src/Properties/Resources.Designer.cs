namespace Brimerel.GCMS.Chromeleon.Hermes.Config.Properties {
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new global::System.Resources.ResourceManager("Brimerel.GCMS.Chromeleon.Hermes.Config.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Error_DetectorName {
            get {
                return ResourceManager.GetString("Error_DetectorName", resourceCulture);
            }
        }

        internal static string Error_DeviceName {
            get {
                return ResourceManager.GetString("Error_DeviceName", resourceCulture);
            }
        }

        internal static string Error_DuplicateName {
            get {
                return ResourceManager.GetString("Error_DuplicateName", resourceCulture);
            }
        }

        internal static string Error_GetConfig {
            get {
                return ResourceManager.GetString("Error_GetConfig", resourceCulture);
            }
        }

        internal static string Error_InletName {
            get {
                return ResourceManager.GetString("Error_InletName", resourceCulture);
            }
        }

        internal static string Error_NoDetectors {
            get {
                return ResourceManager.GetString("Error_NoDetectors", resourceCulture);
            }
        }

        internal static string Error_NoInlets {
            get {
                return ResourceManager.GetString("Error_NoInlets", resourceCulture);
            }
        }

        internal static string Error_NoInletsDetectors {
            get {
                return ResourceManager.GetString("Error_NoInletsDetectors", resourceCulture);
            }
        }

        internal static string Error_NotConnected {
            get {
                return ResourceManager.GetString("Error_NotConnected", resourceCulture);
            }
        }

        internal static string Error_SendConfig {
            get {
                return ResourceManager.GetString("Error_SendConfig", resourceCulture);
            }
        }

        internal static string Error_ValidateConfig {
            get {
                return ResourceManager.GetString("Error_ValidateConfig", resourceCulture);
            }
        }
    }
}
