/*
 * Provides an IAuditTrail whose only working data is a message list handed in at construction. The
 * Messages getter returns that same reference, and TypeHasUrlLimit reports false. Every other
 * member throws NotSupportedException, including AddMessage, the data-item copy, version, reload
 * and revert members, the event accessors and binary serialization. Code given this object can
 * read or enumerate the supplied list, and changes made to that list elsewhere show through
 * Messages. Any call past those two members fails at once. No state other than the list reference
 * is kept, so no order of calls is required.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Transactions;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly.
    /// </summary>
    class SimulatedAuditTrail : IAuditTrail
    {
        /// <summary>
        /// This field is readonly, so the reference fixed by the constructor is the one Messages
        /// returns for the object's lifetime. The list's contents may still change through any
        /// other reference to it.
        /// </summary>
        private readonly AuditTrailMessageList m_AuditTrailMessageList;

        /// <summary>
        /// The argument is stored without a null check or copy, so passing null makes Messages
        /// return null instead of failing here.
        /// </summary>
        public SimulatedAuditTrail(AuditTrailMessageList auditTrailMessageList)
        {
            m_AuditTrailMessageList = auditTrailMessageList;
        }

        /// <summary>
        /// Adding a message throws instead of appending to the stored list. New entries must be put
        /// into the list before it is passed in, or through another reference to it.
        /// </summary>
        public void AddMessage(AuditTrailMessage message)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No severity is derived from the stored messages, and reading this throws.
        /// </summary>
        public AuditLevel HighestSeverity
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Both accessors throw, so an instrument name can be neither read nor assigned.
        /// </summary>
        public string Instrument
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// This throws instead of returning an empty dictionary, so callers can't probe for macros.
        /// </summary>
        public IDictionary<string, string> Macros
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Returns the exact list given to the constructor, with no copy or wrapping. It is the
        /// only member that exposes stored state.
        /// </summary>
        public AuditTrailMessageList Messages
        {
            get
            {
                return m_AuditTrailMessageList;
            }
        }

        /// <summary>
        /// No start time is tracked, and the getter throws.
        /// </summary>
        public DateTimeOffset StartDateTime
        {
            get { throw new NotSupportedException(); }
        }
        /// <summary>
        /// Both entry-adding methods throw, as AddMessage does, so nothing reaches the list through
        /// this class.
        /// </summary>
        public void AddAuditTrailEntry(ItemOperation operation, string description)
        {
            throw new NotSupportedException();
        }

        public void AddAuditTrailEvent(ItemOperation operation, IItemAuditTrailEventTemplate auditTrailEvent)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Subscribing itself throws, so a += on this event fails at the point of subscription, not
        /// when a commit happens. The same holds for Committing, DataDisposed, DataDisposing and
        /// RolledBack.
        /// </summary>
        public event EventHandler<DataItemCommittedEventArgs> Committed
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        public event EventHandler<DataItemCommittingEventArgs> Committing
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The IDataItem identity and location members from here on throw NotSupportedException.
        /// The object has no container, id, name, parent or data source to report.
        /// </summary>
        public IItemList ContainingList
        {
            get { throw new NotSupportedException(); }
        }

        public bool Copied
        {
            get { throw new NotSupportedException(); }
        }

        public Guid CopiedId
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// All twelve CopyTo overloads throw, whatever combination of name, child predicate,
        /// options and progress callback is passed. None of them copies the list.
        /// </summary>
        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options)
        {
            throw new NotSupportedException();
        }

        public IDataItem CopyTo(IParentItem parent)
        {
            throw new NotSupportedException();
        }

        public ITransactionLogEntry CreationLogEntry
        {
            get { throw new NotSupportedException(); }
        }

        public Version CurrentTypeVersion
        {
            get { throw new NotSupportedException(); }
        }

        public event EventHandler<DisposeEventArgs> DataDisposed
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        public event EventHandler<DisposeEventArgs> DataDisposing
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        public IDataSource DataSource
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Delete, ForceChanged and SetOverwritten all throw, so no change in item state can be
        /// marked on this object.
        /// </summary>
        public void Delete()
        {
            throw new NotSupportedException();
        }

        public bool Deleted
        {
            get { throw new NotSupportedException(); }
        }

        public string Extension
        {
            get { throw new NotSupportedException(); }
        }

        public void ForceChanged()
        {
            throw new NotSupportedException();
        }

        public void SetOverwritten()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
        {
            throw new NotSupportedException();
        }

        public IDataItem GetCurrentVersion()
        {
            throw new NotSupportedException();
        }

        public IRawDataStatistic GetRawDataStatistic()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The versioning members, such as GetVersion, MakeCurrentVersion and Revert, throw for any
        /// argument, including any version number. The object exposes no version history.
        /// </summary>
        public IDataItem GetVersion(int versionNumber)
        {
            throw new NotSupportedException();
        }

        public bool HasChangedExternally()
        {
            throw new NotSupportedException();
        }

        public bool HasVersioningAncestor
        {
            get { throw new NotSupportedException(); }
        }

        public IDataSourceHost Host
        {
            get { throw new NotSupportedException(); }
        }

        public Guid Id
        {
            get { throw new NotSupportedException(); }
        }

        public bool Inserted
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsCurrentVersion
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsTypeVersioned
        {
            get { throw new NotSupportedException(); }
        }

        public ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail
        {
            get { throw new NotSupportedException(); }
        }

        public ITransactionLogEntry LastUpdateLogEntry
        {
            get { throw new NotSupportedException(); }
        }

        public ILockStatus LockStatus
        {
            get { throw new NotSupportedException(); }
        }

        public bool Locked
        {
            get { throw new NotSupportedException(); }
        }

        public IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
        {
            throw new NotSupportedException();
        }

        public IDataItem MakeCurrentVersion()
        {
            throw new NotSupportedException();
        }

        public Version MinimumTypeVersion
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Name throws on both get and set, as Instrument does.
        /// </summary>
        public string Name
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public IParentItem Parent
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public ParentChildRelationType ParentRelation
        {
            get { throw new NotSupportedException(); }
        }

        public IEnumerable<Type> ParentTypes
        {
            get { throw new NotSupportedException(); }
        }

        public IEnumerable<ICm6HistoryEntry> Cm6History
        {
            get { throw new NotSupportedException(); }
        }

        public IRedirectInfo RedirectInfo
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Both Reload overloads throw instead of returning true or false, so a reload can't be
        /// attempted.
        /// </summary>
        public bool Reload(ItemReloadOptions options)
        {
            throw new NotSupportedException();
        }

        public bool Reload()
        {
            throw new NotSupportedException();
        }

        public void Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
        {
            throw new NotSupportedException();
        }

        public void Revert(int versionNumber)
        {
            throw new NotSupportedException();
        }

        public event EventHandler<DataItemRolledBackEventArgs> RolledBack
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        public ISequence Sequence
        {
            get { throw new NotSupportedException(); }
        }

        public ILockableItem TopLockingItem
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// No System.Transactions transaction is attached, and reading this throws instead of
        /// returning null.
        /// </summary>
        public Transaction Transaction
        {
            get { throw new NotSupportedException(); }
        }

        public ITransactionLockStatus TransactionLockStatus
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// This is one of only two members that return a value, and it always reports false. Code
        /// that checks for a URL length limit proceeds as if none applies.
        /// </summary>
        public bool TypeHasUrlLimit
        {
            get { return false; }
        }

        /// <summary>
        /// This throws, so the object can't be refreshed from another IDataItem, and its only
        /// content stays the list passed in.
        /// </summary>
        public void UpdateFrom(IDataItem item)
        {
            throw new NotSupportedException();
        }

        public Uri Url
        {
            get { throw new NotSupportedException(); }
        }

        public ITransactionLogEntry VersionCreationLogEntry
        {
            get { throw new NotSupportedException(); }
        }

        public ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList
        {
            get { throw new NotSupportedException(); }
        }

        public ITransactionLogEntry VersionInvalidationLogEntry
        {
            get { throw new NotSupportedException(); }
        }

        public int VersionNumber
        {
            get { throw new NotSupportedException(); }
        }

        public long VersionTransactionNumber
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Subscribing to PropertyChanged throws, so data binding that hooks this event on the
        /// object fails when it attaches.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Binary reading and writing both throw, so the object can't be saved or restored through
        /// a BinaryReader or BinaryWriter.
        /// </summary>
        public void ReadBinaryDataFrom(System.IO.BinaryReader reader)
        {
            throw new NotSupportedException();
        }

        public void WriteBinaryDataTo(System.IO.BinaryWriter writer)
        {
            throw new NotSupportedException();
        }
    }
}
