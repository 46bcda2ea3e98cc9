// Stand-in for the host kit's detection of fluidic applications in a fluidic description: tandem operation (two
// pumps, one inject valve, a two-position valve that switches the columns) and inverse gradient (a second pump that
// joins the analytical flow behind the column).
using System.Linq;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer.Applications
{
    /// <summary>
    /// Returns an application only for exactly two flow units and a valve with an "Inject" state.
    /// The pump with a path to that valve is the analytical one. Tandem also needs the other pump
    /// to reach another two-state valve, and InverseGradient needs it to reach a detector;
    /// otherwise the result is null.
    /// </summary>
    public interface IApplicationInfo
    {
        string Name { get; }
    }

    public class TandemInfo : IApplicationInfo
    {
        public string Name { get { return "Tandem"; } }
        public Component AnalyticalPumpFlowUnit { get; internal set; }
        public Component ReconditioningPumpFlowUnit { get; internal set; }
    }

    public class InverseGradientInfo : IApplicationInfo
    {
        public string Name { get { return "InverseGradient"; } }
        public Component AnalyticalPumpFlowUnit { get; internal set; }
        public Component InverseGradientFlowUnit { get; internal set; }
    }

    public interface IApplicationDetector
    {
        IApplicationInfo DetectApplication(FluidicDescription description, string applicationName);
    }

    public static class ApplicationDetectorFactory
    {
        public static IApplicationDetector GetApplicationDetector()
        {
            return new ApplicationDetector();
        }

        private class ApplicationDetector : IApplicationDetector
        {
            public IApplicationInfo DetectApplication(FluidicDescription description, string applicationName)
            {
                Component[] pumps = description.FlowUnits.ToArray();
                if (pumps.Length != 2)
                    return null;
                FluidicsAnalyzer analyzer = new FluidicsAnalyzer(description);
                IValve inject = description.Valves.FirstOrDefault(v => v.States.Contains("Inject"));
                if (inject == null)
                    return null;
                Component analytical = pumps.FirstOrDefault(p => analyzer.HasPathBetween(p.OutPort, inject));
                Component other = pumps.FirstOrDefault(p => p != analytical);
                if (analytical == null || other == null)
                    return null;
                if (applicationName == "Tandem" && description.Valves.Any(v => v != inject && v.States.Count() == 2 && analyzer.HasPathBetween(other.OutPort, v)))
                    return new TandemInfo { AnalyticalPumpFlowUnit = analytical, ReconditioningPumpFlowUnit = other };
                if (applicationName == "InverseGradient" && description.Detectors.Any(d => analyzer.HasPathBetween(other.OutPort, d.InPort)))
                    return new InverseGradientInfo { AnalyticalPumpFlowUnit = analytical, InverseGradientFlowUnit = other };
                return null;
            }
        }
    }
}
