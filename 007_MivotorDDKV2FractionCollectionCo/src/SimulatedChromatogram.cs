/*
 * Presents an existing chromatogram under a different identity by wrapping it and passing almost
 * every property, method and event straight through to it. Only a few members answer from the
 * wrapper itself: Injection, SignalReader, Name, Channel, Signal and TypeHasUrlLimit. One
 * constructor keeps the wrapped item's own reader and name and attaches a supplied
 * SimulatedInjection. The other keeps the wrapped item's injection and replaces its reader and
 * name with those of a supplied signal reader. Anything that saves, copies, versions, locks or
 * deletes always acts on the wrapped chromatogram, which has no knowledge of the wrapper's own
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Transactions;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Delegating implementation of IChromatogram. Because nearly every call lands on
    /// m_Chromatogram, a change to shared behaviour usually belongs in the wrapped object. Only the
    /// few members that read the fields below differ from it.
    /// </summary>
    internal class SimulatedChromatogram: IChromatogram
    {
        /// <summary>
        /// Receives every forwarded call and holds every event subscription. It is never replaced
        /// after construction.
        /// </summary>
        private readonly IChromatogram m_Chromatogram;
        /// <summary>
        /// Returned by Injection. It can be null after the second constructor, because that
        /// constructor fills it with an "as" cast.
        /// </summary>
        private readonly SimulatedInjection m_SimulatedInjection;
        /// <summary>
        /// Returned by SignalReader in place of the wrapped item's reader. Peaks and baselines are
        /// still the wrapped item's and are not rebuilt from this reader.
        /// </summary>
        private readonly ISignalReader m_SignalReader;
        /// <summary>
        /// The only field that can change after construction, through the Name setter. Channel is
        /// derived from it on every read.
        /// </summary>
        private string m_Name;

        /// <summary>
        /// Pairs a chromatogram with a simulated injection while keeping the chromatogram's own
        /// signal data and name.
        /// </summary>
        public SimulatedChromatogram(IChromatogram chromatogram, SimulatedInjection simulatedInjection)
        {
            m_Chromatogram = chromatogram;
            m_SimulatedInjection = simulatedInjection;
            // The reader and name are copied once at this point. If the wrapped item later reports
            // a different SignalReader or Name, this wrapper keeps the values taken here.
            m_SignalReader = chromatogram.SignalReader;
            m_Name = chromatogram.Name;
        }

        /// <summary>
        /// Pairs a chromatogram with a different signal reader while keeping the chromatogram's own
        /// injection. Several wrappers built this way over one chromatogram can each expose a
        /// different reader and channel name.
        /// </summary>
        public SimulatedChromatogram(IChromatogram simulatedChromatogram, ISignalReader  signalReader)
        {
            m_Chromatogram = simulatedChromatogram;
            // The "as" cast gives null when the wrapped item's Injection is not a
            // SimulatedInjection, and Injection then returns null. A wrapper built by the first
            // constructor over another wrapper satisfies the cast.
            m_SimulatedInjection =  simulatedChromatogram.Injection as SimulatedInjection;
            m_SignalReader = signalReader;
            // The name follows the reader's channel, not the wrapped chromatogram. For example, a
            // reader whose ChannelName is "UV_2" makes both Name and Channel report "UV_2".
            m_Name = m_SignalReader.ChannelName;
        }

        /// <summary>
        /// Baselines, peaks and related results are the wrapped chromatogram's own. With a
        /// substituted reader, they may not match the data SignalReader returns.
        /// </summary>
        public IBaselineList Baselines
        {
            get { return m_Chromatogram.Baselines; }
        }

        /// <summary>
        /// Handlers are stored on the wrapped chromatogram and raised by it, never by this wrapper.
        /// Removal works only with the same delegate that was added.
        /// </summary>
        public event EventHandler ComponentAssignmentsChanged
        {
            add { m_Chromatogram.ComponentAssignmentsChanged += value; }
            remove { m_Chromatogram.ComponentAssignmentsChanged -= value; }
        }

        public IChromatogramEditor CreateEditor()
        {
            return m_Chromatogram.CreateEditor();
        }

        public void SetManualIdentificationStatus(IComponent component, ManualIdentificationStatus ManualIdentificationStatus)
        {
            m_Chromatogram.SetManualIdentificationStatus(component,ManualIdentificationStatus);
        }

        /// <summary>
        /// The memento is the wrapped item's state only. m_Name is not captured, and
        /// RestoreFromMemento leaves it as it is.
        /// </summary>
        public object CreateMemento()
        {
            return m_Chromatogram.CreateMemento();
        }

        public Exception Error
        {
            get { return m_Chromatogram.Error; }
        }

        public IBaseline GetBaseline(double time)
        {
            return m_Chromatogram.GetBaseline(time);
        }

        public IPeak GetMainPeak(IPeak riderPeak)
        {
            return m_Chromatogram.GetMainPeak(riderPeak);
        }

        public IPeak GetNextMainPeak(IPeak peak)
        {
            return m_Chromatogram.GetNextMainPeak(peak);
        }

        public ManualIdentificationStatus GetManualIdentificationStatus(IComponent component)
        {
            return m_Chromatogram.GetManualIdentificationStatus(component);
        }

        public IPeak GetPreviousMainPeak(IPeak peak)
        {
            return m_Chromatogram.GetPreviousMainPeak(peak);
        }

        public bool HasFrozenResults
        {
            get { return m_Chromatogram.HasFrozenResults; }
        }

        public bool Imported
        {
            get { return m_Chromatogram.Imported; }
        }

        /// <summary>
        /// Answers with the wrapper's injection and never consults the wrapped item's Injection
        /// after construction.
        /// </summary>
        public IInjection Injection
        {
            get { return m_SimulatedInjection; }
        }

        public bool IsEditable
        {
            get { return m_Chromatogram.IsEditable; }
        }

        public bool Manipulated
        {
            get { return m_Chromatogram.Manipulated; }
        }

        public DateTimeOffset? ManipulationDateTime
        {
            get { return m_Chromatogram.ManipulationDateTime; }
        }

        public IIdentity ManipulationUser
        {
            get { return m_Chromatogram.ManipulationUser; }
        }

        public IManualComponentAssignmentList ManualComponentAssignments
        {
            get { return m_Chromatogram.ManualComponentAssignments; }
        }

        public bool ManuallyAssigned
        {
            get { return m_Chromatogram.ManuallyAssigned; }
        }

        public event EventHandler PeakListChanged
        {
            add { m_Chromatogram.PeakListChanged += value; }
            remove { m_Chromatogram.PeakListChanged -= value; }
        }

        public IPeakList Peaks
        {
            get { return m_Chromatogram.Peaks; }
        }

        public bool RequiresRebuildUsingRawSignal
        {
            get { return m_Chromatogram.RequiresRebuildUsingRawSignal; }
        }

        /// <summary>
        /// Subscriptions go straight to the wrapped item, as with the other forwarded events. A
        /// caller that unsubscribes through the wrapped object directly also removes handlers added
        /// here.
        /// </summary>
        public event EventHandler PrimaryResultsChanged
        {
            add { m_Chromatogram.PrimaryResultsChanged += value; }
            remove { m_Chromatogram.PrimaryResultsChanged -= value; }
        }

        public IProcessingMethod ProcessingMethod
        {
            get { return m_Chromatogram.ProcessingMethod; }
        }

        /// <summary>
        /// Restores the wrapped chromatogram. The wrapper's name, reader and injection are
        /// unaffected.
        /// </summary>
        public void RestoreFromMemento(object memento)
        {
            m_Chromatogram.RestoreFromMemento(memento);
        }

        /// <summary>
        /// Constructor one set this to the wrapped item's reader at construction; constructor two
        /// set it to the supplied reader.
        /// </summary>
        public ISignalReader SignalReader
        {
            get { return m_SignalReader; }
        }

        public void AddAuditTrailEntry(ItemOperation operation, string description)
        {
            m_Chromatogram.AddAuditTrailEntry(operation, description);
        }

        public void AddAuditTrailEvent(ItemOperation operation, IItemAuditTrailEventTemplate auditTrailEvent)
        {
            m_Chromatogram.AddAuditTrailEvent(operation, auditTrailEvent);
        }

        public event EventHandler<DataItemCommittedEventArgs> Committed
        {
            add { m_Chromatogram.Committed += value; }
            remove { m_Chromatogram.Committed -= value; }
        }

        public event EventHandler<DataItemCommittingEventArgs> Committing
        {
            add { m_Chromatogram.Committing += value; }
            remove { m_Chromatogram.Committing -= value; }
        }

        public IItemList ContainingList
        {
            get { return m_Chromatogram.ContainingList; }
        }

        public Guid CopiedId
        {
            get { return m_Chromatogram.CopiedId; }
        }

        /// <summary>
        /// Every CopyTo overload copies the wrapped chromatogram. A renamed wrapper or a
        /// substituted reader or injection is therefore not what the copy contains, unless the
        /// explicit name argument supplies it.
        /// </summary>
        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options,
            CopyProgressCallback progressCallback)
        {
            return m_Chromatogram.CopyTo(parent, name, copyChild, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            return m_Chromatogram.CopyTo(parent, name, copyChild, options);
        }

        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild)
        {
            return m_Chromatogram.CopyTo(parent, name, copyChild);
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options,
            CopyProgressCallback progressCallback)
        {
            return m_Chromatogram.CopyTo(parent, copyChild, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            return m_Chromatogram.CopyTo(parent, copyChild, options);
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild)
        {
            return m_Chromatogram.CopyTo(parent, copyChild);
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return m_Chromatogram.CopyTo(parent, name, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options)
        {
            return m_Chromatogram.CopyTo(parent, name, options);
        }

        public IDataItem CopyTo(IParentItem parent, string name)
        {
            return m_Chromatogram.CopyTo(parent, name);
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return m_Chromatogram.CopyTo(parent, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options)
        {
            return m_Chromatogram.CopyTo(parent, options);
        }

        public IDataItem CopyTo(IParentItem parent)
        {
            return m_Chromatogram.CopyTo(parent);
        }

        public ITransactionLogEntry CreationLogEntry
        {
            get { return m_Chromatogram.CreationLogEntry; }
        }

        public Version CurrentTypeVersion
        {
            get { return m_Chromatogram.CurrentTypeVersion; }
        }

        public event EventHandler<DisposeEventArgs> DataDisposed
        {
            add { m_Chromatogram.DataDisposed += value; }
            remove { m_Chromatogram.DataDisposed -= value; }
        }

        public event EventHandler<DisposeEventArgs> DataDisposing
        {
            add { m_Chromatogram.DataDisposing += value; }
            remove { m_Chromatogram.DataDisposing -= value; }
        }

        public IDataSource DataSource
        {
            get { return m_Chromatogram.DataSource; }
        }

        /// <summary>
        /// Deletes the wrapped, persisted chromatogram. The wrapper keeps working, and Deleted then
        /// reports the wrapped item's state.
        /// </summary>
        public void Delete()
        {
            m_Chromatogram.Delete();
        }

        public bool Deleted
        {
            get { return m_Chromatogram.Deleted; }
        }

        public string Extension
        {
            get { return m_Chromatogram.Extension; }
        }

        public void ForceChanged()
        {
            m_Chromatogram.ForceChanged();
        }

        public void SetOverwritten()
        {
            m_Chromatogram.SetOverwritten();
        }

        public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
        {
            return m_Chromatogram.GetChildRelations(childType);
        }

        public IDataItem GetCurrentVersion()
        {
            return m_Chromatogram.GetCurrentVersion();
        }

        public IRawDataStatistic GetRawDataStatistic()
        {
            return m_Chromatogram.GetRawDataStatistic();
        }

        public IDataItem GetVersion(int versionNumber)
        {
            return m_Chromatogram.GetVersion(versionNumber);
        }

        public bool HasChangedExternally()
        {
            return m_Chromatogram.HasChangedExternally();
        }

        public bool HasVersioningAncestor
        {
            get { return m_Chromatogram.HasVersioningAncestor; }
        }

        public IDataSourceHost Host
        {
            get { return m_Chromatogram.Host; }
        }

        public Guid Id
        {
            get { return m_Chromatogram.Id; }
        }

        public bool IsCurrentVersion
        {
            get { return m_Chromatogram.IsCurrentVersion; }
        }

        public bool IsTypeVersioned
        {
            get { return m_Chromatogram.IsTypeVersioned; }
        }

        public ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail
        {
            get { return m_Chromatogram.ItemAuditTrail; }
        }

        public ITransactionLogEntry LastUpdateLogEntry
        {
            get { return m_Chromatogram.LastUpdateLogEntry; }
        }

        public ILockStatus LockStatus
        {
            get { return m_Chromatogram.LockStatus; }
        }

        public bool Locked
        {
            get { return m_Chromatogram.Locked; }
        }

        public IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
        {
            return m_Chromatogram.MakeCurrentVersion(revertChild);
        }

        public IDataItem MakeCurrentVersion()
        {
            return m_Chromatogram.MakeCurrentVersion();
        }

        public Version MinimumTypeVersion
        {
            get { return m_Chromatogram.MinimumTypeVersion; }
        }

        /// <summary>
        /// Setting the name changes only this wrapper. The wrapped item's name, the audit trail and
        /// anything saved through it are untouched, and the next Channel read uses the new value.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Unlike Name, the setter writes through, so assigning a parent moves the wrapped
        /// chromatogram itself.
        /// </summary>
        public IParentItem Parent
        {
            get { return m_Chromatogram.Parent;}
            set { m_Chromatogram.Parent=value;  }
        }

        public ParentChildRelationType ParentRelation
        {
            get { return m_Chromatogram.ParentRelation; }
        }

        public IEnumerable<Type> ParentTypes
        {
            get { return m_Chromatogram.ParentTypes; }
        }

        public IEnumerable<ICm6HistoryEntry> Cm6History
        {
            get { return m_Chromatogram.Cm6History; }
        }

        public IRedirectInfo RedirectInfo
        {
            get { return m_Chromatogram.RedirectInfo; }
        }

        /// <summary>
        /// Reloading refreshes the wrapped item only. The name and reader captured at construction
        /// are not re-read, so the two can drift apart.
        /// </summary>
        public bool Reload(ItemReloadOptions options)
        {
            return m_Chromatogram.Reload(options);
        }

        public bool Reload()
        {
            return m_Chromatogram.Reload();
        }

        public void Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
        {
            m_Chromatogram.Revert(versionNumber, revertChild);
        }

        public void Revert(int versionNumber)
        {
            m_Chromatogram.Revert(versionNumber);
        }

        public event EventHandler<DataItemRolledBackEventArgs> RolledBack
        {
            add { m_Chromatogram.RolledBack += value; }
            remove { m_Chromatogram.RolledBack -= value; }
        }

        public ISequence Sequence
        {
            get { return m_Chromatogram.Sequence; }
        }

        public ILockableItem TopLockingItem
        {
            get { return m_Chromatogram.TopLockingItem; }
        }

        public Transaction Transaction
        {
            get { return m_Chromatogram.Transaction; }
        }

        public ITransactionLockStatus TransactionLockStatus
        {
            get { return m_Chromatogram.TransactionLockStatus; }
        }

        /// <summary>
        /// Fixed at false and not taken from the wrapped item, so the URL limit the wrapped type
        /// reports is never seen through this wrapper.
        /// </summary>
        public bool TypeHasUrlLimit
        {
            get { return false; }
        }

        /// <summary>
        /// Updates the wrapped chromatogram from the given item. The wrapper's own fields stay as
        /// they were.
        /// </summary>
        public void UpdateFrom(IDataItem item)
        {
            m_Chromatogram.UpdateFrom(item);
        }

        public Uri Url
        {
            get { return m_Chromatogram.Url; }
        }

        public ITransactionLogEntry VersionCreationLogEntry
        {
            get { return m_Chromatogram.VersionCreationLogEntry; }
        }

        public ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList
        {
            get { return m_Chromatogram.VersionInfoList; }
        }

        public ITransactionLogEntry VersionInvalidationLogEntry
        {
            get { return m_Chromatogram.VersionInvalidationLogEntry; }
        }

        public int VersionNumber
        {
            get { return m_Chromatogram.VersionNumber; }
        }

        public long VersionTransactionNumber
        {
            get { return m_Chromatogram.VersionTransactionNumber; }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { m_Chromatogram.PropertyChanged += value; }
            remove { m_Chromatogram.PropertyChanged -= value; }
        }

        /// <summary>
        /// A new Channel object is built from the current Name on every read. Two reads give
        /// distinct instances, so callers should compare channels by name rather than by reference.
        /// </summary>
        public IChannel Channel
        {
            get { return new Channel(Name); }
        }

        /// <summary>
        /// Always null, whichever constructor ran. Signal data for this chromatogram is available
        /// only through SignalReader.
        /// </summary>
        public ISignal Signal
        {
            get { return null; }
        }
    }
}
