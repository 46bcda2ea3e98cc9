/*
 * Registers the device with the instrument method editor when the plug-in is initialized. It adds
 * a device model with the MS detector icon, marks the symbol as ready for injection, and reads the
 * symbol's model-number and temp-directory child properties. It decides whether the instrument
 * system runs on another computer and copies a Description entry from the symbol's
 * additional-information XML into the device type. It then builds one VIDevicePage and adds the
 * same page both as a wizard page and to an editor device view.
 */
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.Common;
using Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn.Properties;
using Mivotor.HelpManager;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn
{
    /// <summary>
    /// This binds the plug-in to the driver id "Brimerel.LegacyMSDriver".
    /// </summary>
    [DriverID(DriverId.BrimerelMsDriver)]
    public class PlugIn : IInitEditorPlugIn, ISupportPlugInInfo
    {
        const string ModelNo = "ModelNo";
        /// <summary>
        /// Because this constant is named System, the class must write global::System to reach the
        /// System namespace, as the Trace calls below do.
        /// </summary>
        const string System = "System";
        const string ComputerName = "ComputerName";
        const string TempDirectory = "TempDirectory";

        public void Initialize(IEditorPlugIn plugIn)
        {
            // retrieve informations about the device from our plugInType information

            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.MsDetector);

            plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(plugIn.Symbol);

            // If the property is missing, the model number stays an empty string and only a trace
            // line records it; the page is still created with that value.
            string modelNo = string.Empty;
            var modelNoProperty = plugIn.Symbol.Child(ModelNo) as IStringProperty;
            if (modelNoProperty != null)
            {
                modelNo = modelNoProperty.Value;
                global::System.Diagnostics.Trace.WriteLine(ModelNo + modelNo);
            }
            else
            {
                global::System.Diagnostics.Trace.WriteLine("ModelNo not found");
            }

            // The temp directory follows the same pattern: if it is missing, the value stays
            // empty, and VIDevicePage later finds that no such directory exists and refuses to
            // open the editor.
            string tempDir = string.Empty;
            var tempDirProperty = plugIn.Symbol.Child(TempDirectory) as IStringProperty;
            if (tempDirProperty != null)
            {
                tempDir = tempDirProperty.Value;
                global::System.Diagnostics.Trace.WriteLine(TempDirectory + tempDir);
            }
            else
            {
                global::System.Diagnostics.Trace.WriteLine("TempDirectory not found");
            }

            var computerNameProperty = plugIn.Symbol.Parent.Child(System).Child(ComputerName) as IStringProperty;
            // The system counts as remote unless the parent's System/ComputerName property exists
            // and equals this machine's name. For example, a missing property gives true, "PC1" on
            // machine "PC1" gives false, and "PC2" on "PC1" gives true.
            var isToRemoteSystem = computerNameProperty == null ? true : (computerNameProperty.Value == Environment.MachineName ? false : true);

            string additionalInfo = plugIn.Symbol.GetAdditionalInformation();
            XmlDocument doc = new XmlDocument();
            // Setting InnerXml parses the text, so malformed additional information throws an
            // XmlException out of Initialize before any page is created.
            doc.InnerXml = additionalInfo;

            var nodes = doc.FirstChild;
            Dictionary<string, string> xmlNodeValues = new Dictionary<string, string>();
            // Each child of the first node becomes one dictionary entry keyed by its decoded
            // element name, and a repeated name keeps the last value.
            foreach (XmlNode node in nodes.ChildNodes)
            {
                string decodedName = XmlConvert.DecodeName(node.Name);
                string decodedInnerText = XmlConvert.DecodeName(node.InnerText);
                if (decodedName != null)
                {
                    xmlNodeValues[decodedName] = decodedInnerText;
                }
            }

            // The lookup key includes the leading backslash, so an entry named plain "Description"
            // is not used.
            if (xmlNodeValues.ContainsKey(@"\Description"))
            {
                deviceModel.DeviceType = xmlNodeValues[@"\Description"];
            }

            VIDevicePage devicePage = new VIDevicePage(plugIn.Symbol.Name, plugIn.DriverID, modelNo, tempDir, isToRemoteSystem);
            var page = deviceModel.CreatePage(devicePage, Properties.Resources.PageCaptionMSSettings, plugIn.Symbol);

            // Set the help topic ID for the displayed controller
            (page as IPageHelpSupport).TopicId = GeneralHelp.IC_LEGACY_MS_DRIVER;

            // set the pages
            deviceModel.WizardPages.Add(page, WizardPageOrder.MsDetectorPage);
            deviceModel.EditorDeviceViews.Add(EditorViewOrder.MsDetectorPage).Pages.Add(page);

            //  Not supporting adding devices at runtime

        }

        /// <summary>
        /// No plug-in information is supplied; the method is left empty.
        /// </summary>
        public void InitializePlugInInfo(IEditorPlugInInfo editorPlugInInfo)
        {

        }
    }
}
