/*
 * Shows a modal wait dialog with a message and no control box while a delegate runs on a worker
 * thread, and closes it once that thread has ended. Run blocks in ShowDialog; the Shown handler
 * starts the thread and a 100 ms timer, and each tick polls the thread until it is no longer
 * alive.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Norrato.ThermalDesorber
{
    public partial class BackgroundThreadWithMessageBox : Form
    {
        readonly Thread m_Thread;
        readonly Timer m_Timer;

        private BackgroundThreadWithMessageBox(string message, ThreadStart start)
        {
            m_Thread = new Thread(start);
            InitializeComponent();
            label1.Text = message;
            Shown += OnShown;
            m_Timer = new Timer
            {
                Interval = 100
            };
            m_Timer.Tick += OnTimerTick;
        }

        internal static void Run(IWin32Window owner, string text, string caption, ThreadStart start)
        {
            new BackgroundThreadWithMessageBox(text, start) { Text = caption }.ShowDialog(owner);
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            if (!m_Thread.IsAlive)
            {
                // The timer is stopped first so later ticks cannot call Join and Close again; Join
                // returns at once because the thread has already finished.
                m_Timer.Stop();
                m_Thread.Join();
                Close();
            }
        }

        private void OnShown(object sender, EventArgs e)
        {
            m_Thread.Start();
            m_Timer.Start();
        }
    }
}
