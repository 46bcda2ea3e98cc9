using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Mivotor.DDK.V2.Wat2487.EditorPlugIn.Properties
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
                    resourceMan = new ResourceManager("Mivotor.DDK.V2.Wat2487.EditorPlugIn.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string ErrorDCRDualMode
        {
            get { return ResourceManager.GetString("ErrorDCRDualMode", resourceCulture); }
        }

        internal static string ErrorHammingFilterTime
        {
            get { return ResourceManager.GetString("ErrorHammingFilterTime", resourceCulture); }
        }

        internal static Icon Exclamation
        {
            get { return (Icon)ResourceManager.GetObject("Exclamation", resourceCulture); }
        }

        internal static string OperationModeDual
        {
            get { return ResourceManager.GetString("OperationModeDual", resourceCulture); }
        }

        internal static string OperationModeSingle
        {
            get { return ResourceManager.GetString("OperationModeSingle", resourceCulture); }
        }

        internal static string PageCaptionChannels
        {
            get { return ResourceManager.GetString("PageCaptionChannels", resourceCulture); }
        }

        internal static string PageCaptionTimeTable
        {
            get { return ResourceManager.GetString("PageCaptionTimeTable", resourceCulture); }
        }

        internal static string PropertyNameFilterTimeConstant
        {
            get { return ResourceManager.GetString("PropertyNameFilterTimeConstant", resourceCulture); }
        }

        internal static string PropertyNameFilterType
        {
            get { return ResourceManager.GetString("PropertyNameFilterType", resourceCulture); }
        }

        internal static string PropertyNameWavelength
        {
            get { return ResourceManager.GetString("PropertyNameWavelength", resourceCulture); }
        }

        internal static string RecommendedValue
        {
            get { return ResourceManager.GetString("RecommendedValue", resourceCulture); }
        }
    }
}
