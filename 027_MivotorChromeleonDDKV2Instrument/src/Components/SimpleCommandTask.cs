using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    public class SimpleCommandTask : ISmartXTask
    {
        private ICommand m_Command;
        private string m_StageName;
        private Func<bool> m_Enabler;
        private MethodTime m_Offset;

        /// <summary>
        /// New instance of a simple command task with an empty expression
        /// </summary>
        /// <param name="enabler">Delegate to indicate whether the command should be added to the method</param>
        /// <param name="stageName">Stage name for the command</param>
        /// <param name="command">Command to be added to the method</param>
        /// <exception cref="ArgumentNullException">If enabler or command are null</exception>
        /// <exception cref="StringNullOrEmptyException">If stageName is null or empty</exception>
        public SimpleCommandTask(Func<bool> enabler, string stageName, ICommand command)
        {
            if (enabler == null)
            {
                throw new ArgumentNullException("enabler");
            }

            if (String.IsNullOrEmpty(stageName))
            {
                throw new StringNullOrEmptyException("stageName");
            }

            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            m_Enabler = enabler;
            m_Command = command;
            m_StageName = stageName;
        }

        private string m_Expression;

        /// <summary>
        /// New instance of a simple command task with a given expression
        /// </summary>
        /// <param name="enabler">Delegate to indicate whether the command should be added to the method</param>
        /// <param name="stageName">Stage name for the command</param>
        /// <param name="command">Command to be added to the method</param>
        /// <param name="expression">Parameter list expression of the command</param>
        /// <exception cref="ArgumentNullException">If enabler or command are null</exception>
        /// <exception cref="StringNullOrEmptyException">If stageName is null or empty</exception>
        /// <remarks>No checks are performed whether the expression is syntactically correct.</remarks>
        public SimpleCommandTask(Func<bool> enabler, string stageName, ICommand command, string expression)
            : this(enabler, stageName, command)
        {
            m_Expression = expression;
        }

        /// <summary>
        /// Time offset of the command relative to the stage.
        /// </summary>
        /// <exception cref="ArgumentException">If the specified value is not valid</exception>
        /// <exception cref="ArgumentException">If the specified value is valid but negative</exception>
        public MethodTime TimeOffset
        {
            get { return m_Offset; }
            set
            {
                if (!value.Valid)
                {
                    throw new ArgumentException("Must be valid", "value");
                }

                // Zero is accepted. Only negative offsets are rejected.
                if (value.Minutes < 0)
                {
                    throw new ArgumentException("Must be positive", "value");
                }

                m_Offset = value;
            }
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(m_StageName, m_Offset);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            IStage stage = args.Stage;
            ITimeStep timeStep;
            // A zero offset uses the existing first time step. Any other offset may create a new
            // time step at stage time plus offset.
            if (m_Offset.Minutes == 0)
            {
                timeStep = stage.TimeSteps[0];
            }
            else
            {
                timeStep = stage.TimeSteps.GetOrCreateTimeStep(stage.Time + m_Offset);
            }

            ICommandStep commandStep = args.Method.CreateStep(m_Command) as ICommandStep;

            // A null or empty expression leaves the command parameters as created. Otherwise the
            // text is parsed with no syntax check here.
            if (!String.IsNullOrEmpty(m_Expression))
            {
                commandStep.ParameterListExpression.Parse(m_Expression, false);
            }

            timeStep.SymbolSteps.Add(commandStep);
        }

        public bool CanCreateSteps
        {
            get { return m_Enabler(); }
        }
    }
}
