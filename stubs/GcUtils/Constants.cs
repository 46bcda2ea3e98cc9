// Stand-in for the maker's GcUtils.Constants: shared constants of the GC drivers.
namespace GcUtils
{
    public static class Constants
    {
        public const string EmptyString = "";

        /// <summary>Decimal places of a value shown with its unit.</summary>
        public static class UnitPrecision
        {
            public const int Unit_0 = 0;
            public const int Unit_1 = 1;
            public const int Unit_2 = 2;
        }
    }
}
