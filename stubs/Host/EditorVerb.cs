// Stand-in for the host program's instrument method editor: shows an editor plug-in's pages in wizard order on a new method.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;

namespace Host
{
    /// <summary>
    /// <c>editor PLUGIN.dll SYMBOLS-FILE [--close-after SECONDS] [--mode MODE] [--blocks FILE] [--method FILE] [--sequence FOLDER] [--answer BUTTON]... [STEP ...]</c>: builds
    /// the symbol table from the file (SymbolFile), starts the plug-in whose DriverID is a device's driver
    /// on a new method (edit mode InstrumentMethod, or the one given), shows its wizard pages (Back, Next,
    /// Finish; with --mode EditMethod the device views' pages instead; a check box per detector, named use:DEVICE, selects it) raising the page events, and on
    /// close prints the method's steps. STEPs run in order once the window shows: NAME=VALUE types into (not a read-only box)
    /// or sets a control of the window and leaves it (see Leave), NAME[ROW,COLUMN]=VALUE sets a cell of the grid in that control,
    /// NAME clicks it, ?NAME prints its text, next, back and finish press those buttons.
    /// With --close-after the window then goes through its pages with Next and Finish by itself, the
    /// first step after that many seconds. --blocks reads the method's plug-in data blocks
    /// (PlugInDataBlocks.Read), printed on close; each message box a page shows is answered with the
    /// next --answer (else its default button).
    /// </summary>
    public static class EditorVerb
    {
        public static int Run(string[] args)
        {
            var options = new List<KeyValuePair<string, string>>();
            var files = new List<string>();
            for (int i = 0; i < args.Length; i++)
                if (args[i].StartsWith("--") && i + 1 < args.Length)
                    options.Add(new KeyValuePair<string, string>(args[i], args[++i]));
                else
                    files.Add(args[i]);
            Func<string, string[]> option = name => options.Where(o => o.Key == name).Select(o => o.Value).ToArray();
            double closeAfter = option("--close-after").Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).DefaultIfEmpty(-1).Last();
            var mode = option("--mode").Select(v => (EditMode)Enum.Parse(typeof(EditMode), v)).DefaultIfEmpty(EditMode.InstrumentMethod).Last();
            if (files.Count < 2)
            {
                Console.Error.WriteLine("usage: Host.exe editor PLUGIN.dll SYMBOLS-FILE [--close-after SECONDS] [--mode MODE] [--blocks FILE] [--method FILE] [--sequence FOLDER] [--answer BUTTON]... [STEP ...]");
                return 2;
            }
            if (Array.IndexOf(args, "--transfer") >= 0)
                return EditorTransferMode.Run(args);
            var session = Start(files[0], files[1]);
            if (session == null)
                return 1;
            session.Method.Mode = mode;
            foreach (string method in option("--method"))
                MethodFile.Read(method, (Symbol)session.Method.SymbolTable, session.Method);
            foreach (string sequence in option("--sequence"))
                session.Method.ParentLocation = new Uri(System.IO.Path.GetFullPath(sequence).TrimEnd('/'));
            foreach (string blocks in option("--blocks"))
                session.Method.PlugInDataBlocks.Read(blocks);
            using (new MessageBoxes(option("--answer")))
            {
                try
                {
                    session.Open();
                }
                catch (TypeLoadException ex)
                {
                    // A plug-in whose page holds WPF (ElementHost) cannot be compiled by Mono.
                    Console.WriteLine("plug-in " + session.PlugIn.GetType().FullName + " found for driver " + session.Editor.DriverID + "; its Initialize cannot run here: " + ex.Message);
                    return 1;
                }
                Describe(session);
                Application.EnableVisualStyles();
                var window = new EditorWindow(session, closeAfter, files.Skip(2).ToArray());
                // A value refused as the mouse leaves its box is told as well; any other fault ends the editor, as Mono's own handler does.
                Application.ThreadException += (s, e) =>
                {
                    Control box = window;
                    while (box is ContainerControl container && container.ActiveControl != null)
                        box = container.ActiveControl;
                    if (e.Exception is PageValidationException)
                        Tell(e.Exception, box);
                    else
                    {
                        Console.WriteLine(e.Exception);
                        Application.Exit();
                    }
                };
                Application.Run(window);
                session.Close();
            }
            Console.WriteLine("method steps:");
            session.Method.Write(Console.Out);
            Console.WriteLine("data blocks:");
            session.Method.PlugInDataBlocks.Write(Console.Out);
            return 0;
        }

