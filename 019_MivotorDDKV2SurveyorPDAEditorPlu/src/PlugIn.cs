using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.SurveyorPDA.EditorPlugIn
{
    /// <summary>
    /// Registers the Surveyor PDA detector with its channels, the 3D channel last because the
    /// channels page takes the last grid row as the 3D channel, and adds the channels page to the
    /// wizard and the device view.
    /// </summary>
    [DriverID("Mivotor.SurveyorPDA")]
    public class PlugIn : IInitEditorPlugIn
    {
        private const string PageCaptionChannels = "Channels";

        public void Initialize(IEditorPlugIn plugIn)
        {
            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);
            var detectorComponent = new BasicDetectorComponent(deviceModel);

            // A 2D channel has a Wavelength; the 3D channel has the wavelength limits instead.
            var channels = plugIn.Symbol.ChildrenOfType(SymbolType.Channel).Where(c => c.AuditLevel >= AuditLevel.Invisible).ToList();
            var channels2D = channels.Where(c => c.Child("Wavelength") != null).ToList();
            IChannel channel3D = channels.OfType<IChannel>().FirstOrDefault(c => c.Child("MinWavelength") != null);
            foreach (ISymbol channel in channels2D)
                detectorComponent.Detector.Channels.Add(channel).InitiallyActivated = channel == channels2D[0];
            detectorComponent.Detector.Channels.Add(channel3D);

            var page = new DetectorChannelsPage(detectorComponent.Detector, channel3D, new List<string> { "Wavelength", "Bandwidth" });
            IPage channelsPage = deviceModel.CreatePage(page, PageCaptionChannels, plugIn.Symbol);
            deviceModel.WizardPages.Add(channelsPage, WizardPageOrder.UvDetectorChannels);
            deviceModel.EditorDeviceViews.Add(EditorViewOrder.UvDetectorChannels).Pages.Add(channelsPage);
        }
    }
}
