// Stand-in for the host program's struct symbol (behind IStruct): a group of standard properties with default set/get properties.
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class Struct : Symbol, IStruct
    {
        private readonly List<Property> m_Properties = new List<Property>();

        public Struct(Device device, string name, string helpText)
            : base(device, name, helpText)
        {
        }

        public IProperty DefaultSetProperty { get; set; }
        public IProperty DefaultGetProperty { get; set; }

        public IList<Property> Properties
        {
            get { lock (Device.Ddk.Lock) return m_Properties.ToArray(); }
        }

        public AuditLevel AuditLevel { get; set; }

        public IIntProperty CreateProperty(string name, string helpText, ITypeInt dataType)
        {
            return Add(new IntProperty(Device, this, name, helpText, (IntType)dataType));
        }

        public IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble dataType)
        {
            return Add(new DoubleProperty(Device, this, name, helpText, (DoubleType)dataType));
        }

        public IStringProperty CreateProperty(string name, string helpText, ITypeString dataType)
        {
            return Add(new StringProperty(Device, this, name, helpText, (StringType)dataType));
        }

        public IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt dataType)
        {
            return Add(new IntProperty(Device, this, Device.StandardName(id), "", (IntType)dataType));
        }

        public IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble dataType)
        {
            return Add(new DoubleProperty(Device, this, Device.StandardName(id), "", (DoubleType)dataType));
        }

        public Property Find(string name)
        {
            foreach (Property p in Properties)
                if (p.Name == name)
                    return p;
            return null;
        }

        internal T Add<T>(T property) where T : Property
        {
            lock (Device.Ddk.Lock)
                m_Properties.Add(property);
            return property;
        }
    }
}
