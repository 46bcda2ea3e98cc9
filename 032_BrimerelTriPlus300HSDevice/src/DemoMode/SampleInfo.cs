/*
 * Simulates one vial's headspace run as a timed state machine. PrepareForRun turns a method cycle
 * into an ordered map of steps to durations in milliseconds, and StartAnalysis sets the absolute
 * start time. Repeated Tick calls then advance through the steps once each duration has passed.
 * UpdateStatus does the stepping: it loops back for extra MHI passes and holds the final Injecting
 * step until an inject command has been seen, then fires the injection callback once. Progress is
 * mirrored onto a carousel slot of the monitor until Finished. Abort replaces the remaining steps
 * with a timed vial removal, and DeepCopy lets a caller build repeated runs of the same vial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using MasterSHSControlLib;
using Brimerel.TriPlus300HS.Device.Properties;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    /// <summary>
    /// Container class to store an information about the progress of
    /// the different samples
    /// </summary>
    [Serializable]
    internal class SampleInfo
    {
        #region constants

        /// <summary>
        /// Time that takes to move a vial on the turntable to the oven
        /// </summary>
        private const double MoveVialToOvenTime = 0.2; // min

        /// <summary>
        /// Time that takes to put a vial from the oven to a turntable position
        /// </summary>
        private const double RemoveVialFromOvenTime = 0.2; // min

        /// <summary>
        /// border for time results
        /// 1/3 second time resolution should be enough for a
        /// demo driver, because nobody expects that an autosampler
        /// would act this accurately.
        /// </summary>
        private const double Epsilon = 0.005; // min

        /// <summary>
        /// conversion between minutes and milliseconds
        /// </summary>
        private const int MinutesToMsFactor = 60000;               //ms 1min  = (60 * 1000)ms

        /// <summary>
        /// timeout to wait to call the user back on time
        /// </summary>
        private const int SecurityTimerValue = 10;                 //ms

        #endregion

        #region private members

        /// <summary>
        /// sample's state for each time step
        /// </summary>
        private Dictionary<SampleState, double> m_SampleLifeCycle;

        /// <summary>
        /// current sample state
        /// </summary>
        private SampleState m_CurrentSampleState;

        private Action m_InjectionStart;

        /// <summary>
        /// handle to update the monitor
        /// </summary>
        [NonSerialized]
        private readonly DemoCarouselSlot m_DemoCarouselSlot;

        /// <summary>
        /// absolute time when the equilibration started
        /// </summary>
        private DateTime m_StartOfEquilibration;

        /// <summary>
        /// absolute time when the state of the device changes the next time
        /// </summary>
        private DateTime m_StartOfNextState;

        /// <summary>
        /// Locked by Tick, StartAnalysis, Abort, the state getters and UpdateCarouselSlotValues.
        /// The nested locking from Tick into UpdateStatus and UpdateCarouselSlotValues works
        /// because Monitor lets the same thread enter again.
        /// </summary>
        private readonly object m_SyncObject = new object();
        /// <summary>
        /// True only when the cycle uses HS repetition and has an injection step. It selects the
        /// loop-back in UpdateStatus and decides how StartAnalysis applies the start offset.
        /// </summary>
        private bool m_IsMHI;
        /// <summary>
        /// Extra injection passes still owed in MHI mode. It is MHIInjectionNo minus one after
        /// PrepareForRun, drops by one on each loop-back, and is forced to zero by Abort.
        /// </summary>
        private int m_NumberOfMhiInjections;
        /// <summary>
        /// Set by SawInjectCommand. UpdateStatus leaves the final Injecting step and fires the
        /// callback only while this is true.
        /// </summary>
        private bool m_SawInjectCommand;
        /// <summary>
        /// Minutes that StartAnalysis adds to the scheduled start; null means no offset.
        /// PrepareForRun sets it for MHI runs and AddSampleStartDelayTime sets it for repetition
        /// copies.
        /// </summary>
        private double? m_StartTimeOffsetInMin;
        /// <summary>
        /// Keeps Tick refreshing the carousel slot. It is cleared once the slot shows Finished and
        /// set again by PrepareForRun.
        /// </summary>
        private bool m_UpdateCarouselSlots;

        #endregion

        #region Constructors

        /// <summary>
        /// Sets the necessary data for the program.
        /// </summary>
        /// <param name="vial">
        /// number of sample to analyze
        /// </param>
        internal SampleInfo(short vial, Action injectionStart, DemoCarouselSlot demoCarouselSlot)
        {
            // Both schedule times start at DateTime.MinValue, so the first UpdateStatus call is
            // never held back by a pending time.
            Vial = vial;
            m_InjectionStart = injectionStart;
            m_SampleLifeCycle = new Dictionary<SampleState, double>();
            m_DemoCarouselSlot = demoCarouselSlot;
            m_StartOfEquilibration = DateTime.MinValue;
            m_StartOfNextState = DateTime.MinValue;
            m_SawInjectCommand = false;
            m_StartTimeOffsetInMin = null;
            m_UpdateCarouselSlots = true;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// counter how often the sample should be injected
        /// </summary>
        internal Int32 Repetitions { get; set; }

        /// <summary>
        /// vial location
        /// </summary>
        internal int Vial { get; private set; }

        /// <summary>time for equilibration</summary>
        internal double EquilibrationTime { get; private set; }

        /// <summary>time for the injection</summary>
        internal double InjectionTime { get; private set; }

        /// <summary>
        /// Minutes, read from the cycle's pressure settings. Like the other step times, it becomes
        /// a life-cycle step only when it is above Epsilon.
        /// </summary>
        internal double PressureEquilibrationTime { get; private set; }

        /// <summary>loop up prior to inject</summary>
        internal double AuxiliaryTime { get; private set; }

        /// <summary>
        /// Minutes of loop filling; this also counts toward IncubationTime and the MHI start
        /// offset.
        /// </summary>
        internal double LoopFillTime { get; private set; }

        internal double LoopEquilibrationTime { get; private set; }

        /// <summary>
        /// Purge minutes from the method; the Purge step always runs one minute longer than this.
        /// </summary>
        internal double UserDefinedPurgeTime { get; private set; }

        /// <summary>overall time inside the oven for method development</summary>
        internal double IncubationTime { get; private set; }

        /// <summary>
        /// Absolute start of this sample. DateTime.MaxValue means not scheduled, because Tick only
        /// acts once DateTime.Now has reached this time.
        /// </summary>
        private DateTime StartOfSampleProcessing { get; set; }

        #endregion

        #region Internal methods

        /// <summary>
        /// Arms the flag only for the first sample of the list while it has not started, or for any
        /// sample currently in Injecting. A true call in any other state leaves the flag as it was;
        /// a false call always clears it.
        /// </summary>
        internal void SawInjectCommand(bool sawInject, bool firstItemOfAnalysis)
        {
            if (sawInject && (((firstItemOfAnalysis) && (m_CurrentSampleState == SampleState.NotInProcess))
                || (m_CurrentSampleState == SampleState.Injecting)))
            {
                m_SawInjectCommand = true;
            }
            else if (!sawInject)
            {
                m_SawInjectCommand = false;
            }
        }

        /// <summary>
        /// The order of the Add calls is the step order, because UpdateStatus walks Keys in the
        /// order the states were added. Every duration is minutes times 60000, e.g. a 10 min
        /// equilibration gives 600000 ms. A step whose time is not above Epsilon (0.005 min) is
        /// left out entirely.
        /// </summary>
        internal void PrepareForRun(Cycle cycle)
        {
            // Unscheduled until StartAnalysis sets a real start.
            this.StartOfSampleProcessing = DateTime.MaxValue;

            this.m_NumberOfMhiInjections = 0;
            this.m_IsMHI = false;
            m_SampleLifeCycle.Clear();
            // NotInProcess is the entry step. Its 1 ms plus SecurityTimerValue times the first
            // advance after the start.
            m_SampleLifeCycle.Add(SampleState.NotInProcess, 1.0);

            this.EquilibrationTime = cycle.Equilibration.EquilibrationTime.Value;

            // The move into the oven is only simulated when there is an equilibration, and it
            // takes a fixed 0.2 min, which is 12000 ms.
            if (EquilibrationTime > Epsilon)
            {
                
                m_SampleLifeCycle.Add(SampleState.MovingVialToOven, MoveVialToOvenTime * MinutesToMsFactor);
                m_SampleLifeCycle.Add(SampleState.Equilibration, EquilibrationTime * MinutesToMsFactor);
            }

            this.AuxiliaryTime = cycle.Pressures.AuxiliaryTime.Value;
            if (AuxiliaryTime > Epsilon)
            {
                m_SampleLifeCycle.Add(SampleState.Pressurization, AuxiliaryTime * MinutesToMsFactor);
            }

            this.PressureEquilibrationTime = cycle.Pressures.PressureEquilibrationTime.Value;
            if (PressureEquilibrationTime > Epsilon)
            {
                m_SampleLifeCycle.Add(SampleState.PressureEquilibration, PressureEquilibrationTime * MinutesToMsFactor);
                
            }

            // The 500 ms leak test is inserted only if a moving, equilibration or pressure step
            // was added, since NotInProcess alone makes the count 1.
            if (m_SampleLifeCycle.Count > 1)
            {
                this.m_SampleLifeCycle.Add(SampleState.LeakTest, 500.0);
            }

            this.LoopFillTime = cycle.Loop.FillTime.Value;
            if (LoopFillTime > Epsilon)
            {
                m_SampleLifeCycle.Add(SampleState.LoopFilling, LoopFillTime * MinutesToMsFactor);
            }

            this.LoopEquilibrationTime = cycle.Loop.EquilibrationTime.Value;
            if (LoopEquilibrationTime > Epsilon)
            {
                m_SampleLifeCycle.Add(SampleState.LoopEquilibration, LoopEquilibrationTime * MinutesToMsFactor);
            }

            this.InjectionTime = cycle.Inject.Time.Value;
            // MHIInjectionNo counts all injections, so a value of 1 gives zero extra passes.
            this.m_NumberOfMhiInjections = (int)cycle.Inject.MHIInjectionNo.Value - 1;
            if (InjectionTime > Epsilon)
            {
                m_SampleLifeCycle.Add(SampleState.Injecting, InjectionTime * MinutesToMsFactor);

                if (cycle.Inject.RepetitionType.Value == (int)RepetitionType.HS)
                {
                    this.m_IsMHI = true;
                    // The repeated part of one pass is loop fill, loop and pressure equilibration,
                    // auxiliary and injection time. This is multiplied by the extra passes and one
                    // injection time is added. E.g. a pass of 0.5+0.2+1+0.3+0.5 = 2.5 min with 2
                    // extra passes and a 0.5 min injection gives 5.5 min. Without MHI the field
                    // keeps its earlier value.
                    this.m_StartTimeOffsetInMin = (this.LoopFillTime + this.LoopEquilibrationTime + this.PressureEquilibrationTime + this.AuxiliaryTime + this.InjectionTime) * m_NumberOfMhiInjections + this.InjectionTime;
                }
            }

            this.UserDefinedPurgeTime = cycle.Purge.Time.Value;
            // Purge is added in every case, with one extra minute; e.g. a 2 min purge lasts 180000
            // ms.
            m_SampleLifeCycle.Add(SampleState.Purge, (UserDefinedPurgeTime + 1.0) * MinutesToMsFactor);

            // With NotInProcess and Purge both present the count is at least 2, so removal and
            // Finished always end the cycle.
            if (m_SampleLifeCycle.Count > 1)
            {
                m_SampleLifeCycle.Add(SampleState.RemoveVialFromOven, RemoveVialFromOvenTime * MinutesToMsFactor);
                m_SampleLifeCycle.Add(SampleState.Finished, 1.0);
            }

            // Total oven time before injection, in minutes. GetIncubationTimeForMHE derives the
            // repetition start delays from it.
            this.IncubationTime = this.EquilibrationTime + this.LoopFillTime + this.LoopEquilibrationTime + this.PressureEquilibrationTime + this.AuxiliaryTime + MoveVialToOvenTime;

            this.m_UpdateCarouselSlots = true;
        }

        /// <summary>
        /// Lists the steps numbered from 1 in the order UpdateStatus walks them, e.g. "1:
        /// NotInProcess;  2: Purge;  3: RemoveVialFromOven;  4: Finished;".
        /// </summary>
        public override string ToString()
        {
            var stringBuffer = new StringBuilder(255);

            stringBuffer.Append("TP300HsDemo: Life cycle: Defined cycle for vial " + Vial + ":");
            int count = 1;
            foreach (SampleState state in m_SampleLifeCycle.Keys)
            {
                stringBuffer.AppendFormat("{0}: {1};  ", count, state);
                ++count;
            }
            return stringBuffer.ToString();
        }

        /// <summary>
        /// Specifies when a sample should be injected. 
        /// </summary>
        /// <param name="startOfAnalysis">the local time when the analysis started</param>
        /// <param name="sampleNumberOfSequence">the number of the sample within the samplelist </param>
        /// <param name="gcCycleTime">Maximum GC cycle time</param>
        internal void StartAnalysis(int sampleNumberOfSequence, DateTime startOfAnalysis, double gcCycleTime)
        {
            lock (m_SyncObject)
            {
                m_CurrentSampleState = SampleState.NotInProcess;

                // Each sample is offset by its list index times the GC cycle time. E.g. index 2
                // with a 30 min GC time starts 60 min after the analysis start.
                StartOfSampleProcessing = (sampleNumberOfSequence > 0) ? startOfAnalysis.AddMinutes(sampleNumberOfSequence * gcCycleTime) : startOfAnalysis;

                if (this.m_StartTimeOffsetInMin.HasValue)
                {
                    // In MHI mode the first sample starts at once and only later samples wait for
                    // the offset. Otherwise a set offset applies at every index, which includes
                    // repetition copies, since DeepCopy leaves their MHI flag false.
                    if (this.m_IsMHI && sampleNumberOfSequence > 0)
                    {
                        this.StartOfSampleProcessing = this.StartOfSampleProcessing.AddMinutes(this.m_StartTimeOffsetInMin.Value);
                    }
                    else if (!this.m_IsMHI)
                    {
                        this.StartOfSampleProcessing = this.StartOfSampleProcessing.AddMinutes(this.m_StartTimeOffsetInMin.Value);
                    }
                }
            }
        }

        /// <summary>
        /// With single puncture only loop fill, loop equilibration, pressure equilibration and
        /// auxiliary time remain, e.g. 0.5+0.2+1+0.3 = 2 min. Multiple puncture also keeps the
        /// equilibration time. Both results are clamped at zero.
        /// </summary>
        internal double GetIncubationTimeForMHE(bool singlePuncture)
        {
            if (singlePuncture)
            {
                return Math.Max(this.IncubationTime - EquilibrationTime - MoveVialToOvenTime, 0.0);
            }

            // in case of multiple perforation we should not remove the equilibration step time
            return Math.Max(this.IncubationTime - MoveVialToOvenTime, 0.0);
        }

        /// <summary>
        /// Overrides any offset from PrepareForRun; the value is only read at the next
        /// StartAnalysis.
        /// </summary>
        internal void AddSampleStartDelayTime(double startTimeOffsetInMin)
        {
            m_StartTimeOffsetInMin = startTimeOffsetInMin;
        }

        internal void Tick()
        {
            lock (m_SyncObject)
            {
                // Nothing happens before the scheduled start, so DateTime.MaxValue keeps an
                // unscheduled or cleared sample idle.
                if (DateTime.Now.Subtract(StartOfSampleProcessing).TotalMilliseconds >= 0)
                {
                    if ((m_CurrentSampleState == SampleState.NotInProcess) && (m_SampleLifeCycle.Count > 1))
                    {
                        // While the sample is still in NotInProcess, the first change is pinned to
                        // start + 1 ms + 10 ms. The count check avoids indexing a cleared life
                        // cycle.
                        this.m_StartOfNextState = StartOfSampleProcessing.AddMilliseconds(m_SampleLifeCycle[m_CurrentSampleState] + SecurityTimerValue);
                    }

                    if (m_CurrentSampleState != SampleState.Finished)
                    {
                        UpdateStatus();
                    }
                }
            }

            // Runs outside the lock; UpdateCarouselSlotValues takes the lock itself.
            if (m_UpdateCarouselSlots)
            {
                UpdateCarouselSlotValues();
            }
        }

        /// <summary>
        /// A running sample gets a new life cycle of vial removal then Finished. Removal lasts 0.2
        /// min times sampleIndex, e.g. index 3 gives 36000 ms, so aborted vials leave one after
        /// another. Clearing the next-state time and calling UpdateStatus makes the sample jump at
        /// once to the removal step, because its current state is not a key of the new cycle. A
        /// sample that was already in removal goes straight to Finished.
        /// </summary>
        internal void Abort(int sampleIndex)
        {
            lock (m_SyncObject)
            {
                if ((m_CurrentSampleState != SampleState.NotInProcess) && (m_CurrentSampleState != SampleState.Finished))
                {
                    m_SampleLifeCycle.Clear();
                    // reset life cycle to removing the vial from the oven
                    this.m_SampleLifeCycle.Add(SampleState.RemoveVialFromOven, RemoveVialFromOvenTime * sampleIndex * MinutesToMsFactor);
                    m_SampleLifeCycle.Add(SampleState.Finished, 1.0);
                    // An aborted sample neither injects nor repeats an injection pass.
                    m_InjectionStart = null;
                    m_NumberOfMhiInjections = 0;

                    m_StartOfNextState = DateTime.MinValue;
                    UpdateStatus();
                }
                else
                {
                    // A sample that has not started or has already finished is emptied and
                    // unscheduled, so IsRunning stays false for it.
                    m_SampleLifeCycle.Clear();
                    m_CurrentSampleState = SampleState.NotInProcess;

                    StartOfSampleProcessing = DateTime.MaxValue;
                }
            }
        }

        internal SampleState CurrentSampleState
        {
            get
            {
                lock (m_SyncObject)
                {
                    return m_CurrentSampleState;
                }
            }
        }

        internal bool IsRunning
        {
            get
            {
                int currentState = 0;

                lock (m_SyncObject)
                {
                    currentState = Convert.ToInt32(m_CurrentSampleState);
                }

                // Compares the numeric enum values, so a step counts as running only if its value
                // lies strictly between those of NotInProcess and Finished.
                return (currentState > Convert.ToInt32(SampleState.NotInProcess)) && (currentState < Convert.ToInt32(SampleState.Finished));
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Nothing is shown for a sample without a slot or one that has not started. Steps without
        /// a case, such as MovingVialToOven, still update the vial and step text but leave
        /// CarouselSlotStep unchanged.
        /// </summary>
        private void UpdateCarouselSlotValues()
        {
            lock (m_SyncObject)
            {
                if ((m_DemoCarouselSlot != null) && (m_CurrentSampleState != SampleState.NotInProcess))
                {
                    (m_DemoCarouselSlot.VialNumber as DoubleStatusWrapper).SetValue(Vial);
                    (m_DemoCarouselSlot.Step as StringStatusWrapper).SetValue(m_CurrentSampleState.ToString());

                    // Elapsed equilibration is the minutes since m_StartOfEquilibration, rounded
                    // to two places; e.g. 90 s shows 1.5.
                    if (m_CurrentSampleState == SampleState.Equilibration)
                    {
                        (m_DemoCarouselSlot.TotalTime as DoubleStatusWrapper).SetValue(EquilibrationTime);
                        (m_DemoCarouselSlot.ElapsedTime as DoubleStatusWrapper).SetValue(Math.Round(DateTime.Now.Subtract(m_StartOfEquilibration).TotalMinutes, 2));
                    }

                    switch (m_CurrentSampleState)
                    {
                        case SampleState.Equilibration:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csEquilibration;
                            break;
                        case SampleState.Pressurization:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csPressurization;
                            break;
                        case SampleState.PressureEquilibration:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csPressEquilibration;
                            break;
                        case SampleState.LeakTest:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csLeakTest;
                            break;
                        case SampleState.LoopFilling:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csLoopFill;
                            break;
                        case SampleState.LoopEquilibration:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csLoopEquilibration;
                            break;
                        case SampleState.Injecting:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csInjection;
                            break;
                        case SampleState.VialVenting:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csVialVenting;
                            break;
                        case SampleState.Purge:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csPurge;
                            break;
                        case SampleState.RemoveVialFromOven:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csRetractVial;
                            break;
                        case SampleState.Finished:
                            m_DemoCarouselSlot.CarouselSlotStep = CarouselSlotStepConstants.csIdle;
                            // Finished is shown once; after this, Tick stops refreshing the slot.
                            this.m_UpdateCarouselSlots = false;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Called with the lock held, from Tick or Abort. It advances at most one step per call and
        /// only after m_StartOfNextState has passed. Each new step's end is set to now plus its
        /// duration plus 10 ms.
        /// </summary>
        private void UpdateStatus()
        {
            try
            {
                if (DateTime.Now.Subtract(m_StartOfNextState).TotalMilliseconds <= 0.0)
                {
                    return;
                }
                if ((m_CurrentSampleState != SampleState.Finished) && (m_SampleLifeCycle.Count > 0))
                {
                    // When a non-final MHI injection ends, state goes back to the first step
                    // between Equilibration and Purge in SampleState order. The advance below
                    // then moves to the step after it.
                    if ((m_CurrentSampleState == SampleState.Injecting) && (m_IsMHI) && m_NumberOfMhiInjections > 0)
                    {
                        // Uses up one extra pass. When the counter reaches zero, the next
                        // Injecting step is the final one and goes through the inject gate below.
                        --m_NumberOfMhiInjections;
                        m_CurrentSampleState = m_SampleLifeCycle.First<KeyValuePair<SampleState, double>>(elem => (elem.Key >= SampleState.Equilibration) && (elem.Key <= SampleState.Purge)).Key;

                        if (m_CurrentSampleState == SampleState.Equilibration)
                        {
                            // Cleared so the elapsed equilibration time is stamped afresh on the next entry.
                            m_StartOfEquilibration = DateTime.MinValue;
                        }
                    }

                    bool setNextSampleState = true;

                    // Only the final injection pass is gated. Leaving Injecting waits for an
                    // inject command, and then the callback fires once and is dropped, so it never
                    // fires twice.
                    if (m_InjectionStart != null && m_CurrentSampleState == SampleState.Injecting)
                    {
                        if ((m_IsMHI && m_NumberOfMhiInjections == 0) || (!m_IsMHI))
                        {
                            if (m_SawInjectCommand)
                            {
                                m_InjectionStart();
                                m_InjectionStart = null;
                                m_SawInjectCommand = false;
                            }
                            else
                            {
                                // Holding keeps the state at Injecting and retries in 100 ms.
                                setNextSampleState = false;
                            }
                        }
                    }

                    if (setNextSampleState)
                    {
                        // A state that is not a key, such as the one left by Abort, jumps to the
                        // first key and times its duration.
                        if (!m_SampleLifeCycle.ContainsKey(m_CurrentSampleState))
                        {
                            m_CurrentSampleState = m_SampleLifeCycle.First().Key;
                            m_StartOfNextState = DateTime.Now.AddMilliseconds(m_SampleLifeCycle[m_CurrentSampleState] + SecurityTimerValue);
                        }
                        else
                        {
                            // take the next item in the list
                            bool takeNextItem = false;
                            // Finds the key after the current one. If the current state is the
                            // last key, the loop ends without a change and that step is simply
                            // timed again.
                            foreach (SampleState state in m_SampleLifeCycle.Keys)
                            {
                                if (takeNextItem)
                                {
                                    m_CurrentSampleState = state;
                                    break;
                                }

                                if (state == m_CurrentSampleState)
                                {
                                    takeNextItem = true;
                                }
                            }

                            m_StartOfNextState = DateTime.Now.AddMilliseconds(m_SampleLifeCycle[m_CurrentSampleState] + SecurityTimerValue);
                        }

                        // Reaching Finished empties the life cycle and resets the next-state time.
                        if (m_CurrentSampleState == SampleState.Finished)
                        {
                            this.m_SampleLifeCycle.Clear();
                            this.m_StartOfNextState = DateTime.MinValue;
                        }
                        // The slot is refreshed on every step change, not only from Tick.
                        UpdateCarouselSlotValues();
                    }
                    else
                    {
                        // wait some time for injection start callback
                        m_StartOfNextState = DateTime.Now.AddMilliseconds(100);
                    }

                    // The stamp is taken after the step change, so the shown elapsed time counts
                    // from the call that lands on Equilibration.
                    if ((m_StartOfEquilibration == DateTime.MinValue) && (m_CurrentSampleState == SampleState.Equilibration))
                    {
                        m_StartOfEquilibration = DateTime.Now;
                    }
                }
                else
                {
                    this.m_StartOfNextState = DateTime.MinValue;
                }
            }
            catch (Exception)
            {
                // don´t care
            }
        }

        #endregion

        /// <summary>
        /// Drops one step from the life cycle and ignores a missing one;
        /// SampleInfoList.CreateCopies uses it to trim repetition copies.
        /// </summary>
        internal void RemoveSampleState(SampleState state)
        {
            if ((m_SampleLifeCycle != null) && (m_SampleLifeCycle.ContainsKey(state)))
            {
                m_SampleLifeCycle.Remove(state);
            }
        }

        /// <summary>
        /// Copies the vial, callback, slot, repetitions and step times, plus a new dictionary for
        /// the life cycle, so removing steps from the copy leaves the original intact. The MHI
        /// flag, pass counter, start offset, purge time and current state are not copied and keep
        /// the constructor's values or defaults.
        /// </summary>
        internal SampleInfo DeepCopy()
        {
            return new SampleInfo((short)this.Vial, m_InjectionStart, this.m_DemoCarouselSlot)
            {
                Repetitions = this.Repetitions,
                m_SampleLifeCycle = this.m_SampleLifeCycle.ToDictionary(entry => entry.Key, entry => entry.Value),
                AuxiliaryTime = this.AuxiliaryTime,
                EquilibrationTime = this.EquilibrationTime,
                IncubationTime = this.IncubationTime,
                InjectionTime = this.InjectionTime,
                LoopEquilibrationTime = this.LoopEquilibrationTime,
                LoopFillTime = this.LoopFillTime,
                PressureEquilibrationTime = this.PressureEquilibrationTime,
            };
        }
    }
}
