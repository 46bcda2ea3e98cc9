/*
 * Provides the modal configuration dialog for a pump driver. It keeps the configuration both as
 * XML and as a parsed settings object, fills tabbed controls from the settings, and on OK writes
 * the edited values back. When the dialog opens, it asks the driver which devices are available.
 * The request is a compressed serialized message sent on a worker thread behind a waiting form,
 * and the answer fills the device list and enables or disables the other tabs. The chosen device's
 * hardware capabilities decide how many input port rows are shown, and on OK they are fetched
 * again and stored with the device. Errors from text boxes and grid cells are collected when
 * closing with OK, and the dialog stays open while any remain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.DDK.HelpTopics;
using Flux.Chromeleon.Fluspeed.Shared;
using Flux.Rheos.Driver;

namespace Flux.Chromeleon.Fluspeed.Configuration
{
	/// <summary>
	/// The configuration plugin form.
	/// </summary>
	[DriverID("Brimerel.PumpLPG3400XRS")]
	[CustomIcon("FluspeedPump.bmp")]
	public class PumpConfigurationForm : Form, IConfigurationPlugin, IConfigurationDescriptors
	{
	    /// <summary>
	    /// The parsed settings the dialog edits. They are replaced whenever Configuration is set
	    /// and saved back into the XML whenever Configuration is read. Both grids bind directly to
	    /// its Channels and InputPorts lists.
	    /// </summary>
	    private ConfigurationSettings _configurationSettings;
        /// <summary>
        /// Set by each ShowConfigurationDialog call and used afterwards for the parent window and,
        /// cast to IConfigSendReceive, for driver requests. It is null until the first such call.
        /// </summary>
        private IConfigDriverExchange _configDriverExchange;
        private readonly HelpManager _helpManager;
        /// <summary>
        /// The last XML received or produced. It is passed to SaveConfigurationSettings together
        /// with the settings on every read of Configuration.
        /// </summary>
        private string _configurationXml;

	    /// <summary>
        /// An enumeration of all the active instruments (from this driver type) that have been aggregate configured.
        /// </summary>
        private List<DeviceInfo> _deviceInfos;

	    /// <summary>
	    /// Small-icon-sized copies of the system information and warning icons, drawn once in the
	    /// constructor and swapped into _infoIcon by the two Show...Warning methods.
	    /// </summary>
	    private readonly Bitmap _infoBitmap;
        private readonly Bitmap _warningBitmap;

        /// <summary>
        /// Initializes a new instance of the <see cref="PumpConfigurationForm"/> class.
        /// </summary>
        public PumpConfigurationForm()
		{
			// The designer controls must exist before the icon label is resized below.
			InitializeComponent();

            // Starts from defaults so Configuration and ConfigurationReport give a result even if
            // the host never sets Configuration.
            _configurationXml = ConfigurationSettingsHelper.DefaultConfigurationXml;
            _configurationSettings = ConfigurationSettingsHelper.GetDefaultConfigurationSettings();

            _helpManager = new HelpManager();
            // Empty until the first device enumeration; UpdateControls treats an empty list as no
            // device found.
            _deviceInfos = new List<DeviceInfo>();

            // Each system icon is drawn scaled into a bitmap of the small icon size, with bicubic
            // interpolation for the downscaling. The Graphics is disposed after drawing, while the
            // bitmaps stay for the life of the form.
            var smallIconSize = SystemInformation.SmallIconSize;
            _infoIcon.Size = smallIconSize;
            _infoBitmap = new Bitmap(smallIconSize.Width, smallIconSize.Height);
            using (var graphics = Graphics.FromImage(_infoBitmap))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(SystemIcons.Information.ToBitmap(), new Rectangle(Point.Empty, smallIconSize));
            }

            _warningBitmap = new Bitmap(smallIconSize.Width, smallIconSize.Height);
            using (var graphics = Graphics.FromImage(_warningBitmap))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(SystemIcons.Warning.ToBitmap(), new Rectangle(Point.Empty, smallIconSize));
            }
        }

	    #region IConfigurationPlugin Members

        /// <summary>
        /// Gets or sets the configuration string.
        /// </summary>
        string IConfigurationPlugin.Configuration
        {
            get
            {
                // Each read rewrites the cached XML from the current settings, so values saved by
                // the closing handler reach the host only through this getter.
                _configurationXml = ConfigurationSettingsHelper.SaveConfigurationSettings(_configurationXml, _configurationSettings);
                return _configurationXml;
            }
            set
            {
                // The raw XML is kept as well as the parsed settings, so the next save starts from
                // what the host supplied.
                _configurationXml = value;
                _configurationSettings = ConfigurationSettingsHelper.LoadConfigurationSettings(value);
            }
        }

        /// <summary>
        /// Gets the configuration string as human readable text.
        /// </summary>
        /// <remarks>
        /// The plugin can choose to display its configuration in a user readable format as part of configuration reporting.
        /// </remarks>
        string IConfigurationPlugin.ConfigurationReport
        {
            get
            {
	            // Builds indented report lines, with two tabs for section headings and three for
	            // the entries under them; the format strings come from resources.
	            var report = new StringBuilder();

                report.AppendLine("\t\t" + String.Format(Properties.Resources.ReportDeviceNameFormat, _configurationSettings.PumpModuleDeviceName));
                // DeviceInfo is formatted through its ToString, the same text that ConnectInfo
                // returns.
                report.AppendLine("\t\t" + String.Format(Properties.Resources.ReportModuleIdFormat, _configurationSettings.DeviceInfo));

                report.AppendLine("\t\t" + Properties.Resources.ReportPressure);
                report.AppendLine("\t\t\t" + String.Format(Properties.Resources.ReportPressureUnitsFormat, _configurationSettings.PressureUnits));

                report.AppendLine("\t\t" + Properties.Resources.ReportSolvents);
                report.AppendLine("\t\t\t" + String.Format(Properties.Resources.ReportSolventNameFormat, "A", _configurationSettings.SolventAName));
                report.AppendLine("\t\t\t" + String.Format(Properties.Resources.ReportSolventNameFormat, "B", _configurationSettings.SolventBName));
                report.AppendLine("\t\t\t" + String.Format(Properties.Resources.ReportSolventNameFormat, "C", _configurationSettings.SolventCName));
                report.AppendLine("\t\t\t" + String.Format(Properties.Resources.ReportSolventNameFormat, "D", _configurationSettings.SolventDName));

                report.AppendLine("\t\t" + Properties.Resources.ReportSignals);
                // Only enabled channels are listed, and if none is enabled a single none entry is
                // written so the section is never empty. Example: channels enabled false, true,
                // false produce one line with the second channel's name.
                var anySignalEnabled = false;
                foreach (var channel in _configurationSettings.Channels)
                {
                    if (channel.Enabled)
                    {
                        report.AppendLine("\t\t\t" + channel.Name);
                        anySignalEnabled = true;
                    }
                }
                if (!anySignalEnabled)
                {
                    report.AppendLine("\t\t\t" + Properties.Resources.ReportNone);
                }
                // The duration is printed as TotalMilliseconds of the stored TimeSpan, a double.
                report.AppendLine("\t\t\t" + String.Format(Properties.Resources.ReportStrokeSyncSignalSignalDurationFormat, _configurationSettings.HomeTriggerSignalDuration.TotalMilliseconds));

                report.AppendLine("\t\t" + Properties.Resources.ReportInputs);
                // Input ports follow the same rule as channels: each enabled port by name, or one
                // none line.
                var anyInputPortEnabled = false;
                foreach (var inputPort in _configurationSettings.InputPorts)
                {
                    if (inputPort.Enabled)
                    {
                        report.AppendLine("\t\t\t" + inputPort.Name);
                        anyInputPortEnabled = true;
                    }
                }
                if (!anyInputPortEnabled)
                {
                    report.AppendLine("\t\t\t" + Properties.Resources.ReportNone);
                }

                return report.ToString();
            }
        }

        /// <summary>
        /// Show the configuration dialog.
        /// </summary>
        /// <param name="configDriverExchange">Config driver exchange.</param>
        /// <returns>True if successful configuration change.</returns>
        /// <remarks>
        /// <see cref="IConfigDriverExchange"/>
        /// </remarks>
        bool IConfigurationPlugin.ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            // Stored for the later refresh and closing handlers, which reuse its parent window and
            // its send/receive interface.
            _configDriverExchange = configDriverExchange;

            // Enumeration runs before the controls are filled and the grids are bound; an
            // exception from it is not caught here and leaves this method before the dialog is
            // shown. It calls UpdateControls, whose device selection triggers UpdateInputPorts. On
            // a first call the inputs grid has no data source yet, so that run returns early.
            this.SendReceiveDeviceEnumeration(_configDriverExchange.ParentWindow);

            // Each assignment raises TextChanged and so runs ValidateSettings over all fields.
            // Error marks for boxes not yet filled settle only once the last box, the stroke sync
            // duration, has been set.
            _mainDeviceNameTextBox.Text = _configurationSettings.PumpModuleDeviceName;
            _pumpDeviceNameTextBox.Text = _configurationSettings.PumpDeviceName;
            _solventANameTextBox.Text = _configurationSettings.SolventAName;
            _solventBNameTextBox.Text = _configurationSettings.SolventBName;
            _solventCNameTextBox.Text = _configurationSettings.SolventCName;
            _solventDNameTextBox.Text = _configurationSettings.SolventDName;

		    UnitConversion uc = new UnitConversion();
			// The items and the grid columns below are added anew on each call on this instance.
			_pressureUnitsComboBox.Items.Clear();
			_signalsDataGridView.Columns.Clear();
			_inputsDataGridView.Columns.Clear();
			_pressureUnitsComboBox.Items.Add(uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_BAR));
			_pressureUnitsComboBox.Items.Add(uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_MegaPascal));
			_pressureUnitsComboBox.Items.Add(uc.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitEnum_PSI));
            // Index 0 is selected first so a valid choice remains when the stored unit name is
            // none of the three items. Setting SelectedItem to a name not in the list leaves that
            // selection, and a matching display name from PhysUnitName replaces it.
            _pressureUnitsComboBox.SelectedIndex = 0;
			_pressureUnitsComboBox.SelectedItem = _configurationSettings.PressureUnits;

            // Columns are not generated. Each one is bound through a DataPropertyName taken from a
            // property lambda.
            _signalsDataGridView.AutoGenerateColumns = false;
            // The grid binds to the settings' own Channels list, so edits to enabled flags and
            // names land in _configurationSettings without any copy step in the closing handler.
            _signalsDataGridView.DataSource = _configurationSettings.Channels;
            DataGridViewTextBoxColumn idColumn;
            DataGridViewCheckBoxColumn enabledColumn;
            DataGridViewTextBoxColumn typeColumn;
            DataGridViewTextBoxColumn nameColumn;
            // Id is bound but hidden and Type is read-only, so only Enabled and Name can be
            // edited; Name fills the remaining width.
            _signalsDataGridView.Columns.AddRange(new DataGridViewColumn[]
            {
                (idColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName= Helpers.GetPropertyName<Channel, String>(c => c.Id),
                    Visible = false
                }),
                (enabledColumn = new DataGridViewCheckBoxColumn
                {
                    DataPropertyName = Helpers.GetPropertyName<Channel, bool>(c => c.Enabled),
                    HeaderText = Properties.Resources.EnabledColumnHeaderText,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
                }),
                (typeColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName = Helpers.GetPropertyName<Channel, String>(c => c.Type),
                    HeaderText = Properties.Resources.TypeColumnHeaderText,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                    ReadOnly = true
                }),
                (nameColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName = Helpers.GetPropertyName<Channel, String>(c => c.Name),
                    HeaderText = Properties.Resources.NameColumnHeaderText,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
                })

            });

            // The duration is shown in whole milliseconds; the closing handler converts the text
            // back with TimeSpan.FromMilliseconds.
            _strokeSyncSignalDurationTextBox.Text = _configurationSettings.HomeTriggerSignalDuration.TotalMilliseconds.ToString();

            _inputsDataGridView.AutoGenerateColumns = false;
            // Uses the same binding approach as the signals grid. Each column also gets a Name
            // equal to its property name, because UpdateInputPorts looks up the Index cell and
            // column by that name.
            _inputsDataGridView.DataSource = _configurationSettings.InputPorts;
            DataGridViewTextBoxColumn indexColumn;
            DataGridViewCheckBoxColumn inputEnabledColumn;
            DataGridViewTextBoxColumn inputNameColumn;
            _inputsDataGridView.Columns.AddRange(new DataGridViewColumn[]
            {
                (indexColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName= Helpers.GetPropertyName<InputPort, Int32>(c => c.Index),
                    Name = Helpers.GetPropertyName<InputPort, Int32>(c => c.Index),
                    Visible = false
                }),
                (inputEnabledColumn = new DataGridViewCheckBoxColumn
                {
                    DataPropertyName = Helpers.GetPropertyName<InputPort, bool>(c => c.Enabled),
                    Name = Helpers.GetPropertyName<InputPort, bool>(c => c.Enabled),
                    HeaderText = Properties.Resources.EnabledColumnHeaderText,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
                }),
                (inputNameColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName = Helpers.GetPropertyName<InputPort, String>(c => c.Name),
                    Name = Helpers.GetPropertyName<InputPort, String>(c => c.Name),
                    HeaderText = Properties.Resources.NameColumnHeaderText,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
                })
            });

            // Pads the port list to the selected device's input count and hides the rows beyond
            // it. On a first call this is the only run that does anything, since the data source
            // was null during enumeration.
            this.UpdateInputPorts();

            // Blocks until the form closes, and the closing handler cancels an OK close while
            // errors remain. So an OK result means the settings were checked and written back.
            // Closing with the Cancel button or the title-bar close gives Cancel and false.
            this.ShowDialog(configDriverExchange.ParentWindow);
            if (this.DialogResult == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the settings.
        /// </summary>
        private void ValidateSettings()
        {
            #region Devices Tab
            
            // main device name 

            if (_mainDeviceNameTextBox.Text.Length == 0)
            {
                // Checks run in the order empty, too long, pattern, leading digit, and only the
                // first failing one is shown. Example: an empty box reports only the empty-name
                // error.
                _errorProvider.SetError(_mainDeviceNameTextBox, Properties.Resources.EmptyDeviceName);
            }
            else if (_mainDeviceNameTextBox.Text.Length > Definitions.PumpModuleDeviceNameMaxLength)
            {
                _errorProvider.SetError(_mainDeviceNameTextBox, String.Format(Properties.Resources.InvalidDeviceNameLengthFormat, Definitions.PumpModuleDeviceNameMaxLength));
            }
            else if (!Regex.IsMatch(_mainDeviceNameTextBox.Text, Definitions.ValidDeviceNameRegex))
            {
                _errorProvider.SetError(_mainDeviceNameTextBox, Properties.Resources.InvalidDeviceName);
            }
            else if (_mainDeviceNameTextBox.Text.Length > 0 && Char.IsDigit(_mainDeviceNameTextBox.Text[0]))
            {
                // A name that passes the pattern but begins with a digit, such as one starting
                // with 1, still fails here.
                _errorProvider.SetError(_mainDeviceNameTextBox, Properties.Resources.DeviceNameStartsWithDigit);
            }
            else
            {
                // An empty string clears the mark, and the closing handler treats an empty error
                // text as no error.
                _errorProvider.SetError(_mainDeviceNameTextBox, String.Empty);
            }

            // secondary device name

            if (_pumpDeviceNameTextBox.Text.Length == 0)
            {
                // The pump device name goes through the same four checks with its own maximum
                // length.
                _errorProvider.SetError(_pumpDeviceNameTextBox, Properties.Resources.EmptyDeviceName);
            }
            else if (_pumpDeviceNameTextBox.Text.Length > Definitions.PumpDeviceNameMaxLength)
            {
                _errorProvider.SetError(_pumpDeviceNameTextBox, String.Format(Properties.Resources.InvalidDeviceNameLengthFormat, Definitions.PumpDeviceNameMaxLength));
            }
            else if (!Regex.IsMatch(_pumpDeviceNameTextBox.Text, Definitions.ValidDeviceNameRegex))
            {
                _errorProvider.SetError(_pumpDeviceNameTextBox, Properties.Resources.InvalidDeviceName);
            }
            else if (_pumpDeviceNameTextBox.Text.Length > 0 && Char.IsDigit(_pumpDeviceNameTextBox.Text[0]))
            {
                _errorProvider.SetError(_pumpDeviceNameTextBox, Properties.Resources.DeviceNameStartsWithDigit);
            }
            else
            {
                _errorProvider.SetError(_pumpDeviceNameTextBox, String.Empty);
            }

            #endregion

            #region Solvents Tab

            // solvent A name

            if (_solventANameTextBox.Text.Length == 0)
            {
                // Solvent names are checked only for being empty and for length; no pattern or
                // leading-digit rule applies to them.
                _errorProvider.SetError(_solventANameTextBox, Properties.Resources.EmptySolventAName);
            }
            else if (_solventANameTextBox.Text.Length > Definitions.SolventNameMaxLength)
            {
                _errorProvider.SetError(_solventANameTextBox, String.Format(Properties.Resources.InvalidSolventANameLengthFormat, Definitions.SolventNameMaxLength));
            }
            else
            {
                _errorProvider.SetError(_solventANameTextBox, String.Empty);
            }

            // solvent B name

            if (_solventBNameTextBox.Text.Length == 0)
            {
                _errorProvider.SetError(_solventBNameTextBox, Properties.Resources.EmptySolventBName);
            }
            else if (_solventBNameTextBox.Text.Length > Definitions.SolventNameMaxLength)
            {
                _errorProvider.SetError(_solventBNameTextBox, String.Format(Properties.Resources.InvalidSolventBNameLengthFormat, Definitions.SolventNameMaxLength));
            }
            else
            {
                _errorProvider.SetError(_solventBNameTextBox, String.Empty);
            }

            // solvent C name

            if (_solventCNameTextBox.Text.Length == 0)
            {
                _errorProvider.SetError(_solventCNameTextBox, Properties.Resources.EmptySolventCName);
            }
            else if (_solventCNameTextBox.Text.Length > Definitions.SolventNameMaxLength)
            {
                _errorProvider.SetError(_solventCNameTextBox, String.Format(Properties.Resources.InvalidSolventCNameLengthFormat, Definitions.SolventNameMaxLength));
            }
            else
            {
                _errorProvider.SetError(_solventCNameTextBox, String.Empty);
            }

            // solvent D name

            if (_solventDNameTextBox.Text.Length == 0)
            {
                _errorProvider.SetError(_solventDNameTextBox, Properties.Resources.EmptySolventDName);
            }
            else if (_solventDNameTextBox.Text.Length > Definitions.SolventNameMaxLength)
            {
                _errorProvider.SetError(_solventDNameTextBox, String.Format(Properties.Resources.InvalidSolventDNameLengthFormat, Definitions.SolventNameMaxLength));
            }
            else
            {
                _errorProvider.SetError(_solventDNameTextBox, String.Empty);
            }

            #endregion

            #region Signals Tab

            // stroke sync signal

            int strokeSyncSignalDuration;
            // Int32.TryParse rejects text such as 12.5 or an empty box, so only whole milliseconds
            // are accepted.
            if (!Int32.TryParse(_strokeSyncSignalDurationTextBox.Text, out strokeSyncSignalDuration))
            {
                _errorProvider.SetError(_strokeSyncSignalDurationTextBox, Properties.Resources.InvalidStrokeSyncSignalDurationString);
            }
            else
            {
                // Both bounds are inclusive: a value equal to the minimum or the maximum in
                // milliseconds passes. A value one millisecond outside fails with a message naming
                // both bounds.
                if (strokeSyncSignalDuration < Definitions.MinHomeTriggerSignalDuration.TotalMilliseconds || strokeSyncSignalDuration > Definitions.MaxHomeTriggerSignalDuration.TotalMilliseconds)
                {
                    _errorProvider.SetError(_strokeSyncSignalDurationTextBox, String.Format(Properties.Resources.StrokeSyncSignalDurationOutOfRangeFormat, Definitions.MinHomeTriggerSignalDuration.TotalMilliseconds, Definitions.MaxHomeTriggerSignalDuration.TotalMilliseconds));
                }
                else
                {
                    // A parsed, in-range value clears any earlier mark on the box.
                    _errorProvider.SetError(_strokeSyncSignalDurationTextBox, String.Empty);
                }
            }

            #endregion
        }

        /// <summary>
        /// Called when the <see cref="Button.Click" /> event occurs on the help button.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnHelpButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Opens help for the topic of the selected tab. A failure, including the exception
                // for an unknown tab, is shown in a message box instead of escaping the click
                // handler.
                _helpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
            }
            catch (Exception exception)
            {
                CenteredMessageBox.Show(this, exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Called when the Help system requests help.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="hlpevent">Help Event arguments.</param>
        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
             try
            {
                _helpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
                // Marked handled only after the help call succeeds; on an exception the event
                // stays unhandled and the message is shown.
                hlpevent.Handled = true;
            }
            catch (Exception exception)
            {
                CenteredMessageBox.Show(this, exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

		/// <summary>
		/// Gets the current help topic for the currenly active tab.
		/// </summary>
		/// <returns>The current help topic.</returns>
		private TopicId GetCurrentHelpTopic()
		{
			// Each of the five tab pages maps to one topic, and any other selection throws for the
			// calling handler to report.
			var selectedTab = _tabControl.SelectedTab;
			if (selectedTab == _generalTabPage)
			{
				return TopicId.GenLCscLpgPcfConfiguringGeneral;
			}
			else if (selectedTab == _devicesTabPage)
			{
				return TopicId.GenLCscLpgPcfConfiguringDevices;
			}
			else if (selectedTab == _solventsTabPage)
			{
				return TopicId.GenLCscLpgPcfConfiguringSolvents;
			}
			else if (selectedTab == _signalsTabPage)
			{
				return TopicId.GenLCscLpgPcfConfiguringSignals;
			}
			else if (selectedTab == _inputsTabPage)
			{
				return TopicId.GenLCscLpgPcfConfiguringInputs;
			}
			else
			{
			    throw new InvalidOperationException(Properties.Resources.NoHelpTopicId);
            }
		    
		}

		#endregion

		#region IConfigurationDescriptors Members

		/// <summary>
        /// Gets descriptive information about the currently configured instrument.
        /// </summary>
        /// <remarks>
        /// The text is display as part of configuration reporting and to embed a configuration in a data source or method.
        /// </remarks>
        public string ConnectInfo
        {
			get
			{
				// Uses the same DeviceInfo text as the report and as the device matching in
				// UpdateControls.
				return _configurationSettings.DeviceInfo.ToString();
			}
        }

        /// <summary>
        /// Gets descriptive information about a given instrument channel interface.
        /// </summary>
        /// <param name="instrument">An <see cref="InstrumentID"/> with the instrument channel number.</param>
        /// <returns> A string provided by the driver with descriptive information about the instrument and the configuration. The text is display as part of configuration reporting and to embed a configuration in a data source or method.</returns>
        public string InstrumentInfo(InstrumentID instrument)
        {
			// No per-instrument information is given: every instrument gets an empty string.
			return string.Empty;
        }

		#endregion

		#region Event Handlers

        /// <summary>
        /// Called when the pump device name text box text changed.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnPumpDeviceNameTextBoxTextChanged(object sender, EventArgs e)
        {
            // Each text box handler validates all fields, not just its own, so every mark stays
            // current.
            this.ValidateSettings();
        }

        /// <summary>
        /// Called when the main device name text box text changed.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnMainDeviceNameTextBoxTextChanged(object sender, EventArgs e)
        {
            this.ValidateSettings();
        }

        /// <summary>
        /// Called when the stroke sync signal duration text box text changed.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnStrokeSyncSignalDurationTextBoxTextChanged(object sender, EventArgs e)
        {
            this.ValidateSettings();
        }

        /// <summary>
        /// Called when the refresh device ids button clicked.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnRefreshDeviceIdsButtonClick(object sender, EventArgs e)
        {
            try
            {
                // _configDriverExchange is assigned before the dialog is shown, so it exists
                // whenever this button can be clicked. Errors from the exchange, including a
                // failure response, are shown here.
                this.SendReceiveDeviceEnumeration(_configDriverExchange.ParentWindow);
            }
            catch (Exception exception)
            {
                CenteredMessageBox.Show(this, exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sends a <see cref="DeviceEnumerationRequest"/> to the driver and waits for a <see cref="DeviceEnumerationResponse"/>.
        /// </summary>
        /// <param name="owner">Handle of the owning window.</param>
        private void SendReceiveDeviceEnumeration(IWin32Window owner)
        {
            // The exchange must also implement IConfigSendReceive. Without it no request can be
            // made, and the method throws with a resource message.
            var sendReceive = _configDriverExchange as IConfigSendReceive;
            if (sendReceive == null)
            {
                throw new NullReferenceException(Properties.Resources.NoSendReceive);
            }

            var deviceEnumerationRequest = new DeviceEnumerationRequest();
            // The enumeration request is serialized into the envelope, then the whole envelope is
            // serialized and compressed. The response is unwrapped in the reverse order below.
            var sendReceiveRequest = new SendReceiveRequest
            {
                Code = SendReceiveRequest.RequestCode.DeviceEnumeration,
                Emulated = false,
                Version = Definitions.CurrentVersion,
                Request = ObjectSerializer.Serialize(deviceEnumerationRequest)
            };
            var requestString = StringCompressor.Compress(ObjectSerializer.Serialize(sendReceiveRequest));
            // Stays empty unless the worker thread's call assigns it.
            var responseString = String.Empty;

            // The event is handed to the waiting form, and the worker blocks on it so the driver
            // call starts only after it is signalled. The wait cursor and the waiting form are
            // disposed when the block ends.
            using (var sendReceiveFormLoadedEvent = new AutoResetEvent(false))
            using (var waitCursor = new WaitCursor())
            using (var sendReceiveForm = new SendReceiveWaitingForm(sendReceiveFormLoadedEvent))
            {
                var sendReceiveThread = new Thread(() =>
                {
                    sendReceiveFormLoadedEvent.WaitOne();
                    // A fixed delay from Definitions comes before the driver call.
                    Thread.Sleep(Definitions.DeviceEnumerationDelay);
                    // responseString is captured by the lambda and filled as an out argument on the worker
                    // thread. It is read below only after ShowDialog returns, and that happens
                    // only after this call has finished and the form was closed.
                    sendReceive.SendReceiveEx(requestString, out responseString);
                    // The form must be closed on the thread that owns it, so the worker marshals
                    // Close through Invoke. Closing the form ends the ShowDialog call below.
                    if (sendReceiveForm.InvokeRequired)
                    {
                        sendReceiveForm.Invoke(new MethodInvoker(sendReceiveForm.Close));
                    }
                    else
                    {
                        sendReceiveForm.Close();
                    }
                });

                sendReceiveForm.TopLabel.Text = Properties.Resources.SendReceiveDeviceEnumerationWaitingFormMessage;
                sendReceiveForm.Text = this.Text;
                // The thread starts before ShowDialog, whose modal message loop runs while the
                // driver call is in progress. ShowDialog returns only when the worker closes the
                // form.
                sendReceiveThread.Start();
                sendReceiveForm.ShowDialog(owner);
            }

            // Decompresses, deserializes the envelope and checks its code before deserializing the
            // inner response. A non-success code becomes an exception carrying the driver's
            // description.
            var sendReceiveResponse = ObjectSerializer.Deserialize<SendReceiveResponse>(StringCompressor.Decompress(responseString));
            if (sendReceiveResponse.Code != SendReceiveResponse.ResponseCode.Success)
            {
                throw new Exception(sendReceiveResponse.Description);
            }

            var deviceEnumerationResponse = ObjectSerializer.Deserialize<DeviceEnumerationResponse>(sendReceiveResponse.Response);
            // Replaces the previous device list entirely; UpdateControls then rebuilds the combo
            // box from it.
            _deviceInfos = deviceEnumerationResponse.DeviceInfos;

            this.UpdateControls();
        }

        /// <summary>
        /// Updates the controls.
        /// </summary>
        private void UpdateControls()
        {
            // The combo box is rebuilt from scratch on each enumeration.
            _deviceIdComboBox.Items.Clear();

            // With no device, OK and every tab except General are disabled. OnTabControlSelecting
            // then refuses to switch to the disabled tabs.
            var isDeviceFound = _deviceInfos.Count > 0;

            _deviceIdComboBox.Enabled = isDeviceFound;
            _okButton.Enabled = isDeviceFound;
            _devicesTabPage.Enabled = isDeviceFound;
            _solventsTabPage.Enabled = isDeviceFound;
            _signalsTabPage.Enabled = isDeviceFound;
            _inputsTabPage.Enabled = isDeviceFound;

            // The no-devices warning and the simulation warning share one label and icon, so the
            // later call wins. Here the label is hidden when a device was found, and
            // ShowSimulationWarning below may show it again.
            this.ShowNoDevicesDetectedWarning(!isDeviceFound);

            if(!isDeviceFound)
            {
                // A saved configuration whose device is not listed gets a warning, while fresh
                // default settings do not.
                if (!_configurationSettings.DefaultSettings)
                {
                    CenteredMessageBox.Show(_configDriverExchange.ParentWindow, String.Format(Properties.Resources.ConfiguredPumpNotListed, _configurationSettings.DeviceInfo), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return;
            }

            // Real devices come first and simulated ones after them. So index 0, the fallback
            // choice, is a real device whenever one exists.
            var commDeviceInfos = new List<DeviceInfo>(_deviceInfos.Where(deviceInfo => deviceInfo.ConnectionInfo.CommType.Code != CommTypeCode.Simulated));
            var simulatedDeviceInfos = new List<DeviceInfo>(_deviceInfos.Where(deviceInfo => deviceInfo.ConnectionInfo.CommType.Code == CommTypeCode.Simulated));

            _deviceIdComboBox.Items.AddRange(commDeviceInfos.ToArray());
            _deviceIdComboBox.Items.AddRange(simulatedDeviceInfos.ToArray());

            var match = false;
            // The stored device is found by comparing ToString texts, since the list holds objects
            // deserialized from the driver's answer. Example: a stored device whose text equals
            // the third item's text selects that item.
            foreach (var item in _deviceIdComboBox.Items)
            {
                if (String.Compare(item.ToString(), _configurationSettings.DeviceInfo.ToString()) != 0)
                {
                    continue;
                }

                match = true;
                // Setting the selection raises SelectedIndexChanged, whose handler also updates
                // the warning and the input ports.
                _deviceIdComboBox.SelectedItem = item;
                break;
            }

            if (!match)
            {
                // Without a match the first item is chosen; it exists because the list is not
                // empty at this point.
                _deviceIdComboBox.SelectedIndex = 0;
            }

            var selectedItem = (DeviceInfo)_deviceIdComboBox.SelectedItem;
            // The warning is set again from the final selection, whether or not the selection
            // event already did so.
            this.ShowSimulationWarning(selectedItem.ConnectionInfo.CommType.Code == CommTypeCode.Simulated);


            // The same warning as above, here for a saved device that is absent while other
            // devices were found.
            if (!match && !_configurationSettings.DefaultSettings)
            {
                CenteredMessageBox.Show(_configDriverExchange.ParentWindow, String.Format(Properties.Resources.ConfiguredPumpNotListed, _configurationSettings.DeviceInfo), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Updates the visible input ports according to the current hardware capabilities.
        /// </summary>
        private void UpdateInputPorts()
        {
            // There is nothing to update before ShowConfigurationDialog has bound the grid, or
            // while no device is selected.
            if (_inputsDataGridView.DataSource == null)
            {
                return;
            }

            var selectedItem = (DeviceInfo)_deviceIdComboBox.SelectedItem;
            if (selectedItem == null)
            {
				return;
            }

            // The selected device's digital input count sets how many ports are shown. Example: a
            // list of 2 ports and a count of 4 gains ports with Index 2 and 3, named with the
            // numbers 3 and 4 through DefaultInputPortNameFormat.
            var inputPortCount = selectedItem.HardwareCapabilities.DigInCount;

            // append enough input ports if requires

            var currencyManager = (CurrencyManager)BindingContext[_inputsDataGridView.DataSource];
            // Binding is suspended while the bound list grows and resumed afterwards.
            currencyManager.SuspendBinding();
            for (var i = _configurationSettings.InputPorts.Count; i < inputPortCount; i++)
            {
                _configurationSettings.InputPorts.Add(new InputPort
                {
	                Index = i,
                    Enabled = false,
                    Name = String.Format(Definitions.DefaultInputPortNameFormat, i + 1)
                });
            }
            // After resuming, the grid is detached and reattached so its rows are rebuilt from the
            // grown list, and the Index column is hidden again afterwards.
            currencyManager.ResumeBinding();

            // detach datasource

            _inputsDataGridView.DataSource = null;

            // attach datasource

            _inputsDataGridView.DataSource = _configurationSettings.InputPorts;

            // set visibility of rows

            foreach (DataGridViewRow row in _inputsDataGridView.Rows)
            {
                // Ports are kept, not removed, when the count drops. Example: a list of 8 with a
                // count of 4 keeps Index 4 to 7 as hidden rows, and the closing handler removes
                // them on OK. The cell is found by the column Name set in ShowConfigurationDialog.
                row.Visible = (int)row.Cells[Helpers.GetPropertyName<InputPort, Int32>(c => c.Index)].Value < inputPortCount;
            }

            // set visibility of columns

            _inputsDataGridView.Columns[Helpers.GetPropertyName<InputPort, Int32>(c => c.Index)].Visible = false;
        }

        /// <summary>
        /// Sends receives hardware capabilities request.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="connectionInfo">The connection information.</param>
        /// <returns>Hardware capabilities.</returns>
        private HardwareCapabilities SendReceiveHardwareCapabilities(IWin32Window owner, ConnectionInfo connectionInfo)
        {
            // Follows the same envelope, compression and worker-thread pattern as
            // SendReceiveDeviceEnumeration, here asking for the capabilities of one connection.
            var sendReceive = _configDriverExchange as IConfigSendReceive;
            if (sendReceive == null)
            {
                throw new NullReferenceException(Properties.Resources.NoSendReceive);
            }

            // Only the connection info identifies the device to query.
            var hardwareCapabilitiesRequest = new HardwareCapabilitiesRequest
            {
	            ConnectionInfo = connectionInfo
            };
            var sendReceiveRequest = new SendReceiveRequest
            {
                Code = SendReceiveRequest.RequestCode.HardwareCapabilities,
                Emulated = false,
                Version = Definitions.CurrentVersion,
                Request = ObjectSerializer.Serialize(hardwareCapabilitiesRequest)
            };
            var requestString = StringCompressor.Compress(ObjectSerializer.Serialize(sendReceiveRequest));
            var responseString = String.Empty;

            using (var sendReceiveFormLoadedEvent = new AutoResetEvent(false))
            using (var waitCursor = new WaitCursor())
            using (var sendReceiveForm = new SendReceiveWaitingForm(sendReceiveFormLoadedEvent))
            {
                var sendReceiveThread = new Thread(() =>
                {
                    sendReceiveFormLoadedEvent.WaitOne();
                    // Uses its own delay constant, separate from the enumeration delay.
                    Thread.Sleep(Definitions.HardwareCapabilitiesDelay);
                    sendReceive.SendReceiveEx(requestString, out responseString);
                    if (sendReceiveForm.InvokeRequired)
                    {
                        sendReceiveForm.Invoke(new MethodInvoker(sendReceiveForm.Close));
                    }
                    else
                    {
                        sendReceiveForm.Close();
                    }
                });

                sendReceiveForm.TopLabel.Text = Properties.Resources.SendReceiveHardwareCapabilitiesWaitingFormMessage;
                sendReceiveForm.Text = this.Text;
                sendReceiveThread.Start();
                // When called from the closing handler the owner is this form, so the waiting form
                // opens over the configuration dialog.
                sendReceiveForm.ShowDialog(owner);
            }

            // A non-success code throws; in the closing handler that cancels the close and shows
            // the message.
            var sendReceiveResponse = ObjectSerializer.Deserialize<SendReceiveResponse>(StringCompressor.Decompress(responseString));
            if (sendReceiveResponse.Code != SendReceiveResponse.ResponseCode.Success)
            {
                throw new Exception(sendReceiveResponse.Description);
            }

		    var hardwareCapabilitiesResponse = ObjectSerializer.Deserialize<HardwareCapabilitiesResponse>(sendReceiveResponse.Response);
            // Returned rather than stored; the caller builds the saved DeviceInfo from it.
            return hardwareCapabilitiesResponse.HardwareCapabilities;
        }

        /// <summary>
        /// Called when the device id combo box selected index changed.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnDeviceIdComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Both the warning and the visible input rows follow the selection, and a simulated
            // device shows the information icon and text.
            var selectedItem = (DeviceInfo)_deviceIdComboBox.SelectedItem;
            this.ShowSimulationWarning(selectedItem.ConnectionInfo.CommType.Code == CommTypeCode.Simulated);

            this.UpdateInputPorts();
        }

        /// <summary>
        /// Shows the no device detected warning.
        /// </summary>
        /// <param name="show">If set to <c>true</c> warning is shown, otherwise hidden.</param>
        private void ShowNoDevicesDetectedWarning(bool show)
        {
            // Sets the text and warning icon on the shared label even when hiding it.
            // ShowSimulationWarning therefore sets its own text and icon each time.
            _infoLabel.Text = Properties.Resources.NoDevicesDetectedWarning;
            _infoIcon.Image = _warningBitmap;
            _infoLabel.Visible = show;
            _infoIcon.Visible = show;
        }

        /// <summary>
        /// Shows the simulation warning.
        /// </summary>
        /// <param name="show">If set to <c>true</c> warning is shown and hidden otherwise.</param>
        private void ShowSimulationWarning(bool show)
        {
            // Uses the information icon rather than the warning icon.
            _infoLabel.Text = Properties.Resources.SimulationModeWarning;
            _infoIcon.Image = _infoBitmap;
            _infoLabel.Visible = show;
            _infoIcon.Visible = show;
        }

        /// <summary>
        /// Called when the solvent A name text box text changed.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnSolventANameTextBoxTextChanged(object sender, EventArgs e)
        {
	        // Like the other text box handlers, this validates every field.
	        this.ValidateSettings();
        }

        /// <summary>
        /// Called when the solvent B name text box text changed.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnSolventBNameTextBoxTextChanged(object sender, EventArgs e)
        {
	        this.ValidateSettings();
        }

        /// <summary>
        /// Called when the solvent C name text box text changed.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnSolventCNameTextBoxTextChanged(object sender, EventArgs e)
        {
	        this.ValidateSettings();
        }

        /// <summary>
        /// Called when the solvent D name text box text changed.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnSolventDNameTextBoxTextChanged(object sender, EventArgs e)
        {
	        this.ValidateSettings();
        }

        /// <summary>
        /// Called when the pump configuration form is closing.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnPumpConfigurationFormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close is checked and saved. Cancel and the title-bar close pass straight
            // through without copying the text box values into the settings.
            if (this.DialogResult != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Refreshes every error mark first, so the collection below sees current results
                // even for boxes never edited.
                this.ValidateSettings();

                var errorMessages = new List<string>();

                // Only direct children of each tab page are checked. The validated text boxes all
                // sit directly on their tab pages; a control nested deeper would not be seen. The
                // children are read first: Mono's ErrorProvider adds an icon control to the page for
                // each control it is asked about, and the loop would go on over those.
                foreach (TabPage tabPage in _tabControl.TabPages)
                {
                    foreach (Control control in tabPage.Controls.Cast<Control>().ToList())
                    {
                        var errorText = _errorProvider.GetError(control);
                        if (!String.IsNullOrEmpty(errorText))
                        {
                            errorMessages.Add(errorText);
                        }
                    }
                }

                // Grid cells carry the ErrorText set by the cell validating handlers, and these
                // are collected together with the error provider texts.
                for (var rowIndex = 0; rowIndex < _signalsDataGridView.Rows.Count; ++rowIndex)
                {
                    for (var columnIndex = 0; columnIndex < _signalsDataGridView.Columns.Count; ++columnIndex)
                    {
                        var errorText = _signalsDataGridView.Rows[rowIndex].Cells[columnIndex].ErrorText;
                        if (!String.IsNullOrEmpty(errorText))
                        {
                            errorMessages.Add(errorText);
                        }
                    }
                }

                for (var rowIndex = 0; rowIndex < _inputsDataGridView.Rows.Count; ++rowIndex)
                {
                    for (var columnIndex = 0; columnIndex < _inputsDataGridView.Columns.Count; ++columnIndex)
                    {
                        var errorText = _inputsDataGridView.Rows[rowIndex].Cells[columnIndex].ErrorText;
                        if (!String.IsNullOrEmpty(errorText))
                        {
                            errorMessages.Add(errorText);
                        }    
                    }
                }

                // Duplicates are dropped, so two cells with the same problem give one line. The
                // close is cancelled and the dialog stays open.
                if (errorMessages.Count > 0)
                {
                    var errorMessageBuilder = new StringBuilder();
                    foreach (var item in errorMessages.Distinct().ToList())
                    {
                        errorMessageBuilder.AppendFormat(Properties.Resources.ErrorItemFormat, item);
                    }

                    CenteredMessageBox.Show(this, String.Format(Properties.Resources.ErrorMessageFormat, errorMessageBuilder), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                    return;
                }

                // OK is disabled when no device was found, so a device is selected here. The
                // capabilities are fetched again at save time and not taken from the enumeration
                // result.
                var selectedItem = (DeviceInfo)_deviceIdComboBox.SelectedItem;
                var hardwareCapabilities = this.SendReceiveHardwareCapabilities(this, selectedItem.ConnectionInfo);

                // A new DeviceInfo joins the chosen connection with the freshly queried
                // capabilities.
                _configurationSettings.DeviceInfo = new DeviceInfo
                                                    {
	                                                    ConnectionInfo = selectedItem.ConnectionInfo,
	                                                    HardwareCapabilities = hardwareCapabilities
                                                    };
                // Text box values are copied only now. The grid edits already sit in the bound
                // lists.
                _configurationSettings.PumpModuleDeviceName = _mainDeviceNameTextBox.Text;
                _configurationSettings.PumpDeviceName = _pumpDeviceNameTextBox.Text;
                // The combo box text, the display name of the selected unit, is stored.
                _configurationSettings.PressureUnits =_pressureUnitsComboBox.Text;
                _configurationSettings.SolventAName = _solventANameTextBox.Text;
                _configurationSettings.SolventBName = _solventBNameTextBox.Text;
                _configurationSettings.SolventCName = _solventCNameTextBox.Text;
                _configurationSettings.SolventDName = _solventDNameTextBox.Text;
                // Drops ports beyond the new input count; example: with a count of 4, ports with
                // Index 4 and up are removed. Hidden rows kept by UpdateInputPorts last only until
                // here.
                _configurationSettings.InputPorts.RemoveAll(p => p.Index >= _configurationSettings.DeviceInfo.HardwareCapabilities.DigInCount);
                // The text already passed TryParse in ValidateSettings, so this conversion
                // succeeds; the value is in milliseconds.
                _configurationSettings.HomeTriggerSignalDuration = TimeSpan.FromMilliseconds(Convert.ToInt32(_strokeSyncSignalDurationTextBox.Text));
                // Marks the settings as chosen by the user, which turns on the not-listed warnings
                // in UpdateControls on later enumerations.
                _configurationSettings.DefaultSettings = false;
            }
            catch (Exception exception)
            {
                // Any failure while saving, including the capabilities request, cancels the close
                // so the user can retry or cancel.
                CenteredMessageBox.Show(this, String.Format(Properties.Resources.ApplySettingsFailureFormat, exception.Message), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Called when the signals data grid viewdata error.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnSignalsDataGridViewDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Only commit errors that carry an exception are reported and suppressed; other
            // contexts keep the grid's default handling.
            if (e.Exception != null && e.Context == DataGridViewDataErrorContexts.Commit)
            {
                CenteredMessageBox.Show(this, e.Exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.ThrowException = false;
            }
        }

        /// <summary>
        /// Called when validating the signals data grid view cell.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnSignalsDataGridViewCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only the Name column is checked, in the same order as device names: empty, too long,
            // pattern, leading digit, with the first failure winning.
            if (_signalsDataGridView.Columns[e.ColumnIndex].DataPropertyName == Helpers.GetPropertyName<Channel, string>(c => c.Name))
            {
                var newChannelName = e.FormattedValue.ToString();
                var cell = _signalsDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

                if (newChannelName.Length == 0)
                {
                    // The edit is not cancelled. The cell keeps its ErrorText, which the closing
                    // handler collects to block OK.
                    cell.ErrorText = Properties.Resources.EmptyChannelName;
                    return;
                }

                if (newChannelName.Length > Definitions.ChannelNameMaxLength)
                {
                    cell.ErrorText = String.Format(Properties.Resources.InvalidChannelNameLengthFormat, Definitions.ChannelNameMaxLength);
                    return;
                }

                if (!Regex.IsMatch(newChannelName, Definitions.ValidDeviceNameRegex))
                {
                    cell.ErrorText = Properties.Resources.InvalidChannelName;
                    return;
                }

                if (newChannelName.Length > 0 && Char.IsDigit(newChannelName[0]))
                {
                    cell.ErrorText = Properties.Resources.ChannelNameStartsWithDigit;
                    return;
                }

                // Clearing the text removes this cell from the closing handler's error list.
                cell.ErrorText = String.Empty;
            }
        }

        /// <summary>
        /// Called when the inputs data grid view data error.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnInputsDataGridViewDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Handled the same way as for the signals grid.
            if (e.Exception != null && e.Context == DataGridViewDataErrorContexts.Commit)
            {
                CenteredMessageBox.Show(this, e.Exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.ThrowException = false;
            }
        }

        /// <summary>
        /// Called when validating the inputs data grid view cell.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnInputsDataGridViewCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Input port names go through the same four checks as channel names, with their own
            // maximum length and messages.
            if (_inputsDataGridView.Columns[e.ColumnIndex].DataPropertyName == Helpers.GetPropertyName<InputPort, string>(c => c.Name))
            {
                var newInputPortName = e.FormattedValue.ToString();
                var cell = _inputsDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

                if (newInputPortName.Length == 0)
                {
                    cell.ErrorText = Properties.Resources.EmptyInputPortName;
                    return;
                }
                
                if (newInputPortName.Length > Definitions.InputPortNameMaxLength)
                {
                    cell.ErrorText = String.Format(Properties.Resources.InvalidInputPortNameLengthFormat, Definitions.InputPortNameMaxLength);
                    return;
                }

                if (!Regex.IsMatch(newInputPortName, Definitions.ValidDeviceNameRegex))
                {
                    cell.ErrorText = Properties.Resources.InvalidInputPortName;
                    return;
                }

                if (newInputPortName.Length > 0 && Char.IsDigit(newInputPortName[0]))
                {
                    cell.ErrorText = Properties.Resources.InputPortNameStartsWithDigit;
                    return;
                }

                cell.ErrorText = String.Empty;
            }
        }

        /// <summary>
        /// Called when the tab control selecting.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Data associated with this event.</param>
        private void OnTabControlSelecting(object sender, TabControlCancelEventArgs e)
        {
            // Blocks switching to the tabs that UpdateControls disabled when no device was found.
            e.Cancel = !e.TabPage.Enabled;
        }

		#endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// The designer container; the error provider and the tooltip are created into it and
        /// disposed with it.
        /// </summary>
        private IContainer components;
        private TextBox _pumpDeviceNameTextBox;
        /// <summary>
        /// Its DialogResult is OK and it is the accept button, so Enter and a click both lead to
        /// the OK path of the closing handler.
        /// </summary>
        private Button _okButton;
        /// <summary>
        /// CausesValidation is off and its DialogResult is Cancel, so it closes without the OK
        /// checks.
        /// </summary>
        private Button _cancelButton;
        private Label _pumpDeviceNameLabel;
        private Button _helpButton;
        /// <summary>
        /// One error provider marks all validated text boxes, and the closing handler reads its
        /// texts back.
        /// </summary>
        private ErrorProvider _errorProvider;
        private Label _deviceIdLabel;
        private ComboBox _deviceIdComboBox;
        private TextBox _mainDeviceNameTextBox;
        private Label _mainDeviceNameLabel;
        private Label _pressureUnitsLabel;
        private ComboBox _pressureUnitsComboBox;
        private ToolTip _toolTip;
        private TabControl _tabControl;
        private TabPage _generalTabPage;
        private TabPage _devicesTabPage;
        private TabPage _solventsTabPage;
        private TextBox _solventDNameTextBox;
        private Label _solventDNameLabel;
        private TextBox _solventCNameTextBox;
        private Label _solventCNameLabel;
        private TextBox _solventBNameTextBox;
        private Label _solventBNameLabel;
        private TextBox _solventANameTextBox;
        private Label _solventANameLabel;
        private TabPage _signalsTabPage;
        private DataGridView _signalsDataGridView;
        private Button _refreshDeviceIdsButton;
        /// <summary>
        /// A label used only to show one of the two icon bitmaps next to _infoLabel.
        /// </summary>
        private Label _infoIcon;
        private Label _infoLabel;
        private TabPage _inputsTabPage;
        private DataGridView _inputsDataGridView;
        private TextBox _strokeSyncSignalDurationTextBox;
        private Label _strokeSyncSignalDurationLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed here; base.Dispose releases the form and its
            // child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PumpConfigurationForm));
            this._pumpDeviceNameTextBox = new TextBox();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this._pumpDeviceNameLabel = new Label();
            this._helpButton = new Button();
            this._errorProvider = new ErrorProvider(this.components);
            this._deviceIdComboBox = new ComboBox();
            this._deviceIdLabel = new Label();
            this._mainDeviceNameLabel = new Label();
            this._mainDeviceNameTextBox = new TextBox();
            this._pressureUnitsComboBox = new ComboBox();
            this._pressureUnitsLabel = new Label();
            this._toolTip = new ToolTip(this.components);
            this._solventDNameTextBox = new TextBox();
            this._solventCNameTextBox = new TextBox();
            this._solventBNameTextBox = new TextBox();
            this._solventANameTextBox = new TextBox();
            this._signalsDataGridView = new DataGridView();
            this._infoIcon = new Label();
            this._infoLabel = new Label();
            this._refreshDeviceIdsButton = new Button();
            this._inputsDataGridView = new DataGridView();
            this._tabControl = new TabControl();
            this._generalTabPage = new TabPage();
            this._devicesTabPage = new TabPage();
            this._solventsTabPage = new TabPage();
            this._solventDNameLabel = new Label();
            this._solventCNameLabel = new Label();
            this._solventBNameLabel = new Label();
            this._solventANameLabel = new Label();
            this._signalsTabPage = new TabPage();
            this._strokeSyncSignalDurationTextBox = new TextBox();
            this._strokeSyncSignalDurationLabel = new Label();
            this._inputsTabPage = new TabPage();
            ((ISupportInitialize)(this._errorProvider)).BeginInit();
            ((ISupportInitialize)(this._signalsDataGridView)).BeginInit();
            ((ISupportInitialize)(this._inputsDataGridView)).BeginInit();
            this._tabControl.SuspendLayout();
            this._generalTabPage.SuspendLayout();
            this._devicesTabPage.SuspendLayout();
            this._solventsTabPage.SuspendLayout();
            this._signalsTabPage.SuspendLayout();
            this._inputsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pumpDeviceNameTextBox
            // 
            resources.ApplyResources(this._pumpDeviceNameTextBox, "_pumpDeviceNameTextBox");
            this._pumpDeviceNameTextBox.Name = "_pumpDeviceNameTextBox";
            this._toolTip.SetToolTip(this._pumpDeviceNameTextBox, resources.GetString("_pumpDeviceNameTextBox.ToolTip"));
            this._pumpDeviceNameTextBox.TextChanged += new EventHandler(this.OnPumpDeviceNameTextBoxTextChanged);
            // 
            // _okButton
            // 
            this._okButton.DialogResult = DialogResult.OK;
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._toolTip.SetToolTip(this._okButton, resources.GetString("_okButton.ToolTip"));
            this._okButton.UseVisualStyleBackColor = true;
            // 
            // _cancelButton
            // 
            this._cancelButton.CausesValidation = false;
            this._cancelButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._toolTip.SetToolTip(this._cancelButton, resources.GetString("_cancelButton.ToolTip"));
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _pumpDeviceNameLabel
            // 
            resources.ApplyResources(this._pumpDeviceNameLabel, "_pumpDeviceNameLabel");
            this._pumpDeviceNameLabel.Name = "_pumpDeviceNameLabel";
            // 
            // _helpButton
            // 
            resources.ApplyResources(this._helpButton, "_helpButton");
            this._helpButton.Name = "_helpButton";
            this._toolTip.SetToolTip(this._helpButton, resources.GetString("_helpButton.ToolTip"));
            this._helpButton.UseVisualStyleBackColor = true;
            this._helpButton.Click += new EventHandler(this.OnHelpButtonClick);
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // _deviceIdComboBox
            // 
            this._deviceIdComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._deviceIdComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._deviceIdComboBox, "_deviceIdComboBox");
            this._deviceIdComboBox.Name = "_deviceIdComboBox";
            this._toolTip.SetToolTip(this._deviceIdComboBox, resources.GetString("_deviceIdComboBox.ToolTip"));
            this._deviceIdComboBox.SelectedIndexChanged += new EventHandler(this.OnDeviceIdComboBoxSelectedIndexChanged);
            // 
            // _deviceIdLabel
            // 
            resources.ApplyResources(this._deviceIdLabel, "_deviceIdLabel");
            this._deviceIdLabel.Name = "_deviceIdLabel";
            // 
            // _mainDeviceNameLabel
            // 
            resources.ApplyResources(this._mainDeviceNameLabel, "_mainDeviceNameLabel");
            this._mainDeviceNameLabel.Name = "_mainDeviceNameLabel";
            // 
            // _mainDeviceNameTextBox
            // 
            resources.ApplyResources(this._mainDeviceNameTextBox, "_mainDeviceNameTextBox");
            this._mainDeviceNameTextBox.Name = "_mainDeviceNameTextBox";
            this._toolTip.SetToolTip(this._mainDeviceNameTextBox, resources.GetString("_mainDeviceNameTextBox.ToolTip"));
            this._mainDeviceNameTextBox.TextChanged += new EventHandler(this.OnMainDeviceNameTextBoxTextChanged);
            // 
            // _pressureUnitsComboBox
            // 
            this._pressureUnitsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._pressureUnitsComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._pressureUnitsComboBox, "_pressureUnitsComboBox");
            this._pressureUnitsComboBox.Name = "_pressureUnitsComboBox";
            this._toolTip.SetToolTip(this._pressureUnitsComboBox, resources.GetString("_pressureUnitsComboBox.ToolTip"));
            // 
            // _pressureUnitsLabel
            // 
            resources.ApplyResources(this._pressureUnitsLabel, "_pressureUnitsLabel");
            this._pressureUnitsLabel.Name = "_pressureUnitsLabel";
            // 
            // _solventDNameTextBox
            // 
            resources.ApplyResources(this._solventDNameTextBox, "_solventDNameTextBox");
            this._solventDNameTextBox.Name = "_solventDNameTextBox";
            this._toolTip.SetToolTip(this._solventDNameTextBox, resources.GetString("_solventDNameTextBox.ToolTip"));
            this._solventDNameTextBox.TextChanged += new EventHandler(this.OnSolventDNameTextBoxTextChanged);
            // 
            // _solventCNameTextBox
            // 
            resources.ApplyResources(this._solventCNameTextBox, "_solventCNameTextBox");
            this._solventCNameTextBox.Name = "_solventCNameTextBox";
            this._toolTip.SetToolTip(this._solventCNameTextBox, resources.GetString("_solventCNameTextBox.ToolTip"));
            this._solventCNameTextBox.TextChanged += new EventHandler(this.OnSolventCNameTextBoxTextChanged);
            // 
            // _solventBNameTextBox
            // 
            resources.ApplyResources(this._solventBNameTextBox, "_solventBNameTextBox");
            this._solventBNameTextBox.Name = "_solventBNameTextBox";
            this._toolTip.SetToolTip(this._solventBNameTextBox, resources.GetString("_solventBNameTextBox.ToolTip"));
            this._solventBNameTextBox.TextChanged += new EventHandler(this.OnSolventBNameTextBoxTextChanged);
            // 
            // _solventANameTextBox
            // 
            resources.ApplyResources(this._solventANameTextBox, "_solventANameTextBox");
            this._solventANameTextBox.Name = "_solventANameTextBox";
            this._toolTip.SetToolTip(this._solventANameTextBox, resources.GetString("_solventANameTextBox.ToolTip"));
            this._solventANameTextBox.TextChanged += new EventHandler(this.OnSolventANameTextBoxTextChanged);
            // 
            // _signalsDataGridView
            // 
            this._signalsDataGridView.AllowUserToAddRows = false;
            this._signalsDataGridView.AllowUserToDeleteRows = false;
            this._signalsDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this._signalsDataGridView, "_signalsDataGridView");
            this._signalsDataGridView.Name = "_signalsDataGridView";
            this._toolTip.SetToolTip(this._signalsDataGridView, resources.GetString("_signalsDataGridView.ToolTip"));
            this._signalsDataGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.OnSignalsDataGridViewCellValidating);
            this._signalsDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.OnSignalsDataGridViewDataError);
            // 
            // _infoIcon
            // 
            resources.ApplyResources(this._infoIcon, "_infoIcon");
            this._infoIcon.Name = "_infoIcon";
            this._toolTip.SetToolTip(this._infoIcon, resources.GetString("_infoIcon.ToolTip"));
            // 
            // _infoLabel
            // 
            resources.ApplyResources(this._infoLabel, "_infoLabel");
            this._infoLabel.Name = "_infoLabel";
            this._toolTip.SetToolTip(this._infoLabel, resources.GetString("_infoLabel.ToolTip"));
            // 
            // _refreshDeviceIdsButton
            // 
            resources.ApplyResources(this._refreshDeviceIdsButton, "_refreshDeviceIdsButton");
            this._refreshDeviceIdsButton.Name = "_refreshDeviceIdsButton";
            this._toolTip.SetToolTip(this._refreshDeviceIdsButton, resources.GetString("_refreshDeviceIdsButton.ToolTip"));
            this._refreshDeviceIdsButton.UseVisualStyleBackColor = true;
            this._refreshDeviceIdsButton.Click += new EventHandler(this.OnRefreshDeviceIdsButtonClick);
            // 
            // _inputsDataGridView
            // 
            this._inputsDataGridView.AllowUserToAddRows = false;
            this._inputsDataGridView.AllowUserToDeleteRows = false;
            this._inputsDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this._inputsDataGridView, "_inputsDataGridView");
            this._inputsDataGridView.Name = "_inputsDataGridView";
            this._toolTip.SetToolTip(this._inputsDataGridView, resources.GetString("_inputsDataGridView.ToolTip"));
            this._inputsDataGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.OnInputsDataGridViewCellValidating);
            this._inputsDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.OnInputsDataGridViewDataError);
            // 
            // _tabControl
            // 
            this._tabControl.Controls.Add(this._generalTabPage);
            this._tabControl.Controls.Add(this._devicesTabPage);
            this._tabControl.Controls.Add(this._solventsTabPage);
            this._tabControl.Controls.Add(this._signalsTabPage);
            this._tabControl.Controls.Add(this._inputsTabPage);
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            this._tabControl.Selecting += new TabControlCancelEventHandler(this.OnTabControlSelecting);
            // 
            // _generalTabPage
            // 
            this._generalTabPage.Controls.Add(this._infoIcon);
            this._generalTabPage.Controls.Add(this._infoLabel);
            this._generalTabPage.Controls.Add(this._refreshDeviceIdsButton);
            this._generalTabPage.Controls.Add(this._deviceIdComboBox);
            this._generalTabPage.Controls.Add(this._deviceIdLabel);
            resources.ApplyResources(this._generalTabPage, "_generalTabPage");
            this._generalTabPage.Name = "_generalTabPage";
            this._generalTabPage.UseVisualStyleBackColor = true;
            // 
            // _devicesTabPage
            // 
            this._devicesTabPage.Controls.Add(this._mainDeviceNameLabel);
            this._devicesTabPage.Controls.Add(this._mainDeviceNameTextBox);
            this._devicesTabPage.Controls.Add(this._pumpDeviceNameLabel);
            this._devicesTabPage.Controls.Add(this._pumpDeviceNameTextBox);
            resources.ApplyResources(this._devicesTabPage, "_devicesTabPage");
            this._devicesTabPage.Name = "_devicesTabPage";
            this._devicesTabPage.UseVisualStyleBackColor = true;
            // 
            // _solventsTabPage
            // 
            this._solventsTabPage.Controls.Add(this._solventDNameTextBox);
            this._solventsTabPage.Controls.Add(this._solventDNameLabel);
            this._solventsTabPage.Controls.Add(this._solventCNameTextBox);
            this._solventsTabPage.Controls.Add(this._solventCNameLabel);
            this._solventsTabPage.Controls.Add(this._solventBNameTextBox);
            this._solventsTabPage.Controls.Add(this._solventBNameLabel);
            this._solventsTabPage.Controls.Add(this._solventANameTextBox);
            this._solventsTabPage.Controls.Add(this._solventANameLabel);
            this._solventsTabPage.Controls.Add(this._pressureUnitsComboBox);
            this._solventsTabPage.Controls.Add(this._pressureUnitsLabel);
            resources.ApplyResources(this._solventsTabPage, "_solventsTabPage");
            this._solventsTabPage.Name = "_solventsTabPage";
            this._solventsTabPage.UseVisualStyleBackColor = true;
            // 
            // _solventDNameLabel
            // 
            resources.ApplyResources(this._solventDNameLabel, "_solventDNameLabel");
            this._solventDNameLabel.Name = "_solventDNameLabel";
            // 
            // _solventCNameLabel
            // 
            resources.ApplyResources(this._solventCNameLabel, "_solventCNameLabel");
            this._solventCNameLabel.Name = "_solventCNameLabel";
            // 
            // _solventBNameLabel
            // 
            resources.ApplyResources(this._solventBNameLabel, "_solventBNameLabel");
            this._solventBNameLabel.Name = "_solventBNameLabel";
            // 
            // _solventANameLabel
            // 
            resources.ApplyResources(this._solventANameLabel, "_solventANameLabel");
            this._solventANameLabel.Name = "_solventANameLabel";
            // 
            // _signalsTabPage
            // 
            this._signalsTabPage.Controls.Add(this._strokeSyncSignalDurationTextBox);
            this._signalsTabPage.Controls.Add(this._strokeSyncSignalDurationLabel);
            this._signalsTabPage.Controls.Add(this._signalsDataGridView);
            resources.ApplyResources(this._signalsTabPage, "_signalsTabPage");
            this._signalsTabPage.Name = "_signalsTabPage";
            this._signalsTabPage.UseVisualStyleBackColor = true;
            // 
            // _strokeSyncSignalDurationTextBox
            // 
            resources.ApplyResources(this._strokeSyncSignalDurationTextBox, "_strokeSyncSignalDurationTextBox");
            this._strokeSyncSignalDurationTextBox.Name = "_strokeSyncSignalDurationTextBox";
            this._strokeSyncSignalDurationTextBox.TextChanged += new EventHandler(this.OnStrokeSyncSignalDurationTextBoxTextChanged);
            // 
            // _strokeSyncSignalDurationLabel
            // 
            resources.ApplyResources(this._strokeSyncSignalDurationLabel, "_strokeSyncSignalDurationLabel");
            this._strokeSyncSignalDurationLabel.Name = "_strokeSyncSignalDurationLabel";
            // 
            // _inputsTabPage
            // 
            this._inputsTabPage.Controls.Add(this._inputsDataGridView);
            resources.ApplyResources(this._inputsTabPage, "_inputsTabPage");
            this._inputsTabPage.Name = "_inputsTabPage";
            this._inputsTabPage.UseVisualStyleBackColor = true;
            // 
            // PumpConfigurationForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._tabControl);
            this.Controls.Add(this._helpButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PumpConfigurationForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.OnPumpConfigurationFormClosing);
            this.HelpRequested += new HelpEventHandler(this.OnHelpRequested);
            ((ISupportInitialize)(this._errorProvider)).EndInit();
            ((ISupportInitialize)(this._signalsDataGridView)).EndInit();
            ((ISupportInitialize)(this._inputsDataGridView)).EndInit();
            this._tabControl.ResumeLayout(false);
            this._generalTabPage.ResumeLayout(false);
            this._generalTabPage.PerformLayout();
            this._devicesTabPage.ResumeLayout(false);
            this._devicesTabPage.PerformLayout();
            this._solventsTabPage.ResumeLayout(false);
            this._solventsTabPage.PerformLayout();
            this._signalsTabPage.ResumeLayout(false);
            this._signalsTabPage.PerformLayout();
            this._inputsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
	}
}
