/*
 * Sets up the method editor for the UV2000 and UVVSVY drivers. It adds a UV detector device model,
 * registers the plug-in's system symbols, then builds a channel page and a time table page and
 * adds each to both the wizard and a single device view. A system symbol with a Wavelength child
 * becomes a detector channel; any other becomes a data acquisition channel. The detector component
 * is kept in a field because RegisterSystemComponents adds channels to it before the pages are
 * built.
 */
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.Help;
using Mivotor.DDK.V2.Wat2487.EditorPlugIn;

namespace Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn {
    [DriverID("UV2000")]
    [DriverID("UVVSVY")]
    public class PlugIn : IInitEditorPlugIn {

        BasicDetectorComponent m_DetectorComponent;

        public void Initialize(IEditorPlugIn plugIn) {

            // Create a device and add to the PlugIn
            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);

            // Create the detector component
            m_DetectorComponent = new BasicDetectorComponent(deviceModel, true);

            // Register channels
            RegisterSystemComponents(plugIn);

            // Create a device view container for all the View Pages
            IEditorDeviceView view = deviceModel.EditorDeviceViews.Add(EditorViewOrder.UvDetectorChannels);

            // Create Channel Page and Timetable page
            ChannelPage uv2000ChannelPage = new ChannelPage(m_DetectorComponent.Detector, plugIn.DriverID);
            // The help topic depends on the driver: UV2000 gets its own channel topic, and every
            // other ID gets the UVVSVY one.
            IPage channelPage = deviceModel.CreatePage(uv2000ChannelPage, Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn.Properties.Resources.PageCaptionChannels, plugIn.Symbol);
            IPageHelpSupport pageSupport = channelPage as IPageHelpSupport;
            if (plugIn.DriverID == "UV2000")
                pageSupport.TopicId = HelpTopicId.UVConfigurationChannels;
            else
                pageSupport.TopicId = HelpTopicId.UVVSVYConfigurationChannels;
            
            // The same page object goes to both the wizard and the device view.
            deviceModel.WizardPages.Add(channelPage, WizardPageOrder.UvDetectorChannels);
            view.Pages.Add(channelPage);

            // The time table grid shows only Wavelength, unlike the three columns on the channel
            // page.
            IList<ChannelGridColumnInfo> propertiesToEdit = new List<ChannelGridColumnInfo>();
            propertiesToEdit.Add(new ChannelGridColumnInfo("Wavelength", Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn.Properties.Resources.PropertyNameWavelength, true));
            TimeTablePage uv2000TimeTablePage = new TimeTablePage(m_DetectorComponent.Detector, propertiesToEdit);
            IPage timeTablePage = deviceModel.CreatePage(uv2000TimeTablePage, Mivotor.DDK.V2.Brimerel.UV2000.EditorPlugIn.Properties.Resources.PageCaptionTimeTable, plugIn.Symbol);
            pageSupport = timeTablePage as IPageHelpSupport;
            // The time table help topic is the same for both drivers.
            pageSupport.TopicId = HelpTopicId.UVConfigurationTimetable;

            // Added with the same wizard order value as the channel page, after it.
            deviceModel.WizardPages.Add(timeTablePage, WizardPageOrder.UvDetectorChannels);
            view.Pages.Add(timeTablePage);
        }

        void RegisterSystemComponents(IEditorPlugIn plugIn) {
            bool initActive = true;

            // Only System children with an audit level of at least MethodInfo are registered, and
            // their enumeration order decides which detection channel starts active.
            foreach (ISymbol symbol in plugIn.Symbol.ChildrenOfType(SymbolType.System).Where(symbol => symbol.AuditLevel >= AuditLevel.MethodInfo)) {
                if (IsDetectionChannel(symbol)) {
                    m_DetectorComponent.Detector.Channels.Add(symbol).InitiallyActivated = initActive;
                    initActive = false; //Only channel 1 should be activated
                }
                else {
                    plugIn.System.DataAcquisition.Channels.Add(symbol);
                }
            }
        }

        /// <summary>
        /// A Wavelength child is the only test for a detection channel.
        /// </summary>
        static bool IsDetectionChannel(ISymbol symbol) {
            return symbol.Child("Wavelength") != null;
        }
    }
}
