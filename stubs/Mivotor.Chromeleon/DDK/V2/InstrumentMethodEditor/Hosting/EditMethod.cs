// Stand-in for the host program's edited instrument method (V2): its stages, time steps and steps, and the channels it acquires.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public partial class EditMethod : IEditMethod, IMethodStages, IMethodQueries, IChromeleonTypes, Extensions.IEditMethodExtensions, Extensions.IEditMethodInfo
    {
        /// <summary>Where a channel's acquisition stops when no other channel gives a time (minutes).</summary>
        public const double DefaultAcqOffTime = 10.0;

        private readonly List<Stage> m_Stages = new List<Stage>();
        private readonly Dictionary<ISymbol, SymbolValue> m_Values = new Dictionary<ISymbol, SymbolValue>();

        /// <summary>A new method holds every stage but Acquisition, each still without time steps but the settings' initial one.</summary>
        public EditMethod()
        {
            foreach (var kind in Enum.GetValues(typeof(SeparationMethodStage)).Cast<SeparationMethodStage>().Distinct().Where(k => k != SeparationMethodStage.Acquisition).OrderBy(k => (int)k))
                m_Stages.Add(new Stage(this, kind));
            Stage(SeparationMethodStage.DeviceCommands).GetTimeStep(0, true);
        }

        /// <summary>Raised whenever a step is added to or taken from a time step, or a page changes a step's value.</summary>
        public event EventHandler Changed;

        public bool IsDeviceViewSessionOpen { get; set; }
        public EditMode Mode { get; set; }
        public ISymbol SymbolTable { get; set; }
        public PlugInDataBlocks PlugInDataBlocks { get; } = new PlugInDataBlocks();
        DataBlocks.IPlugInDataBlockCollection IEditMethod.PlugInDataBlocks { get { return PlugInDataBlocks; } }
        public bool Modified { get; set; }

        public void SetModified()
        {
            Modified = true;
        }

        public event EventHandler<MethodValidationArgs> MethodValidationEvent;
        public Extensions.IEditMethodInfo EditMethodInfo { get { return this; } }

        /// <summary>As before saving the method: the plug-ins add their errors and warnings.</summary>
        public MethodValidationArgs RaiseMethodValidation()
        {
            var args = new MethodValidationArgs();
            MethodValidationEvent?.Invoke(this, args);
            return args;
        }

        /// <summary>From 0 to where PostRun starts, at least the last time step of the time program.</summary>
        public Symbols.MethodTimeRange GetMethodRunTime()
        {
            var program = Stage(SeparationMethodStage.TimeProgram).TimeSteps;
            var end = Symbols.MethodTime.FromMinutes(program.Count == 0 ? 0 : ((TimeStep)program[program.Count - 1]).Time);
            var postRun = Stage(SeparationMethodStage.PostRun).Time;
            return new Symbols.MethodTimeRange(Symbols.MethodTime.Zero, postRun > end ? postRun : end);
        }

        public IEnumerable<ITimeStep> GetAllTimeSteps()
        {
            return m_Stages.SelectMany(s => s.TimeSteps);
        }

        public IMethodStages Stages { get { return this; } }
        public IMethodQueries Queries { get { return this; } }

        public ISymbolStep CreateStep(ISymbol symbol, IEditorComponent component)
        {
            return new SymbolStep(symbol);
        }

        /// <summary>The stage, with or without time steps; null for one the method lacks (Acquisition) unless create makes it. With create, a stage without time steps gets one at 0.</summary>
        public IStage GetStage(SeparationMethodStage stage, bool create)
        {
            if (!create && !m_Stages.Any(k => k.Kind == stage))
                return null;
            var s = Stage(stage);
            if (create && s.TimeSteps.Count == 0)
                s.GetTimeStep(FirstTime(stage), true);
            return s;
        }

        public IStage GetStage(SeparationMethodStage stage)
        {
            return GetStage(stage, false);
        }

        public ITimeStep GetOrCreateTimeStep(MethodTime time)
        {
            return Stage(SeparationMethodStage.TimeProgram).GetTimeStep(time.Minutes, true);
        }

        /// <summary>The command's step first (Before) or last in the stage's first time step.</summary>
        public ISymbolStep CreateStepLink(ICommand command, IEditorComponent component, SeparationMethodStage stage, StepLinkPosition position)
        {
            var step = new SymbolStep(command);
            var time = (TimeStep)GetFirstTimeStepOfStage(stage, true);
            time.SymbolSteps.Insert(position == StepLinkPosition.Before ? 0 : time.SymbolSteps.Count, step);
            return step;
        }

        public IChromeleonTypes ChromeleonTypes { get { return this; } }
        /// <summary>The stand-in's symbols files tell no connections.</summary>
        public Extensions.IFluidicsInformation FluidicsInformation { get { return null; } }

        ITypeNumeric IChromeleonTypes.CreateNumericType(double minimum, double maximum, int digits, string unit)
        {
            return new NumericType(minimum, maximum, digits, unit);
        }

        public ITimeStep GetFirstTimeStepOfStage(SeparationMethodStage stage, bool create)
        {
            var s = Stage(stage);
            return s.TimeSteps.Count > 0 ? s.TimeSteps[0] : s.GetTimeStep(0, create);
        }

        public IEnumerator<IStage> GetEnumerator()
        {
            return m_Stages.Cast<IStage>().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool HasTimedSteps(ISymbol symbol)
        {
            return FindStep(SeparationMethodStage.TimeProgram, symbol) != null;
        }

        /// <summary>The stages before the run: every stage ordered before the time program.</summary>
        public bool HasInitialSteps(ISymbol symbol)
        {
            return m_Stages.Where(s => s.Kind < SeparationMethodStage.TimeProgram).Any(s => FindStep(s.Kind, symbol) != null);
        }

        /// <summary>Links the property to its step in the stage's first time step, made (without a value) when the stage has none.</summary>
        public IStepLink CreateStepLink(INumericProperty property, IEditorComponent component, SeparationMethodStage stage)
        {
            var step = FindStep(stage, property);
            if (step == null)
                PutStep(step = new SymbolStep(property), stage, 0);
            return new StepLink(property, component, step);
        }

        public bool IsChannelActivated(IChannelDescription channel)
        {
            return FindStep(SeparationMethodStage.TimeProgram, channel.Symbol.Child("AcqOn")) != null;
        }

        /// <summary>The stage of that kind; one of another kind (a number) is made in its order when first asked for.</summary>
        public Stage Stage(SeparationMethodStage kind)
        {
            var stage = m_Stages.FirstOrDefault(s => s.Kind == kind);
            if (stage == null)
            {
                stage = new Stage(this, kind);
                m_Stages.Insert(m_Stages.Count(s => s.Kind < kind), stage);
            }
            return stage;
        }

        /// <summary>The first step of the symbol in the stage, or null.</summary>
        public SymbolStep FindStep(SeparationMethodStage stage, ISymbol symbol)
        {
            return symbol == null ? null : Stage(stage).TimeSteps.SelectMany(t => t.SymbolSteps).OfType<SymbolStep>().FirstOrDefault(s => s.Symbol == symbol);
        }

        /// <summary>Puts a step into the stage at the given time, after the steps already there.</summary>
        public void PutStep(SymbolStep step, SeparationMethodStage stage, double time)
        {
            Stage(stage).GetTimeStep(time, true).SymbolSteps.Add(step);
        }

        /// <summary>
        /// Switches acquisition of a channel on (AcqOn at 0, AcqOff where the other channels stop, the
        /// channel's property defaults into DeviceCommands where it has no step) or off (those steps removed).
        /// </summary>
        public void SetChannelActivated(IChannelDescription channel, bool activated)
        {
            if (activated == IsChannelActivated(channel))
                return;
            var symbol = (Symbol)channel.Symbol;
            ISymbol acqOn = symbol.Child("AcqOn"), acqOff = symbol.Child("AcqOff");
            if (activated)
            {
                if (acqOn == null)
                    throw new InvalidOperationException(symbol.Path + " has no AcqOn command.");
                var offTimes = Stage(SeparationMethodStage.TimeProgram).TimeSteps.Cast<TimeStep>()
                    .Where(t => t.SymbolSteps.Any(s => s.Symbol != acqOff && ((Symbol)s.Symbol).Name == "AcqOff")).Select(t => t.Time).ToList();
                PutStep(new SymbolStep(acqOn), SeparationMethodStage.TimeProgram, 0);
                if (acqOff != null)
                    PutStep(new SymbolStep(acqOff), SeparationMethodStage.TimeProgram, offTimes.Count > 0 ? offTimes.Max() : DefaultAcqOffTime);
                foreach (var property in symbol.Children.OfType<NumericProperty>().Where(p => p.Default.HasValue && FindStep(SeparationMethodStage.DeviceCommands, p) == null))
                    PutStep(new SymbolStep(property) { Value = property.Default }, SeparationMethodStage.DeviceCommands, 0);
            }
            else
            {
                var steps = Stage(SeparationMethodStage.TimeProgram).TimeSteps.SelectMany(t => t.SymbolSteps).Where(s => s.Symbol == acqOn || s.Symbol == acqOff)
                    .Concat(Stage(SeparationMethodStage.DeviceCommands).TimeSteps.SelectMany(t => t.SymbolSteps).Where(s => s.Symbol is NumericProperty && ((Symbol)s.Symbol).Parent == symbol));
                foreach (var step in steps.ToList())
                    step.Remove();
            }
        }

        /// <summary>The value of a property as the pages edit it (in DeviceCommands); the latest one made is kept for printing its error.</summary>
        public SymbolValue NewValue(ISymbol symbol)
        {
            return m_Values[symbol] = new SymbolValue(this, symbol);
        }

        public IEnumerable<SymbolStep> AllSteps()
        {
            return m_Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.SymbolSteps).Cast<SymbolStep>();
        }

        /// <summary>Writes every step: stage, time, symbol, value, and the constraint error a page set on it; a property step without a value (a step link's before a value is set, or one set to empty text) is no assignment and is not written.</summary>
        public void Write(TextWriter writer)
        {
            foreach (var stage in m_Stages)
            {
                writer.WriteLine(stage.Kind);
                foreach (TimeStep time in stage.TimeSteps)
                    foreach (SymbolStep step in time.SymbolSteps.Cast<SymbolStep>().Where(s => !(s.Symbol is IProperty) || s.Value.HasValue || !string.IsNullOrEmpty(s.Text)))
                    {
                        SymbolValue value;
                        string error = stage.Kind == SeparationMethodStage.DeviceCommands && m_Values.TryGetValue(step.Symbol, out value) && value.ConstraintError.HasError
                            ? "   [error: " + value.ConstraintError.Message + "]" : "";
                        writer.WriteLine("  " + time.Time.ToString("F3", CultureInfo.InvariantCulture).PadLeft(8) + "  " + step + error);
                    }
            }
        }

        /// <summary>A change while the method is open in the editor marks it modified.</summary>
        internal void OnChanged()
        {
            if (IsDeviceViewSessionOpen)
                Modified = true;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
