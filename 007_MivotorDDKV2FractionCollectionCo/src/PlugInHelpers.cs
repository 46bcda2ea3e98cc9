using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Helper class for common plugin tasks
    /// </summary>
    public static class PlugInHelpers
    {
        /// <summary>
        /// Model number for 540-8
        /// </summary>
        public const string FCA_Multi = "FCA_Multi";

        /// <summary>
        /// Symbol name of "model number" property
        /// </summary>
        public const string ModelNo = "ModelNo";

        /// <summary>
        /// Get the symbol for the Fraction Collection sub-device.
        /// </summary>
        /// <param name="deviceSymbol">Fraction Collection device symbol</param>
        /// <returns>Fraction Collection sub-device symbol</returns>
        public static ISymbol FractionCollectionSubDevice(ISymbol deviceSymbol)
        {
            // search for real-time subdevice FCA_Multi for 540-8
            foreach (ISymbol subDevice in deviceSymbol.ChildrenOfType(SymbolType.Device))
            {
                // Child devices without a string ModelNo property are skipped.
                var realTimeChannelSub = subDevice.Child(ModelNo) as IStringProperty;
                // The comparison ignores case, and the first matching child device is returned.
                // Callers must handle the null returned when none matches.
                if (realTimeChannelSub != null
                    && string.Equals(realTimeChannelSub.Value, FCA_Multi, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return subDevice;
                }
            }
            // return null if not found
            return null;
        }

        /// <summary>
        /// Adds the 3 IM editor pages
        /// </summary>
        /// <param name="fractionCollectionDeviceSymbol">The fraction collection device symbol.</param>
        /// <param name="deviceModel">The device model.</param>
        /// <param name="editorDeviceView">The editor device view.</param>
        /// <param name="wizardPageOrder">The wizard page order.</param>
        /// <returns>The Fraction Collection context</returns>
        public static FractionCollectionContext AddFractionCollectionPages(ISymbol fractionCollectionDeviceSymbol, IDeviceModel deviceModel, IEditorDeviceView editorDeviceView, WizardPageOrder wizardPageOrder)
        {
            // One context instance is shared by all three pages.
            var fractionCollectionContext = new FractionCollectionContext(fractionCollectionDeviceSymbol);
            GeneralPage generalPage = new GeneralPage(fractionCollectionDeviceSymbol, fractionCollectionContext);
            var pageGeneral = deviceModel.CreatePage(generalPage, Properties.Resources.GeneralPageCaption, fractionCollectionDeviceSymbol);
            editorDeviceView.Pages.Add(pageGeneral);
            // Each page is added both to the editor view and to the wizard, all with the same
            // wizardPageOrder.
            deviceModel.WizardPages.Add(pageGeneral, wizardPageOrder);

            CollectingPage collectingPage = new CollectingPage(fractionCollectionDeviceSymbol, fractionCollectionContext);
            var pageCollecting = deviceModel.CreatePage(collectingPage, Properties.Resources.CollectingPageCaption, fractionCollectionDeviceSymbol);
            editorDeviceView.Pages.Add(pageCollecting);
            deviceModel.WizardPages.Add(pageCollecting, wizardPageOrder);

            PeakDetectionPage peakDetectionPage = new PeakDetectionPage(fractionCollectionDeviceSymbol, fractionCollectionContext);
            var peakDetectionPageSymbol = deviceModel.CreatePage(peakDetectionPage, Properties.Resources.PeakDetectionPageCaption, fractionCollectionDeviceSymbol);
            editorDeviceView.Pages.Add(peakDetectionPageSymbol);
            deviceModel.WizardPages.Add(peakDetectionPageSymbol, wizardPageOrder);

            // The shared context is returned to the caller, which can then use the same instance
            // the pages hold.
            return fractionCollectionContext;
        }
    }
}
