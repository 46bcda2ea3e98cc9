/*
 * Feeds sequence and broadcast events from the owner device into a pending-movement calculator,
 * which a background thread polls. Init must run first. It builds the calculator, but only when
 * the charger is enabled in configuration, and it hooks the owner's sequence start, change and end
 * events and its preflight-end event. SamplerData must follow Init: it builds the sequence data
 * collector, subscribes broadcast handlers, and starts the worker thread. A thread cannot be
 * started twice, so SamplerData can run only once. Sequence handlers and broadcast handlers share
 * the preflight map under one lock, and a worker-thread failure is stored and reported again at
 * each preflight end.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Pump4000Utils;
using CmHelpers;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Interfaces;
using Brimerel.Vanquish.Autosampler.Helper_Classes;
using Brimerel.Vanquish.Autosampler.Properties;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    // ReSharper disable once InconsistentNaming
    internal class Vanquish_ModuleRackTransfers : IVanquish_Module
    {
        /// <summary>
        /// Holds the current sequence preflight per instrument. Sequence start and change write it,
        /// sequence end removes it, and EntryChanged broadcasts read it; every access is taken
        /// under m_SequencePreflightsLock.
        /// </summary>
        private readonly Dictionary<InstrumentID, ISequencePreflight> m_SequencePreflights = new Dictionary<InstrumentID, ISequencePreflight>();
        private readonly object m_SequencePreflightsLock = new object();

        private IDevice m_Owner;
        private IVanquishSampler_DriverInfo m_Driver;
        private IVanquish_CommunicationLink m_CommLink;
        private List<IVanquish_Module> m_SubModules;
        private SequenceDataCollector m_SequenceDataCollector;
        /// <summary>
        /// This is a background thread, so it does not keep the process alive. It is created in the
        /// constructor but only started in SamplerData.
        /// </summary>
        private readonly Thread m_MovementCalculatorWorkerThread;
        /// <summary>
        /// Stays null until the worker loop fails. After that, OnPreflightEnd replays the same
        /// audit messages each time it fires.
        /// </summary>
        private Action m_ReportWorkerThreadException;

        internal IPendingMovementCalculator PendingMovementCalculator { get; private set; }

        internal Vanquish_ModuleRackTransfers()
        {
            m_SubModules = new List<IVanquish_Module>();
            m_MovementCalculatorWorkerThread = new Thread(DoWork) { IsBackground = true };
        }



        public IEnumerable<IVanquish_Module> ChildModules => m_SubModules;

        public bool Connect()
        {
            PendingMovementCalculator.DriverConnectStateUpdate(true);
            return true;
        }

        public IDevice DDKDevice => m_Owner;

        public bool Disconnect()
        {
            PendingMovementCalculator.DriverConnectStateUpdate(false);
            return true;
        }

        public string ModuleName()
        {
            return "RackTransfer";
        }

        public void OnRevoked(IPort_User port)
        {
        }

        public void OnStatusChange(VanquishCommPackage package)
        {
            //not used.
        }

        public bool ReadyForInject()
        {
            return true;
        }

        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_Driver = driver as IVanquishSampler_DriverInfo;
            m_CommLink = commLink;
            m_Owner = owner;

            // The calculator must exist before the handlers below are attached, because
            // OnBroadcast and OnSequenceEnd use it directly or through the collector.
            CreateMovementCalulator();

            m_Owner.OnSequenceStart += OnSequenceStart;
            m_Owner.OnSequenceChange += OnSequenceChange;
            m_Owner.OnSequenceEnd += OnSequenceEnd;
            m_Owner.OnPreflightEnd += OnPreflightEnd;
        }

        public void SamplerData(IVanquishSampler_InjectionUnit[] samplers)
        {
            // The collector gets the same calculator instance, so sequence data and broadcasts
            // update one shared state.
            m_SequenceDataCollector = new SequenceDataCollector(PendingMovementCalculator, samplers);

            //If using a dual autosampler, the sequence can start from either injection cycle, so prepare the movement calculator for all that may happen:
            //Make broadcast event handlers for each new instrument id
            if (samplers.Length >= 2 && samplers[0].Instrument == samplers[1].Instrument)
                //I made this one the special case because most people have one instrument and don't think about the chromeleon static - but it doesn't matter
                samplers[0].DDKDevice.OnBroadcast += (BroadcastEventArgs args) => OnBroadcast(samplers[0].Instrument, args);
            else
                foreach (var sampler in samplers)
                {
                    // The id is read once at subscription, and each handler keeps reporting that
                    // value.
                    var instId = sampler.Instrument;
                    sampler.DDKDevice.OnBroadcast += args => OnBroadcast(instId, args);
                }

            // Starts polling only after the collector and handlers exist. A second call to
            // SamplerData throws ThreadStateException here.
            m_MovementCalculatorWorkerThread.Start();
        }

        private void CreateMovementCalulator()
        {
            if (m_Driver.Cfg.ChargerEnabled)
            {
                // The count defaults to 1 when the parameter is absent.
                var numberOfTraysBeingCharged = ((ConfigurationParser)m_Driver.Cfg).IntDeviceParameter("Charger", "CarouselRacksForCharger", 1);
                var trayCandidates = new List<TrayColorIndex> { TrayColorIndex.Yellow, TrayColorIndex.Blue, TrayColorIndex.Green, TrayColorIndex.Red };
                // Keeps the first N colours in the order Yellow, Blue, Green, Red. For example, 2
                // gives RemoveRange(2, 2) and leaves Yellow and Blue, 0 leaves an empty list, and
                // 4 or more keeps all four. A negative count makes RemoveRange throw
                // ArgumentOutOfRangeException.
                if (numberOfTraysBeingCharged < 4)
                    trayCandidates.RemoveRange(numberOfTraysBeingCharged, 4 - numberOfTraysBeingCharged);

                // An injection unit with no sampler device maps to instrument id 0.
                var injectionUnit1Instrument = (InstrumentID)(m_Driver.Main.SamplerDevice(1) != null ? m_Driver.Main.SamplerDevice(1).Instrument : 0);
                var injectionUnit2Instrument = (InstrumentID)(m_Driver.Main.SamplerDevice(2) != null ? m_Driver.Main.SamplerDevice(2).Instrument : 0);

                // The clock is passed in as a delegate over DateTime.UtcNow. The delay is read
                // with a minimum value of 10.
                PendingMovementCalculator = new VanquishPendingMovementCalculator(trayCandidates, new MyCurrentTime(() => DateTime.UtcNow), injectionUnit1Instrument, injectionUnit2Instrument, ((ConfigurationParser)m_Driver.Cfg).IntDeviceParameter("Charger", "ALVIRIODelay", minValue: 10));
            }
        }

        private void OnSequenceStart(SequencePreflightEventArgs args)
        {
            // Asks for update notifications on this preflight before storing it, so later changes
            // to the sequence reach the module.
            args.SequencePreflight.UpdatesWanted = true;
            lock (m_SequencePreflightsLock)
                m_SequencePreflights[args.SequencePreflight.InstrumentID] = args.SequencePreflight;
        }

        private void OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            // Only the new preflight is stored and the old arguments are ignored. An entry is
            // therefore replaced only when the old and new sequences share an instrument id.
            lock (m_SequencePreflightsLock)
                m_SequencePreflights[newSequenceArgs.SequencePreflight.InstrumentID] = newSequenceArgs.SequencePreflight;
        }

        private void OnSequenceEnd(SequencePreflightEventArgs args)
        {
            lock (m_SequencePreflightsLock)
                m_SequencePreflights.Remove(args.SequencePreflight.InstrumentID);

            // Runs outside the lock, after the entry is removed, so a later EntryChanged broadcast
            // for this instrument no longer reaches the collector.
            m_SequenceDataCollector.OnSequenceEnd(args.SequencePreflight);
        }

        private void OnBroadcast(InstrumentID instId, BroadcastEventArgs args)
        {
            // Only EntryChanged broadcasts, for an instrument with a running sequence, refresh the
            // collector. Every broadcast, of any kind, is still passed to the calculator below.
            if (args.Broadcast == Broadcast.EntryChanged)
            {
                lock (m_SequencePreflightsLock)
                {
                    if (m_SequencePreflights.ContainsKey(instId))
                        m_SequenceDataCollector.OnSequenceChanged(m_SequencePreflights[instId]);
                }
            }

            PendingMovementCalculator.OnBroadcast(instId, args.Broadcast);
        }

        private void DoWork()
        {
            try
            {
                while (true)
                {
                    // Polls the calculator about every 10 ms. Any exception other than an abort
                    // ends the loop for good, and polling does not resume.
                    PendingMovementCalculator.DoWork();
                    Thread.Sleep(10);
                }
            }
            catch (ThreadAbortException)
            {
                //exit silently, nothing to report
            }
            catch (Exception e)
            {
                //Exceptions thrown on the worker thread have no where to go. We grab them here to report immediately and then again at PreflightEnd before the instrument is idle.
                m_ReportWorkerThreadException = () =>
                {
                    // The lambda captures e, so each later replay reports the original exception
                    // text.
                    m_Owner.AuditMessage(AuditLevel.SignificantEvent, AuditMessages.Error_MovementCalculatorThread);
                    m_Owner.AuditMessage(AuditLevel.InstrumentMaintenance, e.ToString());
                };
                m_ReportWorkerThreadException();
            }
        }

        private void OnPreflightEnd(PreflightEventArgs args)
        {
            // Replays the stored failure at every preflight end, not just the first.
            if (m_ReportWorkerThreadException != null)
                m_ReportWorkerThreadException();
        }

        internal void Reset()
        {
            // The null check covers configurations without the charger, where no calculator is
            // created.
            if (PendingMovementCalculator != null)
                PendingMovementCalculator.Reset();
        }
    }
}
