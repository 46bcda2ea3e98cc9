using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn.Properties
{
    /// <summary>The page captions, property names and validation messages (Properties/Resources.resx).</summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string PageCaptionChannels
        {
            get { return ResourceManager.GetString("PageCaptionChannels", resourceCulture); }
        }

        internal static string PageCaptionTimeTable
        {
            get { return ResourceManager.GetString("PageCaptionTimeTable", resourceCulture); }
        }

        internal static string PropertyNameDataCollectionRate
        {
            get { return ResourceManager.GetString("PropertyNameDataCollectionRate", resourceCulture); }
        }

        internal static string PropertyNameRange
        {
            get { return ResourceManager.GetString("PropertyNameRange", resourceCulture); }
        }

        internal static string PropertyNameWavelength
        {
            get { return ResourceManager.GetString("PropertyNameWavelength", resourceCulture); }
        }

        internal static string RecommendedValue
        {
            get { return ResourceManager.GetString("RecommendedValue", resourceCulture); }
        }

        internal static string SecondChannelWithDetectionModeNormal
        {
            get { return ResourceManager.GetString("SecondChannelWithDetectionModeNormal", resourceCulture); }
        }

        internal static string WvlAbove366
        {
            get { return ResourceManager.GetString("WvlAbove366", resourceCulture); }
        }

        internal static string WvlAbove366_Below700
        {
            get { return ResourceManager.GetString("WvlAbove366_Below700", resourceCulture); }
        }

        internal static string WvlBelow450
        {
            get { return ResourceManager.GetString("WvlBelow450", resourceCulture); }
        }
    }
}
