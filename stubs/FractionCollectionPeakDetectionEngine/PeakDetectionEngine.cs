// Stand-in for the maker's fraction collection peak detection engine (FractionCollectionPeakDetectionEngine), written from 007's simulator that drives it: settings per tick, points per channel, peaks found from the thresholds, fractions opened and closed by mode, tubes changed when full, its messages in the form the simulator parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FractionCollectionPeakDetectionEngine
{
    /// <summary>
    /// Times are detector times in minutes (a tick is 1/100 s); fractions are reported at the collector, later by the delay
    /// (the delay time, else the delay volume at the pump flow) and the detecting channel's offset; delay and offset times are
    /// set in seconds. A setting of -100000 or less is off.
    /// Messages: <c>code\text</c>, or for a fraction <c>id\tube#detector/delay/detected...\volume\maxVolume\start\end\startReason\endReason</c>, joined by '*'.
    /// </summary>
    public sealed class PeakDetectionEngine : IDisposable
    {
        private const uint CodeInfo = 34734355, CodeCollectOn = 1108480084, CodeCollectOff = 1108480085, CodeWarning = 2182217988;
        private const float Off = -100000f;
        // Start reasons and end reasons, as the simulator's FractionTriggerReason numbers them.
        private const int PeakStart = 1, PeakEnd = 2, TubeChange = 3, CollectPeriod = 4, Manual = 5, CollectOn = 6, CollectOff = 7;

        private readonly Channel[] m_Channels;
        private readonly List<string> m_Messages = new List<string>();
        private sbyte m_Collect, m_Outside, m_Evaluation, m_Wrapping;
        private float m_Period, m_DelayTime, m_DelayVolume, m_TubeMaxVolume;
        private double m_Flow;
        private int m_Tube = 1, m_NextTube = -1, m_TubesInstalled, m_FractionCount;
        private double m_Now = double.NegativeInfinity;
        private Fraction m_Open;
        private bool m_Full;

        public PeakDetectionEngine(int channels)
        {
            m_Channels = Enumerable.Range(0, channels).Select(i => new Channel()).ToArray();
        }

        private class Channel
        {
            public string Name;
            public float RtOffset, VolOffset, StartThreshold = 1, EndThreshold = 1, StartSlope = Off, EndSlope = Off, StartTrueTime, EndTrueTime, Drift, Offset, DerivStep = 1;
            public bool InPeak, ManualPeak, Detected;
            public double Since = double.NaN;
            public readonly List<KeyValuePair<double, double>> Recent = new List<KeyValuePair<double, double>>();
        }

        private class Fraction
        {
            public int Id, Tube, StartReason;
            // Where the segment in this tube starts, and where the fraction (over its tubes) does.
            public double Start, FractionStart;
            public bool ByPeak;
        }

        /// <summary>From the detector to the collector: the delay time, else the delay volume at the pump's flow.</summary>
        private double BaseDelay
        {
            get { return m_DelayTime > 0 ? m_DelayTime / 60 : m_Flow > 0 ? m_DelayVolume / m_Flow : 0; }
        }

        private double Delay(Channel channel)
        {
            return BaseDelay + (channel.RtOffset != 0 ? channel.RtOffset / 60 : m_Flow > 0 ? channel.VolOffset / m_Flow : 0);
        }

        /// <summary>A fraction reaches the collector after the longest delay of the detectors that saw it in a peak (none: the delay).</summary>
        private double FractionDelay
        {
            get { return Named.Where(c => c.Detected).Select(Delay).DefaultIfEmpty(BaseDelay).Max(); }
        }

        private IEnumerable<Channel> Named { get { return m_Channels.Where(c => !string.IsNullOrEmpty(c.Name)); } }

        private void Message(uint code, string text)
        {
            m_Messages.Add(code.ToString(CultureInfo.InvariantCulture) + "\\" + text);
        }

        private static double Minutes(int tick)
        {
            return tick / 6000.0;
        }

        // Settings: each takes effect at once.
        public void SetNeedleVolume(int tick, float value) { }
        public void SetChannelEvaluation(int tick, sbyte value) { m_Evaluation = value; }
        public void SetCollectFractions(int tick, sbyte value) { Advance(Minutes(tick)); m_Collect = value; Advance(Minutes(tick)); }
        public void SetCollectOutside(int tick, sbyte value) { m_Outside = value; }
        public void SetTubeWrapping(int tick, sbyte value) { m_Wrapping = value; }
        public void SetCollectPeriod(int tick, float value) { m_Period = value; }
        public void SetDelayTime(int tick, float value) { m_DelayTime = value; }
        public void SetDelayVolume(int tick, float value) { m_DelayVolume = value; }
        public void SetTubeChangeDuration(int tick, float value) { }
        public void SetTubeMaxVolume(int tick, float value) { m_TubeMaxVolume = value; }
        public void SetTotalNumberInstalled(int tick, int value) { m_TubesInstalled = value; }
        public void SetTotalNumberOnRacks(int tick, int value) { }
        public void SetTubeMaxPerFraction(int tick, int value) { }
        public void SetTubePosition(int tick, int value) { m_Tube = value; }
        public void SetPumpDevice(int tick, string value) { }
        /// <summary>The pump's flow in µl/min.</summary>
        public void SetPumpFlow(double flow) { m_Flow = flow; }
        public void SetChlName(int channel, int tick, string value) { m_Channels[channel].Name = value; }
        public void SetChlGroup(int channel, int tick, string value) { }
        public void SetRtOffset(int channel, int tick, float value) { m_Channels[channel].RtOffset = value; }
        public void SetVolOffset(int channel, int tick, float value) { m_Channels[channel].VolOffset = value; }
        public void SetPeakStartThreshold(int channel, int tick, float value) { m_Channels[channel].StartThreshold = value; }
        public void SetPeakStartSlope(int channel, int tick, float value) { m_Channels[channel].StartSlope = value; }
        public void SetPeakStartTrueTime(int channel, int tick, float value) { m_Channels[channel].StartTrueTime = value; }
        public void SetPeakEndThreshold(int channel, int tick, float value) { m_Channels[channel].EndThreshold = value; }
        public void SetPeakEndSlope(int channel, int tick, float value) { m_Channels[channel].EndSlope = value; }
        public void SetPeakEndTrueTime(int channel, int tick, float value) { m_Channels[channel].EndTrueTime = value; }
        public void SetBaselineDrift(int channel, int tick, float value) { m_Channels[channel].Drift = value; }
        public void SetBaselineOffset(int channel, int tick, float value) { m_Channels[channel].Offset = value; }
        public void SetDerivStep(int channel, int tick, float value) { m_Channels[channel].DerivStep = value; }
        // Shape conditions the replacement does not evaluate.
        public void SetPeakStartCurve(int channel, int tick, float value) { }
        public void SetPeakEndCurve(int channel, int tick, float value) { }
        public void SetPeakMaxSlope(int channel, int tick, float value) { }
        public void SetPeakMaxTrueTime(int channel, int tick, float value) { }
        public void SetThresholdNoPeakEnd(int channel, int tick, float value) { }
        public void SetThresholdDoNotResolve(int channel, int tick, float value) { }

        public void DoBroadcastSamplestart(int tick) { }
        public void DoBroadcastStageChanged(int tick, string stage) { }
        public void DoLatch(int tick) { }

        /// <summary>The time moves on to the tick: periods and full tubes up to it are handled.</summary>
        public void DoSync(int tick)
        {
            Advance(Minutes(tick));
        }

        /// <summary>The end of the sample: an open fraction ends.</summary>
        public void DoBroadcastSampleend(int tick)
        {
            Advance(Minutes(tick));
            Close(m_Now, CollectOff);
        }

        public void ExecManualFracStart(int tick) { Advance(Minutes(tick)); if (m_Open == null) Open(m_Now, Manual, false); }
        public void ExecManualFracEnd(int tick) { Advance(Minutes(tick)); Close(m_Now, Manual); }
        public void ExecManualTubeChange(int tick) { Advance(Minutes(tick)); ChangeTube(m_Now); }
        public void ExecManualTubeChange(int channel, int tick) { ExecManualTubeChange(tick); }
        public void ExecManualPeakStart(int channel, int tick) { m_Channels[channel].ManualPeak = true; Advance(Minutes(tick)); }
        public void ExecManualPeakEnd(int channel, int tick) { m_Channels[channel].ManualPeak = false; m_Channels[channel].InPeak = false; Advance(Minutes(tick)); }

        /// <summary>A point of a channel's signal: its peak state follows, then the fractions.</summary>
        public void AddPoint(int channel, double minutes, double value)
        {
            var c = m_Channels[channel];
            // The baseline drift is per second, as 007 draws and writes it.
            double y = value - (c.Offset + c.Drift * minutes * 60);
            c.Recent.Add(new KeyValuePair<double, double>(minutes, y));
            double window = Math.Max(c.DerivStep, 0.01) / 60.0;
            while (c.Recent.Count > 2 && minutes - c.Recent[1].Key >= window)
                c.Recent.RemoveAt(0);
            var back = c.Recent[0];
            double slope = minutes > back.Key ? (y - back.Value) / ((minutes - back.Key) * 60) : 0;
            bool condition = c.InPeak
                ? y <= c.EndThreshold && (c.EndSlope <= Off || slope >= c.EndSlope)
                : y >= c.StartThreshold && (c.StartSlope <= Off || slope >= c.StartSlope);
            if (!condition)
                c.Since = double.NaN;
            else if (double.IsNaN(c.Since))
                c.Since = minutes;
            if (condition && (minutes - c.Since) * 60 >= (c.InPeak ? c.EndTrueTime : c.StartTrueTime))
            {
                c.InPeak = !c.InPeak;
                c.Since = double.NaN;
            }
            Advance(minutes);
        }

        private bool InPeak
        {
            get
            {
                var named = Named.ToList();
                if (named.Count == 0)
                    return false;
                return m_Evaluation == 1 ? named.Any(c => c.InPeak || c.ManualPeak) : named.All(c => c.InPeak || c.ManualPeak);
            }
        }

        /// <summary>Fractions follow the mode at the time: by time a fraction per collect period, by peak a fraction per peak (and between peaks where outside peaks are collected); a full tube is changed.</summary>
        private void Advance(double now)
        {
            if (now < m_Now)
                return;
            m_Now = now;
            if (m_Full)
                return;
            if (m_Collect == 0)
            {
                if (m_Open != null)
                    Close(now, CollectOff);
                return;
            }
            if (m_Collect == 3)
            {
                if (m_Open == null)
                    Open(now, CollectOn, false);
                while (m_Open != null && m_Period > 0 && now >= PeriodEnd)
                {
                    double end = PeriodEnd;
                    Close(end, CollectPeriod);
                    Open(end, CollectPeriod, false);
                }
            }
            else
            {
                bool peak = InPeak;
                if (peak && (m_Open == null || !m_Open.ByPeak))
                {
                    Close(now, PeakStart);
                    Open(now, PeakStart, true);
                }
                else if (!peak && m_Open != null && m_Open.ByPeak)
                {
                    Close(now, PeakEnd);
                    if (m_Outside == 1)
                        Open(now, PeakEnd, false);
                }
                else if (!peak && m_Open == null && m_Outside == 1)
                    Open(now, CollectOn, false);
                foreach (var c in Named.Where(c => c.InPeak))
                    c.Detected = true;
            }
            // The tube fills at the pump flow: full, the collection goes on in the next tube.
            while (m_Open != null && m_TubeMaxVolume > 0 && m_Flow > 0 && Volume(m_Open.Start, now) >= m_TubeMaxVolume)
                ChangeTube(m_Open.Start + m_TubeMaxVolume * 1000 / m_Flow);
        }

        /// <summary>The open fraction's collect period ends on the tick nearest to it (the period is a float: 0.7 is 0.69999999).</summary>
        private double PeriodEnd
        {
            get { return Math.Round((m_Open.FractionStart + m_Period) * 6000) / 6000; }
        }

        private double Volume(double start, double end)
        {
            return m_Flow * (end - start) / 1000;
        }

        private void ChangeTube(double at)
        {
            if (m_Open == null)
                return;
            var open = m_Open;
            Close(at, TubeChange);
            Message(CodeInfo, "Tube " + open.Tube + " changed at " + (at + FractionDelay).ToString("0.000", CultureInfo.InvariantCulture) + " min");
            Open(at, TubeChange, open.ByPeak, open.Id);
            if (m_Open != null)
                m_Open.FractionStart = open.FractionStart;
        }

        private void Open(double start, int reason, bool byPeak, int id = 0)
        {
            int tube = m_NextTube < 0 ? m_Tube : m_NextTube;
            if (m_TubesInstalled > 0 && tube > m_TubesInstalled)
            {
                if (m_Wrapping != 1)
                {
                    Message(CodeWarning, "No tube left after tube " + m_TubesInstalled + ": collection stopped");
                    m_Full = true;
                    return;
                }
                tube = 1;
            }
            if (m_FractionCount == 0 && id == 0)
                Message(CodeCollectOn, "Fraction collection started");
            foreach (var c in m_Channels)
                c.Detected = c.InPeak;
            m_Open = new Fraction { Id = id != 0 ? id : ++m_FractionCount, Tube = tube, Start = start, FractionStart = start, StartReason = reason, ByPeak = byPeak };
            m_NextTube = tube + 1;
        }

        private void Close(double end, int reason)
        {
            if (m_Open == null)
                return;
            var f = m_Open;
            m_Open = null;
            if (Math.Round((end - f.Start) * 6000) <= 1)
            {
                // No longer than a tick (closed as soon as opened, or a range's off step a tick after its last period): no fraction, its tube stays free.
                m_NextTube = f.Tube;
                if (f.Id == m_FractionCount && f.StartReason != TubeChange)
                    m_FractionCount--;
                if (reason == CollectOff)
                    Message(CodeCollectOff, "Fraction collection ended");
                return;
            }
            var detectors = Named.ToList();
            double delay = FractionDelay;
            string position = f.Tube.ToString(CultureInfo.InvariantCulture) + string.Concat(detectors.Select(c => "#" + c.Name + "/" + Delay(c).ToString("0.####", CultureInfo.InvariantCulture) + "/" + (c.Detected ? "true" : "false")));
            m_Messages.Add(string.Join("\\", new[]
            {
                f.Id.ToString(CultureInfo.InvariantCulture), position,
                Volume(f.Start, end).ToString("0.####", CultureInfo.InvariantCulture), m_TubeMaxVolume.ToString("0.####", CultureInfo.InvariantCulture),
                (f.Start + delay).ToString("0.####", CultureInfo.InvariantCulture), (end + delay).ToString("0.####", CultureInfo.InvariantCulture),
                f.StartReason.ToString(CultureInfo.InvariantCulture), reason.ToString(CultureInfo.InvariantCulture),
            }));
            if (reason == CollectOff)
                Message(CodeCollectOff, "Fraction collection ended");
        }

        /// <summary>The messages since the engine was made, '*'-separated.</summary>
        public string GetMessages()
        {
            return string.Join("*", m_Messages);
        }

        public void Dispose()
        {
        }
    }
}
