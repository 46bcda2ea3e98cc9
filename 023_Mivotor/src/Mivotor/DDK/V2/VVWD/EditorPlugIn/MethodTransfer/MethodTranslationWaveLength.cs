/*
 * Defines the corrective steps that run on an edited instrument method after signals have been
 * copied during transfer. A TranslationAction records its action type along with optional
 * parameters, source and target symbols and transfer page. Execute dispatches on the type: it
 * either scales every ResponseTime step by 2.2, or deletes Data_Collection_Rate, ResponseTime and
 * PeakWidth steps outside the InstrumentSetup stage. Both actions report true.
 */
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK.V2.PluginFrame;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    public enum TranslationActionTypes
    {
        CorrectResponseTimeByFactor = 0,				// multiply reponse time by factor (e.g. UDAD2 -> VVWD)

        RemoveDcrTcPwAfterInstrumentSetupStage,			// remove all entries of DCR, TC and PW after methodstage "InstrumentSetup"
    };

    public class TranslationAction : IMethodTransferAction
    {
        internal TranslationActionTypes ActionType
        {
            get;
            private set;
        }

        public string[] Parameters
        {
            get;
            private set;
        }

        public ISymbol SourceSymbol
        {
            get;
            private set;
        }

        public ISymbol TargetSymbol
        {
            get;
            private set;
        }

        public IMethodTransferPage MethodTransferPage
        {
            get;
            private set;
        }

        /// <summary>
        /// The constructors differ only in how many optional members they fill. Anything not passed
        /// stays null, and Execute reads none of these members.
        /// </summary>
        internal TranslationAction(TranslationActionTypes type)
        {
            ActionType = type;
            Parameters = null;
        }

        internal TranslationAction(TranslationActionTypes type, string[] parameter)
        {
            ActionType = type;
            Parameters = parameter;
        }

        internal TranslationAction(TranslationActionTypes type, string[] parameter, ISymbol targetSymbol)
        {
            ActionType = type;
            Parameters = parameter;
            TargetSymbol = targetSymbol;
        }

        internal TranslationAction(TranslationActionTypes type, string[] parameter, ISymbol sourceSymbol, ISymbol targetSymbol)
        {
            ActionType = type;
            Parameters = parameter;
            SourceSymbol = sourceSymbol;
            TargetSymbol = targetSymbol;
        }

        internal TranslationAction(TranslationActionTypes type, string[] parameter, ISymbol sourceSymbol, ISymbol targetSymbol, IMethodTransferPage page)
        {
            ActionType = type;
            Parameters = parameter;
            SourceSymbol = sourceSymbol;
            TargetSymbol = targetSymbol;
            MethodTransferPage = page;
        }

        /// <summary>
        /// Both known types give an empty string, and any other value gives the initial
        /// string.Empty as well.
        /// </summary>
        public string Description
        {
            get
            {
                string description = string.Empty;

                switch (ActionType)
                {
                    case TranslationActionTypes.CorrectResponseTimeByFactor:
                        description = "";
                        break;

                    case TranslationActionTypes.RemoveDcrTcPwAfterInstrumentSetupStage:
                        description = "";
                        break;
                }
                return description;
            }
        }

        //=============== Translation Actions after Copying Signals ================================================
        internal bool Execute(IEditMethod editMethod)
        {
            // An action type not handled below leaves the result true, so Execute reports success
            // without changing the method.
            bool result = true;

            switch (ActionType)
            {
                case TranslationActionTypes.CorrectResponseTimeByFactor:
                    result = CorrectResponseTime(editMethod);
                    break;

                case TranslationActionTypes.RemoveDcrTcPwAfterInstrumentSetupStage:
                    result = RemoveDcrTcPwAfterInstrumentSetupStage(editMethod);
                    break;
            }

            return result;
        }
        //-----------------------------------------------------------------------
        private bool RemoveDcrTcPwAfterInstrumentSetupStage(IEditMethod editMethod)
        {
            // A step is kept only when its time step belongs to the stage named exactly
            // InstrumentSetup. Every other stage loses all three settings.
            var stepsDcr = MethodTranslationHelper.GetSymbolSteps(editMethod, "Data_Collection_Rate");
            var stepsTc = MethodTranslationHelper.GetSymbolSteps(editMethod, "ResponseTime");
            var stepsPw = MethodTranslationHelper.GetSymbolSteps(editMethod, "PeakWidth");

            foreach (var step in stepsDcr)
            {
                if (step.TimeStep.Stage.Name != "InstrumentSetup")
                    step.Remove();
            }

            foreach (var step in stepsTc)
            {
                if (step.TimeStep.Stage.Name != "InstrumentSetup")
                    step.Remove();
            }

            foreach (var step in stepsPw)
            {
                if (step.TimeStep.Stage.Name != "InstrumentSetup")
                    step.Remove();
            }

            return true;
        }
        //-----------------------------------------------------------------------
        private bool CorrectResponseTime(IEditMethod editMethod)
        {
            // Each ResponseTime step is scaled in place, so running this action twice applies the
            // factor twice.
            var steps = MethodTranslationHelper.GetSymbolSteps(editMethod, "ResponseTime");

            foreach (var step in steps)
            {
                // Steps whose value cannot be read as a double are left unchanged. The rest are
                // multiplied, so 0.5 becomes 1.1.
                var value = MethodTranslationHelper.ExtractDoubleValue(step);
                if (value.HasValue)
                {
                    MethodTranslationHelper.SetDoubleValue(step, value * 2.2);
                }
            }

            return true;
        }
    }
    //-----------------------------------
}
