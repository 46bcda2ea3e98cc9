/*
 * Seven suitability types, implicitly numbered 0 to 6, with Custom last.
 */
namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    internal enum SystemSuitabilityType
    {
        USP,
        BP,
        TGA,
        JP, 
        EP, 
        GP, 
        Custom
    }
}
