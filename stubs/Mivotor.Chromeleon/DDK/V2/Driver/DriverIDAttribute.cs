// Stand-in for the host kit's DriverID attribute (V2): ties a plug-in class to the driver id of its device.
using System;

namespace Mivotor.Chromeleon.DDK.V2.Driver
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DriverIDAttribute : Attribute
    {
        public DriverIDAttribute(string id)
        {
            ID = id;
        }

        public string ID { get; private set; }
    }
}
