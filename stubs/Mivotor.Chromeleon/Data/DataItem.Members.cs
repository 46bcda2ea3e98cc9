// Stand-in for the host's data items (Mivotor.Chromeleon.Data): the members every item and parent has; the host's store does not copy, version, lock or reload here, so those calls are refused.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
    public partial interface IDataItem
    {
        void AddAuditTrailEntry(ItemOperation operation, string description);
        void AddAuditTrailEvent(ItemOperation operation, IItemAuditTrailEventTemplate auditTrailEvent);
        event EventHandler<DataItemCommittedEventArgs> Committed;
        event EventHandler<DataItemCommittingEventArgs> Committing;
        IItemList ContainingList { get; }
        Guid CopiedId { get; }
        IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback);
        IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options);
        IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild);
        IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback);
        IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options);
        IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild);
        IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback);
        IDataItem CopyTo(IParentItem parent, string name, CopyOptions options);
        IDataItem CopyTo(IParentItem parent, string name);
        IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback);
        IDataItem CopyTo(IParentItem parent, CopyOptions options);
        IDataItem CopyTo(IParentItem parent);
        ITransactionLogEntry CreationLogEntry { get; }
        Version CurrentTypeVersion { get; }
        event EventHandler<DisposeEventArgs> DataDisposed;
        event EventHandler<DisposeEventArgs> DataDisposing;
        IDataSource DataSource { get; }
        void Delete();
        bool Deleted { get; }
        string Extension { get; }
        void ForceChanged();
        void SetOverwritten();
        IEnumerable<ParentChildRelationType> GetChildRelations(Type childType);
        IDataItem GetCurrentVersion();
        IRawDataStatistic GetRawDataStatistic();
        IDataItem GetVersion(int versionNumber);
        bool HasChangedExternally();
        bool HasVersioningAncestor { get; }
        IDataSourceHost Host { get; }
        Guid Id { get; }
        bool IsCurrentVersion { get; }
        bool IsTypeVersioned { get; }
        ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail { get; }
        ITransactionLogEntry LastUpdateLogEntry { get; }
        ILockStatus LockStatus { get; }
        bool Locked { get; }
        IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild);
        IDataItem MakeCurrentVersion();
        Version MinimumTypeVersion { get; }
        string Name { get; set; }
        IParentItem Parent { get; set; }
        ParentChildRelationType ParentRelation { get; }
        IEnumerable<Type> ParentTypes { get; }
        IEnumerable<ICm6HistoryEntry> Cm6History { get; }
        IRedirectInfo RedirectInfo { get; }
        bool Reload(ItemReloadOptions options);
        bool Reload();
        void Revert(int versionNumber, PairPredicate<IDataItem> revertChild);
        void Revert(int versionNumber);
        event EventHandler<DataItemRolledBackEventArgs> RolledBack;
        ISequence Sequence { get; }
        ILockableItem TopLockingItem { get; }
        Transaction Transaction { get; }
        ITransactionLockStatus TransactionLockStatus { get; }
        bool TypeHasUrlLimit { get; }
        void UpdateFrom(IDataItem item);
        Uri Url { get; }
        ITransactionLogEntry VersionCreationLogEntry { get; }
        ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList { get; }
        ITransactionLogEntry VersionInvalidationLogEntry { get; }
        int VersionNumber { get; }
        long VersionTransactionNumber { get; }
        event PropertyChangedEventHandler PropertyChanged;
    }

    public partial interface IParentItem
    {
        IEnumerable<Type> ChildTypes { get; }
        bool ChildrenLoaded { get; }
        event EventHandler<DisposeEventArgs> ChildrenDisposed;
        event EventHandler<DisposeEventArgs> ChildrenDisposing;
        IDataItem ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild);
        IDataItem ResurrectChildItem(IDataItem oldChildVersion);
    }

    public interface IChildCollection : IList<IDataItem>, IItemList
    {
    }

    public class ChildCollection : List<IDataItem>, IChildCollection
    {
    }

    public abstract partial class DataItem
    {
        private IParentItem m_Parent;

        public IParentItem Parent
        {
            get { return m_Parent; }
            set { Reparent(this, ref m_Parent, value); }
        }

        /// <summary>Where the host's item cache serves the item.</summary>
        public Uri Url { get; set; }
        public virtual void AddAuditTrailEntry(ItemOperation operation, string description) { throw new NotSupportedException(); }
        public virtual void AddAuditTrailEvent(ItemOperation operation, IItemAuditTrailEventTemplate auditTrailEvent) { throw new NotSupportedException(); }
        public event EventHandler<DataItemCommittedEventArgs> Committed;
        public event EventHandler<DataItemCommittingEventArgs> Committing;
        public virtual IItemList ContainingList { get { return (Parent as IParentItem)?.Children; } }
        public virtual Guid CopiedId { get; protected set; }
        public virtual IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, string name, CopyOptions options) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, string name) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent, CopyOptions options) { throw new NotSupportedException(); }
        public virtual IDataItem CopyTo(IParentItem parent) { throw new NotSupportedException(); }
        public virtual ITransactionLogEntry CreationLogEntry { get; protected set; }
        public virtual Version CurrentTypeVersion { get; protected set; }
        public event EventHandler<DisposeEventArgs> DataDisposed;
        public event EventHandler<DisposeEventArgs> DataDisposing;
        public virtual IDataSource DataSource { get; protected set; }
        public virtual void Delete() { throw new NotSupportedException(); }
        public virtual bool Deleted { get; protected set; }
        public virtual string Extension { get; protected set; }
        public virtual void ForceChanged() { throw new NotSupportedException(); }
        public virtual void SetOverwritten() { throw new NotSupportedException(); }
        public virtual IEnumerable<ParentChildRelationType> GetChildRelations(Type childType) { throw new NotSupportedException(); }
        public virtual IDataItem GetCurrentVersion() { throw new NotSupportedException(); }
        public virtual IRawDataStatistic GetRawDataStatistic() { throw new NotSupportedException(); }
        public virtual IDataItem GetVersion(int versionNumber) { throw new NotSupportedException(); }
        public virtual bool HasChangedExternally() { throw new NotSupportedException(); }
        public virtual bool HasVersioningAncestor { get; protected set; }
        public virtual IDataSourceHost Host { get; protected set; }
        public virtual Guid Id { get; protected set; }
        public virtual bool IsCurrentVersion { get; protected set; }
        public virtual bool IsTypeVersioned { get; protected set; }
        public virtual ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail { get; protected set; }
        public virtual ITransactionLogEntry LastUpdateLogEntry { get; protected set; }
        public virtual ILockStatus LockStatus { get; protected set; }
        public virtual bool Locked { get; protected set; }
        public virtual IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild) { throw new NotSupportedException(); }
        public virtual IDataItem MakeCurrentVersion() { throw new NotSupportedException(); }
        public virtual Version MinimumTypeVersion { get; protected set; }
        public virtual ParentChildRelationType ParentRelation { get; protected set; }
        public virtual IEnumerable<Type> ParentTypes { get; protected set; }
        public virtual IEnumerable<ICm6HistoryEntry> Cm6History { get; protected set; }
        public virtual IRedirectInfo RedirectInfo { get; protected set; }
        public virtual bool Reload(ItemReloadOptions options) { throw new NotSupportedException(); }
        public virtual bool Reload() { throw new NotSupportedException(); }
        public virtual void Revert(int versionNumber, PairPredicate<IDataItem> revertChild) { throw new NotSupportedException(); }
        public virtual void Revert(int versionNumber) { throw new NotSupportedException(); }
        public event EventHandler<DataItemRolledBackEventArgs> RolledBack;
        public virtual ISequence Sequence { get { return Parent as ISequence ?? (Parent as DataItem)?.Sequence; } }
        public virtual ILockableItem TopLockingItem { get; protected set; }
        public virtual Transaction Transaction { get; protected set; }
        public virtual ITransactionLockStatus TransactionLockStatus { get; protected set; }
        public virtual bool TypeHasUrlLimit { get; protected set; }
        public virtual void UpdateFrom(IDataItem item) { throw new NotSupportedException(); }
        public virtual ITransactionLogEntry VersionCreationLogEntry { get; protected set; }
        public virtual ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList { get; protected set; }
        public virtual ITransactionLogEntry VersionInvalidationLogEntry { get; protected set; }
        public virtual int VersionNumber { get; protected set; }
        public virtual long VersionTransactionNumber { get; protected set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual IEnumerable<Type> ChildTypes { get; protected set; }
        public virtual bool ChildrenLoaded { get; protected set; }
        public event EventHandler<DisposeEventArgs> ChildrenDisposed;
        public event EventHandler<DisposeEventArgs> ChildrenDisposing;
        public virtual IDataItem ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild) { throw new NotSupportedException(); }
        public virtual IDataItem ResurrectChildItem(IDataItem oldChildVersion) { throw new NotSupportedException(); }
    }
}
