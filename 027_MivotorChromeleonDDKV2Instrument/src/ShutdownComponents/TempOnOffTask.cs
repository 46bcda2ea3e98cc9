/*
 * Writes a temperature-control property at the start of a zero-length stage: 1 when the supplied
 * on-check returns true, 0 otherwise. Both checks are callbacks evaluated when used, so the
 * results follow the caller's state at that moment rather than at construction.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents {
    internal class TempOnOffTask : ISmartXTask {
        private ISmartXSettingsNode Node { get; set; }
        private INumericProperty TempCtrl { get; set; }
        private Func<bool> m_IsActiveFunc;
        private Func<bool> m_IsTempControlOnFunc;

        public TempOnOffTask(Func<bool> isActiveFunc, Func<bool> isTempControlOnFunc, INumericProperty tempCtrl) {
            if (isActiveFunc == null) {
                throw new ArgumentNullException(nameof(isActiveFunc));
            }
            if (isTempControlOnFunc == null) {
                throw new ArgumentNullException(nameof(isTempControlOnFunc));
            }
            if (tempCtrl == null) {
                throw new ArgumentNullException(nameof(tempCtrl));
            }
            m_IsActiveFunc = isActiveFunc;
            m_IsTempControlOnFunc = isTempControlOnFunc;
            TempCtrl = tempCtrl;
            TempOnOffStage = SmartShutdownStage.InitialSettings;
        }

        /// <summary>
        /// Read only in OnDefineStages, so a new stage must be assigned before that call to take
        /// effect.
        /// </summary>
        public SmartShutdownStage TempOnOffStage {
            get; set;
        }

        public void OnDefineStages(SmartXDefineStageArgs args) {
            args.RegisterStage(TempOnOffStage, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args) {
            // Evaluated at step creation, not when stages are defined.
            var val = m_IsTempControlOnFunc() ? 1.0 : 0.0;
            var stage = args.Stage;
            args.Method.AddPropertyStep(stage, TempCtrl, val);
        }

        public bool CanCreateSteps {
            get {
                return m_IsActiveFunc();
            }
        }
    }
}
