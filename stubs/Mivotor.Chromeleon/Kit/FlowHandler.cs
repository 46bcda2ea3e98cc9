// Stand-in for the host program's flow handler of a pump device (behind IFlowHandler): the property Flow (nominal),
// FlowValue (actual) and a struct per solvent, %A..%F, whose value is the solvent's part and whose Equate is its name.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class FlowHandler : IFlowHandler
    {
        private static readonly string[] s_Letters = { "A", "B", "C", "D", "E", "F" };

        public FlowHandler(Device device, DoubleType flowType, int numberOfComponents)
        {
            FlowNominalProperty = device.CreateProperty("Flow", "Flow rate", flowType);
            DoubleType actualType = new DoubleType(flowType.LowerLimit, flowType.UpperLimit, flowType.Precision) { Unit = flowType.Unit };
            FlowValueProperty = device.CreateProperty("FlowValue", "Actual flow rate", actualType);
            ComponentProperties = new IDoubleProperty[numberOfComponents];
            EquateProperties = new IStringProperty[numberOfComponents];
            for (int i = 0; i < numberOfComponents; i++)
            {
                Struct component = device.Add(new Struct(device, "%" + s_Letters[i], "Solvent " + s_Letters[i]));
                DoubleProperty part = component.Add(new DoubleProperty(device, component, "Value", "Part of solvent " + s_Letters[i], new DoubleType(0, 100, 1) { Unit = "%" }));
                component.DefaultGetProperty = part;
                component.DefaultSetProperty = part;
                ComponentProperties[i] = part;
                EquateProperties[i] = component.Add(new StringProperty(device, component, "Equate", "Name of solvent " + s_Letters[i], new StringType(30)));
            }
        }

        public IDoubleProperty FlowNominalProperty { get; private set; }
        public IDoubleProperty FlowValueProperty { get; private set; }
        public IDoubleProperty[] ComponentProperties { get; private set; }
        public IStringProperty[] EquateProperties { get; private set; }
    }
}
