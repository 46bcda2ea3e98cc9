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
    /// go to Shown (and the console), and the next answer given (a button's text; "OK" when none is
    /// left) is clicked.
    /// </summary>
    public sealed class MessageBoxes : IDisposable
    {
        private static readonly FieldInfo s_Text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)?.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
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
            string answer = m_Answers.Count > 0 ? m_Answers.Dequeue() : "OK";
            string shown = box.Text + ": " + s_Text?.GetValue(box) + " -> " + answer;
            Shown.Add(shown);
            Console.WriteLine("message box " + shown);
            box.Controls.OfType<Button>().First(b => b.Text == answer).PerformClick();
        }

        public void Dispose()
        {
            m_Timer.Dispose();
        }
    }
}
