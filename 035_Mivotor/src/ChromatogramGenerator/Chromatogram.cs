using System;
using System.Collections.Generic;

namespace Mivotor.ChromatogramGenerator
{
    /// <summary>
    /// Plays its elements back to back and loops forever. Noise and drift are added on top of the
    /// element value.
    /// </summary>
    internal class Chromatogram
    {
        List<ChromatogramElement> m_List = new List<ChromatogramElement>();


        Noise m_Noise  = new Noise(0);

        internal Noise Noise
        {
            get { return m_Noise; }
            set { m_Noise = value; }
        }

        Drift m_Drift = new Drift(0, new TimeSpan(0,0,0));
        internal Drift Drift
        {
            get { return m_Drift; }
            set { m_Drift = value; }
        }

        internal int NoOfElements
        {
            get { return m_List.Count; }
        }

        public Chromatogram()
        {
        }

        public Chromatogram(Noise noise, Drift drift)
            : this ()
        {
            this.Noise = noise;
            this.Drift = drift;
        }

        public void Add(ChromatogramElement Element)
        {
                m_List.Add(Element);
                // Water dips appear only on the first pass, so only the other elements count
                // toward a playable loop.
                if (!Element.IsWaterDip)
                {
                    NumberOfNoWaterDipElements++;
                }
        }

        DateTime m_StartTime;
        TimeSpan m_TimeAccumulator;
        int m_index =0;
        int m_LoopCount = 0;

        int NumberOfNoWaterDipElements
        {
            get { return m_NumberOfNoWaterDipElements; }
            set { m_NumberOfNoWaterDipElements = value; }
        }

        /// <summary>
        /// At least one non-water-dip element is needed. Otherwise the dip-skipping loop below
        /// would never find an element to stop on.
        /// </summary>
        public bool IsValid()
        {
            if (NumberOfNoWaterDipElements == 0)
            {
                return false;
            }
            return true;
        }



        int m_NumberOfNoWaterDipElements = 0;

        /// <summary>
        /// Resets playback to the first element and zero elapsed time. It does nothing when the
        /// chromatogram is not valid.
        /// </summary>
        public void Start()
        {
            if (!IsValid())
            {
                return;
            }
            m_StartTime = DateTime.Now;
            m_TimeAccumulator = new TimeSpan(0,0,0,0,0);
            m_LastRetentionTime = null;
            m_index = 0;
            m_LoopCount = 0;
        }

        public double GetValue(out TimeSpan RetentionTime, out bool bValid)
        {
            bValid = false;
            if (!IsValid())
            {
                RetentionTime = new TimeSpan(0);
                return 0;
            }

            // Retention time is wall-clock time since Start.
            RetentionTime = DateTime.Now - m_StartTime;
 
            return GetValueToRetentionTime_WhenInitialized(RetentionTime, out bValid);
        }

        /// <summary>
        /// caveat only works for constant steps, not arbitrary variation.
        /// If a curve is scanned forth and back to find a local minimum this
        /// may not work at all. This will create unexpected peaks in the 
        /// chromatogram !!!
        /// A working solution would have to bind the step size to the duration,
        /// but this would create long scanning times as a caveat...
        /// 
        /// Other solution: don't step back. Use a very small step size and follow
        /// the evaporator temp as fast as possible. 
        /// </summary>
        /// <param name="RetentionTime"></param>
        /// <param name="bValid"></param>
        /// <returns></returns>
        public double GetValueToRetentionTime(TimeSpan RetentionTime, out bool bValid)
        {
            // Rewinds the playback state so any retention time can be looked up. The walk below
            // only moves forward from the current element.
            m_index = 0;
            m_LoopCount = 0;
            m_TimeAccumulator = new TimeSpan(0, 0, 0, 0, 0);
            m_LastRetentionTime = null;
            return GetValueToRetentionTime_WhenInitialized(RetentionTime, out bValid);
        }

        TimeSpan? m_LastRetentionTime = null;

        /// <summary>
        /// vary dangerous command only for _init functions!!
        /// </summary>
        /// <param name="RetentionTime"></param>
        /// <param name="bValid"></param>
        /// <returns></returns>
        private double GetValueToRetentionTime_WhenInitialized(TimeSpan RetentionTime, out bool bValid)
        {
            bValid = false;
            
            // determine in which chromatogram element we are
            while (m_TimeAccumulator + m_List[m_index].Duration < RetentionTime)
            {
                // m_TimeAccumulator always holds the start time of element m_index.
                m_TimeAccumulator += m_List[m_index].Duration;
                m_index++;

                if (m_index == m_List.Count)
                {
                    m_LoopCount++;
                    m_index = 0;
                }
                // if we are wrapping around (second pass or more) we check if are in a water dip
                // and if so, go over it since this is the time when the hardware creates the baseline
                if (m_LoopCount != 0)
                {
                    // Skipped dips add no time, so the next element takes over the dip's slot.
                    // Example: demo 1 lasts 111 s on the first pass and 108 s on later passes.
                    while (m_List[m_index].IsWaterDip)
                    {
                        m_index++;
                        if (m_index == m_List.Count)
                        {
                            m_LoopCount++;
                            m_index = 0;
                        }
                    }
                }
            }

            // get the value in the current chromatogram element and return it
            TimeSpan TrueCurrentTime = RetentionTime - m_TimeAccumulator;
            // The element gets the time relative to its own start. This goes negative if
            // RetentionTime falls behind m_TimeAccumulator without a rewind.
            double DummyRetentionTime = m_List[m_index].GetValue(TrueCurrentTime, ref bValid);

            // A repeated retention time is flagged invalid so the caller can drop the duplicate
            // sample.
            if (m_LastRetentionTime != null)
            {
                if (m_LastRetentionTime == RetentionTime)
                {
                    bValid = false;
                }
            }

            m_LastRetentionTime = RetentionTime;
            // Drift uses the total retention time, so it keeps rising across loops.
            return DummyRetentionTime + Noise.GetNoise() + m_Drift.GetValue(RetentionTime);
        }

