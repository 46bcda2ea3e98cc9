// Stand-in for the host program's flow handler of a pump device (behind IFlowHandler): the properties Flow (nominal),
// Flow.Value (actual), %A..%F and their solvent names, created on the pump device.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class FlowHandler : IFlowHandler
    {
        private static readonly string[] s_Letters = { "A", "B", "C", "D", "E", "F" };

        public FlowHandler(Device device, DoubleType flowType, int numberOfComponents)
        {
            Ddk ddk = device.Ddk;
            FlowNominalProperty = device.CreateProperty("Flow", "Flow rate", flowType);
            DoubleType actualType = new DoubleType(flowType.LowerLimit, flowType.UpperLimit, flowType.Precision) { Unit = flowType.Unit };
            FlowValueProperty = device.CreateProperty("FlowValue", "Actual flow rate", actualType);
            ComponentProperties = new IDoubleProperty[numberOfComponents];
            EquateProperties = new IStringProperty[numberOfComponents];
            for (int i = 0; i < numberOfComponents; i++)
            {
                DoubleType percent = new DoubleType(0, 100, 1) { Unit = "%" };
                ComponentProperties[i] = device.CreateProperty("%" + s_Letters[i], "Part of solvent " + s_Letters[i], percent);
                EquateProperties[i] = device.CreateProperty("%" + s_Letters[i] + ".Equate", "Name of solvent " + s_Letters[i], ddk.CreateString(30));
            }
        }

        public IDoubleProperty FlowNominalProperty { get; private set; }
        public IDoubleProperty FlowValueProperty { get; private set; }
        public IDoubleProperty[] ComponentProperties { get; private set; }
        public IStringProperty[] EquateProperties { get; private set; }
    }
}
