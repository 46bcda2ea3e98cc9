// Stand-in for the user at the host's message boxes (V2 editor): answers each box a page shows, in turn, and tells what it asked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    /// <summary>
    /// While a message box is open its modal loop still runs this timer: the box's caption and text
    /// go to Shown (and the console), and the next answer given (a button's text; the box's default button when
    /// none is left) is clicked.
    /// </summary>
    public sealed class MessageBoxes : IDisposable
    {
        private static readonly Type s_Form = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
        private static readonly FieldInfo s_Text = s_Form?.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo s_Buttons = s_Form?.GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo s_Default = s_Form?.GetField("msgbox_default", BindingFlags.NonPublic | BindingFlags.Instance);
        private readonly Queue<string> m_Answers;
        private readonly Timer m_Timer = new Timer { Interval = 100 };

        public MessageBoxes(params string[] answers)
        {
            m_Answers = new Queue<string>(answers);
            m_Timer.Tick += (s, e) => AnswerOpenBox();
            m_Timer.Start();
        }

        /// <summary>Each box answered: "caption: text -> answer".</summary>
        public IList<string> Shown { get; } = new List<string>();

        private void AnswerOpenBox()
        {
            var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.GetType().DeclaringType == typeof(MessageBox));
            if (box == null)
                return;
            string answer = m_Answers.Count > 0 ? m_Answers.Dequeue() : DefaultButton(box).Text;
            string shown = box.Text + ": " + s_Text?.GetValue(box) + " -> " + answer;
            Shown.Add(shown);
            Console.WriteLine("message box " + shown);
            box.Controls.OfType<Button>().First(b => b.Text == answer).PerformClick();
        }

        /// <summary>The button the box was shown with as its default (Button1, 2 or 3 in its order), else its accept button.</summary>
        private static Button DefaultButton(Form box)
        {
            var buttons = s_Buttons?.GetValue(box) as Button[];
            int index = s_Default == null ? 0 : (int)s_Default.GetValue(box) >> 8;
            return buttons != null && index < buttons.Length && buttons[index] != null ? buttons[index] : (Button)box.AcceptButton;
        }

        public void Dispose()
        {
            m_Timer.Dispose();
        }
    }
}
