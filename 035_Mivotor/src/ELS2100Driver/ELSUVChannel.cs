/*
 * Exposes one detector signal as a DDK channel and feeds it data points. After the constructor,
 * Create must run before any other call, because it builds the channel, sets its fixed properties
 * and hooks its events. Acquisition on/off and data-finished events from the channel are passed
 * straight to the parent device. The parent pushes samples through A_UpdateSignalValue, which
 * shifts each retention time by the time of the last AcqOn, and ends a run with
 * A_AbortAcquisition.
 */
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.ELS2100Driver
{
    class ELSUVChannel
    {
        IDDK m_DDK;
        ELS2100Device m_ParentDevice;
        ITypeDouble m_SignalType;
        IChannel m_Channel;
        /// <summary>
        /// Millisecond retention time of the last point sent, kept so that repeated samples with
        /// the same time are dropped; AcqOn resets it to -1.
        /// </summary>
        int m_LastRetentionTime;
        const double m_minSignal = 0;
        const double m_maxSignal = 1280.0;
        const double m_SignalFactor = 7.629394985997378E-05;
        const int m_TimeStepFactor = 1;
        const int m_TimeStepDivisor = 10;
        const int m_Average = 0;
        const double m_Step = 0.1;
        string m_ChannelName;

        IDevice m_CmDevice;
        /// <summary>
        /// Retention time of the most recent AcqOn command; every later data point is offset by it.
        /// </summary>
        RetentionTime m_last_acqOn_RT = new RetentionTime(0);

        IDevice Device
        {
            set { m_CmDevice = value; }
            get { return m_CmDevice; }
        }

        IDDK DDK
        {
            set { m_DDK = value; }
            get { return m_DDK; }
        }

        string ChannelName
        {
            set { m_ChannelName = value; }
            get { return m_ChannelName; }
        }

        IChannel Channel
        {
            set { m_Channel = value; }
            get { return m_Channel; }
        }

        public ELSUVChannel(ELS2100Device ParentDevice, IDDK ddk,
            IDevice CmDevice, string channelName)
        {
            m_ParentDevice = ParentDevice;
            DDK = ddk;
            Device = CmDevice;
            ChannelName = channelName;
        }

        public void Create()
        {
            m_SignalType = m_DDK.CreateDouble(m_minSignal, m_maxSignal, 5);
            m_SignalType.Unit = Properties.Resources.UNIT_MilliVolt;

            m_Channel = m_DDK.CreateChannel(m_ChannelName,
                Properties.Resources.HID_CreateChannel, m_SignalType);
            // A null channel is turned into an exception here, so the steps below can assume a
            // channel exists.
            if (m_Channel == null)
                throw new Exception(Properties.Resources.MSG_ChannelCouldNotBeCreatedByDDK);

            m_Channel.SetOwner(Device);

            m_Channel.PhysicalQuantity = Properties.Resources.MSG_Absorbance;
            m_Channel.SignalFactorProperty.Update(m_SignalFactor);
            m_Channel.TimeStepFactorProperty.Update(m_TimeStepFactor);
            // Both time-step values are fixed by this driver and made read-only, so users cannot
            // change them.
            m_Channel.TimeStepFactorProperty.Writeable = false;
            m_Channel.TimeStepDivisorProperty.Update(m_TimeStepDivisor);
            m_Channel.TimeStepDivisorProperty.Writeable = false;

            m_Channel.AcquisitionStateProperty.Update(m_Average);
            m_Channel.AverageProperty.Update(m_Average);
            m_Channel.AverageProperty.AuditLevel = AuditLevel.AuditArchiveProtocol;
            m_Channel.StepProperty.Update(m_Step);
            m_Channel.StepProperty.AuditLevel = AuditLevel.AuditArchiveProtocol;
            m_Channel.MaxAutoStepProperty.AuditLevel = AuditLevel.AuditArchiveProtocol;

            // The handlers only forward to the parent device, so the acquisition logic stays in
            // one place.
            m_Channel.AcquisitionOnCommand.OnCommand += new CommandEventHandler(On_AcquisitionOn);
            m_Channel.AcquisitionOffCommand.OnCommand += new CommandEventHandler(On_AcquisitionOff);
            m_Channel.OnDataFinished += new DataFinishedEventHandler(On_DataFinished);
        }

        public void ExcludeChannelFromSymbolTable(bool bExclude)
        {
            // Before Create runs there is no channel, and the call does nothing.
            if (m_Channel == null)
                return;
            m_Channel.ExcludeFromSymbolTable = bExclude;
        }

        private void On_AcquisitionOn(CommandEventArgs e)
        {
            m_last_acqOn_RT = e.RetentionTime;
            System.Diagnostics.Trace.WriteLine("AcqOn at " + e.RetentionTime.Minutes);

            // -1 makes sure the first sample of the new acquisition is not taken for a duplicate.
            m_LastRetentionTime = -1;
            m_ParentDevice.On_AcquisitionOn();
        }

        private void On_AcquisitionOff(CommandEventArgs e)
        {
            m_ParentDevice.On_AcquisitionOff();
        }

        private void On_DataFinished(DataFinishedEventArgs e)
        {
            m_ParentDevice.On_DataFinished();
        }

        public void A_UpdateSignalValue(TimeSpan RetentionTime, double Value)
        {
            // The time is truncated to whole milliseconds, so two samples less than 1 ms apart
            // share a value and the second is dropped.
            int nRt = (int)RetentionTime.TotalMilliseconds;
            if (m_LastRetentionTime == nRt)
                return;
            m_LastRetentionTime = nRt;

            DataPoint[] dp = new DataPoint[1];
            // Offset is hundredths of a second times 10, so an AcqOn at 150 hundredths adds 1500;
            // a sample at 2000 ms becomes time 3500, and a value of 2.7 is stored as 2.
            dp[0] = new DataPoint(nRt +
                m_last_acqOn_RT.HundredthSeconds*m_TimeStepDivisor, (int)Value);
            m_Channel.UpdateData(dp);
        }

        public void A_AbortAcquisition()
        {
            m_Channel.NoMoreData();
        }
    }
}
