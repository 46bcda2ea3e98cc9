// Stand-in for the vendor library's instrument setup control (Norrato.TOFDS.Instrument.BonanzaTD): a plain page of the
// thermal desorber's setup variables, in the tabs the plug-in expects, kept in and written to a small XML.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public class NewInstrumentSetup : UserControl
    {
        /// <summary>The type of a setup variable that names a serial port.</summary>
        public sealed class COMPort
        {
        }

        private sealed class Variable
        {
            public string Key, Caption, Unit, Page, Value;
            public Type Type;
            public double Minimum = double.MinValue, Maximum = double.MaxValue;
            public List<string> Values = new List<string>();
        }

        private const string AddToConfigured = "Add to configured", RemoveFromConfigured = "Remove from configured";
        private static readonly string[] KnownModules = { "Kori-xr", "ULTRA-xr Pro", "CIA Advantage HL", "CIA Advantage T" };
        private readonly List<Variable> m_Variables = new List<Variable>();
        private readonly List<string> m_Modules = new List<string>();
        private readonly Dictionary<string, Control> m_Editors = new Dictionary<string, Control>();

        public Button btnOK;
        public Button btnCancel;

        internal NewInstrumentSetup(string config, List<string> comPorts)
        {
            XElement root = string.IsNullOrEmpty(config) ? null : XElement.Parse(config);
            Func<string, string, string> stored = (key, fallback) =>
                (string)root?.Elements("Variable").FirstOrDefault(v => (string)v.Attribute("name") == key) ?? fallback;
            if (root != null)
                m_Modules.AddRange(root.Elements("Module").Select(m => m.Value));
            string port = stored("COMPort", "Simulate");
            var ports = new List<string> { "Simulate" };
            ports.AddRange(comPorts ?? new List<string> { port });
            Add("tabPageConfiguration", "COMPort", "Serial port", "", typeof(COMPort), port, ports.Distinct());
            Add("tabPageConfiguration", AddToConfigured, "Add module", "", typeof(string), "", null);
            Add("tabPageConfiguration", RemoveFromConfigured, "Remove module", "", typeof(string), "", null);
            Add("tabPageConfiguration", "UseCanisterLines", "Use canister lines", "", typeof(bool), stored("UseCanisterLines", "False"), new[] { "True", "False" });
            Add("tabPageConfiguration", "LoadTemp", "Load temperature", "°C", typeof(int), stored("LoadTemp", "25"), null, 20, 100);
            Add("tabPageConfiguration", "UltrAUnloadTemp", "Unload temperature", "°C", typeof(int), stored("UltrAUnloadTemp", "30"), null, 20, 100);
            Add("tabPageGas", "CarrierGas", "Carrier gas", "", typeof(string), stored("CarrierGas", "Helium"), new[] { "Helium", "Nitrogen", "Hydrogen" });
            Add("tabPageGas", "PurgeFlow", "Purge flow", "mL/min", typeof(int), stored("PurgeFlow", "50"), null, 10, 200);
            Add("tabPageGCInterface", "GCStartSignal", "GC start signal", "", typeof(string), stored("GCStartSignal", "Contact closure"), new[] { "Contact closure", "None" });
            UpdateModuleLists();
            Build();
        }

        private void Add(string page, string key, string caption, string unit, Type type, string value, IEnumerable<string> values, double min = double.MinValue, double max = double.MaxValue)
        {
            m_Variables.Add(new Variable
            {
                Page = page, Key = key, Caption = caption, Unit = unit, Type = type, Value = value, Minimum = min, Maximum = max,
                Values = values == null ? new List<string>() : values.ToList(),
            });
        }

        private Variable Find(string key)
        {
            return m_Variables.First(v => v.Key == key);
        }

        private void UpdateModuleLists()
        {
            Find(AddToConfigured).Values = KnownModules.Except(m_Modules).ToList();
            Find(RemoveFromConfigured).Values = m_Modules.ToList();
        }

        /// <summary>
        /// The variables by key. Setting merges the keys given: "Add to configured" and "Remove from configured" add or
        /// remove the module named; a number outside its range is refused.
        /// </summary>
        public Dictionary<string, string> ConfigurationVariables
        {
            get { return m_Variables.ToDictionary(v => v.Key, v => v.Value); }
            set
            {
                foreach (KeyValuePair<string, string> pair in value)
                {
                    Variable variable = Find(pair.Key);
                    if (variable.Key == AddToConfigured || variable.Key == RemoveFromConfigured)
                    {
                        if (variable.Values.Contains(pair.Value))
                        {
                            if (variable.Key == AddToConfigured)
                                m_Modules.Add(pair.Value);
                            else
                                m_Modules.Remove(pair.Value);
                        }
                        UpdateModuleLists();
                        continue;
                    }
                    if (variable.Type == typeof(int))
                    {
                        double number = double.Parse(pair.Value, CultureInfo.InvariantCulture);
                        if (number < variable.Minimum || number > variable.Maximum)
                            throw new ArgumentOutOfRangeException(pair.Key, pair.Value + " is outside " + variable.Minimum + "..." + variable.Maximum);
                    }
                    variable.Value = pair.Value;
                    if (m_Editors.TryGetValue(pair.Key, out Control editor) && editor.Text != pair.Value)
                        editor.Text = pair.Value;
                }
            }
        }

        public void ConfigurationVariableDescription(string key, ref string caption, ref string unit, ref Type type, ref double minimum, ref double maximum, ref List<string> values)
        {
            Variable variable = Find(key);
            caption = variable.Caption;
            unit = variable.Unit;
            type = variable.Type;
            minimum = variable.Minimum;
            maximum = variable.Maximum;
            values = variable.Values.ToList();
        }

        /// <summary>The setup as XML: each variable's value and the modules configured.</summary>
        public string ToXml()
        {
            return new XElement("BonanzaTD",
                m_Variables.Where(v => v.Key != AddToConfigured && v.Key != RemoveFromConfigured)
                           .Select(v => new XElement("Variable", new XAttribute("name", v.Key), v.Value)),
                m_Modules.Select(m => new XElement("Module", m))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The tab control "tabOptions" with a page per group of variables, an editor per variable, OK and Cancel below.</summary>
        private void Build()
        {
            Size = new Size(460, 380);
            var tabs = new TabControl { Name = "tabOptions", Location = new Point(8, 8), Size = new Size(444, 324), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom };
            foreach (var group in m_Variables.GroupBy(v => v.Page))
            {
                var page = new TabPage { Name = group.Key, Text = group.Key.Substring("tabPage".Length) };
                int y = 12;
                foreach (Variable variable in group)
                {
                    page.Controls.Add(new Label { Text = variable.Caption + (variable.Unit == "" ? ":" : " [" + variable.Unit + "]:"), Location = new Point(10, y + 3), AutoSize = true });
                    Control editor;
                    if (variable.Values.Count > 0 || variable.Key == AddToConfigured || variable.Key == RemoveFromConfigured)
                    {
                        var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                        combo.DropDown += (s, e) => { combo.Items.Clear(); combo.Items.AddRange(variable.Values.ToArray()); };
                        combo.Items.AddRange(variable.Values.ToArray());
                        combo.SelectedItem = variable.Value;
                        combo.SelectedIndexChanged += (s, e) => Edit(variable.Key, (string)combo.SelectedItem);
                        editor = combo;
                    }
                    else
                    {
                        var text = new TextBox { Text = variable.Value };
                        text.TextChanged += (s, e) => Edit(variable.Key, text.Text);
                        editor = text;
                    }
                    editor.Name = variable.Key;
                    editor.Location = new Point(180, y);
                    editor.Width = 200;
                    page.Controls.Add(editor);
                    m_Editors[variable.Key] = editor;
                    y += 30;
                }
                tabs.TabPages.Add(page);
            }
            Controls.Add(tabs);
            btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(292, 345), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.OK };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(377, 345), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
        }

        /// <summary>An editor's change; a number that is no number or out of range is not taken (the variable keeps its value).</summary>
        private void Edit(string key, string value)
        {
            try
            {
                if (value != null && ConfigurationVariables[key] != value)
                    ConfigurationVariables = new Dictionary<string, string> { { key, value } };
            }
            catch (Exception e) when (e is FormatException || e is ArgumentOutOfRangeException)
            {
            }
        }
    }
}
