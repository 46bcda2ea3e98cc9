/*
 * Edits up to four auxiliary heater slots. Slots 0 and 1 take their configs from the main
 * configuration's installed aux temperature list, and slots 2 and 3 from the valve oven
 * configuration's list. Bind loads each slot's config into its own BindingSource and wires that
 * slot's name box, type combo and location combo to it; slots with no config are disabled.
 * Changing a heater type copies the TemperatureConfig from the matching supported entry and sets
 * IsUsed. Name edits are written back on focus loss, and both handlers then revalidate the names.
 * The handlers read state that Bind sets up, so Bind has to run first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using Trace1300Utils;

namespace Trace1300.ConfigUI
{
  public class AuxiliaryHeatersControl : ControlBase
  {

    #region Private fields

    private ConfigUi m_ConfigUi;

    /// <summary>
    /// Installed config per slot, indexed 0–3; an entry stays null when that slot has no config,
    /// and the handlers and ValidateControls skip such slots.
    /// </summary>
    readonly Trace1300AuxTemperatureConfig[] m_InstalledAuxTemperatureTypes =
      new Trace1300AuxTemperatureConfig[4];
    /// <summary>
    /// Per slot, the supported configs that act as templates for TemperatureConfig when the user
    /// picks a heater type.
    /// </summary>
    readonly List<Trace1300AuxTemperatureConfig>[] m_SupportedAuxTemperatureTypes =
      new List<Trace1300AuxTemperatureConfig>[4];

    readonly ComboBox[] m_ComboBoxHeaterTypes;
    readonly ComboBox[] m_ComboBoxLocations;
    readonly TextBox[] m_TextBoxNames;
    /// <summary>
    /// One BindingSource per slot, holding at most that slot's single installed config.
    /// </summary>
    readonly BindingSource[] m_BindingSources = new BindingSource[4];

    /// <summary>
    /// Set while Bind runs, so that SelectedIndexChanged events raised by rebinding do not
    /// overwrite TemperatureConfig or IsUsed.
    /// </summary>
    private bool m_Binding;

    #endregion

    // IDisposable
    #region IDisposable Members

    private System.ComponentModel.IContainer components;
    private Label labelHeater1;
    private ComboBox comboBoxHeater1;
    private Label labelHeater2;
    private ComboBox comboBoxHeater2;
    private Label labelHeater3;
    private ComboBox comboBoxHeater3;
    private Label labelHeater4;
    private ComboBox comboBoxHeater4;
    private GroupBox groupBoxAuxiliaryHeaters;
    private GroupBox groupBoxValveOvenHeaters;
    private Label labelType1;
    private Label labelType2;
    private TextBox textBoxName2;
    private Label labelName1;
    private TextBox textBoxName1;
    private TextBox textBoxName4;
    private Label labelName2;
    private TextBox textBoxName3;
    private Label labelLocation1;
    private ComboBox comboBoxLocation1;
    private ComboBox comboBoxLocation2;
    private Label labelLocation2;
    private ComboBox comboBoxLocation3;
    private ComboBox comboBoxLocation4;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }
    #endregion

    // Constructor
    #region Constructor

    public AuxiliaryHeatersControl()
    {
      InitializeComponent();

      // All three arrays are indexed by slot, so their order has to match the designer controls.
      // Otherwise a sender lookup would edit the wrong slot.
      m_ComboBoxHeaterTypes = new[] { comboBoxHeater1, comboBoxHeater2, comboBoxHeater3, comboBoxHeater4 };
      m_ComboBoxLocations = new[] { comboBoxLocation1, comboBoxLocation2, comboBoxLocation3, comboBoxLocation4 };
      m_TextBoxNames = new[] { textBoxName1, textBoxName2, textBoxName3, textBoxName4 };
      for (var idx = 0; idx < 4; idx++)
      {
        m_BindingSources[idx] = new BindingSource();

        m_ComboBoxHeaterTypes[idx].SelectedIndexChanged +=
          OnComboBoxHeaterSelectedIndexChanged;

        // Names are committed when the box loses focus, not on every keystroke.
        m_TextBoxNames[idx].Leave += OnTextBoxNameLeave;
      }
    }

    #endregion

    // Public interface
    #region Public interface

    public void Bind(ConfigUi configUi)
    {
      try
      {
        m_Binding = true;

        m_ConfigUi = configUi;

        Label[] labelHeaters = { labelHeater1, labelHeater2, labelHeater3, labelHeater4 };

        // Clearing stops a slot that has no config this time from keeping the previous Bind's
        // config and reappearing as enabled.
        Array.Clear(m_InstalledAuxTemperatureTypes, 0, m_InstalledAuxTemperatureTypes.Length);
        Array.Clear(m_SupportedAuxTemperatureTypes, 0, m_SupportedAuxTemperatureTypes.Length);

        #region Culculate the number of aux heaters from the installed Valve Ovens

        // Stays zero when the valve oven config is missing, unused or has no installed list. In
        // that case slots 2 and 3 get no config.
        var countValveOvens = 0;
        if ((m_ConfigUi.Config.ValveOvenConfig != null)
          && m_ConfigUi.Config.ValveOvenConfig.IsUsed
          && (m_ConfigUi.Config.ValveOvenConfig.InstalledAuxTempConfigs != null))
        {
          countValveOvens = m_ConfigUi.Config.ValveOvenConfig.InstalledAuxTempConfigs.Count;
        }

        #endregion

        for (var idxHeaters = 0; idxHeaters < 4; idxHeaters++)
        {
          // Existing bindings are removed first, so calling Bind again does not add a second
          // binding for the same property.
          m_TextBoxNames[idxHeaters].DataBindings.Clear();
          m_ComboBoxHeaterTypes[idxHeaters].DataBindings.Clear();
          m_ComboBoxLocations[idxHeaters].DataBindings.Clear();
          m_BindingSources[idxHeaters].Clear();

          #region Culculate the list of aux heaters for the connection

          // Example: slot 1 needs at least two main installed configs. Slot 3 reads valve oven
          // entry 3−2=1, so it needs countValveOvens ≥ 2. Main entries beyond index 1 are never
          // shown.
          if ((idxHeaters < 2)
            && (m_ConfigUi.Config.InstalledAuxTempConfigs != null)
            && (m_ConfigUi.Config.InstalledAuxTempConfigs.Count > idxHeaters))
          {
            // Aux heaters from the list of installed modules
            m_InstalledAuxTemperatureTypes[idxHeaters] = m_ConfigUi.Config.InstalledAuxTempConfigs[idxHeaters];
            m_SupportedAuxTemperatureTypes[idxHeaters] = m_ConfigUi.Config.SupportedAuxTempConfigs;
          }
          else if ((idxHeaters >= 2) && (countValveOvens > (idxHeaters - 2)))
          {
            // Aux heaters from the list of installed Valve Ovens
            m_InstalledAuxTemperatureTypes[idxHeaters] =
              m_ConfigUi.Config.ValveOvenConfig.InstalledAuxTempConfigs[idxHeaters - 2];
            m_SupportedAuxTemperatureTypes[idxHeaters] = m_ConfigUi.Config.ValveOvenConfig.SupportedAuxTempConfigs;
          }

          #endregion

          if (m_InstalledAuxTemperatureTypes[idxHeaters] != null)
          {
            m_BindingSources[idxHeaters].Add(m_InstalledAuxTemperatureTypes[idxHeaters]);

            m_TextBoxNames[idxHeaters].DataBindings.Add("Text", m_BindingSources[idxHeaters], "ModuleName");

            // The loop variable is copied so that the lambda captures this slot's index and not
            // the loop's final value.
            var idxH = idxHeaters;
            // The type combo offers only the types allowed for this slot, and each display text is
            // localized with the slot index.
            BindComboBox(m_ComboBoxHeaterTypes[idxHeaters], m_BindingSources[idxHeaters], "AuxHeaterType",
              GetCompatibleHeaterTypes(idxHeaters),
              type => Trace1300Config.GetLocalizedAuxTempType(type, idxH));

            var label = labelHeaters[idxHeaters];
            var textBox = m_TextBoxNames[idxHeaters];
            m_ComboBoxHeaterTypes[idxHeaters].Enabled = m_ComboBoxLocations[idxHeaters].Enabled = textBox.Enabled =
              label.Enabled = true;

            BindComboBox(m_ComboBoxLocations[idxHeaters], m_BindingSources[idxHeaters], "Location",
              m_ConfigUi.GetLocations(true), m_ConfigUi.GetLocationName);
          }
          else
          {
            var label = labelHeaters[idxHeaters];
            var textBox = m_TextBoxNames[idxHeaters];
            m_ComboBoxHeaterTypes[idxHeaters].Enabled = m_ComboBoxLocations[idxHeaters].Enabled = textBox.Enabled =
              label.Enabled = false;
          }
        }

        // The valve oven group stays visible when allowed but is disabled when no valve oven
        // heater is installed.
        groupBoxValveOvenHeaters.Enabled = (countValveOvens > 0);
        groupBoxValveOvenHeaters.Visible = m_ConfigUi.ValveOvenAllowed;
      }
      finally
      {
        // Runs even when binding throws, so later user changes are not silently ignored.
        m_Binding = false;
      }
    }

    #endregion

    // Event handlers
    #region Event handlers

    private void OnTextBoxNameLeave(object sender, EventArgs e)
    {
      // Finds the slot by reference to the control that raised the event.
      var index = m_TextBoxNames.ToList().FindIndex(tb => tb == sender);
      if ((index != -1) && (m_InstalledAuxTemperatureTypes.Length > index))
      {
        if (m_InstalledAuxTemperatureTypes[index] != null)
        {
          m_InstalledAuxTemperatureTypes[index].ModuleName = m_TextBoxNames[index].Text;
        }
      }

      ValidateControls();
    }

    private void OnComboBoxHeaterSelectedIndexChanged(object sender, EventArgs e)
    {
      if (!m_Binding)
      {
        // Slot lookup by sender, the same way the name handler does it.
        var index = m_ComboBoxHeaterTypes.ToList().FindIndex(cb => cb == sender);
        if (index != -1)
        {
          // Matches the slot's current AuxHeaterType against the supported list. When nothing
          // matches, TemperatureConfig keeps its previous value.
          var supportedConfig =
            m_SupportedAuxTemperatureTypes[index].Find(
              cfg => cfg.AuxHeaterType == m_InstalledAuxTemperatureTypes[index].AuxHeaterType);

          if (supportedConfig != null)
          {
            m_InstalledAuxTemperatureTypes[index].TemperatureConfig = supportedConfig.TemperatureConfig;
          }

          // Choosing NotUsed clears IsUsed. The slot's name is then skipped by validation, and its
          // name and location controls are disabled.
          m_InstalledAuxTemperatureTypes[index].IsUsed = (m_InstalledAuxTemperatureTypes[index].AuxHeaterType != AuxHeater.NotUsed);
        }
      }

      ValidateControls();
      EnableDisableControls();
    }

    #endregion

    // Private implementation
    #region Private implementation

    private IEnumerable<AuxHeater> GetCompatibleHeaterTypes(int index)
    {
      // Example: slot 2 offers NotUsed, TransferLine and the two valve oven carousel/rotary types;
      // slots 0 and 1 offer no valve oven types.
      switch (index)
      {
        case 0:                 // first module
        case 1:                 // second module
          return new[] { AuxHeater.NotUsed, AuxHeater.TransferLine, AuxHeater.InjectionValve };

        case 2:
          return new[]
          {
            AuxHeater.NotUsed,
            AuxHeater.TransferLine,
            AuxHeater.ValveOvenCarousel,
            AuxHeater.ValveOvenRotary
          };

        case 3:
          return new[]
          {
            AuxHeater.NotUsed,
            AuxHeater.TransferLine,
            AuxHeater.ValveOven_9_25_8Ports,
            AuxHeater.ValveOven_9_25_10Ports
          };
      }

      // Any index outside 0–3 gets an empty list.
      return new AuxHeater[] { };
    }

    /// <summary>
    /// Clears earlier errors and then flags the name box of every used slot. Because of
    /// short-circuiting, uniqueness is checked only for a valid name, so the message shown comes
    /// from the first check that fails.
    /// </summary>
    internal override void ValidateControls()
    {
      ClearErrors();

      for (var index = 0; index < 4; index++)
      {
        if ((m_InstalledAuxTemperatureTypes.Length > index)
          && (m_InstalledAuxTemperatureTypes[index] != null)
          && m_InstalledAuxTemperatureTypes[index].IsUsed)
        {
          string errorMessage;
          if (!m_ConfigUi.CheckModuleNameIsValid(m_InstalledAuxTemperatureTypes[index], out errorMessage)
            || !m_ConfigUi.CheckModuleNameUnique(m_InstalledAuxTemperatureTypes[index], out errorMessage))
          {
            SetError(m_TextBoxNames[index], errorMessage);
          }
        }
      }
    }

    /// <summary>
    /// Name and location follow IsUsed, while the type combo stays enabled so an unused slot can be
    /// switched back on. Slots without a config are left as Bind set them.
    /// </summary>
    protected override void EnableDisableControls()
    {
      base.EnableDisableControls();

      for (var index = 0; index < 4; index++)
      {
        if ((m_InstalledAuxTemperatureTypes.Length > index)
          && (m_InstalledAuxTemperatureTypes[index] != null))
        {
          m_TextBoxNames[index].Enabled = m_ComboBoxLocations[index].Enabled =
            m_InstalledAuxTemperatureTypes[index].IsUsed;
        }
      }
    }

    #endregion

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuxiliaryHeatersControl));
      this.labelHeater1 = new System.Windows.Forms.Label();
      this.comboBoxHeater1 = new System.Windows.Forms.ComboBox();
      this.labelHeater2 = new System.Windows.Forms.Label();
      this.comboBoxHeater2 = new System.Windows.Forms.ComboBox();
      this.labelHeater3 = new System.Windows.Forms.Label();
      this.comboBoxHeater3 = new System.Windows.Forms.ComboBox();
      this.labelHeater4 = new System.Windows.Forms.Label();
      this.comboBoxHeater4 = new System.Windows.Forms.ComboBox();
      this.groupBoxAuxiliaryHeaters = new System.Windows.Forms.GroupBox();
      this.labelLocation1 = new System.Windows.Forms.Label();
      this.comboBoxLocation1 = new System.Windows.Forms.ComboBox();
      this.comboBoxLocation2 = new System.Windows.Forms.ComboBox();
      this.textBoxName2 = new System.Windows.Forms.TextBox();
      this.labelName1 = new System.Windows.Forms.Label();
      this.textBoxName1 = new System.Windows.Forms.TextBox();
      this.labelType1 = new System.Windows.Forms.Label();
      this.groupBoxValveOvenHeaters = new System.Windows.Forms.GroupBox();
      this.labelLocation2 = new System.Windows.Forms.Label();
      this.comboBoxLocation3 = new System.Windows.Forms.ComboBox();
      this.comboBoxLocation4 = new System.Windows.Forms.ComboBox();
      this.textBoxName4 = new System.Windows.Forms.TextBox();
      this.labelType2 = new System.Windows.Forms.Label();
      this.labelName2 = new System.Windows.Forms.Label();
      this.textBoxName3 = new System.Windows.Forms.TextBox();
      this.groupBoxAuxiliaryHeaters.SuspendLayout();
      this.groupBoxValveOvenHeaters.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelHeater1
      // 
      resources.ApplyResources(this.labelHeater1, "labelHeater1");
      this.labelHeater1.Name = "labelHeater1";
      // 
      // comboBoxHeater1
      // 
      this.comboBoxHeater1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxHeater1.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxHeater1, "comboBoxHeater1");
      this.comboBoxHeater1.Name = "comboBoxHeater1";
      // 
      // labelHeater2
      // 
      resources.ApplyResources(this.labelHeater2, "labelHeater2");
      this.labelHeater2.Name = "labelHeater2";
      // 
      // comboBoxHeater2
      // 
      this.comboBoxHeater2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxHeater2.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxHeater2, "comboBoxHeater2");
      this.comboBoxHeater2.Name = "comboBoxHeater2";
      // 
      // labelHeater3
      // 
      resources.ApplyResources(this.labelHeater3, "labelHeater3");
      this.labelHeater3.Name = "labelHeater3";
      // 
      // comboBoxHeater3
      // 
      this.comboBoxHeater3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxHeater3.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxHeater3, "comboBoxHeater3");
      this.comboBoxHeater3.Name = "comboBoxHeater3";
      // 
      // labelHeater4
      // 
      resources.ApplyResources(this.labelHeater4, "labelHeater4");
      this.labelHeater4.Name = "labelHeater4";
      // 
      // comboBoxHeater4
      // 
      this.comboBoxHeater4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxHeater4.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxHeater4, "comboBoxHeater4");
      this.comboBoxHeater4.Name = "comboBoxHeater4";
      // 
      // groupBoxAuxiliaryHeaters
      // 
      resources.ApplyResources(this.groupBoxAuxiliaryHeaters, "groupBoxAuxiliaryHeaters");
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.labelLocation1);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.comboBoxLocation1);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.comboBoxLocation2);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.textBoxName2);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.labelName1);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.textBoxName1);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.labelType1);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.comboBoxHeater1);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.labelHeater1);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.comboBoxHeater2);
      this.groupBoxAuxiliaryHeaters.Controls.Add(this.labelHeater2);
      this.groupBoxAuxiliaryHeaters.Name = "groupBoxAuxiliaryHeaters";
      this.groupBoxAuxiliaryHeaters.TabStop = false;
      // 
      // labelLocation1
      // 
      resources.ApplyResources(this.labelLocation1, "labelLocation1");
      this.labelLocation1.Name = "labelLocation1";
      // 
      // comboBoxLocation1
      // 
      this.comboBoxLocation1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxLocation1.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxLocation1, "comboBoxLocation1");
      this.comboBoxLocation1.Name = "comboBoxLocation1";
      // 
      // comboBoxLocation2
      // 
      this.comboBoxLocation2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxLocation2.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxLocation2, "comboBoxLocation2");
      this.comboBoxLocation2.Name = "comboBoxLocation2";
      // 
      // textBoxName2
      // 
      resources.ApplyResources(this.textBoxName2, "textBoxName2");
      this.textBoxName2.Name = "textBoxName2";
      // 
      // labelName1
      // 
      resources.ApplyResources(this.labelName1, "labelName1");
      this.labelName1.Name = "labelName1";
      // 
      // textBoxName1
      // 
      resources.ApplyResources(this.textBoxName1, "textBoxName1");
      this.textBoxName1.Name = "textBoxName1";
      // 
      // labelType1
      // 
      resources.ApplyResources(this.labelType1, "labelType1");
      this.labelType1.Name = "labelType1";
      // 
      // groupBoxValveOvenHeaters
      // 
      resources.ApplyResources(this.groupBoxValveOvenHeaters, "groupBoxValveOvenHeaters");
      this.groupBoxValveOvenHeaters.Controls.Add(this.labelLocation2);
      this.groupBoxValveOvenHeaters.Controls.Add(this.comboBoxLocation3);
      this.groupBoxValveOvenHeaters.Controls.Add(this.comboBoxLocation4);
      this.groupBoxValveOvenHeaters.Controls.Add(this.textBoxName4);
      this.groupBoxValveOvenHeaters.Controls.Add(this.labelType2);
      this.groupBoxValveOvenHeaters.Controls.Add(this.labelName2);
      this.groupBoxValveOvenHeaters.Controls.Add(this.comboBoxHeater3);
      this.groupBoxValveOvenHeaters.Controls.Add(this.textBoxName3);
      this.groupBoxValveOvenHeaters.Controls.Add(this.labelHeater3);
      this.groupBoxValveOvenHeaters.Controls.Add(this.labelHeater4);
      this.groupBoxValveOvenHeaters.Controls.Add(this.comboBoxHeater4);
      this.groupBoxValveOvenHeaters.Name = "groupBoxValveOvenHeaters";
      this.groupBoxValveOvenHeaters.TabStop = false;
      // 
      // labelLocation2
      // 
      resources.ApplyResources(this.labelLocation2, "labelLocation2");
      this.labelLocation2.Name = "labelLocation2";
      // 
      // comboBoxLocation3
      // 
      this.comboBoxLocation3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxLocation3.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxLocation3, "comboBoxLocation3");
      this.comboBoxLocation3.Name = "comboBoxLocation3";
      // 
      // comboBoxLocation4
      // 
      this.comboBoxLocation4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxLocation4.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxLocation4, "comboBoxLocation4");
      this.comboBoxLocation4.Name = "comboBoxLocation4";
      // 
      // textBoxName4
      // 
      resources.ApplyResources(this.textBoxName4, "textBoxName4");
      this.textBoxName4.Name = "textBoxName4";
      // 
      // labelType2
      // 
      resources.ApplyResources(this.labelType2, "labelType2");
      this.labelType2.Name = "labelType2";
      // 
      // labelName2
      // 
      resources.ApplyResources(this.labelName2, "labelName2");
      this.labelName2.Name = "labelName2";
      // 
      // textBoxName3
      // 
      resources.ApplyResources(this.textBoxName3, "textBoxName3");
      this.textBoxName3.Name = "textBoxName3";
      // 
      // AuxiliaryHeatersControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBoxValveOvenHeaters);
      this.Controls.Add(this.groupBoxAuxiliaryHeaters);
      this.Name = "AuxiliaryHeatersControl";
      this.groupBoxAuxiliaryHeaters.ResumeLayout(false);
      this.groupBoxAuxiliaryHeaters.PerformLayout();
      this.groupBoxValveOvenHeaters.ResumeLayout(false);
      this.groupBoxValveOvenHeaters.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion
  }
}
