using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using Trace1300.ConfigUI.Properties;

namespace Trace1300.ConfigUI
{
    /// <summary>
    /// The auxiliary pressure modules: per module the Enhanced flag, and per carrier of it whether it
    /// is used, its name, its gas and its pressure range. The rows are built on each Bind from the
    /// configuration's InstalledAuxModuleConfigs.
    /// </summary>
    public class AuxiliaryCarriersControl : ControlBase
    {
        private ConfigUi m_ConfigUi;

        /// <summary>Each carrier with the box that edits its name, for the errors ValidateControls sets.</summary>
        private readonly List<KeyValuePair<AuxCarrierConfig, TextBox>> m_Carriers = new List<KeyValuePair<AuxCarrierConfig, TextBox>>();

        public void Bind(ConfigUi configUi)
        {
            m_ConfigUi = configUi;
            m_Carriers.Clear();
            Controls.Clear();
            AutoScroll = true;
            int top = 8;
            foreach (AuxModuleConfig module in configUi.Config.InstalledAuxModuleConfigs.Where(m => m != null))
            {
                var enhanced = new CheckBox { Name = "checkBoxEnhanced" + module.Index, Text = string.Format(Resources.AuxModuleEnhanced, module.Index), Left = 8, Top = top, Width = 300 };
                enhanced.DataBindings.Add("Checked", module, "Enhanced", true, DataSourceUpdateMode.OnPropertyChanged);
                Controls.Add(enhanced);
                top += 28;
                int number = 0;
                foreach (AuxCarrierConfig carrier in new[] { module.AuxPressure1, module.AuxPressure2, module.AuxPressure3 })
                {
                    number++;
                    if (carrier == null)
                    {
                        continue;
                    }
                    string id = module.Index + "_" + number;
                    var used = new CheckBox { Name = "checkBoxCarrierUsed" + id, Text = Resources.AuxCarrierGroupBoxTitle + " " + number, Left = 24, Top = top, Width = 130 };
                    used.DataBindings.Add("Checked", carrier, "IsUsed", true, DataSourceUpdateMode.OnPropertyChanged);
                    var name = new TextBox { Name = "textBoxCarrierName" + id, Left = 160, Top = top, Width = 140 };
                    name.DataBindings.Add("Text", carrier, "ModuleName", true, DataSourceUpdateMode.OnPropertyChanged);
                    name.TextChanged += (s, e) => ValidateControls();
                    var gas = new ComboBox { Name = "comboBoxCarrierGas" + id, Left = 330, Top = top, Width = 100, DropDownStyle = ComboBoxStyle.DropDownList };
                    var range = new Label { Name = "labelCarrierRange" + id, Left = 440, Top = top + 3, AutoSize = true, Text = GetRangeLabel(carrier.PressureConfig) };
                    Controls.AddRange(new Control[] { used, name, gas, range });
                    // Bound once it is in the page: bound before, it writes its first item over the stored gas when it shows (Mono).
                    BindComboBox(gas, new BindingSource { DataSource = carrier }, "UsedCarrierGas", (GasType[])Enum.GetValues(typeof(GasType)), g => g.ToString());
                    m_Carriers.Add(new KeyValuePair<AuxCarrierConfig, TextBox>(carrier, name));
                    top += 28;
                }
            }
        }

        /// <summary>A used carrier needs a valid name that no other module has.</summary>
        internal override void ValidateControls()
        {
            ClearErrors();
            foreach (var carrier in m_Carriers.Where(c => c.Key.IsUsed))
            {
                string errorText;
                if (!m_ConfigUi.CheckModuleNameIsValid(carrier.Key, out errorText) || !m_ConfigUi.CheckModuleNameUnique(carrier.Key, out errorText))
                {
                    SetError(carrier.Value, errorText);
                }
            }
        }
    }
}
