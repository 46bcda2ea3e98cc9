using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Device.Properties;
using Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine;

namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    /// <summary>
    /// Does preflight, puts desired settings into a list, loads list into sequence runtime
    /// until intended moment in run, then makes method file out of the list
    /// </summary>
    internal class SamplePreExecPreflightHandler : IPreflightHandler
    {
        /// <summary>
        /// The all-properties object so we can easily send events to it
        /// </summary>
        private readonly ITriPlus300HSAllProperties m_AllProperties;
        /// <summary>
        /// list of events so it can be later transferred to the queue
        /// </summary>
        private readonly List<SetPropertyEventArgs> m_EventList;
        /// <summary>
        /// state machine proxy instance used to create the method xml
        /// </summary>
        private readonly ITriPlus300HSStateMachineProxy m_StateMachineProxy;

        /// <summary>
        /// Initializes a new instance of the SamplePreExecPreflightHandler class.
        /// </summary>
        /// <param name="allProperties"></param>
        /// <param name="stateMachineProxy"></param>
        public SamplePreExecPreflightHandler(ITriPlus300HSAllProperties allProperties, ITriPlus300HSStateMachineProxy stateMachineProxy)
        {
            m_AllProperties = allProperties;
            m_StateMachineProxy = stateMachineProxy;
            // The list is created here so the transfer at run start always has a list to pass.
            m_EventList = new List<SetPropertyEventArgs>();
        }

        /// <summary>
        /// Ending preflight sends nothing, so the collected changes wait until the run starts.
        /// </summary>
        public void OnPreflightEnd()
        {
            //listen-only during preflight
        }

        /// <summary>
        /// SetProperty handler
        /// </summary>
        /// <param name="args"></param>
        public void OnSetProperty(SetPropertyEventArgs args)
        {
            // Each request is kept in arrival order, and repeated changes to the same property are
            // all kept rather than merged.
            m_EventList.Add(args);
        }

        public void OnDisconnect(double timeInMinutes)
        {
            //probably not applicable
        }

        public void OnBroadcast(Mivotor.Chromeleon.Symbols.Broadcast broadcast)
        {
            //can be ignored for now
        }

        /// <summary>
        /// where real stuff begins - using prior properties, create method xml file
        /// </summary>
        public void OnTransferPreflightToRun()
        {
            // The whole collected list goes out as one method at run start. If no property was
            // set, the list is empty but never null.
            m_StateMachineProxy.SendMethodToInstrument(m_AllProperties, m_EventList);
        }

        #region AutoInjectorVar

        public int LoopFillMode { get; set; }

        public int InjectionMode { get; set; }

        public int PressurizationMode { get; set; }

        public int OvenControl { get; set; }

        public int ManifoldControl { get; set; }

        public int TransferLineControl { get; set; }

        public int CarrierGasControl { get; set; }

        public bool Barcode { get; set; }

        public bool SawInjectCmd { get; set; }

        #endregion

        #region AutoInjectorPFVar

        /// <summary>
        /// The accessors are empty, so handlers added here are never stored and this handler never
        /// raises a preflight message.
        /// </summary>
        public event System.EventHandler<PreflightMessageEventArgs> PreflightMessage { add { } remove { } }

        public int? InjectPosition { get; set; }

        public double? InjectVolume { get; set; }

        public bool BlankRunErrorReported { get; set; }

        #endregion
    }
}
