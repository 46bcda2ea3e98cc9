// Stand-in for the host kit's command list (V2 editor components): the steps of a set of commands in the method's first pneumatic stage, added and removed by the user.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    /// <summary>
    /// The list shows the method's steps of the commands given, in their order in the stage; Add puts
    /// the picked command right after the last of them, before the steps the page put after them (its
    /// parameters set to their defaults by ApplyParameterDefaultValues),
    /// Remove takes the selected step out. CommandListChanged tells the number of steps after each change.
    /// </summary>
    public class CommandListControl : UserControl
    {
        private readonly ComboBox m_Commands = new ComboBox { Name = "m_ComboBoxCommands", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(3, 3), Width = 200 };
        private readonly Button m_Add = new Button { Name = "m_ButtonAddCommand", Text = "Add", Location = new Point(209, 2) };
        private readonly Button m_Remove = new Button { Name = "m_ButtonRemoveCommand", Text = "Remove", Location = new Point(290, 2) };
        private readonly ListBox m_Steps = new ListBox { Name = "m_ListBoxSteps", Location = new Point(3, 30), Size = new Size(360, 100) };
        private readonly List<ICommand> m_Available = new List<ICommand>();
        private Page m_Page;

        public CommandListControl()
        {
            Size = new Size(370, 135);
            Controls.AddRange(new Control[] { m_Commands, m_Add, m_Remove, m_Steps });
            m_Add.Click += (s, e) => Add();
            m_Remove.Click += (s, e) => Remove();
        }

        /// <summary>With the component disabled, its command steps leave the method.</summary>
        public bool RemoveCommandsOnComponentDeactivated { get; set; }
        public event EventHandler<CommandListChangedEventArgs> CommandListChanged;
        public event EventHandler<ApplyParameterDefaultValuesEventArgs> ApplyParameterDefaultValues;

        public void AddCommands(IEnumerable<ICommand> commands)
        {
            m_Available.AddRange(commands);
            m_Commands.Items.AddRange(m_Available.Select(c => (object)c.Name).ToArray());
            if (m_Commands.Items.Count > 0)
                m_Commands.SelectedIndex = 0;
            m_Page = Page.Of(this);
            if (m_Page == null)
                return;
            m_Page.EnabledChanged += (s, e) =>
            {
                if (RemoveCommandsOnComponentDeactivated && !m_Page.Enabled && Steps().Any())
                {
                    foreach (var step in Steps().ToList())
                        step.Remove();
                    Changed(false);
                }
            };
            m_Page.PageEnterEvent += (s, e) => Fill();
            Changed(true);
        }

        private IEnumerable<SymbolStep> Steps()
        {
            return m_Page == null ? Enumerable.Empty<SymbolStep>()
                : m_Page.Method.Stage(SeparationMethodStage.Pneumatic1).TimeSteps.SelectMany(t => t.SymbolSteps).OfType<SymbolStep>().Where(s => m_Available.Contains(s.Symbol));
        }

        private void Add()
        {
            int index = m_Commands.SelectedIndex;
            if (m_Page == null || index < 0)
                return;
            var step = new SymbolStep(m_Available[index]);
            ApplyParameterDefaultValues?.Invoke(this, new ApplyParameterDefaultValuesEventArgs(step));
            var last = Steps().LastOrDefault();
            if (last == null)
                m_Page.Method.PutStep(step, SeparationMethodStage.Pneumatic1, 0);
            else
                last.Owner.SymbolSteps.Insert(last.Owner.SymbolSteps.IndexOf(last) + 1, step);
            Changed(false);
        }

        private void Remove()
        {
            var steps = Steps().ToList();
            if (m_Steps.SelectedIndex < 0 || m_Steps.SelectedIndex >= steps.Count)
                return;
            steps[m_Steps.SelectedIndex].Remove();
            Changed(false);
        }

        private void Changed(bool initial)
        {
            Fill();
            CommandListChanged?.Invoke(this, new CommandListChangedEventArgs(initial, Steps().Count()));
        }

        private void Fill()
        {
            m_Steps.Items.Clear();
            m_Steps.Items.AddRange(Steps().Select(s => (object)s.ToString()).ToArray());
        }
    }

    public class CommandListChangedEventArgs : EventArgs
    {
        public CommandListChangedEventArgs(bool initialChange, int numberOfCommands)
        {
            InitialChange = initialChange;
            NumberOfCommands = numberOfCommands;
        }

        /// <summary>The list was filled from the method, not changed by the user.</summary>
        public bool InitialChange { get; private set; }
        public int NumberOfCommands { get; private set; }
    }

    public class ApplyParameterDefaultValuesEventArgs : EventArgs
    {
        public ApplyParameterDefaultValuesEventArgs(ICommandStep commandStep)
        {
            CommandStep = commandStep;
        }

        /// <summary>The new step, not yet in the method.</summary>
        public ICommandStep CommandStep { get; private set; }
    }
}
