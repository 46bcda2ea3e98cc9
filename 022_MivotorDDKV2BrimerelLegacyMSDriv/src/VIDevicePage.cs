/*
 * Hosts an external COM method editor inside an instrument method editor page and keeps its
 * content in a plug-in data block. Initialize looks up the block keyed by driver id, symbol name
 * and "method." plus the model number, and then subscribes to page enter, leave and validation. On
 * enter, CreateMethodEditor checks a per-model named mutex, a local system and an existing temp
 * directory. It then creates the COM object from a ProgID found in the registry, embeds its
 * window, and AssignMethod loads the block into it. A one-second timer copies the editor's
 * modified state to the method; validation runs SaveMethod, which encodes the content back into
 * the block. Leaving the page releases the mutex and the COM object and deletes the temp file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn.Properties;
using Microsoft.Win32;
using System.Text;
using System.Diagnostics; 

namespace Mivotor.DDK.V2.Brimerel.LegacyMSDriver.EditorPlugIn
{
    public class VIDevicePage : System.Windows.Forms.UserControl, IInitPage
    {
        #region constants
        /// <summary>
        /// Opened under HKLM with the model number appended; the key's UI value holds the ProgID of
        /// the editor to create.
        /// </summary>
        public static readonly string REG_KEY_INSTALLED_DEVICES = @"Software\Daltelix\XCalibur\Devices\";
        public static readonly string REG_KEY_UI = "UI";
        #endregion
        #region private variables
        private readonly string m_symbolName;
        private readonly string m_driverId;
        /// <summary>
        /// Set while PreProcessMessage is running, so a nested call can detect that it is
        /// re-entrant.
        /// </summary>
        private bool m_compPreTranslateEntered;
        private readonly string m_modelNo;
        private Type m_virtualControllerType;
        /// <summary>
        /// m_editor points to this same COM object viewed as IComponentInterface2, and
        /// m_editorHandle is the child window that CreateVisual returned.
        /// </summary>
        private object m_virtualController;
        private IComponentInterface2 m_editor;
        private IntPtr m_editorHandle;
        /// <summary>
        /// Looked up once in Initialize; it is null when the method holds no block for
        /// m_methodBlockID.
        /// </summary>
        private IPlugInDataBlock m_pluginDataBlock;
        private readonly PlugInDataBlockId m_methodBlockID;
        private IPage m_page;
        private IEditMethod m_editMethod;
        private readonly string m_tempDir;
        private readonly bool m_isRemote = true;
        /// <summary>
        /// Stays null until AssignMethod loads stored content; File.Exists returns false for null,
        /// so the deletions on leave and reassign are skipped before then.
        /// </summary>
        private string m_tempMethodPath;
        /// <summary>
        /// Holds ownership of the named mutex for as long as this page keeps the editor slot for
        /// its model; DisposeVIMethodEditor closes it.
        /// </summary>
        private Mutex m_AllowOnlyOneInstancePerMSTypeMutex;
        private const string MethodTypeId = "method";
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button buttonCreateMethodEditor;
        #endregion

        public VIDevicePage(string symbolName, string driverId, string modelNo, string tempDir, bool isRemote)
        {
            InitializeComponent();

            m_symbolName = symbolName;
            m_driverId = driverId;
            m_modelNo = modelNo;
            m_tempDir = tempDir;
            m_isRemote = isRemote;
            // For a model number "ABC", the data type id is "method.ABC", so each model keeps its
            // content in its own block under the same driver and symbol.
            m_methodBlockID = new PlugInDataBlockId(driverId, m_symbolName, "method." + modelNo);
        }

        public void Initialize(Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.IPage page, IEditMethod editMethod)
        {
            m_page = page;
            m_editMethod = editMethod;

            // The result is kept for AssignMethod; the page-enter handler uses null to tell
            // whether this device has a stored method.
            m_pluginDataBlock = m_editMethod.PlugInDataBlocks.FindData(m_methodBlockID);

            page.Component.PageEnterEvent += Component_PageEnterEvent;
            page.Component.PageLeaveEvent += Component_PageLeaveEvent;
            page.Component.PageValidationEvent += EditorPageValidationEvent;
        }

        #region Component events
        /// <summary>
        /// Opens the editor at once when a block exists or the method is in operation mode.
        /// Otherwise it looks for blocks of the same driver and symbol but another model type, and
        /// asks the user before discarding them.
        /// </summary>
        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            if (m_pluginDataBlock != null || m_editMethod.Mode == EditMode.Operation)
            {
                // we always activate the device editor in operation mode
                // as we can't remove the old plugin even if the device is removed from the instrument system
                // this automatically removes the plugin after the next saving
                CreateMethodEditor();
            }
            else
            {
                // we don't have any method for this device so check if we have another method for this PlugInType
                // as this cannot be used if we have another plugin for the PlugInType we ask the user here
                // and remove the data blocks
                var enu = m_editMethod.PlugInDataBlocks.GetEnumerator();
                // cont turns false only when the user cancels a warning; that stops the loop and
                // leaves every block in place.
                bool cont = true;
                bool correctMethodVersionIsLoaded = false;
                List<PlugInDataBlockId> wrongDataBlockIds = new List<PlugInDataBlockId>();
                while (enu.MoveNext())
                {
                    if ((enu.Current.PlugInDataBlockId.DriverId == m_methodBlockID.DriverId) &&
                        (enu.Current.PlugInDataBlockId.SymbolName == m_methodBlockID.SymbolName))
                    {
                        // We found the same driver

                        if (enu.Current.PlugInDataBlockId.DataTypeId == m_methodBlockID.DataTypeId)
                        {
                            // We found the exact same type

                            correctMethodVersionIsLoaded = true;
                        }
                        else
                        {
                            // We found the same driver but another type

                            string instanceType = enu.Current.PlugInDataBlockId.DataTypeId.Replace("method.", "");

                            if (MessageBox.Show(string.Format(Properties.Resources.warnDifferentMethodContent, instanceType), Properties.Resources.LongMethodDisplayName, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                            {
                                buttonCreateMethodEditor.Visible = false;
                                cont = false;

                                break;
                            }

                            // Blocks that were confirmed for removal are only collected here, so
                            // the collection is not changed while it is being enumerated.
                            wrongDataBlockIds.Add(enu.Current.PlugInDataBlockId);
                        }
                    }
                }

                if (cont)
                {
                    foreach (var id in wrongDataBlockIds)
                    {
                        m_editMethod.PlugInDataBlocks.RemoveData(id);
                    }

                    // Without an exact match, no editor is created here, and the button's click
                    // handler is the remaining way to open one.
                    if (correctMethodVersionIsLoaded)
                    {
                        CreateMethodEditor();
                    }
                }
            }
        }

        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            // The editor is released before its temp file is deleted; deletion errors are ignored,
            // so a locked file is simply left behind.
            DisposeVIMethodEditor();

            // Delete tempfile
            if (File.Exists(m_tempMethodPath))
            {
                try
                {
                    File.Delete(m_tempMethodPath);
                }
                catch (Exception) { }
            }

        }

        #region validation event

        private void EditorPageValidationEvent(object sender, PageValidationArgs e)
        {
            // workaround for keeping keyboard focus - grab it for ourselves before the page is closed
            Focus();

            // The method's Modified flag is set by the timer from the editor's own flag, so the
            // content is encoded only after a change has been seen.
            if (m_editMethod.Modified)
            {
                SaveMethod();
            }
        }
        #endregion
        #endregion

        #region OnTick is used to record method modifications
        /// <summary>
        /// Runs every 1000 ms while the editor is open. It calls SetModified only on the
        /// transition, when the method is not yet marked but the editor reports changes.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                if (m_editMethod != null && !m_editMethod.Modified && m_editor != null && m_editor.IsModified())
                {
                    System.Diagnostics.Trace.WriteLine("Method is modified.");
                    m_editMethod.SetModified();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the COM call are shown in a message box instead of escaping the
                // timer callback.
                MessageBox.Show(string.Format(Properties.Resources.errExceptionOccurred, ex.Message, ex.StackTrace));
            }
        }

        #endregion


        #region private functions
        /// <summary>
        /// Sets up the embedded editor, or reports why it cannot. bSuccess decides the button state
        /// at the end. Exceptions from the registry or COM steps are not caught here, so they leave
        /// the method before the button is updated.
        /// </summary>
        private void CreateMethodEditor()
        {
            bool bSuccess = false;

            // We must not create more than one instance of the same driver 
            // because this can cause the loss of the method changes on to the device after final reinitializing of the device 
            // So we have to ensure that only one instance of the same driver is active on the same client
            bool createNew;
            // Named mutexes are shared across processes, so a second page for model "ABC" (mutex
            // "LegacyMSDriverEditor.ABC") gets createNew false while the first page still holds
            // it.
            m_AllowOnlyOneInstancePerMSTypeMutex = new Mutex(true, "LegacyMSDriverEditor." + m_modelNo, out createNew);
            if (!createNew)
            {
                // A plugin for this device is already been opened by another user
                m_AllowOnlyOneInstancePerMSTypeMutex.Close();
                // The field is cleared so that DisposeVIMethodEditor does not close the same
                // handle a second time.
                m_AllowOnlyOneInstancePerMSTypeMutex = null;
                MessageBox.Show(string.Format(Properties.Resources.errOnlyOneInstanceAllowed, m_modelNo), Properties.Resources.LongMethodDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (m_isRemote)
            {
                // we can't create the device editor when we have connected to a remote instrument system
                MessageBox.Show(string.Format(Properties.Resources.errCanOnlyBeOpenedOnInstrumentPC, m_modelNo), Properties.Resources.LongMethodDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (!Directory.Exists(m_tempDir))
            {
                // We don't have a valid tempdir 
                MessageBox.Show(string.Format(Properties.Resources.errTempDirDoesntExist, m_tempDir), Properties.Resources.LongMethodDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                string regKeyDevice = string.Empty;
                using (RegistryKey regKeyDevices = Registry.LocalMachine.OpenSubKey(REG_KEY_INSTALLED_DEVICES + m_modelNo))
                {
                    // Concatenating with string.Empty turns a missing UI value into an empty
                    // string rather than null.
                    regKeyDevice = string.Empty + regKeyDevices.GetValue(REG_KEY_UI)?.ToString();
                    // With throwOnError true, a ProgID that is not registered raises an exception
                    // here instead of returning null.
                    m_virtualControllerType = Type.GetTypeFromProgID(regKeyDevice, true);
                    m_virtualController = Activator.CreateInstance(m_virtualControllerType);
                    m_editor = m_virtualController as IComponentInterface2;
                    // The editor's window is created as a child of this control, and its handle is
                    // kept for sizing and help messages.
                    m_editorHandle = m_editor.CreateVisual(Handle);
                    // The content is loaded before the window is shown and before the timer
                    // starts, so loading itself is not polled as a user change.
                    AssignMethod();
                    // Places the editor window at 0,0 so it fills the whole client area of this
                    // control.
                    User32NativeMethods.SetWindowPos(m_editorHandle, IntPtr.Zero, 0, 0, Width, Height, (uint)User32NativeMethods.SWP.SHOWWINDOW);
                    timer1.Enabled = true;
                    bSuccess = true;
                }
            }

            // The button caption changes only outside operation mode; in both modes the button is
            // visible exactly when creation failed.
            if (!bSuccess && m_editMethod.Mode != EditMode.Operation)
                buttonCreateMethodEditor.Text = Properties.Resources.btnCaptionOpenMethod;

            // we show the device editor if the loading was successfull or if we are in operation mode
            // in offline mode we show the "Open Method" button
            buttonCreateMethodEditor.Visible = !bSuccess;
        }

        /// <summary>
        /// Unpacks the stored block by gunzipping it, reading the bytes as UTF-8 XML, and
        /// base64-decoding each child of Method/Content into a dictionary keyed by element name. It
        /// passes that dictionary to DeviceStorage with a fresh temp path. When no content is
        /// stored, the editor starts a new method instead.
        /// </summary>
        private void AssignMethod()
        {
            if (m_editor != null)
            {
                // Extract GZIP content to meth
                string methodXml = string.Empty;
                if (m_pluginDataBlock != null)
                {
                    using (Stream inputStream = new MemoryStream(m_pluginDataBlock.BinaryData))
                    using (var decompressedStream = new MemoryStream())
                    using (var zipStream = new System.IO.Compression.GZipStream(inputStream, System.IO.Compression.CompressionMode.Decompress))
                    {
                        byte[] buffer = new byte[4096];
                        int numRead;
                        // The stream is read in 4096-byte chunks until Read returns 0, which marks
                        // the end of the decompressed data.
                        while ((numRead = zipStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            decompressedStream.Write(buffer, 0, numRead);
                        }
                        methodXml = System.Text.Encoding.UTF8.GetString(decompressedStream.ToArray());
                    }
                }

                Dictionary<string, byte[]> fileContens = new Dictionary<string, byte[]>();
                if (!string.IsNullOrEmpty(methodXml))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(methodXml);

                    foreach (XmlNode node in doc.SelectSingleNode("Method/Content"))
                    {
                        // Elements with empty text are skipped, and a repeated element name keeps
                        // the last decoded value.
                        if (!string.IsNullOrEmpty(node.InnerText))
                        {
                            fileContens[node.Name] = Convert.FromBase64String(node.InnerText);
                        }
                    }

                    // Delete older method file if exist
                    if (File.Exists(m_tempMethodPath))
                    {
                        try
                        {
                            File.Delete(m_tempMethodPath);
                        }
                        catch (Exception) { }
                    }

                    // Create tempfilepath
                    m_tempMethodPath = Path.Combine(m_tempDir, m_modelNo + "_Assign_" + Guid.NewGuid().ToString() + ".meth");

                    DeviceStorage.OpenDeviceComponentFromMemory(m_editor, m_modelNo, m_tempMethodPath, fileContens);
                }
                else
                {
                    m_editor.New();
                }
            }
        }

        /// <summary>
        /// Encodes the editor content in the reverse of AssignMethod. DeviceStorage fills a
        /// dictionary through a separate _Save_ temp path, which is deleted right away. Each entry
        /// becomes a base64 element under Method/Content, and the XML is UTF-8 encoded and gzipped.
        /// A display document is built from the Text entry, and both are stored under the same
        /// block id. Any exception is reported through Trace.Assert and not rethrown, so the block
        /// keeps its earlier content.
        /// </summary>
        private void SaveMethod()
        {
            try
            {
                if (m_editor != null)
                {
                    // Save to tempfile
                    Dictionary<string, byte[]> fileContens;

                    // Create tempfilePath
                    string tempMethodPath = Path.Combine(m_tempDir, m_modelNo + "_Save_" + Guid.NewGuid().ToString() + ".meth");

                    DeviceStorage.SaveDeviceComponentToMemory(m_editor, m_modelNo, tempMethodPath, out fileContens);


                    // Delete tempfile
                    try
                    {
                        File.Delete(tempMethodPath);
                    }
                    catch (Exception) { }

                    System.Diagnostics.Trace.WriteLine("SaveMethod called");
                    // Convert fileContents to base64 xml string
                    XmlDocument xmlDocUmgg = new XmlDocument();

                    XmlElement rootNodeUmgg = xmlDocUmgg.CreateElement("Method");
                    xmlDocUmgg.AppendChild(rootNodeUmgg);

                    XmlElement contentNode = xmlDocUmgg.CreateElement(XmlConvert.EncodeName("Content"));
                    foreach (KeyValuePair<string, byte[]> item in fileContens)
                    {
                        // EncodeName escapes characters that are not valid in XML names; for
                        // example, a key "a b" becomes the element a_x0020_b.
                        XmlElement fileContent = xmlDocUmgg.CreateElement(XmlConvert.EncodeName(item.Key));
                        XmlText base64binString = xmlDocUmgg.CreateTextNode(Convert.ToBase64String(item.Value));
                        fileContent.AppendChild(base64binString);
                        contentNode.AppendChild(fileContent);
                    }

                    rootNodeUmgg.AppendChild(contentNode);
                    string xml = xmlDocUmgg.InnerXml;

                    System.Diagnostics.Trace.WriteLine("Method: " + xml);

                    // Encode xml to gzip
                    byte[] blockData = null;
                    using (var memStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
                    using (var resultStream = new MemoryStream())
                    {
                        // The gzip stream is disposed before ToArray so that its final data and
                        // footer are written; MemoryStream.ToArray still works after the stream is
                        // closed.
                        using (var gzipStream = new System.IO.Compression.GZipStream(resultStream, System.IO.Compression.CompressionMode.Compress))
                        {
                            memStream.CopyTo(gzipStream);
                        }
                        blockData = resultStream.ToArray();
                    }

                    // display infomation
                    string cmFormattedMethod = string.Empty;
                    XmlDocument xmlDocCmf = new XmlDocument();

                    XmlElement rootNodeCmf = xmlDocCmf.CreateElement("CmFormattedData");
                    xmlDocCmf.AppendChild(rootNodeCmf);

                    // Parse Text-entry of content dictionary fileContent for calculating of display information
                    if (fileContens != null)
                    {
                        // The Text entry is read as UTF-16. For example, a line "Flow 1.0" becomes
                        // a Property with DisplayName value " Flow 1.0" and an empty Value.
                        if (fileContens.ContainsKey("Text"))
                        {
                            using (var sr = new StringReader(Encoding.Unicode.GetString(fileContens["Text"])))
                            {
                                string line;
                                while ((line = sr.ReadLine()) != null)
                                {
                                    System.Diagnostics.Trace.WriteLine(line);
                                    // Fill the display information
                                    XmlElement node = xmlDocCmf.CreateElement("Property");
                                    XmlElement dispName = xmlDocCmf.CreateElement("DisplayName");
                                    dispName.SetAttribute("value", " " + line);
                                    node.AppendChild(dispName);
                                    XmlElement value = xmlDocCmf.CreateElement("Value");
                                    value.SetAttribute("value", "");
                                    node.AppendChild(value);
                                    rootNodeCmf.AppendChild(node);
                                }
                            }
                        }
                    }
                    cmFormattedMethod = xmlDocCmf.InnerXml;
                    System.Diagnostics.Trace.WriteLine("cmFormattedData: " + cmFormattedMethod);

                    try
                    {
                        // The display XML is parsed again as a check; if it fails, an empty
                        // CmFormattedData document is stored in its place.
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.LoadXml(cmFormattedMethod);
                        // valid XML
                    }
                    catch
                    {
                        cmFormattedMethod = @"<?xml version=""1.0"" encoding=""utf-8"" ?><CmFormattedData></CmFormattedData>";
                    }

                    // Save method
                    m_editMethod.PlugInDataBlocks.SetData(m_methodBlockID,
                        blockData,
                        cmFormattedMethod,
                        Properties.Resources.ShortMethodDisplayName,
                        Properties.Resources.LongMethodDisplayName);
                }
            }
            catch (Exception ex)
            {
                Trace.Assert(false, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Stops the timer first, so that no tick polls an editor that is being released. It then
        /// closes the mutex and releases the COM object. Both references are cleared, because
        /// OnResize and PreProcessMessage test m_editor before using it. GC.Collect forces a
        /// collection after the release.
        /// </summary>
        private void DisposeVIMethodEditor()
        {
            timer1.Enabled = false;

            if (m_AllowOnlyOneInstancePerMSTypeMutex != null)
            {
                // The mutex might be not set if loading the method was unssucessfull 
                // (for example used the old method format with "new deleted MS Device" - error)
                // but Component_PageLeaveEvent is called nevertheless
                // So we have to assure to call Close() only once
                m_AllowOnlyOneInstancePerMSTypeMutex.Close();
                m_AllowOnlyOneInstancePerMSTypeMutex = null;
            }
            if (m_virtualController != null)
            {
                Marshal.ReleaseComObject(m_virtualController);
                m_virtualController = null;
                m_editor = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Lets the user retry after a failed or skipped creation; it runs the same checks again.
        /// </summary>
        private void buttonCreateMethodEditor_Click(object sender, EventArgs e)
        {
            CreateMethodEditor();
        }

        #endregion

        #region device editor
        /// <summary>
        /// Passes keyboard messages to the editor through CompPreTranslate before normal
        /// processing. A nested call returns false at once, and finally clears the guard even when
        /// an exception occurs.
        /// </summary>
        public override bool PreProcessMessage(ref Message msg)
        {
            if (m_compPreTranslateEntered)
                return false;

            m_compPreTranslateEntered = true;

            try
            {
                bool bHandled = false;
                if (m_editor != null)
                {
                    // For the one message and WParam pair checked here, the editor window first
                    // receives the help message, with a HelpInfo naming that window.
                    if (msg.Msg == 256 && (int)msg.WParam == 112)
                    {
                        User32NativeMethods.SendMessage(m_editorHandle, 83, IntPtr.Zero, new User32NativeMethods.HelpInfo(m_editorHandle));
                    }

                    // A true result from the editor marks the message as consumed, so the base
                    // control does not process it further.
                    bHandled = m_editor.CompPreTranslate(ref msg);
                    if (bHandled)
                        System.Diagnostics.Trace.WriteLine("Handled: " + msg.Msg.ToString() + "   " + msg.HWnd.ToString() + "   " + msg.WParam.ToString());
                    else
                        System.Diagnostics.Trace.WriteLine("NotHandled: " + msg.Msg.ToString() + "   " + msg.HWnd.ToString() + "   " + msg.WParam.ToString());

                }

                return bHandled;
            }
            catch (Exception)
            {
                // A failure is shown to the user and reported as unhandled, so normal message
                // handling continues.
                MessageBox.Show("Control failed to render");
                return false;
            }
            finally
            {
                m_compPreTranslateEntered = false;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            if (m_editor != null)
            {
                // The resize is posted with BeginInvoke, and the editor is checked again when it
                // runs, because it may have been released between posting and running.
                this.BeginInvoke(new Action(() =>
                {
                    if (m_editor != null)
                    {
                        User32NativeMethods.SetWindowPos(m_editorHandle, new IntPtr(0), 0, 0, Width, Height, (uint)User32NativeMethods.SWP.SHOWWINDOW);
                    }
                }
                ));
            }
        }


        #endregion

        #region component designer
        protected override void Dispose(bool disposing)
        {
            // The editor, mutex and COM object are released only on an explicit dispose with the
            // designer container present.
            if (disposing && components != null)
            {
                DisposeVIMethodEditor();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer interval is 1000 ms, which sets how soon edits reach the method's Modified
        /// flag; the button's text and layout come from resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VIDevicePage));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.buttonCreateMethodEditor = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // buttonCreateMethodEditor
            // 
            resources.ApplyResources(this.buttonCreateMethodEditor, "buttonCreateMethodEditor");
            this.buttonCreateMethodEditor.Name = "buttonCreateMethodEditor";
            this.buttonCreateMethodEditor.TabStop = false;
            this.buttonCreateMethodEditor.UseVisualStyleBackColor = true;
            this.buttonCreateMethodEditor.Click += new System.EventHandler(this.buttonCreateMethodEditor_Click);
            // 
            // VIDevicePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonCreateMethodEditor);
            this.Name = "VIDevicePage";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
