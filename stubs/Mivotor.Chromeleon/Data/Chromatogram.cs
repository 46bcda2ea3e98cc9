// Stand-in for the host's chromatogram (Mivotor.Chromeleon.Data): a signal of an injection as the chromatogram view shows it, or, where the injection lacks the channel, a null chromatogram that carries the error; peaks, baselines and manual edits are not kept here.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    public interface IChromatogram : IDataItem
    {
        IBaselineList Baselines { get; }
        event EventHandler ComponentAssignmentsChanged;
        IChromatogramEditor CreateEditor();
        void SetManualIdentificationStatus(System.ComponentModel.IComponent component, ManualIdentificationStatus ManualIdentificationStatus);
        object CreateMemento();
        Exception Error { get; }
        IBaseline GetBaseline(double time);
        IPeak GetMainPeak(IPeak riderPeak);
        IPeak GetNextMainPeak(IPeak peak);
        ManualIdentificationStatus GetManualIdentificationStatus(System.ComponentModel.IComponent component);
        IPeak GetPreviousMainPeak(IPeak peak);
        bool HasFrozenResults { get; }
        bool Imported { get; }
        IInjection Injection { get; }
        bool IsEditable { get; }
        bool Manipulated { get; }
        DateTimeOffset? ManipulationDateTime { get; }
        IIdentity ManipulationUser { get; }
        IManualComponentAssignmentList ManualComponentAssignments { get; }
        bool ManuallyAssigned { get; }
        event EventHandler PeakListChanged;
        IPeakList Peaks { get; }
        bool RequiresRebuildUsingRawSignal { get; }
        event EventHandler PrimaryResultsChanged;
        void RestoreFromMemento(object memento);
        ISignalReader SignalReader { get; }
        IChannel Channel { get; }
        ISignal Signal { get; }
        IProcessingMethod ProcessingMethod { get; }
    }

    public interface IChannel
    {
        string ChannelName { get; }
    }

    /// <summary>A channel of an injection, by name.</summary>
    public class Channel : IChannel
    {
        public Channel(string channelName)
        {
            ChannelName = channelName;
        }

        public string ChannelName { get; private set; }
    }

    public interface ISignal : IDataItem
    {
        ISignalReader SignalReader { get; }
        SignalMetadata Metadata { get; }
        IChromatogram Chromatogram { get; }
    }

    /// <summary>The signals of an injection, by channel name.</summary>
    public interface ISignalList : IEnumerable<ISignal>
    {
        int Count { get; }
        ISignal this[string channelName] { get; }
        bool ContainsKey(string channelName);
        bool TryGetValue(string channelName, out ISignal signal);
    }

    public class SignalList : List<ISignal>, ISignalList
    {
        public SignalList(IEnumerable<ISignal> signals) : base(signals)
        {
        }

        public ISignal this[string channelName]
        {
            get
            {
                ISignal signal;
                if (!TryGetValue(channelName, out signal))
                    throw new KeyNotFoundException(channelName);
                return signal;
            }
        }

        public bool ContainsKey(string channelName)
        {
            ISignal signal;
            return TryGetValue(channelName, out signal);
        }

        public bool TryGetValue(string channelName, out ISignal signal)
        {
            signal = Find(s => string.Equals(s.Name, channelName, StringComparison.OrdinalIgnoreCase));
            return signal != null;
        }
    }

    public class Chromatogram : DataItem, IChromatogram
    {
        public Chromatogram(IInjection injection, IChannel channel, ISignal signal, Exception error)
        {
            Injection = injection;
            Channel = channel;
            Signal = signal;
            Error = error;
            Name = channel.ChannelName;
        }

        public IInjection Injection { get; private set; }
        public IChannel Channel { get; private set; }
        public ISignal Signal { get; private set; }
        public ISignalReader SignalReader { get { return Signal?.SignalReader; } }
        public Exception Error { get; private set; }
        public IProcessingMethod ProcessingMethod { get { return Injection?.ProcessingMethod; } }
        public virtual IBaselineList Baselines { get; protected set; }
        public event EventHandler ComponentAssignmentsChanged;
        public virtual IChromatogramEditor CreateEditor() { throw new NotSupportedException(); }
        public virtual void SetManualIdentificationStatus(System.ComponentModel.IComponent component, ManualIdentificationStatus ManualIdentificationStatus) { throw new NotSupportedException(); }
        public virtual object CreateMemento() { throw new NotSupportedException(); }
        public virtual IBaseline GetBaseline(double time) { throw new NotSupportedException(); }
        public virtual IPeak GetMainPeak(IPeak riderPeak) { throw new NotSupportedException(); }
        public virtual IPeak GetNextMainPeak(IPeak peak) { throw new NotSupportedException(); }
        public virtual ManualIdentificationStatus GetManualIdentificationStatus(System.ComponentModel.IComponent component) { throw new NotSupportedException(); }
        public virtual IPeak GetPreviousMainPeak(IPeak peak) { throw new NotSupportedException(); }
        public virtual bool HasFrozenResults { get; protected set; }
        public virtual bool Imported { get; protected set; }
        public virtual bool IsEditable { get; protected set; }
        public virtual bool Manipulated { get; protected set; }
        public virtual DateTimeOffset? ManipulationDateTime { get; protected set; }
        public virtual IIdentity ManipulationUser { get; protected set; }
        public virtual IManualComponentAssignmentList ManualComponentAssignments { get; protected set; }
        public virtual bool ManuallyAssigned { get; protected set; }
        public event EventHandler PeakListChanged;
        public virtual IPeakList Peaks { get; protected set; }
        public virtual bool RequiresRebuildUsingRawSignal { get; protected set; }
        public event EventHandler PrimaryResultsChanged;
        public virtual void RestoreFromMemento(object memento) { throw new NotSupportedException(); }
    }

    /// <summary>The chromatogram of a channel the injection lacks: no signal, its error says so.</summary>
    public class NullChromatogram : Chromatogram
    {
        public NullChromatogram(IInjection injection, IChannel channel)
            : base(injection, channel, null, new InvalidOperationException("The injection " + injection?.Name + " has no channel " + channel.ChannelName + "."))
        {
        }
    }
}
