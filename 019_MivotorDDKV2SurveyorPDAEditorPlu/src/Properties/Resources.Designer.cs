namespace Mivotor.DDK.V2.SurveyorPDA.EditorPlugIn.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Mivotor.DDK.V2.SurveyorPDA.EditorPlugIn.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all resource lookups.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to The bandwidth must be an odd number..
        /// </summary>
        internal static string BandwidthMustBeOdd
        {
            get { return ResourceManager.GetString("BandwidthMustBeOdd", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The maximum wavelength must not be below the minimum wavelength..
        /// </summary>
        internal static string LimitsOutOfRange
        {
            get { return ResourceManager.GetString("LimitsOutOfRange", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The 3D wavelength range, widened by half the bandwidth, must lie within 190..800 nm..
        /// </summary>
        internal static string MinMaxWavelengthOutOfRange
        {
            get { return ResourceManager.GetString("MinMaxWavelengthOutOfRange", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The wavelength, widened by half the bandwidth, must lie within 190..800 nm..
        /// </summary>
        internal static string WavelengthOutOfRange
        {
            get { return ResourceManager.GetString("WavelengthOutOfRange", resourceCulture); }
        }
    }
}
