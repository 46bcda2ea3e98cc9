// Stand-in for the maker's shared V2 channel control (Mivotor.DDK.V2.CommonPages.Channels), which no part holds: a check box per channel of the page's detector.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;

namespace Mivotor.DDK.V2.CommonPages.Channels
{
    public class ChannelControl : UserControl
    {
        private readonly FlowLayoutPanel m_Panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
        private readonly List<KeyValuePair<IChannelDescription, CheckBox>> m_Channels = new List<KeyValuePair<IChannelDescription, CheckBox>>();
        private EditMethod m_Method;
        private Detector m_Detector;
        private bool m_NoDetector;

        public ChannelControl()
        {
            var box = new GroupBox { Text = "Channels", Dock = DockStyle.Fill };
            box.Controls.Add(m_Panel);
            Controls.Add(box);
        }

        public int ChannelCount { get { return m_Channels.Count; } }
        public bool NoChannelSelected { get { return m_Channels.All(c => !c.Value.Checked); } }

        /// <summary>Set when the method does not use the detector: the channels are disabled and their acquisition leaves the method at once (WriteScripts acquires none).</summary>
        public bool NoDetector
        {
            get { return m_NoDetector; }
            set
            {
                m_NoDetector = value;
                m_Panel.Enabled = !value;
                if (m_Method != null)
                    WriteScripts();
            }
        }

        /// <summary>A check box (named after the channel) for every channel of the page's detector, checked when the method acquires it.</summary>
        public void InitializeChannels(IPage page, IEditMethod editMethod)
        {
            m_Method = (EditMethod)editMethod;
            m_Detector = ((Page)page).Device.Editor.Detectors.FirstOrDefault(d => d.Symbol == page.Component.Symbol);
            m_Panel.Controls.Clear();
            m_Channels.Clear();
            foreach (var channel in m_Detector == null ? Enumerable.Empty<IChannelDescription>() : m_Detector.Channels)
            {
                string name = channel.Symbol.Name;
                var check = new CheckBox { Name = name, Text = name, AutoSize = true, Checked = m_Method.IsChannelActivated(channel) };
                m_Channels.Add(new KeyValuePair<IChannelDescription, CheckBox>(channel, check));
                m_Panel.Controls.Add(check);
            }
        }

        /// <summary>Writes the acquisition (AcqOn, AcqOff) of every checked channel into the method and takes it out for the others.</summary>
        public void WriteScripts()
        {
            foreach (var channel in m_Channels)
                m_Method.SetChannelActivated(channel.Key, channel.Value.Checked && !m_NoDetector);
        }

        /// <summary>Asks whether to go on with no channel acquired.</summary>
        public bool UserWantContinue()
        {
            return MessageBox.Show("No channel of " + (m_Detector == null ? "the detector" : m_Detector.Symbol.Path) + " is selected: the method acquires no data from it. Continue?",
                "Channels", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
