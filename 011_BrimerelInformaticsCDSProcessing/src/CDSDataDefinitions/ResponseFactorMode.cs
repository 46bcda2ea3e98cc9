/*
 * Six response factor modes, implicitly numbered 0 to 5 in declaration order.
 */
using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    internal enum ResponseFactorMode
    {
        Standards,
        UserFactor,
        NamedPeak,
        NamedValues,
        NextPeak,
        PreviousPeak
    }
}
