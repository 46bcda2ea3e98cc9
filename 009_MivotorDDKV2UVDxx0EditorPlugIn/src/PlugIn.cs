using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.UVDxx0.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.UVDxx0.EditorPlugIn
{
  /// <summary>
  /// The editor plug-in of the UVD detectors: registers the detector with its channels (those with a
  /// Wavelength, and the 3DFIELD channel) and shows one page, the channels page, in the wizard and in
  /// the detector's view.
  /// </summary>
  [DriverID("UVDxx0")]
  public class PlugIn : IInitEditorPlugIn
  {
    private const string Channel3DField = "3DFIELD";
    private const string Wavelength = "Wavelength";

    public void Initialize(IEditorPlugIn plugIn)
    {
      IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);
      var detectorComponent = new BasicDetectorComponent(deviceModel);
      IChannelDescription channel3DField = null;
      int count = 0;
      foreach (ISymbol child in plugIn.Symbol.ChildrenOfType(SymbolType.Channel))
      {
        if (child.AuditLevel < AuditLevel.Invisible)
        {
          continue;
        }
        if (child.Name == Channel3DField)
        {
          channel3DField = detectorComponent.Detector.Channels.Add(child);
        }
        else if (child.Child(Wavelength) != null)
        {
          // The first UV channel is acquired by a new method.
          detectorComponent.Detector.Channels.Add(child).InitiallyActivated = count++ == 0;
        }
        else
        {
          detectorComponent.AddAuxiliaryChannel(child);
        }
      }

      var propertiesToEdit = new List<ChannelGridColumnInfo> { new ChannelGridColumnInfo(Wavelength, Resources.PropertyDisplayNameWavelength, true) };
      var channelsPage = new ChannelsPage(detectorComponent.Detector, channel3DField, propertiesToEdit);
      IPage page = deviceModel.CreatePage(channelsPage, Resources.PageCaptionChannels, plugIn.Symbol);
      deviceModel.WizardPages.Add(page, WizardPageOrder.UvDetectorChannels);
      deviceModel.EditorDeviceViews.Add(EditorViewOrder.UvDetectorChannels).Pages.Add(page);
    }
  }
}
