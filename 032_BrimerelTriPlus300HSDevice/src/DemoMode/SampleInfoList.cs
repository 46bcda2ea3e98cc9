/*
 * Runs the demo sequence for a list of vials. AppendSampleInfo queues vials, each with a carousel
 * slot. StartAnalysis prepares every sample from the method cycle, expands repetitions into copies
 * and staggers their start times. Periodic Tick calls then advance every sample, mirror the first
 * running one onto the monitor flags, and return the master device to idle when the last running
 * sample stops. Inject commands from the handler are forwarded to the samples to release their
 * injection step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Symbols;
using MasterSHSControlLib;
using Brimerel.TriPlus300HS.Device.Properties;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    /// <summary>
    /// Container class to have a list of samples to process
    /// and handle general functions like moving the samples or
    /// the equilibration
    /// </summary>
    internal class SampleInfoList
    {
        #region Private Members

        /// <summary>
        /// number of carousel slots shown by the demo monitor
        /// </summary>
        private const int DemoCarouselSlotCount = 18;

        /// <summary>
        /// Processing order; a sample's index sets its start time in StartAnalysis.
        /// </summary>
        private List<SampleInfo> m_ListOfSamples;
        /// <summary>
        /// Fetched as a copy once, at construction. Its cycle feeds PrepareForRun, CreateCopies and
        /// the GC cycle time.
        /// </summary>
        private readonly MethodManager m_MethodManager;
        private readonly DemoMasterDevice m_MasterDevice;
        /// <summary>
        /// True while a run is in progress; Tick watches it fall to false to return the device to
        /// idle.
        /// </summary>
        private bool m_AnalysisHasStarted;
        private readonly object m_SyncObject = new object();

        #endregion

        #region Constructor

        /// <summary>
        /// Sets the necessary data for the program.
        /// </summary>
        internal SampleInfoList(DemoMasterDevice masterDevice, IInjectHandler injectHandler)
        {
            m_ListOfSamples = new List<SampleInfo>();
            m_MasterDevice = masterDevice;
            m_MethodManager = m_MasterDevice.GetMethodManagerCopy();

            if (injectHandler != null)
            {
                injectHandler.InjectCommand.OnCommand += OnInjectCommand;
            }
        }

        #endregion

        #region Internal methods

        internal void AppendSampleInfo(short vial)
        {
            lock (m_SyncObject)
            {
                // Slots cycle 1 to 18 by list position: the 1st vial uses slot 1, and the 19th
                // uses slot 1 again.
                var carouselSlot = m_MasterDevice.Monitor.CarouselMonitor.get_CarouselSlot(1 + (m_ListOfSamples.Count % DemoCarouselSlotCount)) as DemoCarouselSlot;

                m_ListOfSamples.Add(new SampleInfo(vial, m_MasterDevice.NotifyInjectionStart, carouselSlot));
                m_AnalysisHasStarted = false;
            }
        }

        internal void Clear()
        {
            lock (m_SyncObject)
            {
                m_ListOfSamples.Clear();
                m_AnalysisHasStarted = false;
            }
        }

        internal void Tick()
        {
            lock (m_SyncObject)
            {
                // Every sample advances before the running check, so a sample that has just
                // finished already counts as stopped.
                m_ListOfSamples.ForEach(elem => elem.Tick());

                bool hadStarted = m_AnalysisHasStarted;

                m_AnalysisHasStarted = SamplesStillInProcess;

                // Idle is requested only on the change from running to stopped, not on every tick
                // with nothing running.
                if (hadStarted && (!m_AnalysisHasStarted))
                {
                    m_MasterDevice.ReturnToIdleState();
                    m_AnalysisHasStarted = false;
                }

                UpdateMonitor();
            }
        }

        internal void StartAnalysis(int repetitions)
        {
            lock (m_SyncObject)
            {
                foreach (SampleInfo sample in m_ListOfSamples)
                {
                    // Preparing first means the copies made next inherit the full life cycle and
                    // step times.
                    sample.PrepareForRun(m_MethodManager.DeviceMethodManager.Cycle);
                }

                // Copies are inserted behind their source vial before indexes are assigned, so
                // each copy gets its own start slot.
                CreateCopies(repetitions);

                DateTime startOfAnalysis = DateTime.Now;
                double gcCycleTime = m_MethodManager.DeviceMethodManager.Cycle.Others.GcTime.Value;

                for (int index = 0; index < m_ListOfSamples.Count; ++index)
                {
                    // Sample i is scheduled at the common start plus i GC cycle times, plus any
                    // offsets. E.g. 3 vials with 2 repetitions give six entries at 0 to 5 GC
                    // times.
                    m_ListOfSamples[index].StartAnalysis(index, startOfAnalysis, gcCycleTime);
                }

                m_AnalysisHasStarted = true;
            }
        }

        internal void AbortAnalysis()
        {
            lock (m_SyncObject)
            {
                // Samples not started or already finished are dropped, so each remaining sample
                // takes Abort's removal path. Numbering from 1 spaces their removal times 0.2 min
                // apart.
                m_ListOfSamples.RemoveAll(elem => !elem.IsRunning);

                int i = 1;
                foreach (var sample in this.m_ListOfSamples)
                {
                    sample.Abort(i);
                    ++i;
                }
                this.m_AnalysisHasStarted = false;
            }
        }

        internal bool SamplesStillInProcess
        {
            get
            {
                lock (m_SyncObject)
                {
                    return m_ListOfSamples.Exists(elem => elem.IsRunning);
                }
            }
        }

        internal void StopAfterCurrentSample()
        {
            lock (m_SyncObject)
            {
                // Index 0 keeps running. Every later sample is aborted with its own index, and
                // those not yet started are then removed by the RemoveAll below.
                if (m_ListOfSamples.Count > 1)
                {
                    for (int index = 1; index < m_ListOfSamples.Count; ++index)
                    {
                        m_ListOfSamples[index].Abort(index);
                    }
                }

                m_ListOfSamples.RemoveAll(elem => !elem.IsRunning);
            }
        }

        internal void ResetInjectionStartedFlag()
        {
            // Runs without the lock and clears the inject flag of every sample.
            if ((m_ListOfSamples != null) && (m_ListOfSamples.Count > 0))
            {
                foreach (var element in m_ListOfSamples)
                {
                    element.SawInjectCommand(false, false);
                }
            }
        }

        internal int NumberOfSamplesToProcess()
        {
            lock (m_SyncObject)
            {
                // Counts the samples that have not started yet.
                return m_ListOfSamples.Count(elem => elem.CurrentSampleState == SampleState.NotInProcess);
            }
        }

        #endregion

        /// <summary>
        /// Only the first sample may arm before it has started; any sample already in Injecting
        /// arms regardless of its position.
        /// </summary>
        private void OnInjectCommand(CommandEventArgs args)
        {
            for (int index = 0; index < m_ListOfSamples.Count; ++index)
            {
                m_ListOfSamples[index].SawInjectCommand(true, (index == 0));
            }
        }

        private void UpdateMonitor()
        {
            if (m_MasterDevice != null)
            {
                // Only the first running sample in list order is shown on the monitor.
                var runningSample = m_ListOfSamples.FirstOrDefault(elem => elem.IsRunning);

                if (runningSample == null)
                {
                    (m_MasterDevice.Monitor as DemoMonitor).ResetSampleProcessingFlags();
                    return;
                }
                else
                {
                    (m_MasterDevice.Monitor as DemoMonitor).ResetSampleProcessingFlagsExceptForPurging();
                }

                switch (runningSample.CurrentSampleState)
                {
                    case SampleState.MovingVialToOven:
                        (m_MasterDevice.Monitor.IsPreparing as BooleanStatusWrapper).SetValue(true);
                        break;
                    case SampleState.Equilibration:
                        (m_MasterDevice.Monitor.IsEquilibration as BooleanStatusWrapper).SetValue(true);
                        break;
                    case SampleState.Pressurization:
                        (m_MasterDevice.Monitor.IsPressurization as BooleanStatusWrapper).SetValue(true);
                        break;
                    case SampleState.PressureEquilibration:
                        (m_MasterDevice.Monitor.IsPressEquilibration as BooleanStatusWrapper).SetValue(true);
                        break;
                    case SampleState.LoopFilling:
                        (m_MasterDevice.Monitor.IsLoopFill as BooleanStatusWrapper).SetValue(true);
                        break;
                    case SampleState.LoopEquilibration:
                        (m_MasterDevice.Monitor.IsLoopEquilibration as BooleanStatusWrapper).SetValue(true);
                        break;
                    case SampleState.Injecting:
                        (m_MasterDevice.Monitor.IsInjection as BooleanStatusWrapper).SetValue(true);
                        break;
                    case SampleState.VialVenting:
                        (m_MasterDevice.Monitor.IsVialVenting as BooleanStatusWrapper).SetValue(true);
                        break;
                    // Purge switches the venting flag off and the purging flag on; the removal
                    // step switches purging off again.
                    case SampleState.Purge:
                        (m_MasterDevice.Monitor.IsVialVenting as BooleanStatusWrapper).SetValue(false);
                        (m_MasterDevice.Monitor.IsPurging as BooleanStatusWrapper).SetValue(true);
                        break;
                    case SampleState.RemoveVialFromOven:
                        (m_MasterDevice.Monitor.IsPurging as BooleanStatusWrapper).SetValue(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Expands each vial into repititions entries: the original followed by repititions minus
        /// one copies. Only the last entry of a vial keeps VialVenting, Purge and
        /// RemoveVialFromOven, so the vial stays in the oven between passes. E.g. with 3, the
        /// original and the first copy lose these steps and the second copy keeps them. A value of
        /// 1 or less leaves the list unchanged.
        /// </summary>
        private void CreateCopies(int repititions)
        {
            if (repititions <= 1) return;

            var tmpList = new List<SampleInfo>();

            // A missing SinglePerforation setting counts as single puncture.
            bool singlePuncture = (m_MethodManager.DeviceMethodManager.Cycle.SinglePerforation == null)
                || m_MethodManager.DeviceMethodManager.Cycle.SinglePerforation.Value;

            foreach (var sample in m_ListOfSamples)
            {
                tmpList.Add(sample);

                for (int j = 1; j < repititions; j++)
                {
                    var tmpSample = sample.DeepCopy();

                    // Copies never move the vial into the oven again.
                    tmpSample.RemoveSampleState(SampleState.MovingVialToOven); // start from Equilibration

                    if ((j + 1) < repititions)
                    {
                        // not the last repetition. Don´t remove vial from oven and don´t purge
                        tmpSample.RemoveSampleState(SampleState.VialVenting);
                        tmpSample.RemoveSampleState(SampleState.Purge);
                        tmpSample.RemoveSampleState(SampleState.RemoveVialFromOven);
                    }

                    //time of pressurization and filling and equilibration of loop and pressure
                    tmpSample.AddSampleStartDelayTime(sample.GetIncubationTimeForMHE(singlePuncture));

                    // The start delay comes from the original's incubation time. With single
                    // puncture the copy also skips Equilibration, matching a delay that left
                    // equilibration out.
                    if (singlePuncture)
                    {
                        tmpSample.RemoveSampleState(SampleState.Equilibration);
                    }

                    tmpList.Add(tmpSample);
                }

                // The original's end steps are removed only after all its copies exist, so the
                // last copy still has them.
                sample.RemoveSampleState(SampleState.VialVenting);
                sample.RemoveSampleState(SampleState.Purge);
                sample.RemoveSampleState(SampleState.RemoveVialFromOven);
            }

            m_ListOfSamples.Clear();
            // The expanded list replaces the old one.
            m_ListOfSamples = tmpList;
        }
    }
}
