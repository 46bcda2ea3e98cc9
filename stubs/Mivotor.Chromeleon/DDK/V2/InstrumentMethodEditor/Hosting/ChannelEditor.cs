// Stand-in for the host program's channel editor (V2 editor): a channel's row in a channel grid; switching it writes the method.
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class ChannelEditor : IChannelEditor
    {
        private readonly EditMethod m_Method;

        internal ChannelEditor(EditMethod method, IChannelDescription channel)
        {
            m_Method = method;
            ChannelDescription = channel;
            AcquisitionOnEditor = new AcquisitionTimeEditor(method, channel.Symbol.Child("AcqOn"), 0);
            AcquisitionOffEditor = new AcquisitionTimeEditor(method, channel.Symbol.Child("AcqOff"), EditMethod.DefaultAcqOffTime);
        }

        public IAcquisitionTimeEditor AcquisitionOnEditor { get; private set; }
        public IAcquisitionTimeEditor AcquisitionOffEditor { get; private set; }

        public IChannelDescription ChannelDescription { get; private set; }
        public string Name { get { return ((Symbol)ChannelDescription.Symbol).Name; } }
        public event EventHandler<EventArgs> ActivatedChanged;

        /// <summary>Setting it switches the channel's acquisition in the method (EditMethod.SetChannelActivated).</summary>
        public bool Activated
        {
            get { return m_Method.IsChannelActivated(ChannelDescription); }
            set
            {
                if (value == Activated)
                    return;
                m_Method.SetChannelActivated(ChannelDescription, value);
                Switched?.Invoke(this, EventArgs.Empty);
                ActivatedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Raised before ActivatedChanged, for the grid to renew the channel's values.</summary>
        internal event EventHandler Switched;
    }

    /// <summary>The time of a channel's AcqOn or AcqOff step in the time program, against the time a new method gives it.</summary>
    internal class AcquisitionTimeEditor : IAcquisitionTimeEditor
    {
        private readonly EditMethod m_Method;
        private readonly ISymbol m_Command;
        private readonly double m_DefaultTime;

        public AcquisitionTimeEditor(EditMethod method, ISymbol command, double defaultTime)
        {
            m_Method = method;
            m_Command = command;
            m_DefaultTime = defaultTime;
        }

        /// <summary>True without a step, or with the step at the default time.</summary>
        public bool Default
        {
            get
            {
                var step = m_Method.FindStep(SeparationMethodStage.TimeProgram, m_Command);
                return step == null || step.Owner.Time == m_DefaultTime;
            }
        }

        public void SetDefault()
        {
            var step = m_Method.FindStep(SeparationMethodStage.TimeProgram, m_Command);
            if (step != null)
                m_Method.PutStep(step, SeparationMethodStage.TimeProgram, m_DefaultTime);
        }
    }
}
