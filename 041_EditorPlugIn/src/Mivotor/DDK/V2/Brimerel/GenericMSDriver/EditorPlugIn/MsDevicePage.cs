/*
 * Hosts an externally supplied MS method editor inside a method-editor page and keeps its data in
 * step with the enclosing method. The constructor resolves the editor's assembly path and class
 * name, first from a per-model registry key and then from the driver's additional configuration.
 * CreateMethodEditorInstance loads that type by reflection, initializes it with optional Base64
 * configuration, and AssignMethod feeds it the stored method. The method lives in a plug-in data
 * block as GZip-compressed XML whose Content element holds one Base64 child per named stream, plus
 * RuntimeType and Runtime. Page enter, page validation, method validation and device-session
 * events drive creation, runtime checks, saving and disposal, while a one-second timer passes the
 * editor's IsModified flag on to the method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.Win32;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using BrimerelFisher.Janus.VI;

namespace Mivotor.DDK.V2.Brimerel.GenericMSDriver.EditorPlugIn {
  /// <summary>
  /// Initialize must run before the Load event, because the handlers it wires rely on m_EditMethod
  /// and m_Page. m_methodErrors and m_methodWarnings are replaced by each ValidateMethod call and
  /// by MethodValidationEvent, and they are filled through the editor's StatusChanged event only
  /// while IsValid is being read.
  /// </summary>
  public class MsDevicePage : UserControl, IInitPage {
    /// <summary>
    /// Passed unchanged to the editor's Initialize call.
    /// </summary>
    readonly bool m_isRemote = true;
    IPage              m_Page;
    IEditMethod        m_EditMethod;
    IMethodEditor      m_msMethodEditor;
    UserControl        m_winFormsControl;
    ElementHost        m_wpfControlHost;
    List<String>       m_methodErrors;
    List<String>       m_methodWarnings;
    readonly String    m_symbolName;
    IPlugInDataBlock         m_pluginDataBlock;
    /// <summary>
    /// Identifies this device's method block by driver id, symbol name and a data type id of
    /// "method." plus the model number, so model "X1" gives "method.X1". Blocks with the same
    /// driver and symbol but another data type id are treated as content from a different model.
    /// </summary>
    readonly PlugInDataBlockId   m_methodBlockID;
    readonly String      m_pluginFileName  = String.Empty;
    readonly String      m_pluginClassName = String.Empty;
    /// <summary>
    /// True from Initialize until the first page enter ends, so the runtime is copied into a new
    /// method only once.
    /// </summary>
    Boolean            m_initialMethod;
    readonly Dictionary<String, String> m_additionalConfigurationInformation;

    /// <summary>
    /// Name of the child symbol whose command steps HarmonizeStopAcquisitionCommand keeps in line
    /// with the editor's runtime type.
    /// </summary>
    const String  StopAcquisition = "StopAcquisition";
    const String  MethodTypeId = "method";

    private IContainer components;
    private System.Windows.Forms.Timer timer1;
    private Button buttonCreateMethodEditor;

    // Create the page
    public MsDevicePage(String symbolName, String driverId, String modelNo, Dictionary<String, String> additionalInformation, Boolean isRemote) {
      InitializeComponent();

      m_symbolName = symbolName;
      m_isRemote = isRemote;

      // Method data block associated with this instrument
      m_methodBlockID = new PlugInDataBlockId(driverId, m_symbolName, MethodTypeId + "." + modelNo);

      // The information returned GetAdditionalConfigurationInformation() in device driver
      m_additionalConfigurationInformation = additionalInformation;
      RegistryKey HKLM = Registry.LocalMachine;

      m_pluginClassName = String.Empty;
      m_pluginFileName = String.Empty;

      // First try to read from registry
      Trace.WriteLine("read Registry Software\\Daltelix\\XCalibur\\Devices\\" + modelNo);
      // Registry values win. A missing key leaves both names empty, and environment variables in
      // the file name are expanded so a path such as %ProgramFiles%\x.dll resolves.
      using (RegistryKey key = HKLM.OpenSubKey(@"Software\Daltelix\XCalibur\Devices\" + modelNo)) {
        if (key != null) {
          m_pluginFileName = (String)key.GetValue("MEFileName", String.Empty);
          m_pluginFileName = Environment.ExpandEnvironmentVariables(m_pluginFileName);

          m_pluginClassName = (String)key.GetValue("MEClassName", String.Empty);

          Trace.WriteLine("read m_pluginFileName " + m_pluginFileName);
          Trace.WriteLine("read m_pluginClassName " + m_pluginClassName);
        }
      }

      // Second try additional configuration information
      if (String.IsNullOrEmpty(m_pluginFileName) || String.IsNullOrEmpty(m_pluginClassName)) {

        // Reached only when either name is still empty; the keys here carry a leading backslash,
        // and each key that is present overrides only its own value, even one already read from
        // the registry.
        if (additionalInformation.ContainsKey("\\MEFileName")) {
          m_pluginFileName = additionalInformation["\\MEFileName"];
          m_pluginFileName = Environment.ExpandEnvironmentVariables(m_pluginFileName);
        }

        if (additionalInformation.ContainsKey("\\MEClassName")) {
          m_pluginClassName = additionalInformation["\\MEClassName"];
        }

        Trace.WriteLine("server registry settings - file:" + m_pluginFileName + "  class:" + m_pluginClassName);
      }
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////////////
    //
    // Implementation of IMethodEditorPage
    //
    //////////////////////////////////////////////////////////////////////////////////////////////////////////

    public void Initialize(IPage page, IEditMethod editMethod) {
      // Resets editor state so the page starts with no editor and no hosted control; the editor is
      // created lazily on load, page enter, session enter or method validation.
      m_Page = page;
      m_EditMethod = editMethod;
      m_winFormsControl = null;
      m_wpfControlHost = null;
      m_msMethodEditor = null;

      m_initialMethod = true;

      page.Component.PageValidationEvent += EditorPageValidationEvent;
      Trace.Write($"{DateTime.Now} Assign MethodValidationEvent ");
      editMethod.MethodValidationEvent += MethodValidationEvent;
      page.Component.PageEnterEvent += Component_PageEnterEvent;

      page.Component.DeviceViewSessionEnterEvent += OnDeviceViewSessionEnter;
      page.Component.DeviceViewSessionLeaveEvent += OnDeviceViewSessionLeave;

      // SaveMethod writes through SetData and does not update this field; loading an editor
      // looks the block up again.
      m_pluginDataBlock = m_EditMethod.PlugInDataBlocks.FindData(m_methodBlockID);

      // Loading waits for the Load event, which hooks ParentForm.FormClosed and may show message
      // boxes.
      Load += MSDevicePage_Load;
    }

    private void OnDeviceViewSessionLeave(object sender, SessionEventArgs e) {
      // Leaving the session stops the timer and disposes the editor and its hosted control; a
      // later session enter or page enter builds a new one.
      DisposeVIMethodEditor();
    }

    private void OnDeviceViewSessionEnter(object sender, SessionEventArgs e) {
      Trace.WriteLine("MS-ME: Device session enter");
      // Checks the stored method without showing it: FindMethodBlob removes blocks of other models
      // after confirmation and reports whether this model's block exists, and only then is an
      // editor created and validated.
      if(FindMethodBlob()) {
        m_msMethodEditor = CreateMethodEditorInstance();
        Trace.WriteLine("MS-ME: call validation");
        var valid = ValidateMethod(m_msMethodEditor);
        Trace.WriteLine($"MS-ME: valid: {valid}");
        // Errors collected through StatusChanged make the result invalid even when ValidateMethod
        // returned true.
        valid = valid && (m_methodErrors.Count == 0);
        Trace.WriteLine($"MS-ME: valid after reading errors: {valid}");
        if(valid == false) {
          var sb = new System.Text.StringBuilder();
          foreach(var str in m_methodErrors) {
            sb.AppendLine(str);
          };
          MessageBox.Show(String.Format(Properties.Resources.Errors, sb));
        } else {
          var modified = m_msMethodEditor != null && m_msMethodEditor.IsModified;
          Trace.WriteLine($"MS-ME: modified: {modified}");
          if(modified) {
            // A valid editor that reports changes is written straight back into the method block.
            SaveMethod();
          }
        }
        m_methodErrors.Clear();
        m_methodWarnings.Clear();
      }
    }

    private void MSDevicePage_Load(object sender, EventArgs e) {
      try {
        if (ParentForm != null) {
          ParentForm.FormClosed += ParentForm_FormClosed;
        }

        // Make ME control visible if there's already ME data or we're opening a new method
        if (m_pluginDataBlock != null || m_EditMethod.Mode == EditMode.NewMethod) {
          // The previous cursor is restored afterwards only if it was not already the wait cursor.
          Cursor cursor = Cursor.Current;
          Cursor.Current = Cursors.WaitCursor;

          // Builds the editor UI at once when this model already has a block or the method is new.
          CreateMethodEditorUi();

          if (cursor != Cursors.WaitCursor) {
            Cursor.Current = cursor;
          }
        }
        else {
          // Find any ME data, regardless of model number
          IEnumerator<IPlugInDataBlock> pluginBlocks = m_EditMethod.PlugInDataBlocks.GetEnumerator();
          // Otherwise every block with the same driver and symbol is scanned: one of this model
          // sets foundBlock, and each one of another model asks the user, with OK queuing it for
          // deletion. Cancel hides the create button and stops without deleting anything.
          bool continueCreation = true; // just for early stop
          bool foundBlock = false;
          List<PlugInDataBlockId> deleteBlocks = new List<PlugInDataBlockId>();
          while (pluginBlocks.MoveNext()) {
            if ((pluginBlocks.Current.PlugInDataBlockId.DriverId == m_methodBlockID.DriverId) &&
                (pluginBlocks.Current.PlugInDataBlockId.SymbolName == m_methodBlockID.SymbolName)) {

              if (pluginBlocks.Current.PlugInDataBlockId.DataTypeId == m_methodBlockID.DataTypeId) {
                foundBlock = true;
                continue;
              }
              // Removes the "method." prefix to name the other model, so "method.X2" is shown as
              // "X2".
              String newDeviceModel = pluginBlocks.Current.PlugInDataBlockId.DataTypeId.Replace(MethodTypeId + ".", "");

              if (MessageBox.Show(String.Format(Properties.Resources.warnDifferentMethodContent, newDeviceModel),
                                  Properties.Resources.LongMethodDisplayName,
                                  MessageBoxButtons.OKCancel) == DialogResult.Cancel) {
                // Stop creating the ME UI
                buttonCreateMethodEditor.Visible = false;
                continueCreation = false;
                break;
              }

              deleteBlocks.Add(pluginBlocks.Current.PlugInDataBlockId);
            }
          }

          // If the user didn't cancel, delete any old plugin data blocks
          if (continueCreation) {
            // Removal waits until the scan is over, so the collection is not changed while it is
            // being enumerated.
            foreach (PlugInDataBlockId pluginDataBlockId in deleteBlocks) {
              m_EditMethod.PlugInDataBlocks.RemoveData(pluginDataBlockId);
            }

            // If there's an existing block for the current device, create the UI control
            if (foundBlock) {
              // With no block for this model and no new method, only the create button is left for
              // the user to start an editor.
              CreateMethodEditorUi();
            }
          }
        }
      }
      catch (Exception exception) {
        // When the message is empty, the exception's type name and ToString text take its place in
        // the error text.
        string Details = string.Empty;

        if (!string.IsNullOrEmpty(exception.Message)) {
          Details = String.Format(Properties.Resources.errExceptionOccurred, exception.Message, exception.StackTrace);
        }
        else {
          Details = String.Format(Properties.Resources.errExceptionOccurred, String.Empty + exception.GetType()?.ToString() + exception, exception.StackTrace);
        }

        MessageBox.Show(Details, Properties.Resources.LongMethodDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
      }
    }

    /// <summary>
    /// Reuses an existing editor and adds a hosted control only when none exists, so repeated calls
    /// from load, page enter and the button add at most one control.
    /// </summary>
    private void CreateMethodEditorUi() {
      if (m_msMethodEditor == null) {
        m_msMethodEditor = CreateMethodEditorInstance();
      }

      if (m_msMethodEditor != null && m_winFormsControl == null && m_wpfControlHost == null) {
        Trace.Write($"{DateTime.Now} UserControlType ");
        // WinForms editors are added directly; WPF editors are wrapped in an ElementHost. Either
        // one is docked to fill the page.
        if (m_msMethodEditor.UserControlType == UserControlType.WindowsForms) {
          m_winFormsControl = m_msMethodEditor.WinFormsControl;

          Controls.Add(m_winFormsControl);
          m_winFormsControl.AutoSize = false;
          m_winFormsControl.Dock = DockStyle.Fill;
        }
        else if (m_msMethodEditor.UserControlType == UserControlType.WPF) {
          m_wpfControlHost = new ElementHost();

          Controls.Add(m_wpfControlHost);

          m_wpfControlHost.Child = m_msMethodEditor.WPFControl;
          m_wpfControlHost.AutoSize = false;
          m_wpfControlHost.Dock = DockStyle.Fill;
        }

        // The create button is hidden only when a control was actually hosted; any other
        // UserControlType leaves it visible.
        if (m_winFormsControl != null || m_wpfControlHost != null) {
          timer1.Enabled = true;
          buttonCreateMethodEditor.Visible = false;
        }
        Trace.Write($"{DateTime.Now} EndUserControlType ");

        // The timer starts whenever an editor exists, even if no control was hosted.
        timer1.Enabled = true;
      }
    }

    /// <summary>
    /// Unsubscribes first so the handler runs only once for this form, then releases the editor.
    /// </summary>
    private void ParentForm_FormClosed(object sender, FormClosedEventArgs e) {
      Trace.Write($"{DateTime.Now} Dispose ");
      if (ParentForm != null) {
        ParentForm.FormClosed -= ParentForm_FormClosed;
      }

      DisposeVIMethodEditor();
    }

    /// <summary>
    /// This event is sent when a page enter is requested.
    /// The event handler can refuse a page enter request by setting the Cancel property
    /// within the event arguments passed.
    /// When a page enter is approved mark the validation box as dirty to force a page validation.
    /// </summary>
    private void Component_PageEnterEvent(object sender, PageEnterArgs e) {
      // Makes sure the editor exists before its runtime type is read.
      CreateMethodEditorUi();

      // Only on the first enter of a new method with a time-based editor is the editor's Runtime
      // set from the method end. Any fractional seconds are dropped by the cast to long before
      // scaling by ticks.
      if (m_EditMethod.Mode == EditMode.NewMethod) {
        if (m_initialMethod) {
          if ((m_msMethodEditor != null) && (m_msMethodEditor.RuntimeType == MethodRuntimeType.Time)) {
            var interfaceVersion = m_EditMethod as IEditMethodExtensions;

            if (interfaceVersion != null) {
              var methodTimeRange = interfaceVersion.EditMethodInfo.GetMethodRunTime();

              try {
                Trace.Write($"{DateTime.Now} Assign Runtime {new TimeSpan((long)methodTimeRange.To.Seconds * TimeSpan.TicksPerSecond)}");
                m_msMethodEditor.Runtime = new TimeSpan((long)methodTimeRange.To.Seconds * TimeSpan.TicksPerSecond);
                Trace.Write($"{DateTime.Now} Runtime assigned");
              }
              catch(Exception ex) {
                // A failure here is only traced; the page enter goes on.
                Trace.Write("Assign Runtime " + ex.Message+"  "+ex.StackTrace);
              }
            }
          }
        }
      }
      // Cleared on every enter, so later enters never overwrite a runtime the user has set.
      m_initialMethod = false;
    }

    /// <summary>
    /// This event is sent when the method page must be validated so the event handler
    /// can validate the method page after changes were made by the user.
    /// Within the event the new validation state must be set
    /// by calling the methods PageValidationArgs.Pass,
    /// PageValidationArgs.Warn, or PageValidationArgs.Fail.
    /// </summary>
    private void EditorPageValidationEvent(object sender, PageValidationArgs e) {
      // The PostRun stage is adjusted first, so the ValidateMethod call below compares the editor
      // runtime with the method run time as read after that change.
      Trace.Write($"{DateTime.Now} EditorPageValidationEvent ");
      Cursor cursor = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;

      if (m_msMethodEditor != null) {
        Trace.Write($"{DateTime.Now} Get RuntimeType ");
        if (m_msMethodEditor.RuntimeType == MethodRuntimeType.Time) {
          TimeSpan runtime = m_msMethodEditor.Runtime;

          var interfaceVersion = m_EditMethod as IEditMethodExtensions;
          if(interfaceVersion != null) {
            var methodTimeRange = interfaceVersion.EditMethodInfo.GetMethodRunTime();
            MethodTime methodTime = methodTimeRange.To;
            // Only ever lengthens: a method end of 600 s and an editor runtime of 15 min (900 s)
            // moves PostRun to 900 s, while a method end of 1200 s is left alone.
            if (methodTime.Seconds < runtime.TotalSeconds) {
              // modify the method runtime
              m_EditMethod.Stages.GetStage(SeparationMethodStage.PostRun).Time = MethodTime.FromSeconds(runtime.TotalSeconds);
            }
          }
        }
        Trace.Write($"{DateTime.Now} Get RuntimeType done");

        // validate again
        Boolean     isValid = ValidateMethod(m_msMethodEditor);
        // show all errors or warnings
        String      allErrors = string.Empty;
        // Messages are joined by newlines, with none before the first.
        foreach (String error in m_methodErrors) {
          if (!String.IsNullOrEmpty(allErrors)) {
            allErrors += Environment.NewLine;
          }

          allErrors += error;
        }

        String      allWarnings = string.Empty;
        foreach (String warning in m_methodWarnings) {
          if (!String.IsNullOrEmpty(allWarnings)) {
            allWarnings += Environment.NewLine;
          }

          allWarnings += warning;
        }

        // Neither Pass nor Warn is called here; only an invalid result reaches e, through Fail,
        // with any errors and warnings appended to the message.
        if (!isValid) {
          string message = String.Format(Properties.Resources.errInvalidMethod);

          if (!String.IsNullOrEmpty(allErrors)) {
            message += Environment.NewLine + String.Format(Properties.Resources.Errors, allErrors);
          }

          if (!String.IsNullOrEmpty(allWarnings)) {
            message += Environment.NewLine + String.Format(Properties.Resources.Warnings, allWarnings);
          }

          e.Fail(message);
        }

        // Saving depends only on the method's Modified flag, not on the validation result; the
        // StopAcquisition steps are aligned with the editor's runtime type right after.
        if (m_EditMethod.Modified) {
          SaveMethod();

          HarmonizeStopAcquisitionCommand();
        }
      }

      if (cursor != Cursors.WaitCursor) {
        Cursor.Current = cursor;
      }
    }

    /// <summary>
    /// This event is sent when the method will be saved so the event handler
    /// can add warnings or error messages which are checked before the
    /// method will be saved.
    /// </summary>
    private void MethodValidationEvent(object sender, MethodValidationArgs e) {
      // Runs before the method is saved. With no editor but an existing block, an editor is
      // created without UI so the stored data can be checked; with neither, no messages are added.
      Cursor cursor = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;
      Trace.Write($"{DateTime.Now} MethodValidationEvent ");

      // Reset Warnings and Errors

      m_methodErrors = new List<String>();
      m_methodWarnings = new List<String>();

      // MS Method: not dirty == method with valid data
      if (m_msMethodEditor != null) {
        // Shouldn't get validated with a logging module method, but check to be safe
        if (ValidateMethod(m_msMethodEditor)) {
          // AllowSavingMethodWithErrors is set only when ValidateMethod returns true.
          e.AllowSavingMethodWithErrors = true;
        }
      }

        // MS data block: never dirty
      else if (m_pluginDataBlock != null) {
        // The editor created here stays in m_msMethodEditor and is reused when the UI is built
        // later.
        m_msMethodEditor = CreateMethodEditorInstance();

        // Shouldn't get validated with a logging module method, but check to be safe
        if (ValidateMethod(m_msMethodEditor)) {
          e.AllowSavingMethodWithErrors = true;
        }
      }

      // Each message is tied to this page and symbol.
      foreach (String error in m_methodErrors) {
        e.AddErrorMessage(error, m_Page, m_symbolName);
      }

      foreach (String warning in m_methodWarnings) {
        e.AddWarningMessage(warning, m_Page, m_symbolName);
      }

      if (cursor != Cursors.WaitCursor) {
        Cursor.Current = cursor;
      }
    }

    /// <summary>
    /// Collects status messages raised while IsValid is read. Duplicate texts are skipped and other
    /// message types are ignored.
    /// </summary>
    private void m_msMethodEditor_StatusChanged(object sender, StatusMsgEventArgs e) {
      if (e.MsgType == StatusMsgType.Error) {
        if (!m_methodErrors.Contains(e.Status)) {
          m_methodErrors.Add(e.Status);
        }
      }
      else if (e.MsgType == StatusMsgType.Warning) {
        if (!m_methodWarnings.Contains(e.Status)) {
          m_methodWarnings.Add(e.Status);
        }
      }
    }

    /// <summary>
    /// Because of the architecture of the WPF can not register the event from MS VI editor when
    /// the method changed. It will require some reshape to get the event passed to through all
    /// level up to the the chromeleon ME module.
    /// 
    /// So instead of relying on an event always check if the method is modified. If so
    /// set the Ddk method modified. This will solve the problem.
    /// </summary>
    private void timer1_Tick(object sender, EventArgs e) {
      // Only the change to modified is passed on: once the method is marked modified, the editor
      // is not queried again until that flag clears.
      try {
        if (m_msMethodEditor != null) {
          if (!m_EditMethod.Modified) {
            if (m_msMethodEditor != null) {
              if (m_msMethodEditor.IsModified) {
                Trace.WriteLine($"Method is modified.");
                m_EditMethod.SetModified();
              }
            }
          }
        }
      }
      catch (Exception exception) {
        string Details;
        if (!string.IsNullOrEmpty(exception.Message)) {
          Details = String.Format(Properties.Resources.errExceptionOccurred, exception.Message, exception.StackTrace);
        }
        else {
          Details = String.Format(Properties.Resources.errExceptionOccurred, String.Empty + exception.GetType()?.ToString() + exception, exception.StackTrace);
        }

        MessageBox.Show(Details, Properties.Resources.LongMethodDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
      }
    }

    /// <summary>
    /// Every resize of the page is handed to the hosted editor control.
    /// </summary>
    protected override void OnResize(EventArgs e) {
      ResizeMethodEditorControl();
    }

    /// <summary>
    /// Runs the same scan as the Load handler without building UI and returns true when a block of
    /// this model exists. After Cancel it returns what was found before the break and deletes
    /// nothing; an exception is shown and the result found so far is returned.
    /// </summary>
    private Boolean FindMethodBlob() {
      Boolean foundBlob = false;

      try {
        IEnumerator<IPlugInDataBlock> pluginBlocks = m_EditMethod.PlugInDataBlocks.GetEnumerator();
        bool continueCreation = true; // just for early stop
        List<PlugInDataBlockId> deleteBlocks = new List<PlugInDataBlockId>();
        while (pluginBlocks.MoveNext()) {
          if ((pluginBlocks.Current.PlugInDataBlockId.DriverId == m_methodBlockID.DriverId) &&
              (pluginBlocks.Current.PlugInDataBlockId.SymbolName == m_methodBlockID.SymbolName)) {

            if (pluginBlocks.Current.PlugInDataBlockId.DataTypeId == m_methodBlockID.DataTypeId) {
              foundBlob = true;
              continue;
            }
            String newDeviceModel = pluginBlocks.Current.PlugInDataBlockId.DataTypeId.Replace(MethodTypeId + ".", "");

            if (MessageBox.Show(String.Format(Properties.Resources.warnDifferentMethodContent, newDeviceModel),
                                Properties.Resources.LongMethodDisplayName,
                                MessageBoxButtons.OKCancel) == DialogResult.Cancel) {
              // Stop creating the ME UI
              buttonCreateMethodEditor.Visible = false;
              continueCreation = false;
              break;
            }

            deleteBlocks.Add(pluginBlocks.Current.PlugInDataBlockId);
          }
        }

        // If the user didn't cancel, delete any old plugin data blocks
        if (continueCreation) {
          foreach (PlugInDataBlockId pluginDataBlockId in deleteBlocks) {
            m_EditMethod.PlugInDataBlocks.RemoveData(pluginDataBlockId);
          }
        }
      }
      catch(Exception exception) {

        string Details = string.Empty;

        if(!string.IsNullOrEmpty(exception.Message))
        {
          Details = String.Format(Properties.Resources.errExceptionOccurred, exception.Message, exception.StackTrace);
        } else {
          Details = String.Format(Properties.Resources.errExceptionOccurred, String.Empty + exception.GetType()?.ToString() + exception, exception.StackTrace);
        }

        MessageBox.Show(Details, Properties.Resources.LongMethodDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
      }

      return foundBlob;
    }

    /// <summary>
    /// The size change is posted with BeginInvoke, so it runs later on the UI thread; for WPF both
    /// the host and the hosted element take the page's client size.
    /// </summary>
    void ResizeMethodEditorControl() {
      if (m_winFormsControl != null) {
        m_winFormsControl.BeginInvoke(new Action(() => {
          // Resize the size of the user control to match the parent control.
          m_winFormsControl.Size = new Size(ClientSize.Width, ClientSize.Height);
        }));
      }
      else if (m_wpfControlHost != null) {
        m_wpfControlHost.BeginInvoke(new Action(() => {
          // Resize the size of the user control to match the parent control.
          m_wpfControlHost.Size = ClientSize;
          m_msMethodEditor.WPFControl.Height = ClientSize.Height;
          m_msMethodEditor.WPFControl.Width = ClientSize.Width;
        }));
      }
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////////////
    //
    // Private helper functions
    //
    //////////////////////////////////////////////////////////////////////////////////////////////////////////

    IMethodEditor CreateMethodEditorInstance() {
      // Returns the existing editor when there is one, so loading the assembly and the method
      // happens once for each editor's lifetime.
      if (m_msMethodEditor != null) {
        return m_msMethodEditor;
      }

      IMethodEditor methodEditor = null;
      try {

        // A missing file, including an empty path when neither source gave a name, shows an
        // install message and returns null.
        if (!File.Exists(m_pluginFileName)) {
          MessageBox.Show(Properties.Resources.errMustInstallMSDriverManually);
        }
        else {
          // Create instance of MS Method Editor
          Assembly driverAssembly = Assembly.LoadFrom(m_pluginFileName);
          Type driverType = driverAssembly.GetType(m_pluginClassName);
          if (driverType == null) {
            MessageBox.Show(String.Format(Properties.Resources.errCantFindType, m_pluginFileName));
          }
          else {
            Trace.WriteLine($"{DateTime.Now} CreateInstance {driverType}");
            object prototypeInstance = Activator.CreateInstance(driverType);
            Trace.WriteLine($"{DateTime.Now} Instance created");
            methodEditor = prototypeInstance as IMethodEditor;
            if (methodEditor == null) {
              MessageBox.Show(String.Format(Properties.Resources.errInstanceCantBeConverted, driverType, typeof(IMethodEditor)));
            }
            else {
              // Initialize() and LoadMethod() must be called, even if the editor is new (blank method)
              if (m_additionalConfigurationInformation != null && m_additionalConfigurationInformation.ContainsKey("VIConfig")) {
                // VIConfig is Base64 text from the driver's additional information, and its
                // decoded bytes reach Initialize as a stream; without it Initialize receives null.
                Byte[] byteConfig = Convert.FromBase64String(m_additionalConfigurationInformation["VIConfig"]);
                using (MemoryStream configBuffer = new MemoryStream(byteConfig)) {
                  Trace.WriteLine($"{DateTime.Now} Initialize (ms , {m_isRemote})");
                  try {
                    // Logging the configuration as text is best effort, and any error while
                    // decoding it is swallowed.
                    Trace.WriteLine("Configuration: " + System.Text.Encoding.Default.GetString(byteConfig));
                  } catch { }

                  methodEditor.Initialize(configBuffer, m_isRemote, new Dictionary<string, object>()); // ServerExtension is unknown at this point
                  Trace.WriteLine($"{DateTime.Now} Initialized");
                }
              }
              else {
                Trace.WriteLine($"{DateTime.Now} Initialize (null , {m_isRemote})");
                methodEditor.Initialize(null, m_isRemote, new Dictionary<string, object>()); // ServerExtension is unknown at this point
                Trace.WriteLine($"{DateTime.Now} Initialized");
              }

              // Load stored method (or create a new method, if a pre-existing method was not found)
              AssignMethod(methodEditor);
            }
          }
        }
      }
      catch (Exception e) {
        // Any failure in loading, initializing or assigning throws the editor away, so the caller
        // receives null.
        methodEditor = null;
        string Details = string.Empty;

        if (!string.IsNullOrEmpty(e.Message)) {
          Details = String.Format(Properties.Resources.errExceptionOccurred, e.Message, e.StackTrace);
        }
        else {
          Details = String.Format(Properties.Resources.errExceptionOccurred, String.Empty + e.GetType()?.ToString() + e, e.StackTrace);
        }

        MessageBox.Show(Details, Properties.Resources.LongMethodDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        Trace.WriteLine(Details);
      }
      return methodEditor;
    }

    // Loads the stored method
    private void AssignMethod(IMethodEditor methodEditor) {
      // Looks up this model's block again, unzips it into UTF-8 XML, then gives the editor either
      // one "Data" stream from Method/Binary or one stream per child of Method/Content, keyed by
      // the child's element name. A missing block, empty text or XML with neither element starts a
      // new method.
      if (methodEditor != null) {
        string blobString = string.Empty;

        m_pluginDataBlock = m_EditMethod.PlugInDataBlocks.FindData(m_methodBlockID);
        if (m_pluginDataBlock != null) {
          using (MemoryStream memoryStream = new MemoryStream(m_pluginDataBlock.BinaryData))
          using (MemoryStream memoryStream2 = new MemoryStream()) {
            using (GZipStream gzip = new GZipStream(memoryStream, CompressionMode.Decompress)) {
              // Decompresses in 4096-byte chunks until Read returns 0.
              byte[] buffer = new byte[4096];
              int read;
              while ((read = gzip.Read(buffer, 0, buffer.Length)) != 0)
                memoryStream2.Write(buffer, 0, read);
            }

            blobString = Encoding.UTF8.GetString(memoryStream2.ToArray());
          }

        }



        Byte[] data = null;
        Dictionary<string, Stream> streams = new Dictionary<string, Stream>();

        if (!String.IsNullOrEmpty(blobString)) {
          XmlDocument valueXml = new XmlDocument();
          valueXml.LoadXml(blobString);

          // Method/Binary is checked before Method/Content; SaveMethod writes only the Content
          // form.
          XmlNode binaryTag = valueXml.SelectSingleNode(@"Method/Binary");
          XmlNode contentTag = valueXml.SelectSingleNode(@"Method/Content");

          if (binaryTag != null) {
            data = Convert.FromBase64String(binaryTag.InnerText);

            // An empty Binary payload calls neither LoadMethod nor CreateNewMethod.
            if (data != null && data.Length != 0) {
              streams["Data"] = new MemoryStream(data);
              methodEditor.LoadMethod(streams);
              streams["Data"].Close();
              streams["Data"].Dispose();
            }
          }
          else if (contentTag != null) {
            // Load the streams
            foreach (XmlNode entry in contentTag) {
              data = Convert.FromBase64String(entry.InnerText);
              // Empty children are skipped, so the editor gets no stream under that name.
              if (data.Length != 0) {
                streams[entry.Name] = new MemoryStream(data);
              }
            }

            Trace.Write($"{DateTime.Now} LoadMethod ");
            methodEditor.LoadMethod(streams);
            Trace.Write($"{DateTime.Now} Method loaded ");

            // The streams are closed as soon as LoadMethod returns, so the editor has to read them
            // during that call.
            foreach (Stream stream in streams.Values) {
              stream.Close();
              stream.Dispose();
            }
          }
          else {
            Trace.Write($"{DateTime.Now} CreateNewMethod ");
            methodEditor.CreateNewMethod();
            Trace.Write($"{DateTime.Now} Method created ");
            return;
          }
        }
        else {
          // Method was not found, start with new method
          methodEditor.CreateNewMethod();
        }
      }
    }


    // Saves the method state which is written into a file
    private void SaveMethod() {
      // Each name in StreamNamesToSave gets a new MemoryStream; once the editor has written them,
      // each becomes a Base64 child of Content, with RuntimeType and Runtime added beside it. The
      // XML is UTF-8 encoded, gzipped and stored with SetData under m_methodBlockID together with
      // the report text, in the form AssignMethod reads back.
      try {
        if (m_msMethodEditor != null) {
          Trace.Write($"{DateTime.Now} Get StreamNamesToSave ");
          IList<String> streamNamesToSave = m_msMethodEditor.StreamNamesToSave;
          Trace.Write($"{DateTime.Now} Got StreamNamesToSave ");

          Dictionary<String, Stream> streamsToSave = new Dictionary<String, Stream>();
          foreach (String streamName in streamNamesToSave) {
            Trace.Write("  " + streamName);
            streamsToSave[streamName] = new MemoryStream();
          }
          Trace.WriteLine(".");

          Trace.Write($"{DateTime.Now} SaveMethod ");
          m_msMethodEditor.SaveMethod(streamsToSave);
          Trace.Write($"{DateTime.Now} Method saved ");

          Trace.Write($"{DateTime.Now} Get MethodReportText ");
          String methodReportText = m_msMethodEditor.MethodReportText;
          Trace.Write($"{DateTime.Now} Got MethodReportText ");

          // The report text must parse as XML; otherwise an empty CmFormattedData document is
          // stored as the report.
          try {
            XmlDocument report = new XmlDocument();
            report.LoadXml(methodReportText);
          }
          catch {
            methodReportText = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
                               "<CmFormattedData></CmFormattedData>";
          }

          // create document
          XmlDocument value = new XmlDocument();
          XmlElement root = value.CreateElement("Method");
          value.AppendChild(root);

          XmlElement contentField = value.CreateElement(XmlConvert.EncodeName("Content"));

          foreach (KeyValuePair<string, Stream> streamItem in streamsToSave) {
            // The cast holds because every value was created as a MemoryStream above, and ToArray
            // still works if the editor has closed the stream.
            byte[] streamBinaryData = ((MemoryStream)streamItem.Value).ToArray();
            XmlElement streamField = value.CreateElement(XmlConvert.EncodeName(streamItem.Key));
            XmlText binaryItem = value.CreateTextNode(Convert.ToBase64String(streamBinaryData));
            streamField.AppendChild(binaryItem);
            contentField.AppendChild(streamField);
            streamItem.Value.Close();
            streamItem.Value.Dispose();
          }

          root.AppendChild(contentField);

          // Store RuntimeType
          XmlElement xmlRuntimeType = value.CreateElement(XmlConvert.EncodeName("RuntimeType"));
          // Stored as the enum's text form, for example Time.
          XmlText typeText = value.CreateTextNode(XmlConvert.EncodeName(String.Empty + m_msMethodEditor.RuntimeType));
          xmlRuntimeType.AppendChild(typeText);
          root.AppendChild(xmlRuntimeType);

          // Store Runtime
          XmlElement xmlRuntime = value.CreateElement(XmlConvert.EncodeName("Runtime"));
          // Formatted with the invariant culture, so the text does not depend on the user's
          // locale.
          XmlText timeText = value.CreateTextNode(XmlConvert.EncodeName(String.Format(CultureInfo.InvariantCulture, "{0}", m_msMethodEditor.Runtime)));
          xmlRuntime.AppendChild(timeText);
          root.AppendChild(xmlRuntime);

          // convert document to byte stream

          String finalResult = value.InnerXml;

          Trace.WriteLine("Method: " + finalResult);

          Byte[] compressedArray = null;
          using (MemoryStream input = new MemoryStream(Encoding.UTF8.GetBytes(finalResult)))
          using (MemoryStream output = new MemoryStream()) {
            // The GZipStream is disposed before output.ToArray, so all compressed bytes are
            // flushed into output.
            using (GZipStream dstream = new GZipStream(output, CompressionMode.Compress)) {
              input.CopyTo(dstream);
            }

            compressedArray = output.ToArray();
          }

          // Save block in Chromeleon method
          m_EditMethod.PlugInDataBlocks.SetData(m_methodBlockID,
            compressedArray,
            methodReportText,
            Properties.Resources.ShortMethodDisplayName,
            Properties.Resources.LongMethodDisplayName);
          Trace.Write($"{DateTime.Now} PlugInDataBlocks.SetData ");
        }
      }
      catch (Exception ex) {
        // Errors while saving go to Trace.Assert and are not rethrown, so callers carry on.
        Trace.Assert(false, ex.Message, ex.StackTrace);
      }
    }

    /// <summary>
    /// Collects every StopAcquisition command step not yet removed, across all time steps. For an
    /// Infinite runtime exactly one such step must exist and be the last step of the last PostRun
    /// time step; any other arrangement removes them all and appends a new one there. For other
    /// runtime types all of them are removed and none is created.
    /// </summary>
    private void HarmonizeStopAcquisitionCommand() {

      //collect StopAcquisition commands
      List<ISymbolStep> stopCommands = new List<ISymbolStep>();
      foreach(var stage in m_EditMethod.Stages.GetAllTimeSteps()) {
        foreach(var step in stage.SymbolSteps) {
          var commandStep = step as ICommandStep;
          if(commandStep != null && commandStep.Symbol.Name == StopAcquisition) {
            if (step.Removed == false) {
              stopCommands.Add(step);
            }
          }
        }
      }

      bool removeUnwantedStopCommands = false;
      bool createStopCommand = false;

      var postRun = m_EditMethod.Stages.GetStage(SeparationMethodStage.PostRun, true);
      // The last PostRun time step is where the stop command belongs; it is read before any step
      // is removed.
      var lastTimeStep = postRun.TimeSteps[postRun.TimeSteps.Count-1];
      if(m_msMethodEditor.RuntimeType == MethodRuntimeType.Infinite) {
        ISymbolStep lastStep = null;
        if(lastTimeStep.SymbolSteps.Count > 0) {
          lastStep = lastTimeStep.SymbolSteps[lastTimeStep.SymbolSteps.Count - 1];
        }
        // One stop step that is already the last step there leaves everything unchanged; two
        // steps, or one placed elsewhere, are all removed and replaced by a single appended step.
        if(stopCommands.Count == 0 || 
         stopCommands.Count > 1 ||
         (lastStep != stopCommands[0]) ) {
          removeUnwantedStopCommands = true;
          createStopCommand = true;
        }

        if(stopCommands.Count == 0) {
          createStopCommand = true;
        }

      } else {
        removeUnwantedStopCommands = true;
      }

      if(removeUnwantedStopCommands) {
        foreach(var step in stopCommands) {
          step.Remove();
        }
      }
      if(createStopCommand) {
        // The new step is built from the StopAcquisition child of this page's component symbol and
        // inserted at the end of the symbol steps.
        var symbol = m_Page.Component.Symbol.Child(StopAcquisition);
        var step = m_EditMethod.CreateStep(symbol, m_Page.Component);
        lastTimeStep.SymbolSteps.Insert(lastTimeStep.SymbolSteps.Count, step);
      }
    }

    /// <summary>
    /// Replaces both lists, then for a time-based editor compares its runtime with the method end:
    /// longer is an error and makes the method invalid, shorter only warns. With a method end of 10
    /// min, an editor runtime of 12 min gives an error and 8 min a warning. Any exception is shown
    /// and the result is false.
    /// </summary>
    private Boolean ValidateMethod(IMethodEditor methodEditor) {
      Boolean isValid = true;
      try {
        m_methodErrors = new List<String>();
        m_methodWarnings = new List<String>();

        if (methodEditor != null) {

          if(methodEditor.RuntimeType == MethodRuntimeType.Time) {
            Trace.Write($"{DateTime.Now} Get Runtime ");
            TimeSpan timeSpan = methodEditor.Runtime;
            Trace.Write($"{DateTime.Now} Got Runtime ");

            var interfaceVersion = m_EditMethod as IEditMethodExtensions;
            if(interfaceVersion != null) {
              var methodTimeRange = interfaceVersion.EditMethodInfo.GetMethodRunTime();
              MethodTime settingMethodTime = MethodTime.FromSeconds(timeSpan.TotalSeconds);
              if(methodTimeRange.To != settingMethodTime) {
                if(methodTimeRange.To < settingMethodTime) {
                  String actMsg = string.Format(Properties.Resources.errMSRuntimeTooLong, methodTimeRange.To.Minutes, timeSpan.TotalMinutes);
                  m_methodErrors.Add(actMsg);
                  isValid = false;
                } else if(methodTimeRange.To > settingMethodTime) {
                  String actMsg = string.Format(Properties.Resources.warnMSRuntimeTooShort, timeSpan.TotalMinutes, methodTimeRange.To.Minutes);
                  m_methodWarnings.Add(actMsg);
                }
              }
            }
          }

          // The handler is attached only around the IsValid read, so status messages raised at
          // other times are not collected here.
          EventHandler<StatusMsgEventArgs> dlg = m_msMethodEditor_StatusChanged;

          methodEditor.StatusChanged += dlg;
          Trace.Write($"{DateTime.Now} Get IsValid ");
          // When the runtime check has already failed, && skips IsValid, so the editor's own
          // status messages are not gathered in that case.
          isValid = isValid && methodEditor.IsValid;
          Trace.Write($"{DateTime.Now} Got IsValid ");
          methodEditor.StatusChanged -= dlg;
        }
      }
      catch (Exception exception) {
        string Details = string.Empty;

        if (!string.IsNullOrEmpty(exception.Message)) {
          Details = String.Format(Properties.Resources.errExceptionOccurred, exception.Message, exception.StackTrace);
        }
        else {
          Details = String.Format(Properties.Resources.errExceptionOccurred, String.Empty + exception.GetType()?.ToString() + exception, exception.StackTrace);
        }

        MessageBox.Show(Details, Properties.Resources.LongMethodDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        isValid = false;
      }

      return isValid;
    }

    private void DisposeVIMethodEditor() {
      // Dispose the VI controls before the container
      // On close there can still be pending ticks on the Timer
      // which can cause an ObjectDisposedException
      timer1.Enabled = false;
      // Hosted controls go before the editor; all three fields are set to null so
      // CreateMethodEditorInstance builds a fresh editor next time.
      m_wpfControlHost?.Dispose();
      m_wpfControlHost = null;

      m_winFormsControl?.Dispose();
      m_winFormsControl = null;

      ((IDisposable)m_msMethodEditor)?.Dispose();
      m_msMethodEditor = null;
      Trace.Write($"{DateTime.Now} Disposed ");
    }

    private void buttonCreateMethodEditor_Click(object sender, EventArgs e) {
      // Lets the user start an editor when this model has no block; marking the method modified
      // makes the next page validation save it through SaveMethod.
      CreateMethodEditorUi();
      m_EditMethod.SetModified();

      // Because the WPF Content Control has no size and the layout init is some how performed 
      // delayed. If the control is immediately after the hide hit, the control does not yet
      // consume the full size after vissible.
      ResizeMethodEditorControl();
    }

    /// <summary>
    /// The editor is released only when disposing and components exist, and InitializeComponent
    /// always creates components.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          DisposeVIMethodEditor();

          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-style setup: a 1000 ms timer drives timer1_Tick, and the create button's layout and
    /// text come from resources.
    /// </summary>
    private void InitializeComponent() {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(MsDevicePage));
      timer1 = new System.Windows.Forms.Timer(components);
      buttonCreateMethodEditor = new Button();
      SuspendLayout();
      //
      // timer1
      //
      timer1.Interval = 1000;
      timer1.Tick += timer1_Tick;
      //
      // buttonCreateMethodEditor
      //
      resources.ApplyResources(buttonCreateMethodEditor, "buttonCreateMethodEditor");
      buttonCreateMethodEditor.Name = "buttonCreateMethodEditor";
      buttonCreateMethodEditor.TabStop = false;
      buttonCreateMethodEditor.UseVisualStyleBackColor = true;
      buttonCreateMethodEditor.Click += buttonCreateMethodEditor_Click;
      //
      // MsDevicePage
      //
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(buttonCreateMethodEditor);
      Name = "MsDevicePage";
      ResumeLayout(false);
    }
  }
}
