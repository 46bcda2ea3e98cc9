using System;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataId
{
    /// <summary>
    /// Enum that defines the types of workbooks data is stored in.
    /// </summary>
    internal enum WorkbookFileType
    {
        /// <summary>
        /// Values are implicit, 0 to 12 in declaration order, so inserting a member renumbers those
        /// after it.
        /// </summary>
        AnalysisId,
        MethodId,
        PeakId,
        SystemId,
        UserId,
        InjectId,
        VirtualId,
        RawDataId,
        OriginalInjectId,
        OriginalRawDataId,
        ErrorLogId,
        ViewId,
        SnapshotId
    }
}