        /// <summary>The plug-in of the assembly for the first device of the symbols file it serves, or null.</summary>
        internal static EditorSession Start(string plugInFile, string symbolsFile)
        {
            var devices = SymbolFile.Read(symbolsFile);
            // As the host does for a plug-in's folder: its own dependencies load from there.
            string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(plugInFile));
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string path = System.IO.Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return System.IO.File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            var assembly = Assembly.LoadFrom(plugInFile);
            if (FractionCollectionEditor.Serves(assembly))
                return FractionCollectionEditor.Start(devices, assembly);
            foreach (var device in devices)
            {
                try { return new EditorSession(device, assembly); }
                catch (InvalidOperationException ex) { Console.WriteLine(ex.Message); }
            }
            return null;
        }

        private static void Describe(EditorSession session)
        {
            Console.WriteLine("plug-in " + session.PlugIn.GetType().FullName + " on " + session.Editor.Symbol.Path);
            foreach (var model in session.Editor.Models)
                Console.WriteLine("device model " + model.Symbol.Path + " (" + model.Icon + (model.DeviceType == null ? "" : ", " + model.DeviceType) + "), views: "
                    + string.Join(", ", model.Views.Select(v => v.Order + " [" + string.Join(", ", v.Pages) + "]")));
            foreach (var detector in session.Editor.Detectors)
                Console.WriteLine("detector " + detector.Symbol.Path + (detector.Selected ? " (selected)" : "") + ": "
                    + string.Join(", ", detector.Channels.Select(c => ((Symbol)c.Symbol).Name + (c.InitiallyActivated ? " (initially activated)" : ""))));
            if (session.Editor.ReadyForInjectDevices.Count > 0)
                Console.WriteLine("ready for inject: " + string.Join(", ", session.Editor.ReadyForInjectDevices.Select(s => s.Path)));
            Console.WriteLine("data acquisition channels: " + string.Join(", ", session.Editor.Channels.Select(c => ((Symbol)c.Symbol).Name)));
            Console.WriteLine("wizard pages: " + string.Join(", ", session.WizardPages.Select(p => p.Caption + " (help " + (int)p.TopicId + ")")));
        }

        /// <summary>
        /// Leaves a box as the user's Tab does: Leave, then its value is validated (<see cref="ConfigVerb.Leave"/>); a value
        /// that the page refuses by throwing PageValidationException is told the user. Says whether it passed.
        /// </summary>
        public static bool Leave(Control control)
        {
            try
            {
                typeof(Control).GetMethod("OnLeave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
                return ConfigVerb.Leave(control);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is PageValidationException)
            {
                Tell(ex.InnerException, control);
                return false;
            }
        }

        /// <summary>The user is told why the value was refused; a focus in its box stays there.</summary>
        private static void Tell(Exception refusal, Control box)
        {
            bool focused = box.Focused;
            MessageBox.Show(refusal.Message, box.FindForm()?.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            if (focused)
                box.Focus();
        }

        private class EditorWindow : Form, IMessageFilter
        {
            private readonly EditorSession m_Session;
            private readonly Panel m_PagePanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            private readonly Label m_Status = new Label { AutoSize = false, Width = 380, Height = 40, ForeColor = Color.DarkRed };
            private readonly Button m_Back = new Button { Text = "< Back" };
            private readonly Button m_Next = new Button { Text = "Next >" };
            private readonly Button m_Finish = new Button { Text = "Finish" };
            private readonly double m_CloseAfter;
            private readonly Queue<string> m_Steps;
            private Page m_Current;

            public EditorWindow(EditorSession session, double closeAfter, string[] steps)
            {
                m_Session = session;
                m_CloseAfter = closeAfter;
                m_Steps = new Queue<string>(steps);
                ClientSize = new Size(640, 400);
                StartPosition = FormStartPosition.Manual;
                Location = new Point(0, 0);
                var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 28 };
                foreach (var detector in session.Editor.Detectors)
                {
                    var use = new CheckBox { Name = "use:" + detector.Symbol.Path, Text = "use " + detector.Symbol.Path, Checked = detector.Selected, AutoSize = true };
                    Detector d = detector;
                    use.CheckedChanged += (s, e) => { Console.WriteLine("detector " + d.Symbol.Path + (use.Checked ? " selected" : " deselected")); d.Selected = use.Checked; };
                    top.Controls.Add(use);
                }
                var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 46, FlowDirection = FlowDirection.RightToLeft };
                bottom.Controls.AddRange(new Control[] { m_Finish, m_Next, m_Back, m_Status });
                Controls.Add(m_PagePanel);
                Controls.Add(top);
                Controls.Add(bottom);
                m_Back.Click += (s, e) => Go(-1);
                m_Next.Click += (s, e) => Next();
                m_Finish.Click += (s, e) => Finish();
                foreach (var page in PagesOf(session))
                    page.VisibleChanged += (s, e) => { if (m_Current == null || !m_Current.Visible) Show(PageAt(0)); else Buttons(); };
                Application.AddMessageFilter(this);
                Shown += (s, e) => { Show(PageAt(0)); if (m_Steps.Count > 0) RunSteps(); else if (m_CloseAfter >= 0) CloseByItself(); };
            }

            private Page[] Pages { get { return PagesOf(m_Session).Where(p => p.Visible).ToArray(); } }

            /// <summary>A new method goes through the wizard's pages; an edited one through the device views' pages.</summary>
            private static IList<Page> PagesOf(EditorSession session)
            {
                return session.Method.Mode == EditMode.EditMethod
                    ? session.Editor.Models.SelectMany(m => m.Views).SelectMany(v => v.Pages).Cast<Page>().Distinct().ToList()
                    : session.WizardPages;
            }

            private Page PageAt(int index)
            {
                var pages = Pages;
                return index >= 0 && index < pages.Length ? pages[index] : null;
            }

            private void Show(Page page)
            {
                if (m_Current != null)
                {
                    m_Current.RaiseLeave();
                    Console.WriteLine("leave " + m_Current.Caption);
                }
                m_PagePanel.Controls.Clear();
                m_Current = page;
                if (page != null)
                {
                    Console.WriteLine("enter " + page.Caption);
                    // Shown, and so laid out, before it is told it is entered.
                    page.Control.Location = Point.Empty;
                    m_PagePanel.Controls.Add(page.Control);
                    page.RaiseEnter();
                }
                Text = (page == null ? "(no page)" : page.Caption) + " - " + m_Session.Editor.Symbol.Path;
                Buttons();
            }

            private void Buttons()
            {
                int index = Array.IndexOf(Pages, m_Current);
                m_Back.Enabled = index > 0;
                m_Next.Enabled = index >= 0 && index < Pages.Length - 1;
            }

            private void Go(int delta)
            {
                Show(PageAt(Array.IndexOf(Pages, m_Current) + delta));
            }

            private bool Validate(Page page, PageEventContext context)
            {
                string failed = page.RaiseValidation(context).FailMessage;
                Console.WriteLine("validate " + page.Caption + " (" + context + "): " + (failed == null ? "ok" : "failed: " + failed));
                m_Status.Text = failed ?? string.Empty;
                return failed == null;
            }

            private bool Next()
            {
                if (m_Current == null || !Validate(m_Current, PageEventContext.Next))
                    return false;
                Go(1);
                return true;
            }

            /// <summary>
            /// Every visible page is validated for writing the method; the first that fails is shown. Then the
            /// pages finish and the method is validated: its errors keep the window open unless a handler allows saving.
            /// </summary>
            private bool Finish()
            {
                foreach (var page in Pages)
                    if (!Validate(page, PageEventContext.TagRows))
                    {
                        if (page != m_Current)
                            Show(page);
                        return false;
                    }
                var validation = m_Session.Finish();
                foreach (string message in validation.Errors.Select(m => "error: " + m).Concat(validation.Warnings.Select(m => "warning: " + m)))
                    Console.WriteLine("method validation " + message.TrimEnd());
                if (validation.Errors.Count > 0 && !validation.AllowSavingMethodWithErrors)
                {
                    m_Status.Text = validation.Errors[0];
                    return false;
                }
                Show(null);
                Close();
                return true;
            }

            /// <summary>One step a tick, so that the window handles what each one does before the next.</summary>
            private void RunSteps()
            {
                var timer = new Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    if (IsDisposed || m_Steps.Count == 0)
                    {
                        timer.Stop();
                        if (!IsDisposed && m_CloseAfter >= 0)
                            CloseByItself();
                        return;
                    }
                    string step = m_Steps.Dequeue();
                    Console.WriteLine("step: " + step);
                    if (step == "next" || step == "back" || step == "finish")
                    {
                        (step == "next" ? m_Next : step == "back" ? m_Back : m_Finish).PerformClick();
                        return;
                    }
                    if (step.StartsWith("?"))
                    {
                        Control shown = Controls.Find(step.Substring(1), true).FirstOrDefault();
                        Console.WriteLine(shown == null ? "no control " + step.Substring(1) : shown.Name + ": " + shown.Text);
                        return;
                    }
                    int eq = step.IndexOf('=');
                    var cell = System.Text.RegularExpressions.Regex.Match(step, @"^([^=\[]+)\[(\d+),(\d+)\]=(.*)$");
                    if (cell.Success)
                    {
                        // A cell of the grid inside the named control: typed and committed as the user does.
                        var grid = Controls.Find(cell.Groups[1].Value, true).SelectMany(c => c is DataGridView ? new[] { c } : c.Controls.Cast<Control>()).OfType<DataGridView>().FirstOrDefault();
                        if (grid == null)
                            Console.WriteLine("step failed: no grid in " + cell.Groups[1].Value);
                        else
                        {
                            var target = grid.Rows[int.Parse(cell.Groups[2].Value)].Cells[int.Parse(cell.Groups[3].Value)];
                            target.Value = target is DataGridViewCheckBoxCell ? (object)bool.Parse(cell.Groups[4].Value) : cell.Groups[4].Value;
                        }
                        return;
                    }
                    Control control = Controls.Find(eq < 0 ? step : step.Substring(0, eq), true).FirstOrDefault();
                    string fault = control == null ? "no control " + step : !control.Enabled ? control.Name + " is disabled"
                        : eq >= 0 && (control as TextBoxBase)?.ReadOnly == true ? control.Name + " is read-only" : null;
                    if (fault == null)
                        fault = eq < 0 ? ConfigVerb.Click(control) : ConfigVerb.Set(control, step.Substring(eq + 1));
                    if (fault == null && eq >= 0)
                        EditorVerb.Leave(control);
                    if (fault != null)
                        Console.WriteLine("step failed: " + fault);
                };
                timer.Start();
            }

            /// <summary>A key goes to the focused control as Mono's loop hands it on, but a value the page refuses as the key (Tab) leaves its box is told the user.</summary>
            public bool PreFilterMessage(ref Message msg)
            {
                Control focused = FromHandle(msg.HWnd);
                if (msg.Msg != 0x100 /* WM_KEYDOWN */ || focused == null)
                    return false;
                try
                {
                    return focused.PreProcessControlMessage(ref msg) == PreProcessControlState.MessageProcessed;
                }
                catch (PageValidationException refusal)
                {
                    Tell(refusal, focused);
                    return true;
                }
            }

            private void CloseByItself()
            {
                var timer = new Timer { Interval = (int)Math.Max(1, m_CloseAfter * 1000) };
                timer.Tick += (s, e) =>
                {
                    timer.Interval = 300;
                    bool goOn = m_Next.Enabled ? Next() : Finish();
                    if (!goOn)
                    {
                        timer.Stop();
                        Show(null);
                        Close();
                    }
                };
                timer.Start();
            }
        }
    }
}
