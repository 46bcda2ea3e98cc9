/*
 * Wraps an existing injection so it can be used wherever an IInjection is expected, while
 * reporting its audit trail from a separately supplied SimulatedAuditTrail. Only two members do
 * their own work: AuditTrail returns the simulated trail, and TypeHasUrlLimit always answers true.
 * Every other property, method and event accessor passes straight through to the wrapped
 * injection, so reads see its current values, writes change it, and event handlers are registered
 * on it directly. The wrapper holds no state beyond the two references set in the constructor, so
 * it caches nothing and cannot drift from the injection it wraps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Transactions;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly; code outside
    /// that assembly sees it only through the IInjection interface it implements.
    /// </summary>
    class SimulatedInjection : IInjection
    {
        /// <summary>
        /// The injection that every forwarded member reads from and writes to; it is readonly, so
        /// one wrapper refers to the same injection for its whole life.
        /// </summary>
        private readonly IInjection m_Injection;
        /// <summary>
        /// Returned by AuditTrail in place of the wrapped injection's own trail; this is the only
        /// place the simulated trail is used in this class.
        /// </summary>
        private readonly SimulatedAuditTrail m_SimulatedAuditTrail;

        /// <summary>
        /// Neither argument is checked. A null injection is stored as is, and each forwarding
        /// member then throws NullReferenceException when first used. A null audit trail makes
        /// AuditTrail return null.
        /// </summary>
        public SimulatedInjection(IInjection injection,
            SimulatedAuditTrail simulatedAuditTrail)
        {
            m_Injection = injection;
            m_SimulatedAuditTrail = simulatedAuditTrail;
        }

        /// <summary>
        /// The one data-bearing member that is not forwarded. AddAuditTrailEntry and
        /// AddAuditTrailEvent below still act on the wrapped injection, so the object this property
        /// returns and the object those methods write to are different.
        /// </summary>
        public IAuditTrail AuditTrail
        {
            get { return m_SimulatedAuditTrail; }
        }

        /// <summary>
        /// Setters like this one write through to the wrapped injection, so the value assigned here
        /// is what the wrapped injection, and anyone else holding it, sees afterwards.
        /// </summary>
        public StringValue Category
        {
            get { return m_Injection.Category; }
            set { m_Injection.Category = value; }
        }

        public StringValue Comment
        {
            get { return m_Injection.Comment; }
            set { m_Injection.Comment = value; }
        }

        public StringValue ConcentrationLevel
        {
            get { return m_Injection.ConcentrationLevel; }
            set { m_Injection.ConcentrationLevel = value; }
        }

        /// <summary>
        /// Collection-valued properties hand back whatever object the wrapped injection returns.
        /// The wrapper makes no copy of its own, so whether the result is shared depends only on
        /// the wrapped injection.
        /// </summary>
        public ICustomFieldValueCollection CustomFieldValues
        {
            get { return m_Injection.CustomFieldValues; }
        }

        public NumericValue DilutionFactor
        {
            get { return m_Injection.DilutionFactor; }
            set { m_Injection.DilutionFactor = value; }
        }

        public StringValue Guid
        {
            get { return m_Injection.Guid; }
            set { m_Injection.Guid = value; }
        }

        public StringValue Identification
        {
            get { return m_Injection.Identification; }
            set { m_Injection.Identification = value; }
        }

        public DateTimeOffsetValue InjectTime
        {
            get { return m_Injection.InjectTime; }
            set { m_Injection.InjectTime = value; }
        }

        public NumericValue InjectVolume
        {
            get { return m_Injection.InjectVolume; }
            set { m_Injection.InjectVolume = value; }
        }

        public IInstrumentMethod InstrumentMethod
        {
            get { return m_Injection.InstrumentMethod; }
            set { m_Injection.InstrumentMethod = value; }
        }

        public StringValue InstrumentMethodName
        {
            get { return m_Injection.InstrumentMethodName; }
            set { m_Injection.InstrumentMethodName = value; }
        }

        public NumericValue IstdAmount
        {
            get { return m_Injection.IstdAmount; }
            set { m_Injection.IstdAmount = value; }
        }

        /// <summary>
        /// Like Signals and SpectralFields, this list comes unchanged from the wrapped injection,
        /// so its items are not wrapped by this class.
        /// </summary>
        public IMSRawItemList MSRawItems
        {
            get { return m_Injection.MSRawItems; }
        }

        public NumericValue NumberOfReinjections
        {
            get { return m_Injection.NumberOfReinjections; }
            set { m_Injection.NumberOfReinjections = value; }
        }

        public NumericValue AutoDilutionRatio
        {
            get { return m_Injection.AutoDilutionRatio; }
            set { m_Injection.AutoDilutionRatio = value; }
        }

        public bool IsRetentionTimeStandard
        {
            get { return m_Injection.IsRetentionTimeStandard; }
            set { m_Injection.IsRetentionTimeStandard = value; }
        }

        public StringValue Position
        {
            get { return m_Injection.Position; }
            set { m_Injection.Position = value; }
        }

        public IProcessingMethod ProcessingMethod
        {
            get { return m_Injection.ProcessingMethod; }
            set { m_Injection.ProcessingMethod = value; }
        }

        public StringValue ProcessingMethodName
        {
            get { return m_Injection.ProcessingMethodName; }
            set { m_Injection.ProcessingMethodName = value; }
        }

        public StringValue ReplicateId
        {
            get { return m_Injection.ReplicateId; }
            set { m_Injection.ReplicateId = value; }
        }

        /// <summary>
        /// implicitUpdate is passed on unchanged; the wrapper keeps no acquisition state of its own
        /// to reset.
        /// </summary>
        public void ResetAcquisitionState(bool implicitUpdate)
        {
            m_Injection.ResetAcquisitionState(implicitUpdate);
        }

        public ISignalList Signals
        {
            get { return m_Injection.Signals; }
        }

        public ITransactionLogEntry SingleInjectionLockLogEntry
        {
            get { return m_Injection.SingleInjectionLockLogEntry; }
        }

        public bool SingleInjectionLocked
        {
            get { return m_Injection.SingleInjectionLocked; }
            set { m_Injection.SingleInjectionLocked = value; }
        }

        public ISpectralFieldList SpectralFields
        {
            get { return m_Injection.SpectralFields; }
        }

        public StringValue SpikeGroup
        {
            get { return m_Injection.SpikeGroup; }
            set { m_Injection.SpikeGroup = value; }
        }

        public NumericValue Status
        {
            get { return m_Injection.Status; }
            set { m_Injection.Status = value; }
        }

        public NumericValue Type
        {
            get { return m_Injection.Type; }
            set { m_Injection.Type = value; }
        }

        public NumericValue Weight
        {
            get { return m_Injection.Weight; }
            set { m_Injection.Weight = value; }
        }

        public bool HasRawData()
        {
            return m_Injection.HasRawData();
        }

        /// <summary>
        /// bulkLoad is forwarded as given. Any state the load changes lives in the wrapped
        /// injection, which is also where every data property here reads from.
        /// </summary>
        public void LoadData(bool bulkLoad)
        {
            m_Injection.LoadData(bulkLoad);
        }

        public NumericValue TargetTolerance
        {
            get { return m_Injection.TargetTolerance; }
            set { m_Injection.TargetTolerance = value; }
        }
        public StringValue TargetChemicalFormula
        {
            get { return m_Injection.TargetChemicalFormula; }
            set { m_Injection.TargetChemicalFormula = value; }
        }
        public StringValue TargetPositiveAdducts
        {
            get { return m_Injection.TargetPositiveAdducts; }
            set { m_Injection.TargetPositiveAdducts = value; }
        }
        public StringValue TargetNegativeAdducts
        {
            get { return m_Injection.TargetNegativeAdducts; }
            set { m_Injection.TargetNegativeAdducts = value; }
        }

        public StringValue InstrumentName
        {
            get { return m_Injection.InstrumentName; }
            set { m_Injection.InstrumentName = value; }
        }

        /// <summary>
        /// Calls made through a SimulatedInjection reference get this signature's default of false.
        /// The value is always passed on explicitly, so the wrapped method's own default never
        /// applies.
        /// </summary>
        public void MoveTo(int index, IParentItem parent, bool skipTypeChecks = false)
        {
            m_Injection.MoveTo(index, parent, skipTypeChecks);
        }

        public int RelativeId
        {
            get { return m_Injection.RelativeId; }
        }

        /// <summary>
        /// Writes through the wrapped injection, not through m_SimulatedAuditTrail; see AuditTrail
        /// for what readers get.
        /// </summary>
        public void AddAuditTrailEntry(ItemOperation operation, string description)
        {
            m_Injection.AddAuditTrailEntry(operation, description);
        }

        public void AddAuditTrailEvent(ItemOperation operation, IItemAuditTrailEventTemplate auditTrailEvent)
        {
            m_Injection.AddAuditTrailEvent(operation, auditTrailEvent);
        }

        /// <summary>
        /// Event accessors forward add and remove to the wrapped injection, so a handler subscribed
        /// here is held by that injection. Removing it works through either this wrapper or the
        /// wrapped object, as long as the same delegate is passed.
        /// </summary>
        public event EventHandler<DataItemCommittedEventArgs> Committed
        {
            add { m_Injection.Committed += value; }
            remove { m_Injection.Committed -= value; }
        }

        public event EventHandler<DataItemCommittingEventArgs> Committing
        {
            add { m_Injection.Committing += value; }
            remove { m_Injection.Committing -= value; }
        }

        public IItemList ContainingList
        {
            get { return m_Injection.ContainingList; }
        }

        public bool Copied
        {
            get { return m_Injection.Copied; }
        }

        public Guid CopiedId
        {
            get { return m_Injection.CopiedId; }
        }

        /// <summary>
        /// Each CopyTo overload calls the wrapped injection's overload with the same parameter
        /// list. The item it returns is handed back without a SimulatedInjection around it, so the
        /// copy's AuditTrail is whatever that item provides.
        /// </summary>
        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return m_Injection.CopyTo(parent, name, copyChild, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            return m_Injection.CopyTo(parent, name, copyChild, options);
        }

        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild)
        {
            return m_Injection.CopyTo(parent, name, copyChild);
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return m_Injection.CopyTo(parent, copyChild, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            return m_Injection.CopyTo(parent, copyChild, options);
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild)
        {
            return m_Injection.CopyTo(parent, copyChild);
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return m_Injection.CopyTo(parent, name, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options)
        {
            return m_Injection.CopyTo(parent, name, options);
        }

        public IDataItem CopyTo(IParentItem parent, string name)
        {
            return m_Injection.CopyTo(parent, name);
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return m_Injection.CopyTo(parent, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options)
        {
            return m_Injection.CopyTo(parent, options);
        }

        public IDataItem CopyTo(IParentItem parent)
        {
            return m_Injection.CopyTo(parent);
        }
        
        public ITransactionLogEntry CreationLogEntry
        {
            get { return m_Injection.CreationLogEntry; }
        }

        public Version CurrentTypeVersion
        {
            get { return m_Injection.CurrentTypeVersion; }
        }

        public event EventHandler<DisposeEventArgs> DataDisposed
        {
            add { m_Injection.DataDisposed += value; }
            remove { m_Injection.DataDisposed -= value; }
        }

        public event EventHandler<DisposeEventArgs> DataDisposing
        {
            add { m_Injection.DataDisposing += value; }
            remove { m_Injection.DataDisposing -= value; }
        }

        public IDataSource DataSource
        {
            get { return m_Injection.DataSource; }
        }

        /// <summary>
        /// Deletes the wrapped injection. The wrapper keeps its reference and goes on forwarding,
        /// so Deleted then reports the wrapped item's state.
        /// </summary>
        public void Delete()
        {
            m_Injection.Delete();
        }

        public bool Deleted
        {
            get { return m_Injection.Deleted; }
        }

        public string Extension
        {
            get { return m_Injection.Extension; }
        }

        public void ForceChanged()
        {
            m_Injection.ForceChanged();
        }

        public void SetOverwritten()
        {
            m_Injection.SetOverwritten();
        }

        public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
        {
            return m_Injection.GetChildRelations(childType);
        }

        /// <summary>
        /// Version lookups such as this one return the wrapped injection's result unwrapped, so the
        /// item obtained no longer routes AuditTrail to the simulated trail.
        /// </summary>
        public IDataItem GetCurrentVersion()
        {
            return m_Injection.GetCurrentVersion();
        }

        public IRawDataStatistic GetRawDataStatistic()
        {
            return m_Injection.GetRawDataStatistic();
        }

        /// <summary>
        /// versionNumber is not range-checked here; any handling of unknown numbers is left to the
        /// wrapped injection.
        /// </summary>
        public IDataItem GetVersion(int versionNumber)
        {
            return m_Injection.GetVersion(versionNumber);
        }

        public bool HasChangedExternally()
        {
            return m_Injection.HasChangedExternally();
        }

        public bool HasVersioningAncestor
        {
            get { return m_Injection.HasVersioningAncestor; }
        }

        public IDataSourceHost Host
        {
            get { return m_Injection.Host; }
        }

        public Guid Id
        {
            get { return m_Injection.Id; }
        }

        public bool Inserted
        {
            get { return m_Injection.Inserted; }
        }

        public bool IsCurrentVersion
        {
            get { return m_Injection.IsCurrentVersion; }
        }

        public bool IsTypeVersioned
        {
            get { return m_Injection.IsTypeVersioned; }
        }

        public ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail
        {
            get { return m_Injection.ItemAuditTrail; }
        }

        public ITransactionLogEntry LastUpdateLogEntry
        {
            get { return m_Injection.LastUpdateLogEntry; }
        }

        public ILockStatus LockStatus
        {
            get { return m_Injection.LockStatus; }
        }

        public bool Locked
        {
            get { return m_Injection.Locked; }
        }

        /// <summary>
        /// Both overloads forward. The one without revertChild calls the wrapped parameterless
        /// overload instead of passing a null predicate.
        /// </summary>
        public IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
        {
            return m_Injection.MakeCurrentVersion(revertChild);
        }

        public IDataItem MakeCurrentVersion()
        {
            return m_Injection.MakeCurrentVersion();
        }

        public Version MinimumTypeVersion
        {
            get { return m_Injection.MinimumTypeVersion; }
        }

        public string Name
        {
            get { return m_Injection.Name; }
            set { m_Injection.Name = value; }
        }

        /// <summary>
        /// Assigning Parent here reparents the wrapped injection itself; the wrapper has no parent
        /// of its own.
        /// </summary>
        public IParentItem Parent
        {
            get { return m_Injection.Parent; }
            set { m_Injection.Parent = value; }
        }

        public ParentChildRelationType ParentRelation
        {
            get { return m_Injection.ParentRelation; }
        }

        public IEnumerable<Type> ParentTypes
        {
            get { return m_Injection.ParentTypes; }
        }

        /// <summary>
        /// Get the CM6 history entries.
        /// </summary>
        public IEnumerable<ICm6HistoryEntry> Cm6History
        {
            get { return m_Injection.Cm6History; }
        }

        /// <summary>
        /// Get redirect information.
        /// </summary>
        public IRedirectInfo RedirectInfo
        {
            get { return m_Injection.RedirectInfo; }
        }

        /// <summary>
        /// Reload the injection.
        /// </summary>
        public bool Reload(ItemReloadOptions options)
        {
            // Returns the wrapped injection's own result flag unchanged; options pass through as
            // given.
            return m_Injection.Reload(options);
        }

        /// <summary>
        /// Reload the injection.
        /// </summary>
        public bool Reload()
        {
            return m_Injection.Reload();
        }

        /// <summary>
        /// Revert.
        /// </summary>
        public void Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
        {
            // Reverting changes the wrapped injection. Because every read goes back to it, the
            // wrapper reflects the reverted values straight away.
            m_Injection.Revert(versionNumber, revertChild);
        }

        /// <summary>
        /// Revert.
        /// </summary>
        public void Revert(int versionNumber)
        {
            m_Injection.Revert(versionNumber);
        }

        /// <summary>
        /// Rolled back event.
        /// </summary>
        public event EventHandler<DataItemRolledBackEventArgs> RolledBack
        {
            // As with the other events, handlers are attached to the wrapped injection, so they
            // fire whenever it raises RolledBack.
            add { m_Injection.RolledBack += value; }
            remove { m_Injection.RolledBack -= value; }
        }

        /// <summary>
        /// Get injection's containing sequence item.
        /// </summary>
        public ISequence Sequence
        {
            get { return m_Injection.Sequence; }
        }

        public ILockableItem TopLockingItem
        {
            get { return m_Injection.TopLockingItem; }
        }

        /// <summary>
        /// The System.Transactions.Transaction reported by the wrapped injection. The wrapper
        /// enlists in nothing itself.
        /// </summary>
        public Transaction Transaction
        {
            get { return m_Injection.Transaction; }
        }

        public ITransactionLockStatus TransactionLockStatus
        {
            get { return m_Injection.TransactionLockStatus; }
        }

        /// <summary>
        /// Not forwarded: every instance answers true, whatever the wrapped injection would report.
        /// </summary>
        public bool TypeHasUrlLimit
        {
            get { return true; }
        }

        /// <summary>
        /// The source item is passed through as given, so updating from another SimulatedInjection
        /// hands that wrapper object itself, not its wrapped injection, to the wrapped injection's
        /// UpdateFrom.
        /// </summary>
        public void UpdateFrom(IDataItem item)
        {
            m_Injection.UpdateFrom(item);
        }

        public Uri Url
        {
            get { return m_Injection.Url; }
        }

        public ITransactionLogEntry VersionCreationLogEntry
        {
            get { return m_Injection.VersionCreationLogEntry; }
        }

        public ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList
        {
            get { return m_Injection.VersionInfoList; }
        }

        public ITransactionLogEntry VersionInvalidationLogEntry
        {
            get { return m_Injection.VersionInvalidationLogEntry; }
        }

        public int VersionNumber
        {
            get { return m_Injection.VersionNumber; }
        }

        public long VersionTransactionNumber
        {
            get { return m_Injection.VersionTransactionNumber; }
        }

        /// <summary>
        /// PropertyChanged handlers attach to the wrapped injection, so notifications come from it,
        /// and the sender those handlers receive is whatever that injection passes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { m_Injection.PropertyChanged += value; }
            remove { m_Injection.PropertyChanged -= value; }
        }

        public IEnumerable<Type> ChildTypes
        {
            get { return m_Injection.ChildTypes; }
        }

        /// <summary>
        /// Children and the related members read the wrapped injection's child collection, so child
        /// items are not wrapped by this class.
        /// </summary>
        public IChildCollection Children
        {
            get { return m_Injection.Children; }
        }

        public bool ChildrenLoaded
        {
            get { return m_Injection.ChildrenLoaded; }
        }

        public event EventHandler<DisposeEventArgs> ChildrenDisposed
        {
            add { m_Injection.ChildrenDisposed += value; }
            remove { m_Injection.ChildrenDisposed -= value; }
        }

        public event EventHandler<DisposeEventArgs> ChildrenDisposing
        {
            add { m_Injection.ChildrenDisposing += value; }
            remove { m_Injection.ChildrenDisposing -= value; }
        }

        /// <summary>
        /// <see cref="O:Mivotor.Chromeleon.Data.ResurrectChildItem"/>
        /// </summary>
        public IDataItem ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild)
        {
            // Like the other lookups, the resurrected child is returned exactly as the wrapped
            // injection produces it. The overload without revertChild calls the matching wrapped
            // overload.
            return m_Injection.ResurrectChildItem(oldChildVersion, revertChild);
        }

        /// <summary>
        /// <see cref="O:Mivotor.Chromeleon.Data.ResurrectChildItem"/>
        /// </summary>
        public IDataItem ResurrectChildItem(IDataItem oldChildVersion)
        {
            return m_Injection.ResurrectChildItem(oldChildVersion);
        }
    }
}
