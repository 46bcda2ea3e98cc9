// Stand-in for the host kit's DriverID attribute: marks a driver (or its configuration plug-in) with the driver's ID.
using System;

namespace Mivotor.Chromeleon.DDK
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class DriverIDAttribute : Attribute
    {
        public DriverIDAttribute(string id)
        {
            ID = id;
        }

        public string ID { get; private set; }
    }
}
