using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Mivotor.DDK.V2.UVDxx0.EditorPlugIn.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Mivotor.DDK.V2.UVDxx0.EditorPlugIn.Properties.Resources", typeof(Resources).Assembly);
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

        internal static Bitmap Help_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Help_16x16", resourceCulture); }
        }

        internal static string InvalidValue
        {
            get { return ResourceManager.GetString("InvalidValue", resourceCulture); }
        }

        internal static string InvalidWavelengthLimits
        {
            get { return ResourceManager.GetString("InvalidWavelengthLimits", resourceCulture); }
        }

        internal static string InvalidWavelengthRange
        {
            get { return ResourceManager.GetString("InvalidWavelengthRange", resourceCulture); }
        }

        internal static string PageCaptionChannels
        {
            get { return ResourceManager.GetString("PageCaptionChannels", resourceCulture); }
        }

        internal static string PeakWidthRange
        {
            get { return ResourceManager.GetString("PeakWidthRange", resourceCulture); }
        }

        internal static string PropertyDisplayNameWavelength
        {
            get { return ResourceManager.GetString("PropertyDisplayNameWavelength", resourceCulture); }
        }

        internal static string RecommendedValue
        {
            get { return ResourceManager.GetString("RecommendedValue", resourceCulture); }
        }

        internal static string ValueOutOfRange
        {
            get { return ResourceManager.GetString("ValueOutOfRange", resourceCulture); }
        }
    }
}
