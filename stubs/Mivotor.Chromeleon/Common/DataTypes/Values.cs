// Stand-in for the host's typed item values (Mivotor.Chromeleon.Common.DataTypes): a value of a data item, null when not set.
using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    public class StringValue : DataProperty<string>
    {
    }

    public class DateTimeOffsetValue : DataProperty<DateTimeOffset?>
    {
    }

    /// <summary>A number; the injection's status and type compare with their enums.</summary>
    public class NumericValue : DataProperty<double?>
    {
        public static bool operator ==(InjectionStatus status, NumericValue value)
        {
            return value?.Value == (double)status;
        }

        public static bool operator !=(InjectionStatus status, NumericValue value)
        {
            return !(status == value);
        }

        public static bool operator ==(InjectionType type, NumericValue value)
        {
            return value?.Value == (double)type;
        }

        public static bool operator !=(InjectionType type, NumericValue value)
        {
            return !(type == value);
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
