// Stand-in for the host program's configuration start: a configuration plug-in's dialog on a configuration XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Kit;

namespace Host
{
    /// <summary>
    /// <c>config PLUGIN.dll CONFIG.xml [STEP ...]</c>. The host loads the plug-in's assembly by path, creates the plug-in's <see cref="IConfigurationPlugin"/> class, sets its Configuration from
    /// CONFIG.xml and shows its dialog; what the dialog asks (<see cref="IConfigSendReceive"/>) goes to the
    /// OnSendReceive of the driver class with the same DriverID beside the plug-in (or of the host's stand-in driver class for it,
    /// as for 013). Once the dialog shows, the STEPs run in order as a
    /// user would do them: <c>NAME=VALUE</c> types or selects VALUE in the control NAME (text box, combo box,
    /// check box, number box, tab control) and leaves it (its validation runs), <c>NAME</c> clicks it (button, radio button), <c>F1</c> asks for help, <c>ok</c>
    /// and <c>cancel</c> press the dialog's OK or Cancel button, <c>tab=PAGE</c> selects a tab page by name or caption,
    /// <c>validate</c> validates the field that has the focus as a focus change does and prints the errors shown. A field whose value
    /// was refused keeps the focus: a click, typing elsewhere or OK validates it again first and is refused while it fails
    /// (<c>cancel</c> still closes). Without steps the dialog waits for the user.
    /// On OK the new configuration XML and the report are printed (and the connect info, where the plug-in gives it). <c>--debug</c> before the steps opens the dialog
    /// as the host does in debug mode. Where the project has no driver with the DriverID, the host answers itself
    /// (<see cref="ConfigRequests"/>).
    /// </summary>
    public static class ConfigVerb
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Host.exe config PLUGIN.dll CONFIG.xml [--debug] [--driver ID] [NAME=VALUE | NAME | F1 | ok | cancel ...]");
                return 2;
            }
            string path = Path.GetFullPath(args[0]);
            // As the host does for a plug-in: what it needs is looked up beside it.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(Path.GetDirectoryName(path), new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            // Options before the steps: --debug (the host's debug mode), --driver ID (the plug-in class with that DriverID, where the assembly holds several).
            int first = 2;
            bool debug = false;
            string driverId = null;
            for (; first < args.Length && args[first].StartsWith("--"); ++first)
                if (args[first] == "--debug")
                    debug = true;
                else if (args[first] == "--driver" && first + 1 < args.Length)
                    driverId = args[++first];
            Type pluginType = Assembly.LoadFrom(path).GetTypes().FirstOrDefault(t => typeof(IConfigurationPlugin).IsAssignableFrom(t) && !t.IsAbstract
                                                                                 && (driverId == null || DriverId(t) == driverId));
            if (pluginType == null)
            {
                Console.Error.WriteLine(args[0] + " holds no configuration plug-in" + (driverId == null ? "" : " for " + driverId));
                return 2;
            }
            string configuration = File.ReadAllText(args[1]);
            var plugin = (IConfigurationPlugin)Activator.CreateInstance(pluginType);
            plugin.Configuration = configuration;
            var exchange = new Exchange(DriverId(pluginType), configuration, Path.GetDirectoryName(path)) { DebugMode = debug };
            // A device shared by instruments: the host tells it the instruments it serves, and their names, before the dialog.
            var shared = plugin as IConfigurationPluginSharedInstruments;
            if (shared != null)
            {
                shared.AttachedTo = exchange.InstrumentMap;
                shared.InstrumentConfiguration = exchange;
            }
            if (!Show(plugin, exchange, args.Skip(first).ToArray()))
            {
                Console.WriteLine("dialog cancelled");
                return 1;
            }
            Console.WriteLine(plugin.Configuration);
            Console.WriteLine(plugin.ConfigurationReport);
            if (plugin is IConfigurationDescriptors descriptors)
            {
                Console.WriteLine("connect info: " + descriptors.ConnectInfo);
                if (shared != null)
                    for (long bit = 1; bit <= exchange.InstrumentMap; bit <<= 1)
                        Console.WriteLine("instrument info (" + exchange.GetInstrumentName((InstrumentID)bit) + "): " + descriptors.InstrumentInfo((InstrumentID)bit));
            }
            return 0;
        }

        /// <summary>Shows the plug-in's dialog as the host does and runs <paramref name="steps"/> in it once it shows.</summary>
        public static bool Show(IConfigurationPlugin plugin, IConfigDriverExchange exchange, params string[] steps)
        {
            // The steps go to the dialog on top; the ones after ok or cancel go to the next dialog that shows
            // (a message box the button opens, or the dialog again once that box is closed).
            // A dialog whose steps run (or wait in a box they opened) is left to them; one still open after its
            // OK was pressed (the dialog refused to close) takes the steps that remain.
            var queue = new Queue<string>(steps);
            var running = new HashSet<Form>();
            var focus = new Focus();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // A form without a button (a waiting form the plug-in shows) is not one a user acts on.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && HasButton(f));
                if (dialog == null || !running.Add(dialog))
                    return;
                // Run outside the tick, so that the timer still ticks while a button's message box is open.
                dialog.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        RunSteps(dialog, queue, focus);
                    }
                    catch (Exception ex)
                    {
                        // What a step's handler throws is printed (Mono drops it with the BeginInvoke), and the dialog is cancelled.
                        Console.WriteLine("step failed: " + ex);
                        queue.Clear();
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                    running.Remove(dialog);
                    if (queue.Count == 0)
                        timer.Stop();
                }));
            };
            if (steps.Length > 0)
                timer.Start();
            try
            {
                return plugin.ShowConfigurationDialog(exchange);
            }
            finally
            {
                timer.Dispose();
            }
        }

        private static bool HasButton(Control control)
        {
            return control.Controls.Cast<Control>().Any(c => c is ButtonBase || HasButton(c));
        }

        /// <summary>
        /// Per dialog, the control the steps last entered, and whether it was refused on leaving: then it keeps the
        /// focus, and a step that moves the focus (a click, typing elsewhere, OK) validates it first, as a click does.
        /// </summary>
        private sealed class Focus
        {
            private readonly Dictionary<Form, Control> m_Entered = new Dictionary<Form, Control>();
            private readonly HashSet<Control> m_Refused = new HashSet<Control>();

            /// <summary>The control last entered, else the one the dialog opened with.</summary>
            public Control Of(Form dialog)
            {
                if (m_Entered.TryGetValue(dialog, out Control entered))
                    return entered;
                Control active = dialog.ActiveControl;
                while (active is ContainerControl container && container.ActiveControl != null)
                    active = container.ActiveControl;
                return active;
            }

            /// <summary>Validates <paramref name="control"/> as leaving it does, and keeps the focus there if refused.</summary>
            public bool Leave(Control control)
            {
                if (ConfigVerb.Leave(control))
                {
                    m_Refused.Remove(control);
                    return true;
                }
                m_Refused.Add(control);
                return false;
            }

            /// <summary>Whether moving the focus to <paramref name="target"/> is refused, as the refused control validates again.</summary>
            public bool Keeps(Form dialog, Control target)
            {
                Control held = Of(dialog);
                if (held == null || held == target || !m_Refused.Contains(held) || !target.CausesValidation || Leave(held))
                    return false;
                Console.WriteLine("step refused: " + held.Name + " keeps the focus");
                return true;
            }

            /// <summary>The focus goes to <paramref name="control"/>, unless a refused control keeps it (the control does not validate).</summary>
            public void Enter(Form dialog, Control control)
            {
                if (!m_Refused.Contains(Of(dialog)))
                    m_Entered[dialog] = control;
            }
        }

        private static void RunSteps(Form dialog, Queue<string> steps, Focus focus)
        {
            while (steps.Count > 0)
            {
                string step = steps.Dequeue();
                Console.WriteLine("step: " + step);
                int eq = step.IndexOf('=');
                string name = eq < 0 ? step : step.Substring(0, eq);
                if (step == "ok" || step == "cancel")
                {
                    // The dialog's accept or cancel button, else its visible button captioned so.
                    var button = (Button)(step == "ok" ? dialog.AcceptButton : dialog.CancelButton)
                                 ?? All(dialog).OfType<Button>().First(b => b.Visible && b.Text == (step == "ok" ? "OK" : "Cancel"));
                    if (step == "ok" && focus.Keeps(dialog, button))
                        continue;
                    button.PerformClick();
                    return;
                }
                if (step == "validate")
                {
                    // As a focus change does: the field last entered (else the one the dialog opened with) is validated
                    // again; the errors the dialog's ErrorProviders show are printed.
                    Control focused = focus.Of(dialog);
                    Console.WriteLine("validate: " + (focused == null || focus.Leave(focused) ? "passed" : "failed"));
                    foreach (var provider in new Control[] { dialog }.Concat(All(dialog).OfType<UserControl>())
                                 .SelectMany(c => c.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                                     .Where(f => f.FieldType == typeof(ErrorProvider)).Select(f => (ErrorProvider)f.GetValue(c))).Where(p => p != null).Distinct())
                        foreach (Control c in All(dialog).Where(c => (c is TextBoxBase || c is ComboBox) && provider.GetError(c) != ""))
                            Console.WriteLine("error: " + c.Name + ": " + provider.GetError(c));
                    continue;
                }
                if (name == "tab")
                {
                    // A tab page by its name or caption, in whichever tab control holds it; a focus change, as the steps below.
                    TabPage tab = All(dialog).OfType<TabPage>().FirstOrDefault(p => p.Name == step.Substring(eq + 1) || p.Text == step.Substring(eq + 1));
                    if (tab == null)
                    {
                        Console.WriteLine("step failed: no tab " + step.Substring(eq + 1));
                        dialog.DialogResult = DialogResult.Cancel;
                        steps.Clear();
                        return;
                    }
                    if (focus.Keeps(dialog, tab.Parent))
                        continue;
                    ((TabControl)tab.Parent).SelectedTab = tab;
                    Application.DoEvents();
                    continue;
                }
                if (step == "F1")
                {
                    // The help key raises HelpRequested on the dialog, as WM_HELP does.
                    typeof(Control).GetMethod("OnHelpRequested", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(dialog, new object[] { new HelpEventArgs(Cursor.Position) });
                    continue;
                }
                var cell = System.Text.RegularExpressions.Regex.Match(step, @"^([^=\[]+)\[(\d+),(\d+)\]=(.*)$");
                if (cell.Success)
                {
                    // NAME[ROW,COLUMN]=VALUE edits a grid cell as the user does: the cell's validation runs when the edit ends.
                    var grid = (DataGridView)dialog.Controls.Find(cell.Groups[1].Value, true).First();
                    if (focus.Keeps(dialog, grid))
                        continue;
                    focus.Enter(dialog, grid);
                    Console.WriteLine(EditCell(grid, int.Parse(cell.Groups[2].Value), int.Parse(cell.Groups[3].Value), cell.Groups[4].Value));
                    Application.DoEvents();
                    continue;
                }
                Control control = dialog.Controls.Find(name, true).FirstOrDefault();
                // Else a visible button by its caption (a message box's Yes, No, OK, Cancel): it closes the box, so the
                // steps after it go to the dialog shown next, as after ok.
                Button captioned = control == null && eq < 0 ? All(dialog).OfType<Button>().FirstOrDefault(b => b.Visible && b.Text == name) : null;
                if (captioned != null)
                {
                    if (focus.Keeps(dialog, captioned))
                        continue;
                    captioned.PerformClick();
                    return;
                }
                string fault = control == null ? "no control " + name : !control.Enabled ? name + " is disabled" : null;
                if (fault == null && focus.Keeps(dialog, control))
                    continue;
                if (fault == null)
                    focus.Enter(dialog, control);
                if (fault == null)
                    fault = eq < 0 ? Click(control) : Set(control, step.Substring(eq + 1));
                if (fault == null && eq >= 0)
                    focus.Leave(control);
                if (fault != null)
                {
                    Console.WriteLine("step failed: " + fault);
                    dialog.DialogResult = DialogResult.Cancel;
                    steps.Clear();
                    return;
                }
                Application.DoEvents();
            }
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        /// <summary>As the user leaving a field: its Validating runs (bound values are written then), and Validated unless cancelled.</summary>
        internal static bool Leave(Control control)
        {
            var e = new System.ComponentModel.CancelEventArgs();
            typeof(Control).GetMethod("OnValidating", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
            if (!e.Cancel)
                typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
            return !e.Cancel;
        }

        /// <summary>Edits one cell and ends the edit; says whether the grid took it, with the row's error.</summary>
        private static string EditCell(DataGridView grid, int row, int column, string value)
        {
            grid.Focus();
            grid.CurrentCell = grid[column, row];
            grid.BeginEdit(false);
            if (grid.CurrentCell is DataGridViewCheckBoxCell check)
                check.EditingCellFormattedValue = bool.Parse(value);
            else
                grid.EditingControl.Text = value;
            grid.NotifyCurrentCellDirty(true);
            // Mono's grid marks the cell dirty only when a key is typed into it: as typing does.
            typeof(DataGridView).GetField("isCurrentCellDirty", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(grid, true);
            // Leaving the cell validates it; a refused value keeps the cell, and is then dropped.
            bool taken;
            try
            {
                grid.CurrentCell = null;
                taken = grid.CurrentCell == null;
            }
            catch (InvalidOperationException)
            {
                taken = false;
            }
            if (!taken)
                grid.CancelEdit();
            string error = grid.Rows[row].ErrorText;
            return grid.Name + "[" + row + "," + column + "]: " + (taken ? "taken" : "refused") + (error == "" ? "" : ": " + error);
        }

        internal static string Click(Control control)
        {
            if (control is ButtonBase)
            {
                // Clicked the way the mouse does it: a radio button becomes checked, then Click is raised.
                control.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
                return null;
            }
            return "cannot click " + control.Name;
        }

        internal static string Set(Control control, string value)
        {
            switch (control)
            {
                case TabControl tabs:
                    TabPage page = tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Name == value || p.Text == value);
                    if (page == null)
                        return "no tab " + value;
                    tabs.SelectedTab = page;
                    return null;
                case ComboBox combo when combo.DropDownStyle == ComboBoxStyle.DropDownList:
                    int index = combo.Items.Cast<object>().Select(i => combo.GetItemText(i)).ToList().IndexOf(value);
                    if (index < 0)
                        return control.Name + " lists no " + value;
                    combo.SelectedIndex = index;
                    return null;
                case NumericUpDown number:
                    // Typed into the box, which parses its text into Value (within its range) as leaving it does:
                    // a box bound on Text shows the stored figure while Mono's Value is still 0.
                    number.Text = value;
                    typeof(UpDownBase).GetMethod("ValidateEditText", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(number, null);
                    return null;
                case CheckBox check:
                    // Through CheckState, as a click does: Mono raises CheckStateChanged only then.
                    check.CheckState = bool.Parse(value) ? CheckState.Checked : CheckState.Unchecked;
                    return null;
                case TextBoxBase _:
                case ComboBox _:
                    control.Text = value;
                    return null;
                default:
                    return "cannot set " + control.Name;
            }
        }

        private static string DriverId(Type type)
        {
            var id = (DriverIDAttribute)Attribute.GetCustomAttribute(type, typeof(DriverIDAttribute));
            return id == null ? null : id.ID;
        }

        /// <summary>
        /// What the host hands the dialog: no parent window here, and each request goes to the driver part's
        /// OnSendReceive (the driver class with the dialog's DriverID among the assemblies in a directory); where
        /// there is none, the host answers (<see cref="ConfigRequests"/>).
        /// </summary>
        public sealed class Exchange : IConfigDriverExchange, IConfigSendReceive, IInstrumentInfo
        {
            /// <summary>The host's instruments, '#'-separated names (instrument 1, 2, ...); one instrument "HPLC" when unset.</summary>
            public const string InstrumentsVariable = "HOST_INSTRUMENTS";

            /// <summary>The ports other drivers of the instrument provide, '#'-separated DRIVER\PORT; none when unset.</summary>
            public const string PortsVariable = "HOST_PORTS";

            private readonly string[] m_Instruments = (Environment.GetEnvironmentVariable(InstrumentsVariable) ?? "HPLC").Split('#');

            private readonly IDriverSendReceive m_Driver;
            private readonly Ddk m_Ddk = new Ddk(Console.Out);

            public Exchange(string driverId, string configuration, string directory)
            {
                // A driver the project lacks may have a stand-in driver class in this assembly (FluspeedDriver).
                Type type = DriverTypes(directory).Concat(typeof(ConfigVerb).Assembly.GetTypes().Where(t => typeof(IDriverSendReceive).IsAssignableFrom(t)))
                    .FirstOrDefault(t => DriverId(t) == driverId);
                if (type == null)
                    return;
                m_Driver = (IDriverSendReceive)Activator.CreateInstance(type);
                if (m_Driver is IDriver driver)
                    driver.Configuration = configuration;
            }

            public IWin32Window ParentWindow => null;

            /// <summary>Every instrument of the host: the device is attached to all of them.</summary>
            public long InstrumentMap => (1L << m_Instruments.Length) - 1;

            InstrumentID IInstrumentInfo.InstrumentMap => (InstrumentID)InstrumentMap;

            public string GetInstrumentName(InstrumentID instrument)
            {
                for (int i = 0; i < m_Instruments.Length; ++i)
                    if ((long)instrument == 1L << i)
                        return m_Instruments[i];
                return "";
            }

            public void GetPortNames(PortTypes type, out string portNamesXml)
            {
                string ports = Environment.GetEnvironmentVariable(PortsVariable) ?? "";
                portNamesXml = new System.Xml.Linq.XElement("PortNames", ports.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('\\'))
                    .Select(p => new System.Xml.Linq.XElement("Driver", new System.Xml.Linq.XAttribute("name", p[0]),
                        new System.Xml.Linq.XElement("Port", new System.Xml.Linq.XAttribute("name", p[1]))))).ToString();
            }

            public bool DebugMode { get; set; }

            /// <summary>The requests sent so far, each with its reply ("request -> reply").</summary>
            public List<string> Requests { get; } = new List<string>();

            public void SendReceive(string inputString, out string outputString)
            {
                if (m_Driver == null)
                    outputString = ConfigRequests.Answer(inputString);
                else
                    m_Driver.OnSendReceive(m_Ddk, inputString, out outputString);
                Requests.Add(inputString + " -> " + outputString);
                Console.WriteLine("send: " + Requests[Requests.Count - 1]);
            }

            public void SendReceiveEx(string inputString, out string outputString) => SendReceive(inputString, out outputString);

            private static IEnumerable<Type> DriverTypes(string directory)
            {
                foreach (string file in Directory.GetFiles(directory, "*.dll"))
                {
                    Type[] types;
                    try
                    {
                        types = Assembly.LoadFrom(file).GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    catch (BadImageFormatException)
                    {
                        continue;
                    }
                    foreach (Type t in types)
                        if (IsDriver(t))
                            yield return t;
                }
            }

            /// <summary>False also for a type that Mono cannot load (one built on WPF, such as 026's user controls).</summary>
            private static bool IsDriver(Type t)
            {
                try
                {
                    return typeof(IDriverSendReceive).IsAssignableFrom(t) && !t.IsAbstract;
                }
                catch (TypeLoadException)
                {
                    return false;
                }
            }
        }
    }
}
