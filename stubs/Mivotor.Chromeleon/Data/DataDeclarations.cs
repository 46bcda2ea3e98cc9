// Stand-in for the host's data store types (Mivotor.Chromeleon.Data) that only appear in the signatures of the items' members: plain declarations.
using System;

namespace Mivotor.Chromeleon.Data
{
    public enum ItemOperation
    {
        Create,
        Modify,
        Delete,
    }

    [Flags]
    public enum CopyOptions
    {
        None = 0,
    }

    public enum ItemReloadOptions
    {
        None,
    }

    public enum ParentChildRelationType
    {
        Child,
    }

    public enum ManualIdentificationStatus
    {
        None,
    }

    public delegate bool PairPredicate<T>(T first, T second);

    public delegate void CopyProgressCallback(int done, int total);

    public class DataItemCommittedEventArgs : EventArgs
    {
    }

    public class DataItemCommittingEventArgs : EventArgs
    {
    }

    public class DataItemRolledBackEventArgs : EventArgs
    {
    }

    public class DisposeEventArgs : EventArgs
    {
    }

    public interface IItemAuditTrailEventTemplate
    {
    }

    public interface IItemAuditTrailEntry
    {
    }

    /// <summary>The list an item stands in (its parent's children).</summary>
    public interface IItemList
    {
        int IndexOf(IDataItem item);
    }

    public interface ITransactionLogEntry
    {
    }

    public interface IDataSource
    {
    }

    public interface IDataSourceHost
    {
    }

    public interface IRawDataStatistic
    {
    }

    public interface ILockStatus
    {
    }

    public interface ILockableItem
    {
    }

    public interface ITransactionLockStatus
    {
    }

    public interface IDataItemVersionInfo
    {
    }

    public interface ICm6HistoryEntry
    {
    }

    public interface IRedirectInfo
    {
    }

    public interface ICustomFieldValueCollection
    {
    }

    public interface IInstrumentMethod
    {
    }

    public interface IMSRawItemList
    {
    }

    public interface ISpectralFieldList
    {
    }

    public interface IBaseline
    {
    }

    public interface IBaselineList
    {
    }

    public interface IPeak
    {
    }

    public interface IPeakList
    {
    }

    public interface IManualComponentAssignmentList
    {
    }

    public interface IChromatogramEditor
    {
    }
}
