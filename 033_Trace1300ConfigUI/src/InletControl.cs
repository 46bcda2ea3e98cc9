/*
 * Edits one inlet's configuration, and the name of the column at the same index, through WinForms
 * data binding. Bind clears and rebuilds every binding for the inlet at a given index, with
 * m_Binding set so that the change handlers return early while values are being pushed in. Each
 * checkbox handler writes its value into the config and then recomputes spinner ranges, control
 * states and, for some, validation errors. A change of inlet type replaces the whole config with a
 * clone of the device template and calls Bind again. The two temperature spinners limit each
 * other, so the maximum cannot be set below the minimum.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using CmHelpers;
using Trace1300Utils;

namespace Trace1300.ConfigUI
{
	/// <summary>
	/// Overrides the three ControlBase hooks for limits, enablement and validation, and calls the
	/// base version first in the first two.
	/// </summary>
	public class InletControl : ControlBase
	{
		/// <summary>
		/// Supplies the shared configuration, the device templates and the name checks used by
		/// every method here.
		/// </summary>
		private ConfigUi m_ConfigUi;
		/// <summary>
		/// Index shared by the inlet list and the column list; it pairs an inlet with its column.
		/// </summary>
		private int m_InletIndex;
		/// <summary>
		/// Replaced by a new object when the type changes, so it must not be cached anywhere else.
		/// </summary>
		private TraceInletConfig m_Config;
		private ColumnConfig m_ColumnConfig;
		/// <summary>
		/// Starts unset and is recorded at the end of Bind, so the type handler can tell a real
		/// type change from a repeated event.
		/// </summary>
		private InletType m_PreviousInletType = (InletType)(-1);
		/// <summary>
		/// True only inside Bind; handlers check it so that values pushed in by binding are not
		/// written back and do not set off further work.
		/// </summary>
		private bool m_Binding;
		/// <summary>
		/// Set when the minimum temperature sits on its lower bound (within 0.00001).
		/// SetControlLimits then carries the value along with the bound: with CO2 cryo at -50,
		/// switching to N2 moves the value to -100.
		/// </summary>
		private bool m_MinimumTempValueTracksLowerLimit;

		#region constructor and binding
		public InletControl()
		{
			InitializeComponent();

			// One handler serves both temperature spinners and tells them apart by sender.
			numericUpDownMinimumTemperature.ValueChanged += OnTemperatureValueChanged;
			numericUpDownMaximumTemperature.ValueChanged += OnTemperatureValueChanged;
			comboBoxType.SelectedIndexChanged += OnComboBoxTypeSelectedIndexChanged;
			checkBoxInstalled.CheckedChanged += OnCheckBoxInstalledCheckedChanged;
			checkBoxUseCryo.CheckedChanged += OnCheckBoxUseCryoCheckedChanged;
			textBoxName.Leave += OnTextBoxNameLeave;
			textBoxColumnName.Leave += OnTextBoxColumnNameLeave;
			numericUpDownMinimumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
			numericUpDownMaximumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
			numericUpDownMaximumPressure.Leave += OnNumericUpDownLeavePreventEmpty;
			numericUpDownMaximumPressureRate.Leave += OnNumericUpDownLeavePreventEmpty;
			numericUpDownMaximumFlow.Leave += OnNumericUpDownLeavePreventEmpty;
			checkBoxHasGasSwitchingValve.CheckedChanged += OnCheckBoxHasGSVCheckedChanged;
			checkBoxSupportsHeConservation.CheckedChanged += OnCheckBoxHeConserveCheckedChanged;
		}
		/// <summary>
		/// Each source holds a single object and is emptied and refilled on every Bind.
		/// </summary>
		private readonly BindingSource m_BindingSource = new BindingSource();
		private readonly BindingSource m_ColumnBindingSource = new BindingSource();

		/// <summary>
		/// May run many times on one control, as ApplyDefaultsFromTemplate does. The old bindings
		/// are cleared first because WinForms rejects a second binding to the same control
		/// property.
		/// </summary>
		public void Bind(ConfigUi configUi, int inletIndex)
		{
			m_Binding = true;
			try
			{
				m_ConfigUi = configUi;
				m_InletIndex = inletIndex;

				checkBoxInstalled.DataBindings.Clear();
				textBoxName.DataBindings.Clear();
				textBoxColumnName.DataBindings.Clear();
				comboBoxType.DataBindings.Clear();
				numericUpDownMaximumTemperature.DataBindings.Clear();
				numericUpDownMinimumTemperature.DataBindings.Clear();
				numericUpDownMaximumPressure.DataBindings.Clear();
				numericUpDownMaximumPressureRate.DataBindings.Clear();
				numericUpDownMaximumFlow.DataBindings.Clear();
				comboBoxGasType.DataBindings.Clear();
				checkBoxUseCryo.DataBindings.Clear();
				checkBoxSupportsBackflush.DataBindings.Clear();
				checkBoxHasGasSwitchingValve.DataBindings.Clear();
				checkBoxSupportsHeConservation.DataBindings.Clear();
				m_BindingSource.Clear();
				m_ColumnBindingSource.Clear();

				m_Config = m_ConfigUi.Config.InstalledInletConfigs[inletIndex] as TraceInletConfig;
				// Runs before the bindings are added so the spinner ranges already fit the values
				// binding pushes in. With m_Binding set, only the tracking flag is recomputed
				// here.
				SetControlLimits();

				m_BindingSource.Add(m_Config);
				// A column name is bound only when a column exists at this inlet's index.
				if (m_ConfigUi.Config.InstalledColumnConfigs.Count > inletIndex)
				{
					// Bind the corresponding column configuration
					m_ColumnConfig = m_ConfigUi.Config.InstalledColumnConfigs[inletIndex];
					m_ColumnBindingSource.Add(m_ColumnConfig);
					textBoxColumnName.DataBindings.Add("Text", m_ColumnBindingSource, "ModuleName");
				}

				// OnPropertyChanged writes each click into the config at once, instead of waiting
				// for the control to validate.
				checkBoxInstalled.DataBindings.Add("Checked", m_BindingSource, "IsUsed", true, DataSourceUpdateMode.OnPropertyChanged);
				textBoxName.DataBindings.Add("Text", m_BindingSource, "ModuleName");
				BindComboBox<InletType>(comboBoxType, m_BindingSource, "Type", m_ConfigUi.SupportedInletTypes, type => type.ToString());
				numericUpDownMaximumTemperature.DataBindings.Add("Value", m_BindingSource, "TemperatureConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
				numericUpDownMinimumTemperature.DataBindings.Add("Value", m_BindingSource, "TemperatureConfig.LowerLimit", true, DataSourceUpdateMode.OnPropertyChanged);
				numericUpDownMaximumPressure.DataBindings.Add("Value", m_BindingSource, "PressureConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
				numericUpDownMaximumFlow.DataBindings.Add("Value", m_BindingSource, "FlowConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
				// The pressure-rate spinner stays unbound when the config has no pressure-rate
				// section; SetControlLimits blanks it instead.
				if (m_Config.PressureRateConfig != null)
				{
					numericUpDownMaximumPressureRate.DataBindings.Add("Value", m_BindingSource, "PressureRateConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
				}

				// The carrier gas choices come from the template for the current type; with no
				// template the combo is left unbound.
				var template = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
				if (template != null)
				{
					BindComboBox<GasType>(comboBoxGasType, m_BindingSource, "UsedGasType", template.SupportedGasTypes, gas => gas.ToString());
				}
				checkBoxUseCryo.DataBindings.Add("Checked", m_BindingSource, "HasCryogenics", true, DataSourceUpdateMode.OnPropertyChanged);
				checkBoxSupportsBackflush.DataBindings.Add("Checked", m_BindingSource, "SupportsBackFlush", true, DataSourceUpdateMode.OnPropertyChanged);
				checkBoxHasGasSwitchingValve.DataBindings.Add("Checked", m_BindingSource, "HasGasSamplingValve", true, DataSourceUpdateMode.OnPropertyChanged);
				checkBoxSupportsHeConservation.DataBindings.Add("Checked", m_BindingSource, "SupportsHeConservation", true, DataSourceUpdateMode.OnPropertyChanged);
				m_PreviousInletType = m_Config.Type;
			}
			finally
			{
				m_Binding = false;
			}
			// Runs after m_Binding is cleared, once every control holds its bound value.
			EnableDisableControls();
		}
		#endregion

		#region events
		private void OnComboBoxTypeSelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_Binding)
			{
				return;
			}
			// Acts only on a real change. ApplyDefaultsFromTemplate rebinds, so the next line
			// reads the type of the new config object.
			if (m_Config.Type != m_PreviousInletType)
			{
				SetControlLimits();
				ApplyDefaultsFromTemplate();
				EnableDisableControls();
			}
			m_PreviousInletType = m_Config.Type;
		}
		
		private void OnCheckBoxInstalledCheckedChanged(object sender, EventArgs e)
		{
			if (m_Binding)
			{
				return;
			}
			// The column's used flag follows the inlet's, so both are in or out together.
			m_Config.IsUsed = checkBoxInstalled.Checked;
			if (m_ColumnConfig != null)
			{
				m_ColumnConfig.IsUsed = m_Config.IsUsed;
			}
			SetControlLimits();
			EnableDisableControls();
			ValidateControls();
		}

		private void OnCheckBoxHasGSVCheckedChanged(object sender, EventArgs e)
		{
			if (m_Binding)
			{
				return;
			}
			// A gas sampling valve lowers the temperature ceiling to 150, so the limits are
			// recomputed.
			m_Config.HasGasSamplingValve = checkBoxHasGasSwitchingValve.Checked;
			SetControlLimits();
			EnableDisableControls();
			ValidateControls();
		}

		private void OnCheckBoxHeConserveCheckedChanged(object sender, EventArgs e)
		{
			if (m_Binding)
			{
				return;
			}
			m_Config.SupportsHeConservation = checkBoxSupportsHeConservation.Checked;
			SetControlLimits();
			EnableDisableControls();
		}

		private void OnCheckBoxUseCryoCheckedChanged(object sender, EventArgs e)
		{
			if (m_Binding)
			{
				return;
			}
			// Cryogenics changes the temperature floor through GetTemperatureLowerLimit.
			m_Config.HasCryogenics = checkBoxUseCryo.Checked;
			SetControlLimits();
			EnableDisableControls();
		}

		private void OnTemperatureValueChanged(object sender, EventArgs e)
		{
			// Each spinner's value becomes the opposite spinner's bound. Example: a minimum of 40
			// makes 40 the lowest the maximum may go. This runs even during binding.
			if (sender == numericUpDownMinimumTemperature)
			{
				numericUpDownMaximumTemperature.Minimum = numericUpDownMinimumTemperature.Value;
			}
			else if (sender == numericUpDownMaximumTemperature)
			{
				numericUpDownMinimumTemperature.Maximum = numericUpDownMaximumTemperature.Value;
			}
			// Keep the minimum temperature value tracking the minimum temperature limit.
			if (m_Binding)
			{
				return;
			}
			// Outside binding the tracking flag follows each user edit; during binding
			// SetControlLimits computes it instead.
			m_MinimumTempValueTracksLowerLimit = Math.Abs(
				numericUpDownMinimumTemperature.Value - numericUpDownMinimumTemperature.Minimum)
				< Convert.ToDecimal(0.00001);
		}
		/// <summary>
		/// The name is copied and checked when focus leaves the box, so validation sees the final
		/// text.
		/// </summary>
		private void OnTextBoxNameLeave(object sender, EventArgs e)
		{
			m_Config.ModuleName = textBoxName.Text;
			ValidateControls();
		}
		private void OnTextBoxColumnNameLeave(object sender, EventArgs e)
		{
			m_ColumnConfig.ModuleName = textBoxColumnName.Text;
			ValidateControls();
		}
		#endregion

		/// <summary>
		/// Wired in InitializeComponent rather than in the constructor.
		/// </summary>
		private void comboBoxGasType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_Binding)
			{
				return;
			}
			// Validate whether GSV can be used with the currently selected carrier gas.
			this.ValidateControls();
		}
		/// <summary>
		/// Puts a clone of the template into the shared inlet list, keeping only the name, used
		/// flag and location of the old config. Bind then attaches to the new object. If the clone
		/// is not an InletConfig, nothing changes.
		/// </summary>
		private void ApplyDefaultsFromTemplate()
		{
			var template = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
			if (template != null)
			{
				var configCopy = template.Clone() as InletConfig;
				if (configCopy != null)
				{
					configCopy.ModuleName = m_Config.ModuleName;
					configCopy.IsUsed = m_Config.IsUsed;
					configCopy.Location = m_Config.Location;
					m_ConfigUi.Config.InstalledInletConfigs[m_InletIndex] = configCopy;
					Bind(m_ConfigUi, m_InletIndex);
				}
			}
		}

		/// <summary>
		/// Without a valve the template's user upper limit is used; with no template the result is
		/// 0.
		/// </summary>
		private double GetTemperatureUpperLimit()
		{
			double upperLimit = 0.0;
			if (m_Config.HasGasSamplingValve)
			{
				// If a GSV is installed, set the max temperature to 150 C
				upperLimit = 150.0;
			}
			else
			{
				var template = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
				if (template != null)
				{
					upperLimit = template.TemperatureConfig.RangeLabelUpperLimitUser;
				}
			}
			return upperLimit;
		}

		/// <summary>
		/// With cryogenics, N2 gives -100 and CO2 gives -50; any other cryo type leaves 0.
		/// Otherwise the template's user lower limit is used, or 0 when there is no template.
		/// </summary>
		private double GetTemperatureLowerLimit()
		{
			double lowerLimit = 0.0;
			if (m_Config.HasCryogenics)
			{
				switch (m_ConfigUi.Config.UsedCryoType)
				{
					case CryoGasType.Liquid_N2:
						lowerLimit = -100.0;
						break;
					case CryoGasType.Liquid_CO2:
						lowerLimit = -50.0;
						break;
				}
			}
			else
			{
				var template = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
				if (template != null)
				{
					lowerLimit = template.TemperatureConfig.RangeLabelLowerLimitUser;
				}
			}
			return lowerLimit;
		}

		#region ControlBase members
		internal override void ValidateControls()
		{
			// Errors are cleared first; an unused inlet shows none.
			ClearErrors();
			if (m_Config.IsUsed)
			{
				string message = null;
				// The uniqueness check runs only if the name is valid, so message holds the text
				// from whichever check failed.
				if (!m_ConfigUi.CheckModuleNameIsValid(m_Config, out message) ||
					!m_ConfigUi.CheckModuleNameUnique(m_Config, out message))
				{
					SetError(textBoxName, message);
				}
				if (m_ColumnConfig != null)
				{
					if (!m_ConfigUi.CheckModuleNameIsValid(m_ColumnConfig, out message) ||
						!m_ConfigUi.CheckModuleNameUnique(m_ColumnConfig, out message))
					{
						SetError(textBoxColumnName, message);
					}
				}
				// The error for a sampling valve with hydrogen carrier is shown on the gas combo,
				// not on the valve checkbox.
				if (m_Config.HasGasSamplingValve && (m_Config.UsedGasType == GasType.Hydrogen))
				{
					SetError(comboBoxGasType, Properties.Resources.ERR_GsvNotCompatibleWithHydrogenCarrier);
				}
			}
		}

		protected override void SetControlLimits()
		{
			base.SetControlLimits();
			var template = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
			if (template != null)
			{
				if (template.TemperatureConfig != null)
				{
					// During Bind the type handler does not run, so the flag is taken from the
					// spinner's current position.
					if (m_Binding)
					{
						m_MinimumTempValueTracksLowerLimit = Math.Abs(
							numericUpDownMinimumTemperature.Value - numericUpDownMinimumTemperature.Minimum)
							< Convert.ToDecimal(0.00001);
					}

					// Saved before the ranges change, because NumericUpDown pulls Value into a new
					// Minimum/Maximum; comparing against these shows whether that happened.
					decimal oldMin = numericUpDownMinimumTemperature.Value;
					decimal oldMax = numericUpDownMaximumTemperature.Value;

					numericUpDownMaximumTemperature.DecimalPlaces =
						numericUpDownMinimumTemperature.DecimalPlaces =
						template.TemperatureConfig.Digits;
					// Both spinners get the same outer range; the cross-limits from
					// OnTemperatureValueChanged are set again when their values next change.
					numericUpDownMaximumTemperature.Maximum =
						numericUpDownMinimumTemperature.Maximum = (decimal)GetTemperatureUpperLimit();
					numericUpDownMaximumTemperature.Minimum =
						numericUpDownMinimumTemperature.Minimum = (decimal)GetTemperatureLowerLimit();
					labelRangeMaximumTemperature.Text = labelRangeMinimumTemperature.Text =
						GetRangeLabel(template.TemperatureConfig, GetTemperatureUpperLimit(), GetTemperatureLowerLimit());

					// Keep the minimum temperature value tracking the minimum temperature limit.
					if (m_MinimumTempValueTracksLowerLimit && !m_Binding)
					{
						numericUpDownMinimumTemperature.Value = numericUpDownMinimumTemperature.Minimum;
					}

					// A clamped value is also written straight to the config. Example: an old
					// maximum of 250 with a valve added becomes 150 in UpperLimit.
					if (oldMin < numericUpDownMinimumTemperature.Minimum)
					{
						m_Config.TemperatureConfig.LowerLimit = Convert.ToDouble(numericUpDownMinimumTemperature.Minimum);
						numericUpDownMinimumTemperature.Value = numericUpDownMinimumTemperature.Minimum;
					}

					if (oldMax > numericUpDownMaximumTemperature.Maximum)
					{
						m_Config.TemperatureConfig.UpperLimit = Convert.ToDouble(numericUpDownMaximumTemperature.Maximum);
						numericUpDownMaximumTemperature.Value = numericUpDownMaximumTemperature.Maximum;
					}
				}
				if (template.PressureConfig != null)
				{
					numericUpDownMaximumPressure.DecimalPlaces = template.PressureConfig.Digits;
					numericUpDownMaximumPressure.Maximum = (decimal)template.PressureConfig.RangeLabelUpperLimitUser;
					numericUpDownMaximumPressure.Minimum = (decimal)template.PressureConfig.RangeLabelLowerLimitUser;
					labelRangeMaximumPressure.Text = GetRangeLabel(template.PressureConfig);
				}
				if (template.FlowConfig != null)
				{
					numericUpDownMaximumFlow.DecimalPlaces = template.FlowConfig.Digits;
					numericUpDownMaximumFlow.Maximum = (decimal)template.FlowConfig.RangeLabelUpperLimitUser;
					numericUpDownMaximumFlow.Minimum = (decimal)template.FlowConfig.RangeLabelLowerLimitUser;
					labelRangeMaximumFlow.Text = GetRangeLabel(template.FlowConfig);
				}

				// The pressure-rate range comes from the inlet's own config, not from the
				// template.
				if (m_Config.PressureRateConfig != null)
				{
					numericUpDownMaximumPressureRate.DecimalPlaces = m_Config.PressureRateConfig.Digits;
					numericUpDownMaximumPressureRate.Maximum = (decimal)m_Config.PressureRateConfig.RangeLabelUpperLimitUser;
					numericUpDownMaximumPressureRate.Minimum = (decimal)m_Config.PressureRateConfig.RangeLabelLowerLimitUser;
					labelRangeMaximumPressureRate.Text = GetRangeLabel(m_Config.PressureRateConfig);
				}
				else
				{
					numericUpDownMaximumPressureRate.Text =
					labelRangeMaximumPressureRate.Text = string.Empty;
				}
			}
		}

		protected override void EnableDisableControls()
		{
			base.EnableDisableControls();
			// The template is null when none is found or it is not a TraceInletConfig, and then
			// the limit fields are disabled.
			var template = m_ConfigUi.GetDeviceTemplate(m_Config.Type) as TraceInletConfig;

			bool isInstalled = checkBoxInstalled.Checked;
			// The type combo and the feature checkboxes also need EnableDeviceTypeControls; names
			// and limits need only the installed box.
			bool isInstalledAndEnabled = isInstalled && m_ConfigUi.EnableDeviceTypeControls;

			labelName.Enabled = textBoxName.Enabled = labelColumnName.Enabled = textBoxColumnName.Enabled = labelType.Enabled = isInstalled;
			labelColumnName.Visible = textBoxColumnName.Visible = m_ColumnConfig != null;
			comboBoxType.Enabled = isInstalledAndEnabled;
			labelMaximumTemperature.Enabled = labelRangeMaximumTemperature.Enabled = numericUpDownMaximumTemperature.Enabled
				= labelMinimumTemperature.Enabled = labelRangeMinimumTemperature.Enabled = numericUpDownMinimumTemperature.Enabled
				= labelMaximumPressure.Enabled = labelRangeMaximumPressure.Enabled = numericUpDownMaximumPressure.Enabled
				= labelMaximumFlow.Enabled = labelRangeMaximumFlow.Enabled = numericUpDownMaximumFlow.Enabled = isInstalled && template != null;
			labelCarrierGas.Enabled = comboBoxGasType.Enabled = isInstalled && template != null;
			labelMaximumPressureRate.Enabled = labelRangeMaximumPressureRate.Enabled = numericUpDownMaximumPressureRate.Enabled = isInstalled && template != null && m_Config.PressureRateConfig != null;
			// The cryo box appears only for CoolOnColumn inlets when the configuration allows
			// cryogenics.
			checkBoxUseCryo.Visible = m_Config.Type == InletType.CoolOnColumn && m_ConfigUi.CryogenicsAllowed;
			checkBoxUseCryo.Enabled = isInstalledAndEnabled;
			checkBoxSupportsBackflush.Enabled = isInstalledAndEnabled && !checkBoxSupportsHeConservation.Checked;
			// Valve and helium conservation appear only for SSL inlets with ConfigVersion above 1.
			// Checking either one disables the other, and helium conservation also disables
			// backflush.
			checkBoxHasGasSwitchingValve.Visible = checkBoxSupportsHeConservation.Visible = (m_Config.Type == InletType.SSL && m_ConfigUi.Config.ConfigVersion > 1);
			checkBoxHasGasSwitchingValve.Enabled = isInstalledAndEnabled && !checkBoxSupportsHeConservation.Checked;
			checkBoxSupportsHeConservation.Enabled = isInstalledAndEnabled && !checkBoxHasGasSwitchingValve.Checked;
		}
		#endregion

		#region generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InletControl));
			this.checkBoxInstalled = new System.Windows.Forms.CheckBox();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.labelName = new System.Windows.Forms.Label();
			this.comboBoxType = new System.Windows.Forms.ComboBox();
			this.labelType = new System.Windows.Forms.Label();
			this.labelMaximumTemperature = new System.Windows.Forms.Label();
			this.numericUpDownMaximumTemperature = new System.Windows.Forms.NumericUpDown();
			this.labelMinimumTemperature = new System.Windows.Forms.Label();
			this.numericUpDownMinimumTemperature = new System.Windows.Forms.NumericUpDown();
			this.labelMaximumPressure = new System.Windows.Forms.Label();
			this.numericUpDownMaximumPressure = new System.Windows.Forms.NumericUpDown();
			this.labelMaximumFlow = new System.Windows.Forms.Label();
			this.numericUpDownMaximumFlow = new System.Windows.Forms.NumericUpDown();
			this.labelRangeMaximumTemperature = new System.Windows.Forms.Label();
			this.labelRangeMinimumTemperature = new System.Windows.Forms.Label();
			this.labelRangeMaximumPressure = new System.Windows.Forms.Label();
			this.labelRangeMaximumFlow = new System.Windows.Forms.Label();
			this.comboBoxGasType = new System.Windows.Forms.ComboBox();
			this.labelCarrierGas = new System.Windows.Forms.Label();
			this.checkBoxUseCryo = new System.Windows.Forms.CheckBox();
			this.checkBoxSupportsBackflush = new System.Windows.Forms.CheckBox();
			this.labelColumnName = new System.Windows.Forms.Label();
			this.textBoxColumnName = new System.Windows.Forms.TextBox();
			this.checkBoxSupportsHeConservation = new System.Windows.Forms.CheckBox();
			this.checkBoxHasGasSwitchingValve = new System.Windows.Forms.CheckBox();
			this.numericUpDownMaximumPressureRate = new System.Windows.Forms.NumericUpDown();
			this.labelMaximumPressureRate = new System.Windows.Forms.Label();
			this.labelRangeMaximumPressureRate = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumPressure)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumFlow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumPressureRate)).BeginInit();
			this.SuspendLayout();
			// 
			// checkBoxInstalled
			// 
			resources.ApplyResources(this.checkBoxInstalled, "checkBoxInstalled");
			this.checkBoxInstalled.Name = "checkBoxInstalled";
			this.checkBoxInstalled.UseVisualStyleBackColor = true;
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			// 
			// comboBoxType
			// 
			this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxType.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxType, "comboBoxType");
			this.comboBoxType.Name = "comboBoxType";
			// 
			// labelType
			// 
			resources.ApplyResources(this.labelType, "labelType");
			this.labelType.Name = "labelType";
			// 
			// labelMaximumTemperature
			// 
			resources.ApplyResources(this.labelMaximumTemperature, "labelMaximumTemperature");
			this.labelMaximumTemperature.Name = "labelMaximumTemperature";
			// 
			// numericUpDownMaximumTemperature
			// 
			resources.ApplyResources(this.numericUpDownMaximumTemperature, "numericUpDownMaximumTemperature");
			this.numericUpDownMaximumTemperature.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.numericUpDownMaximumTemperature.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
			this.numericUpDownMaximumTemperature.Name = "numericUpDownMaximumTemperature";
			// 
			// labelMinimumTemperature
			// 
			resources.ApplyResources(this.labelMinimumTemperature, "labelMinimumTemperature");
			this.labelMinimumTemperature.Name = "labelMinimumTemperature";
			// 
			// numericUpDownMinimumTemperature
			// 
			resources.ApplyResources(this.numericUpDownMinimumTemperature, "numericUpDownMinimumTemperature");
			this.numericUpDownMinimumTemperature.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.numericUpDownMinimumTemperature.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
			this.numericUpDownMinimumTemperature.Name = "numericUpDownMinimumTemperature";
			// 
			// labelMaximumPressure
			// 
			resources.ApplyResources(this.labelMaximumPressure, "labelMaximumPressure");
			this.labelMaximumPressure.Name = "labelMaximumPressure";
			// 
			// numericUpDownMaximumPressure
			// 
			resources.ApplyResources(this.numericUpDownMaximumPressure, "numericUpDownMaximumPressure");
			this.numericUpDownMaximumPressure.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.numericUpDownMaximumPressure.Name = "numericUpDownMaximumPressure";
			// 
			// labelMaximumFlow
			// 
			resources.ApplyResources(this.labelMaximumFlow, "labelMaximumFlow");
			this.labelMaximumFlow.Name = "labelMaximumFlow";
			// 
			// numericUpDownMaximumFlow
			// 
			resources.ApplyResources(this.numericUpDownMaximumFlow, "numericUpDownMaximumFlow");
			this.numericUpDownMaximumFlow.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.numericUpDownMaximumFlow.Name = "numericUpDownMaximumFlow";
			// 
			// labelRangeMaximumTemperature
			// 
			resources.ApplyResources(this.labelRangeMaximumTemperature, "labelRangeMaximumTemperature");
			this.labelRangeMaximumTemperature.Name = "labelRangeMaximumTemperature";
			// 
			// labelRangeMinimumTemperature
			// 
			resources.ApplyResources(this.labelRangeMinimumTemperature, "labelRangeMinimumTemperature");
			this.labelRangeMinimumTemperature.Name = "labelRangeMinimumTemperature";
			// 
			// labelRangeMaximumPressure
			// 
			resources.ApplyResources(this.labelRangeMaximumPressure, "labelRangeMaximumPressure");
			this.labelRangeMaximumPressure.Name = "labelRangeMaximumPressure";
			// 
			// labelRangeMaximumFlow
			// 
			resources.ApplyResources(this.labelRangeMaximumFlow, "labelRangeMaximumFlow");
			this.labelRangeMaximumFlow.Name = "labelRangeMaximumFlow";
			// 
			// comboBoxGasType
			// 
			this.comboBoxGasType.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxGasType, "comboBoxGasType");
			this.comboBoxGasType.Name = "comboBoxGasType";
			this.comboBoxGasType.SelectedIndexChanged += new System.EventHandler(this.comboBoxGasType_SelectedIndexChanged);
			// 
			// labelCarrierGas
			// 
			resources.ApplyResources(this.labelCarrierGas, "labelCarrierGas");
			this.labelCarrierGas.Name = "labelCarrierGas";
			// 
			// checkBoxUseCryo
			// 
			resources.ApplyResources(this.checkBoxUseCryo, "checkBoxUseCryo");
			this.checkBoxUseCryo.Name = "checkBoxUseCryo";
			this.checkBoxUseCryo.UseVisualStyleBackColor = true;
			// 
			// checkBoxSupportsBackflush
			// 
			resources.ApplyResources(this.checkBoxSupportsBackflush, "checkBoxSupportsBackflush");
			this.checkBoxSupportsBackflush.Name = "checkBoxSupportsBackflush";
			this.checkBoxSupportsBackflush.UseVisualStyleBackColor = true;
			// 
			// labelColumnName
			// 
			resources.ApplyResources(this.labelColumnName, "labelColumnName");
			this.labelColumnName.Name = "labelColumnName";
			// 
			// textBoxColumnName
			// 
			resources.ApplyResources(this.textBoxColumnName, "textBoxColumnName");
			this.textBoxColumnName.Name = "textBoxColumnName";
			// 
			// checkBoxSupportsHeConservation
			// 
			resources.ApplyResources(this.checkBoxSupportsHeConservation, "checkBoxSupportsHeConservation");
			this.checkBoxSupportsHeConservation.Name = "checkBoxSupportsHeConservation";
			this.checkBoxSupportsHeConservation.UseVisualStyleBackColor = true;
			// 
			// checkBoxHasGasSwitchingValve
			// 
			resources.ApplyResources(this.checkBoxHasGasSwitchingValve, "checkBoxHasGasSwitchingValve");
			this.checkBoxHasGasSwitchingValve.Name = "checkBoxHasGasSwitchingValve";
			this.checkBoxHasGasSwitchingValve.UseVisualStyleBackColor = true;
			// 
			// numericUpDownMaximumPressureRate
			// 
			resources.ApplyResources(this.numericUpDownMaximumPressureRate, "numericUpDownMaximumPressureRate");
			this.numericUpDownMaximumPressureRate.Name = "numericUpDownMaximumPressureRate";
			// 
			// labelMaximumPressureRate
			// 
			resources.ApplyResources(this.labelMaximumPressureRate, "labelMaximumPressureRate");
			this.labelMaximumPressureRate.Name = "labelMaximumPressureRate";
			// 
			// labelRangeMaximumPressureRate
			// 
			resources.ApplyResources(this.labelRangeMaximumPressureRate, "labelRangeMaximumPressureRate");
			this.labelRangeMaximumPressureRate.Name = "labelRangeMaximumPressureRate";
			// 
			// InletControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelRangeMaximumPressureRate);
			this.Controls.Add(this.labelMaximumPressureRate);
			this.Controls.Add(this.numericUpDownMaximumPressureRate);
			this.Controls.Add(this.checkBoxHasGasSwitchingValve);
			this.Controls.Add(this.checkBoxSupportsHeConservation);
			this.Controls.Add(this.labelColumnName);
			this.Controls.Add(this.textBoxColumnName);
			this.Controls.Add(this.checkBoxSupportsBackflush);
			this.Controls.Add(this.checkBoxUseCryo);
			this.Controls.Add(this.labelCarrierGas);
			this.Controls.Add(this.comboBoxGasType);
			this.Controls.Add(this.labelRangeMaximumFlow);
			this.Controls.Add(this.labelRangeMaximumPressure);
			this.Controls.Add(this.labelRangeMinimumTemperature);
			this.Controls.Add(this.labelRangeMaximumTemperature);
			this.Controls.Add(this.labelMaximumFlow);
			this.Controls.Add(this.numericUpDownMaximumFlow);
			this.Controls.Add(this.labelMaximumPressure);
			this.Controls.Add(this.numericUpDownMaximumPressure);
			this.Controls.Add(this.labelMinimumTemperature);
			this.Controls.Add(this.numericUpDownMinimumTemperature);
			this.Controls.Add(this.labelMaximumTemperature);
			this.Controls.Add(this.numericUpDownMaximumTemperature);
			this.Controls.Add(this.labelType);
			this.Controls.Add(this.comboBoxType);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.checkBoxInstalled);
			this.Name = "InletControl";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumPressure)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumFlow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumPressureRate)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		/// <summary>
		/// Created in InitializeComponent; text and layout come from the resource file through
		/// ApplyResources.
		/// </summary>
		private CheckBox checkBoxInstalled;
		private TextBox textBoxName;
		private Label labelName;
		private ComboBox comboBoxType;
		private Label labelType;
		private Label labelMaximumTemperature;
		private NumericUpDown numericUpDownMaximumTemperature;
		private Label labelMinimumTemperature;
		private NumericUpDown numericUpDownMinimumTemperature;
		private Label labelMaximumPressure;
		private NumericUpDown numericUpDownMaximumPressure;
		private Label labelMaximumFlow;
		private NumericUpDown numericUpDownMaximumFlow;
		private Label labelRangeMaximumTemperature;
		private Label labelRangeMinimumTemperature;
		private Label labelRangeMaximumPressure;
		private Label labelRangeMaximumFlow;
		private ComboBox comboBoxGasType;
		private Label labelCarrierGas;
		private CheckBox checkBoxUseCryo;
		private CheckBox checkBoxSupportsBackflush;
		private Label labelColumnName;
		private TextBox textBoxColumnName;
		private CheckBox checkBoxSupportsHeConservation;
		private CheckBox checkBoxHasGasSwitchingValve;
		private NumericUpDown numericUpDownMaximumPressureRate;
		private Label labelMaximumPressureRate;
		private Label labelRangeMaximumPressureRate;

		#endregion
	}
}
