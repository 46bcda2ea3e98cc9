using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
  /// <summary>
  /// A Task which creates a value source binding step depending the given enabled flag.
  /// </summary>
  public class AssignPropertyTask : ISmartXTask
  {
    #region Fields

    /// <summary>
    /// Always returns the property given to the constructor.
    /// </summary>
    private readonly Func<IProperty> m_GetPropertyFunc;
    private readonly string m_BindingValue;
    private readonly string m_StageName;
    private readonly Func<bool> m_Enabler;
    private readonly MethodTime m_Offset = MethodTime.Zero;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="AssignPropertyTask"/> class.
    /// </summary>
    /// <param name="enabler">The function which defines whether this task must be enabled or not./></param>
    /// <param name="property">The property whose value should be derived at the specified stage.</param>
    /// <param name="bindingValue">Unambiguous name of external value.</param>
    /// <param name="stageName">Name or ID of the stage in which the assignment should take place.</param>
    public AssignPropertyTask(Func<bool> enabler, IProperty property, string bindingValue, string stageName)
    {
      if (enabler == null)
        throw new ArgumentNullException("enabler");
      if (property == null)
        throw new ArgumentNullException("property");
      // An empty or null binding value or stage name throws StringNullOrEmptyException.
      if (String.IsNullOrEmpty(bindingValue))
        throw new StringNullOrEmptyException("bindingValue");
      if (String.IsNullOrEmpty(stageName))
        throw new StringNullOrEmptyException("stageName");

      m_BindingValue = bindingValue;
      m_GetPropertyFunc = () => property;
      m_StageName = stageName;
      m_Enabler = enabler;
    }

    #region ISmartXTask Members

    /// <summary>
    /// Defines stages of task.
    /// </summary>
    /// <param name="args">Stage arguments.</param>
    public void OnDefineStages(SmartXDefineStageArgs args)
    {
      // Define only one stage for all flows (fixed start time)
      args.RegisterStage(m_StageName, m_Offset);
    }

    /// <summary>
    /// Creates steps of task.
    /// </summary>
    /// <param name="args">Step arguments.</param>
    public void OnCreateSteps(SmartXCreateStepsArgs args)
    {
      // The step gets no literal value; its value is bound by name to an external value. This
      // relies on CreateStep returning an IPropertyStep for a property.
      IPropertyStep step = args.Method.CreateStep(m_GetPropertyFunc()) as IPropertyStep;
      step.SymbolValue.BindingValue = m_BindingValue;

      // Add all items to the same stage
      args.Stage.TimeSteps[0].SymbolSteps.Add(step);
    }

    /// <summary>
    /// Gets a value indicating whether this instance can create steps.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance can create steps; otherwise, <c>false</c>.
    /// </value>
    public bool CanCreateSteps
    {
      // Evaluated on every query, so enabling can change after construction.
      get { return this.m_Enabler(); }
    }

    #endregion
  }
}