        public static Chromatogram CreateDemoChromatogram1()
        {

            // Drift of 1 per minute and noise of ±0.05.
            Drift drift = new Drift(1, new TimeSpan(0, 1, 0));
            Chromatogram chrom = new Chromatogram(new Noise(0.05), drift);

            chrom.Add(new Ramp(new TimeSpan(0, 0, 0, 5), 0, 4));
            chrom.Add(new ConstantValue(new TimeSpan(0, 0, 0, 5), 4));
            // Inverted 3 s dip of depth 20 below 4, marked as a water dip, so it plays only on the
            // first pass.
            chrom.Add(new Peak(new TimeSpan(0, 0, 0, 3), 4, 20,true, true));

            // create a main peak with two rider peaks
            Peak riderPeak = new Peak(new TimeSpan(0, 0, 0, 10), 4, 150, false, false);
            TimeSpan riderDuration = new TimeSpan(0, 0, 0, 1);      //duration: 1 second
            TimeSpan riderPosition = new TimeSpan(0, 0, 0, 2);      // position: 2nd second
            // The 1 s rider at 2 s spans 1.5..2.5 s and adds up to 75.
            riderPeak.CreateRider(riderDuration, riderPosition, 75, false);

            riderDuration = new TimeSpan(0, 0, 0, 2);
            riderPosition = new TimeSpan(0, 0, 0, 6);
            // The inverted 2 s rider at 6 s spans 5..7 s and subtracts up to 50.
            riderPeak.CreateRider(riderDuration, riderPosition, 50, true);

            // add the main peak to the chromatogram
            chrom.Add(riderPeak);

            chrom.Add(new Ramp(new TimeSpan(0, 0, 0, 10), 4, 5));
            chrom.Add(new Peak(new TimeSpan(0, 0, 0, 10), 5, 100.0));
            chrom.Add(new Ramp(new TimeSpan(0, 0, 0, 5), 5, 0));
            chrom.Add(new Peak(new TimeSpan(0, 0, 0, 3), 0, 180));
            chrom.Add(new ConstantValue(new TimeSpan(0, 0, 0, 15), 0));
            chrom.Add(new Peak(new TimeSpan(0, 0, 0, 15), 0, 20));
            chrom.Add(new ConstantValue(new TimeSpan(0, 0, 0, 30), 0));

            return chrom;
        }

        public static Chromatogram CreateDemoChromatogram2()
        {
            Drift drift = new Drift(10, new TimeSpan(0, 1, 0));
            Chromatogram chrom = new Chromatogram(new Noise(1), drift);

            chrom.Add(new Ramp(new TimeSpan(0, 0, 0, 5), 0, 10));
            chrom.Add(new ConstantValue(new TimeSpan(0, 0, 0, 5), 10));
            chrom.Add(new Peak(new TimeSpan(0, 0, 0, 3), 10, 20, true, true));

            // Gamma 2000 ms puts half height 1 s on either side of the 5 s centre.
            chrom.Add(new Lorentz(new TimeSpan(0, 0, 0, 10), 10, 150, 2000, false, false));

            // create a main peak with two rider peaks
            Lorentz riderPeak = new Lorentz(new TimeSpan(0, 0, 0, 10), 10, 150, 2000, false, false);
            TimeSpan riderDuration = new TimeSpan(0, 0, 0, 1);      //duration: 1 second
            TimeSpan riderPosition = new TimeSpan(0, 0, 0, 2);      // position: 2nd second
            // Gamma 200 ms gives a narrow rider, half height 0.1 s from its centre at 2 s.
            riderPeak.CreateLorentzRider(riderDuration, riderPosition, 75, 200, false);

            riderDuration = new TimeSpan(0, 0, 0, 2);
            riderPosition = new TimeSpan(0, 0, 0, 6);
            riderPeak.CreateRider(riderDuration, riderPosition, 50, true);

            // add the main peak to the chromatogram
            chrom.Add(riderPeak);

            TimeSpan PolyDuration = new TimeSpan(0, 0, 0, 0, 10000);
            // Coefficients apply to x in milliseconds over 0..10000 ms. The value at the segment
            // start is 7.5524.
            Array Coeff = new double []{ 7.5524, -0.0313,  0.00006279, -0.00000001390,  0.000000000001098, -0.00000000000000002564 } ;
            Polynomial poly = new Polynomial(PolyDuration, Coeff);
            

            chrom.Add(poly);

            chrom.Add(new Ramp(new TimeSpan(0, 0, 0, 10), 10, 5));
            chrom.Add(new Peak(new TimeSpan(0, 0, 0, 10), 5, 100.0));
            chrom.Add(new Ramp(new TimeSpan(0, 0, 0, 15), 5, 0));
            return chrom;

        }


    }
}
