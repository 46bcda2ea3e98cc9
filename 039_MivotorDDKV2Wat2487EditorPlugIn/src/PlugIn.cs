using System.Linq;
using System.Collections.Generic;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.DDK.V2.Wat2487.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.Wat2487.EditorPlugIn
{
    ///<summary>
    /// Class that manages the detectors device view and adds a new device model in Editor's InitializeEditorPlugIn. This is called by the Driver's DDK.
    ///</summary>
    [DriverID("DET2487")]
    public class PlugIn : IInitEditorPlugIn
    {
        private BasicDetectorComponent m_DetectorComponent;
      
        ///<summary>
        /// Registers the UV detector on Editor.
        ///</summary>
        ///<param name="plugIn">The instance of device model register to the editor. Provides utility to access to the IEditorPlugin interface methods and properties.</param>
        public void Initialize(IEditorPlugIn plugIn)
        {
            var detectorDevice = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);
            // The component must exist before RegisterSystemComponents, which adds the detection
            // channels to its Detector.
            m_DetectorComponent = new BasicDetectorComponent(detectorDevice, true);

            // Channels are registered here, before either page is built from
            // m_DetectorComponent.Detector.
            RegisterSystemComponents(plugIn);

            var devView = detectorDevice.EditorDeviceViews.Add((EditorViewOrder)EditorViewOrder.Detector);

            // Channel element
            var channelPageUI = new ChannelPage(m_DetectorComponent.Detector);
            var channelPage = detectorDevice.CreatePage(channelPageUI, Resources.PageCaptionChannels, plugIn.Symbol);
            ((IPageHelpSupport)channelPage).TopicId = (HelpTopicId)16500100;
            // Each page is added both to the wizard and to the device view, under the detector
            // order.
            detectorDevice.WizardPages.Add(channelPage, (WizardPageOrder)EditorViewOrder.Detector);
            devView.Pages.Add(channelPage);

            // Time table element
            var con = new List<ChannelGridColumnInfo>();
            con.Add(new ChannelGridColumnInfo(SymbolName.Wavelength, Resources.PropertyNameWavelength, true));

            var timeTablePageUI = new TimeTablePage(m_DetectorComponent.Detector, con);
            // This overload clears any earlier caps and sets 6 entries from zero active channels
            // upward.
            timeTablePageUI.SetMaxNumberOfEntries(6);
            // The 4-entry cap applies once at least 2 channels are active. It must come after the
            // one-argument call, which would otherwise clear it.
            timeTablePageUI.SetMaxNumberOfEntries(4, 2);
            var timeTablePage  = detectorDevice.CreatePage(timeTablePageUI, Resources.PageCaptionTimeTable, plugIn.Symbol);
            ((IPageHelpSupport)timeTablePage).TopicId = (HelpTopicId)12100100;
            detectorDevice.WizardPages.Add(timeTablePage, (WizardPageOrder)EditorViewOrder.Detector);
            devView.Pages.Add(timeTablePage);
        }

        ///<summary>
        /// Registers the system components of this device.
        ///</summary>
        private void RegisterSystemComponents(IEditorPlugIn plugIn)
        {
            bool firstChannel = true;
            // Only system children with an audit level of at least MethodInfo are registered.
            // Those with a Wavelength child become detector channels, and the rest go to data
            // acquisition.
            foreach (var symbol in plugIn.Symbol.ChildrenOfType(SymbolType.System).Where(symbol => symbol.AuditLevel >= AuditLevel.MethodInfo))
            {
                if (IsDetectionChannel(symbol))
                {
                    // Only the first detection channel found starts activated.
                    m_DetectorComponent.Detector.Channels.Add(symbol).InitiallyActivated = firstChannel;
                    firstChannel = false;
                }
                else
                {
                    plugIn.System.DataAcquisition.Channels.Add(symbol);
                }
            }
        }

        ///<summary>
        /// Checks whether a symbol is a detection channel or not. If it is a detection channel, it will have a Wavelength child.
        ///</summary>
        ///<param name="symbol">The symbol to check.</param>
        ///<returns>True if the symbol is a detection channel, and false if not.</returns>
        private static bool IsDetectionChannel(ISymbol symbol)
        {
            return symbol.Child(SymbolName.Wavelength) != null;
        }
    }
}
