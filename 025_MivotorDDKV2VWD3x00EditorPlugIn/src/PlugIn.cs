/*
 * Sets up the instrument method editor for the two listed drivers. It registers a device model
 * with a UV detector icon, sorts the symbol's channels into detector channels and auxiliary
 * channels, and adds a channels page and a time table page to both the wizard and one editor view.
 * When the detector selection changes while a method is being edited, the device component is
 * enabled or disabled to match.
 */
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VWD3x00.EditorPlugIn
{
    [DriverID(DriverID.VWD3000)]
    [DriverID(DriverID.ICS_VWD3000)]
    public class PlugIn : IInitEditorPlugIn
    {
        private BasicDetectorComponent m_DetectorComponent;

        public void Initialize(IEditorPlugIn plugIn)
        {
            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);

            m_DetectorComponent = new BasicDetectorComponent(deviceModel);
            // Subscribed before channels are registered; the handler reads m_DetectorComponent,
            // which is assigned on the line above.
            m_DetectorComponent.Detector.OnApplyDetectorSelection += OnApplyDetectorSelection;

            // Runs before the pages are built, so the detector's channel list is already filled
            // when ChannelsPage and DetectorTimeTablePage receive the detector.
            RegisterSystemComponents(plugIn);

            ChannelsPage channelsPage = new ChannelsPage(m_DetectorComponent.Detector);
            // The time table page takes the channels page's property names, so the channels page
            // must be created first.
            DetectorTimeTablePage timeTablePage =
                new DetectorTimeTablePage(m_DetectorComponent.Detector, channelsPage.PropertyNames);
            IPage channelWizardPage = deviceModel.CreatePage(channelsPage, Resource.PageCaptionChannels, plugIn.Symbol);
            IPage timeWizardPage = deviceModel.CreatePage(timeTablePage, Resource.PageCaptionTimeTable, plugIn.Symbol);

            // Both pages are given the same order value, and the wizard and the editor view share
            // the same page objects.
            deviceModel.WizardPages.Add(channelWizardPage, WizardPageOrder.UvDetectorChannels);
            deviceModel.WizardPages.Add(timeWizardPage, WizardPageOrder.UvDetectorChannels);

            IEditorDeviceView deviceView = deviceModel.EditorDeviceViews.Add(EditorViewOrder.UvDetectorChannels);
            deviceView.Pages.Add(channelWizardPage);
            deviceView.Pages.Add(timeWizardPage);
        }

        private void RegisterSystemComponents(IEditorPlugIn plugIn)
        {
            int count = 0;
            foreach (ISymbol child in plugIn.Symbol.ChildrenOfType(SymbolType.Channel))
            {
                // Channels below AuditLevel.Invisible are skipped entirely and join neither list.
                if (child.AuditLevel >= AuditLevel.Invisible)
                {
                    if (IsUvChannel(child))
                    {
                        // Only the first UV channel found starts activated; count includes only UV
                        // channels, so auxiliary channels that come earlier don't change which one
                        // that is.
                        m_DetectorComponent.Detector.Channels.Add(child).InitiallyActivated = count == 0;
                        count++;
                    }
                    else
                        m_DetectorComponent.AddAuxiliaryChannel(child);
                }
            }
        }

        private void OnApplyDetectorSelection(object sender, DetectorSelectionChangedArgs e)
        {
            // The selection is applied only in EditMode.EditMethod; in any other mode the event is
            // ignored.
            if (m_DetectorComponent.DeviceComponent.EditMethod.Mode == EditMode.EditMethod)
                m_DetectorComponent.DeviceComponent.SetEnabled(m_DetectorComponent.Detector.Selected, e.UpdateScript);
        }

        private static bool IsUvChannel(ISymbol symbol)
        {
            // A channel counts as UV when it is an IChannel and has a Wavelength child; every
            // other visible channel is added as auxiliary.
            return symbol is IChannel && symbol.Child(SymbolName.Wavelength) != null;
        }
    }
}
