/*
 * Registers the device as a detector in the editor and adds each of its Channel-type child symbols
 * as a channel of that detector. It then creates a device model and gives it one options page. The
 * same page object is placed in the device's editor view and in the wizard. The three DriverID
 * attributes send several driver identifiers to this one initializer.
 */
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.QD4000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.QD4000.EditorPlugIn
{
    [DriverID("ICS-4000-QD")]
    [DriverID("Integrion-QD")]
    [DriverID("ICS_Ser_QD")]
    public class PlugIn : IInitEditorPlugIn
    {
        public void Initialize(IEditorPlugIn plugIn)
        {
            // register this plugin as detector
            IDetector detector = plugIn.System.DataAcquisition.Detectors.Add(plugIn.Symbol, true);
            foreach (ISymbol symbol in plugIn.Symbol.ChildrenOfType(SymbolType.Channel))
            {
                detector.Channels.Add(symbol);
            }

            IDeviceModel detectorDeviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, Resources.ion_detector);

            // The model's original name must be copied into DeviceType before DeviceName is
            // overwritten on the next line; swapping the two lines would lose it.
            detectorDeviceModel.DeviceType = detectorDeviceModel.DeviceName;
            detectorDeviceModel.DeviceName = Resources.Charge_Detector;

            // The page gets the detector so that it can follow later changes to whether the
            // detector is selected.
            QDOptionsPage detectorDeviceModelPage = new QDOptionsPage(detector);

            // add the page to "device properties" with the corresponding icon
            string pageTitle = plugIn.Symbol.Name + " " + Resources.Options;
            IPage optionsPage = detectorDeviceModel.CreatePage(detectorDeviceModelPage, pageTitle, plugIn.Symbol);
            detectorDeviceModel.EditorDeviceViews.Add(EditorViewOrder.Detector).Pages.Add(optionsPage);
            detectorDeviceModel.WizardPages.Add(optionsPage, WizardPageOrder.DetectorPropertiesView);
        }
    }
}
