// Stand-in for the host program's editor of a channel's acquisition time (V2 editor): the time of its AcqOn or AcqOff step in the time program.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class AcquisitionTimeEditor : IAcquisitionTimeEditor, INumericSymbolValue
    {
        private readonly EditMethod m_Method;
        private readonly IChannelDescription m_Channel;
        private readonly ConstraintError m_Error = new ConstraintError();

        /// <param name="commandName">AcqOn or AcqOff.</param>
        public AcquisitionTimeEditor(EditMethod method, IChannelDescription channel, string commandName)
        {
            m_Method = method;
            m_Channel = channel;
            Symbol = channel.Symbol.Child(commandName);
            m_Method.Changed += (s, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BindingValue"));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ValidationEventArgs> OnValidation;

        public ISymbol Symbol { get; private set; }
        public INumericSymbolValue AcquisitionTimeValue { get { return this; } }
        public IConstraintError ConstraintError { get { return m_Error; } }
        public ValidationState ValidationState { get; private set; }
        public bool AllowNullValue { get; set; }

        private SymbolStep Step { get { return m_Method.FindStep(SeparationMethodStage.TimeProgram, Symbol); } }

        public double? Value
        {
            get { var step = Step; return step == null ? (double?)null : step.Owner.Time; }
            set
            {
                var step = Step;
                if (step == null || !value.HasValue || step.Owner.Time == value.Value)
                    return;
                m_Method.PutStep(step, SeparationMethodStage.TimeProgram, value.Value);
                OnValidation?.Invoke(this, new ValidationEventArgs());
            }
        }

        public string BindingValue
        {
            get { var value = Value; return value.HasValue ? value.Value.ToString("F3", CultureInfo.InvariantCulture) : string.Empty; }
            set { Value = double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture); }
        }

        public ParseResult ValidateValue(string text)
        {
            double time;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out time) && time >= 0
                ? new ParseResult(true, null) : new ParseResult(false, "'" + text + "' is no time.");
        }

        public bool Default
        {
            get { var step = Step; return step == null || step.Owner.Time == DefaultTime; }
        }

        public void SetDefault()
        {
            if (Step == null)
                return;
            Value = DefaultTime;
        }

        /// <summary>AcqOn 0, AcqOff where the other channels stop.</summary>
        private double DefaultTime
        {
            get
            {
                return ((Symbol)Symbol).Name == "AcqOn" ? 0 : m_Method.Stage(SeparationMethodStage.TimeProgram).TimeSteps.Cast<TimeStep>()
                    .Where(t => t.SymbolSteps.Any(s => ((Symbol)s.Symbol).Name == "AcqOff" && s.Symbol != Symbol)).Select(t => t.Time).DefaultIfEmpty(EditMethod.DefaultAcqOffTime).Max();
            }
        }
    }
}
