// Stand-in for the maker's fraction collection peak detection engine (FractionCollectionPeakDetectionEngine): the members 007's simulator calls.
using System;

namespace FractionCollectionPeakDetectionEngine
{
    public sealed class PeakDetectionEngine : IDisposable
    {
        public PeakDetectionEngine(int channels)
        {
        }

        public void DoBroadcastSampleend(int tick) { }
        public void DoBroadcastSamplestart(int tick) { }
        public void DoLatch(int tick) { }
        public void DoSync(int tick) { }
        public void ExecManualFracEnd(int tick) { }
        public void ExecManualFracStart(int tick) { }
        public void SetChannelEvaluation(int tick, sbyte value) { }
        public void SetCollectFractions(int tick, sbyte value) { }
        public void SetCollectOutside(int tick, sbyte value) { }
        public void SetTubeWrapping(int tick, sbyte value) { }
        public void SetCollectPeriod(int tick, float value) { }
        public void SetDelayTime(int tick, float value) { }
        public void SetDelayVolume(int tick, float value) { }
        public void SetNeedleVolume(int tick, float value) { }
        public void SetTubeChangeDuration(int tick, float value) { }
        public void SetTubeMaxVolume(int tick, float value) { }
        public void SetTotalNumberInstalled(int tick, int value) { }
        public void SetTotalNumberOnRacks(int tick, int value) { }
        public void SetTubeMaxPerFraction(int tick, int value) { }
        public void SetTubePosition(int tick, int value) { }
        public void SetBaselineDrift(int channel, int tick, float value) { }
        public void SetBaselineOffset(int channel, int tick, float value) { }
        public void SetDerivStep(int channel, int tick, float value) { }
        public void SetPeakEndCurve(int channel, int tick, float value) { }
        public void SetPeakEndSlope(int channel, int tick, float value) { }
        public void SetPeakEndThreshold(int channel, int tick, float value) { }
        public void SetPeakEndTrueTime(int channel, int tick, float value) { }
        public void SetPeakMaxSlope(int channel, int tick, float value) { }
        public void SetPeakMaxTrueTime(int channel, int tick, float value) { }
        public void SetPeakStartCurve(int channel, int tick, float value) { }
        public void SetPeakStartSlope(int channel, int tick, float value) { }
        public void SetPeakStartThreshold(int channel, int tick, float value) { }
        public void SetPeakStartTrueTime(int channel, int tick, float value) { }
        public void SetRtOffset(int channel, int tick, float value) { }
        public void SetThresholdDoNotResolve(int channel, int tick, float value) { }
        public void SetThresholdNoPeakEnd(int channel, int tick, float value) { }
        public void SetVolOffset(int channel, int tick, float value) { }
        public void SetChlGroup(int channel, int tick, string value) { }
        public void SetChlName(int channel, int tick, string value) { }
        public void ExecManualPeakEnd(int channel, int tick) { }
        public void ExecManualPeakStart(int channel, int tick) { }
        public void ExecManualTubeChange(int tick) { }
        public void ExecManualTubeChange(int channel, int tick) { }
        public void DoBroadcastStageChanged(int tick, string stage) { }
        public void SetPumpDevice(int tick, string value) { }
        public void SetPumpFlow(double flow) { }
        public void AddPoint(int channel, double minutes, double value) { }
        public string GetMessages() { return ""; }
        public void Dispose() { }
    }
}
