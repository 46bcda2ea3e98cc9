using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;


using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.Help;
using Mivotor.DDK.V2.Brimerel.GenericMSDriver.EditorPlugIn.Properties;


namespace Mivotor.DDK.V2.Brimerel.GenericMSDriver.EditorPlugIn
{
    [DriverID(DriverId.BrimerelMsDriver)]
    public class PlugIn : IInitEditorPlugIn, ISupportPlugInInfo
    {
        //names of symbol children are DECODED
        const string ModelNo = "ModelNo";
        /// <summary>
        /// Inside PlugIn this constant hides the System namespace; write global::System to reach
        /// framework types here.
        /// </summary>
        const string System = "System";
        const string ComputerName = "ComputerName";

        #region IPlugIn Members

        public void Initialize(IEditorPlugIn plugIn)
        {
            //Create the device model for the editor
            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.MsDetector);

            //Make sure the dectector device is assignable as a autoinjector device
            plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(plugIn.Symbol);

            // Stays empty when ModelNo is missing or not a string property.
            string modelNo = string.Empty;
            IStringProperty modelProp = plugIn.Symbol.Child(ModelNo) as IStringProperty;
            if (modelProp != null)
            {
                modelNo = modelProp.Value;
                Trace.WriteLine(ModelNo + modelNo);
            }
            else
            {
                Trace.WriteLine("ModelNo not found");
            }

            //When install device manually, the computer that the driver has installed 
            //may be different from the computer client is running on. Need to recognize this case and 
            //display a warning message
            IStringProperty computerNameProp = plugIn.Symbol.Parent.Child(System).Child(ComputerName) as IStringProperty;
            // Comparison is case-sensitive: "PC01" and "pc01" count as different computers. A
            // missing property also sets the flag.
            bool noDriverInstalled = computerNameProp == null || (computerNameProp.Value != Environment.MachineName);

            //Page that is the editor UI for MS settings
            //Create userControl with information of current symbol
            //which can be decide to display different UI according
            //to the model

            XmlNode additionalInfo;
            XmlDocument document = new XmlDocument();
            // Malformed XML throws here, after the device model and injector entry were already
            // added.
            document.InnerXml = plugIn.Symbol.GetAdditionalInformation();
            // Expects the root element first; a leading declaration would become FirstChild
            // instead.
            additionalInfo = document.FirstChild;

            Dictionary<string, string> additionalInfoCol = new Dictionary<string, string>();
            foreach (XmlNode node in additionalInfo.ChildNodes)
            {
                // Child names arrive XML-encoded; for example _x005C_Description decodes to
                // \Description, the key looked up below.
                string key = XmlConvert.DecodeName(node.Name);
                string nodeValue = XmlConvert.DecodeName(node.InnerText);
                if (key != null)
                {
                    // Indexer rather than Add, so a repeated name keeps its last value instead of
                    // throwing.
                    additionalInfoCol[key] = nodeValue;
                }
            }
            if (additionalInfoCol.ContainsKey(@"\Description"))
            {
                deviceModel.DeviceType = additionalInfoCol[@"\Description"];
            }
            MsDevicePage userControl = new MsDevicePage(
                plugIn.Symbol.Name, plugIn.DriverID, modelNo, additionalInfoCol, noDriverInstalled);
            var page =
                deviceModel.CreatePage(userControl, Resources.PageCaptionMSSettings, plugIn.Symbol);
           (page as IPageHelpSupport).TopicId = HelpTopicId.MsSettings;

            // One page instance is shared by wizard and editor view.
            deviceModel.WizardPages.Add(page, WizardPageOrder.ChromatographyConfiguration);
            deviceModel.EditorDeviceViews.Add(EditorViewOrder.ChromatographyConfiguration).Pages.Add(page);
        }

        #endregion

        #region IInitPlugIn Members

        public void InitializePlugInInfo(Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions.IEditorPlugInInfo editorPlugInInfo)
        {
        }
        #endregion
    }
}
