/*
 * Shows a warning on a UV detector's final flow value and on its lamp and shutter nodes when the
 * final flow is exactly 0, the shutter node is active but not selected, and at least one lamp-off
 * node is active but not selected. The constructor looks up the three detector nodes by settings
 * ID. Any of them, or the final flow node, may be absent. Every change to a node's active or
 * selected state, and every validation of the final flow value, reruns UpdateConstraint. That
 * method either sets the warning on the failing nodes or clears it from all nodes.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
  /// <summary>
  /// Constraint for final flow
  /// If the final flow is 0 for at least 10 minutes, the system is standby,
  /// and none of the selected lights will be turned on, then show a constraint error.
  /// </summary>
  internal class PumpFinalFlowConstraint
  {

    public PumpFinalFlowConstraint(ISmartXDeviceNode uvDetectorNode, ISmartXParameterNode finalFlowNode)
    {
      // FindNode results are cast with as, so a missing node or one of another kind leaves the
      // property null and GetLampNodes skips it.
      UvLampOffNode = uvDetectorNode.FindNode(new SettingsID(uvDetectorNode.DeviceSymbol, "SwitchOffUvLamp")) as ISmartXCategoryNode;
      VisLampOffNode = uvDetectorNode.FindNode(new SettingsID(uvDetectorNode.DeviceSymbol, "SwitchOffVisLamp")) as ISmartXCategoryNode;
      ShutterOnNode = uvDetectorNode.FindNode(new SettingsID(uvDetectorNode.DeviceSymbol, "Shutter")) as ISmartXCategoryNode;
      FinalFlowNode = finalFlowNode;

      foreach (var node in GetLampNodes())
      {
        node.EnableErrorHandling();
        node.ActiveChanged += OnNodeActiveChanged;
        node.SelectedChanged += OnNodeActiveChanged;
      }

      if (FinalFlowNode != null)
      {
        FinalFlowNode.ActiveChanged += OnNodeActiveChanged;
        FinalFlowNode.SelectedChanged += OnNodeActiveChanged;
        FinalFlowNode.Value.OnValidation += OnFinalFlowNodeValidation;
      }

      // Evaluated once at construction so that the initial state shows or clears the warning
      // without waiting for the first event.
      UpdateConstraint();
    }

    public ISmartXCategoryNode UvLampOffNode { get; private set; }
    public ISmartXCategoryNode VisLampOffNode { get; private set; }
    public ISmartXCategoryNode ShutterOnNode { get; private set; }
    public ISmartXParameterNode FinalFlowNode { get; private set; }

    private void OnFinalFlowNodeValidation(object sender, ValidationEventArgs e)
    {
      UpdateConstraint();
    }

    private void OnNodeActiveChanged(object sender, System.EventArgs e)
    {
      UpdateConstraint();
    }

    private void UpdateConstraint()
    {
      var finalFlow = (FinalFlowNode != null) ? FinalFlowNode.ValueAsDouble : null;
      var failingLampNodes = GetFailingLampNodes();

      // Requires a present, active node whose value is exactly 0; a null value or any nonzero
      // flow, such as 0.001, clears the warnings instead.
      if (FinalFlowNode != null && FinalFlowNode.Active && finalFlow.HasValue && finalFlow.Value == 0 && failingLampNodes.Any())
      {
        SetConstraintError(failingLampNodes);
      }
      else
      {
        ResetConstraintError();
      }
    }

    private IEnumerable<ISmartXCategoryNode> GetLampNodes()
    {
      // ordered as they appear in the device initialization step
      if (ShutterOnNode != null)
      {
        yield return ShutterOnNode;
      }

      if (UvLampOffNode != null)
      {
        yield return UvLampOffNode;
      }

      if (VisLampOffNode != null)
      {
        yield return VisLampOffNode;
      }
    }

    private void SetConstraintError(IEnumerable<ISmartXCategoryNode> failingLampNodes)
    {
      // set the error text according to the current constraint
      // shutter on over uv on over vis on, the text is different for the notification
      var errorText = (ShutterOnNode != null)
        ? Resources.StandbyFinalFlowZeroShutter
        : Resources.StandbyFinalFlowZero;

      if (FinalFlowNode != null)
      {
        ((ISupportConstraintError)FinalFlowNode.Value).ConstraintError.SetError(errorText, ConstraintErrorSeverity.Warning);      
      }

      // Each node returned by GetFailingLampNodes receives the same warning text as the final flow
      // value.
      foreach (var node in failingLampNodes)
      {
        node.Error.SetError(errorText, ConstraintErrorSeverity.Warning);
      }
    }

    private void ResetConstraintError()
    {
      // Clears the errors of every present lamp node and of the final flow value, not only those
      // set by the last SetConstraintError.
      var constraintErrors = GetAllConstraintErrors();
      foreach (var constraintError in constraintErrors)
      {
        constraintError.ResetError();
      }
    }

    private IEnumerable<ISmartXCategoryNode> GetFailingLampNodes()
    {
      // shutter over uv over vis
      if (IsShutterOff())
      {
        if (IsUvLampOn() || IsVisLampOn())
        {
          if (IsShutterOff())
          {
            yield return ShutterOnNode;
          }

          if (IsUvLampOn())
          {
            yield return UvLampOffNode;
          }

          if (IsVisLampOn())
          {
            yield return VisLampOffNode;
          }
        }
      }
    }

    private bool IsShutterOff()
    {
      // "Off" here means the node is present, active and not selected.
      return (ShutterOnNode != null
        && ShutterOnNode.Active
        && !ShutterOnNode.Selected);
    }

    private bool IsUvLampOn()
    {
      // A lamp counts as on when its switch-off node is present, active and not selected.
      return (UvLampOffNode != null
        && UvLampOffNode.Active
        && !UvLampOffNode.Selected);

    }

    private bool IsVisLampOn()
    {
      return (VisLampOffNode != null
        && VisLampOffNode.Active
        && !VisLampOffNode.Selected);
    }

    private IEnumerable<IConstraintError> GetAllConstraintErrors()
    {
      return GetLampNodes().Select(node => node.Error).Concat(
        GetFinalFlowNodeConstraintError());
    }

    private IEnumerable<IConstraintError> GetFinalFlowNodeConstraintError()
    {
      if (FinalFlowNode != null)
      {
        yield return ((ISupportConstraintError)FinalFlowNode.Value).ConstraintError;
      }
    }
  }
}
