using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
  /// <summary>
  /// A Task which creates a property step on stage dependend off the given enabled flag.
  /// </summary>
  public class ConstantValueTask : ISmartXTask
  {
    private Func<bool> m_IsEnabledFunc;
    private INumericProperty m_Property;
    private string m_StageName;
    private double m_Value;
    private MethodTime m_Offset = MethodTime.Zero;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConstantValueTask"/> class.
    /// </summary>
    /// <param name="isEnabledFunc">The function which defines whether this task must be enabled or not./></param>
    public ConstantValueTask(Func<bool> isEnabledFunc, INumericProperty property, double value, string stageName)
    {
      if (isEnabledFunc == null)
        throw new ArgumentNullException("isEnabledFunc");
      if (property == null)
        throw new ArgumentNullException("property");
      if (String.IsNullOrEmpty(stageName))
        throw new StringNullOrEmptyException("stageName");

      var range = property.ValueType as ITypeNumeric;
      if (range != null && range.Range != null)
        TypeHelper.IsValueInRange(property.ValueType, value);

      this.m_IsEnabledFunc = isEnabledFunc;
      this.m_Property = property;
      this.m_StageName = stageName;

      // The value is clipped to the property's range before it is stored, and steps always use the
      // clipped value.
      this.m_Value = TypeHelper.ClipValueToRange(property.ValueType, value);
    }

    #region ISmartXTask Members

    /// <summary>
    /// One stage at offset zero, shared by all flows.
    /// </summary>
    public void OnDefineStages(SmartXDefineStageArgs args)
    {
      // Define only one stage for all flows (fixed start time)
      args.RegisterStage(this.m_StageName, this.m_Offset);
    }

    public void OnCreateSteps(SmartXCreateStepsArgs args)
    {
      IPropertyStep startPropertyStep = args.Method.AddPropertyStep(args.Stage, this.m_Property, this.m_Value);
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
      get { return this.m_IsEnabledFunc(); }
    }

    #endregion
  }
}
