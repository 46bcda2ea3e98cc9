// Stand-in for Brimerel.DataImport.Utilities.EnumDisplayNameAttribute (maker's library): the text shown for an enum member.
using System;

namespace Brimerel.DataImport.Utilities
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumDisplayNameAttribute : Attribute
    {
        public EnumDisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
    }
}
