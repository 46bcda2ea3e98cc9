namespace Brimerel.Drivers.Libraries.Resources {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class UnitsResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UnitsResources() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.Drivers.Libraries.Resources.UnitsResources", typeof(UnitsResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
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
        
        internal static string AbsorbanceUnit {
            get {
                return ResourceManager.GetString("AbsorbanceUnit", resourceCulture);
            }
        }
        
        internal static string sounit {
            get {
                return ResourceManager.GetString("sounit", resourceCulture);
            }
        }
        
        internal static string Bar {
            get {
                return ResourceManager.GetString("Bar", resourceCulture);
            }
        }
        
        internal static string BarPerMinute {
            get {
                return ResourceManager.GetString("BarPerMinute", resourceCulture);
            }
        }
        
        internal static string DegreeCelsius {
            get {
                return ResourceManager.GetString("DegreeCelsius", resourceCulture);
            }
        }
        
        internal static string DegreeCelsiusPerMinute {
            get {
                return ResourceManager.GetString("DegreeCelsiusPerMinute", resourceCulture);
            }
        }
        
        internal static string Hertz {
            get {
                return ResourceManager.GetString("Hertz", resourceCulture);
            }
        }
        
        internal static string KPascal {
            get {
                return ResourceManager.GetString("KPascal", resourceCulture);
            }
        }
        
        internal static string KPascalPerMinutes {
            get {
                return ResourceManager.GetString("KPascalPerMinutes", resourceCulture);
            }
        }
        
        internal static string MbarCompressibilityUnit {
            get {
                return ResourceManager.GetString("MbarCompressibilityUnit", resourceCulture);
            }
        }
        
        internal static string MegaPascal {
            get {
                return ResourceManager.GetString("MegaPascal", resourceCulture);
            }
        }
        
        internal static string Meter {
            get {
                return ResourceManager.GetString("Meter", resourceCulture);
            }
        }
        
        internal static string Microliter {
            get {
                return ResourceManager.GetString("Microliter", resourceCulture);
            }
        }
        
        internal static string Micrometer {
            get {
                return ResourceManager.GetString("Micrometer", resourceCulture);
            }
        }
        
        internal static string MilliAbsorbancePerMinuteUnit {
            get {
                return ResourceManager.GetString("MilliAbsorbancePerMinuteUnit", resourceCulture);
            }
        }
        
        internal static string MilliAbsorbanceUnit {
            get {
                return ResourceManager.GetString("MilliAbsorbanceUnit", resourceCulture);
            }
        }
        
        internal static string Millibar {
            get {
                return ResourceManager.GetString("Millibar", resourceCulture);
            }
        }
        
        internal static string MillibarPerMinute {
            get {
                return ResourceManager.GetString("MillibarPerMinute", resourceCulture);
            }
        }
        
        internal static string Milliliter {
            get {
                return ResourceManager.GetString("Milliliter", resourceCulture);
            }
        }
        
        internal static string MilliliterPerMinute {
            get {
                return ResourceManager.GetString("MilliliterPerMinute", resourceCulture);
            }
        }
        
        internal static string MilliliterPerSecond {
            get {
                return ResourceManager.GetString("MilliliterPerSecond", resourceCulture);
            }
        }
        
        internal static string MillilitrePerMinutePerMinute {
            get {
                return ResourceManager.GetString("MillilitrePerMinutePerMinute", resourceCulture);
            }
        }
        
        internal static string Millimeter {
            get {
                return ResourceManager.GetString("Millimeter", resourceCulture);
            }
        }
        
        internal static string MilliPSI {
            get {
                return ResourceManager.GetString("MilliPSI", resourceCulture);
            }
        }
        
        internal static string MilliPSIPerMinutes {
            get {
                return ResourceManager.GetString("MilliPSIPerMinutes", resourceCulture);
            }
        }
        
        internal static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }
        
        internal static string mSeconds {
            get {
                return ResourceManager.GetString("mSeconds", resourceCulture);
            }
        }
        
        internal static string mVolt {
            get {
                return ResourceManager.GetString("mVolt", resourceCulture);
            }
        }
        
        internal static string mVoltPerMinute {
            get {
                return ResourceManager.GetString("mVoltPerMinute", resourceCulture);
            }
        }
        
        internal static string Nanometer {
            get {
                return ResourceManager.GetString("Nanometer", resourceCulture);
            }
        }
        
        internal static string Pascal {
            get {
                return ResourceManager.GetString("Pascal", resourceCulture);
            }
        }
        
        internal static string Percent {
            get {
                return ResourceManager.GetString("Percent", resourceCulture);
            }
        }
        
        internal static string PSI {
            get {
                return ResourceManager.GetString("PSI", resourceCulture);
            }
        }
        
        internal static string PSIPerMinutes {
            get {
                return ResourceManager.GetString("PSIPerMinutes", resourceCulture);
            }
        }
        
        internal static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        internal static string Volt {
            get {
                return ResourceManager.GetString("Volt", resourceCulture);
            }
        }
    }
}
