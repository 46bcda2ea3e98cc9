using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
  /// <summary>
  /// Checks solvent ratios and the pump head ids. Only one solvent of a pump head may have a value above 0
  /// </summary>
  internal class PumpHeadConstraintChecker : ICascadableConstraintChecker
  {
    /// <summary>
    /// One solvent paired with its current percentage. For the read-only solvent the value is
    /// computed rather than read from a setting.
    /// </summary>
    private struct SolventValue
    {
      public SolventValue(IStruct solvent, double value)
        : this()
      {
        Solvent = solvent;
        Value = value;
      }

      public IStruct Solvent { get; private set; }
      public double Value { get; private set; }
    }

    private List<INumericSymbolValue> m_Values;
    private IList<SolventDescription> m_SolventSettings;
    private IStruct m_ReadOnlySolvent;
    private Func<IStruct, int> m_HeadIdFromSymbolFunc;
    private int m_PumpHeadCount;
    private ICascadableConstraintChecker m_Next;
    private ICascadableConstraintChecker m_Previous;

    /// <summary>
    /// Only the read-only solvent has no setting of its own. Validation is hooked and a first check
    /// runs at once, so a bad mix shows before any edit.
    /// </summary>
    public PumpHeadConstraintChecker(IList<SolventDescription> solventSettings, IStruct readOnlySolvent, Func<IStruct, int> headIdFromSymbolFunc)
    {
      if (solventSettings == null)
        throw new ArgumentNullException("solventSettings");
      if (readOnlySolvent == null)
        throw new ArgumentNullException("readOnlySolvent");
      if (headIdFromSymbolFunc == null)
        throw new ArgumentNullException("headIdFromSymbolFunc");

      m_SolventSettings = solventSettings;
      m_ReadOnlySolvent = readOnlySolvent;
      m_HeadIdFromSymbolFunc = headIdFromSymbolFunc;

      // Convert to generic list
      m_Values = new List<INumericSymbolValue>(solventSettings.Select(setting => setting.SettingsNode.Value as INumericSymbolValue));

      // Get the number of pump heads which are involved
      m_PumpHeadCount = GetPumpHeadCount();

      // Observe all sub SmartX settings for value changes
      HookValueValidation();

      // Do an initial check
      Check();
    }

    private void HookValueValidation()
    {
      foreach (INumericSymbolValue value in m_Values)
        value.OnValidation += Value_OnValidation;
    }

    private void UnhookValueValidation()
    {
      foreach (INumericSymbolValue value in m_Values)
        value.OnValidation -= Value_OnValidation;
    }

    private void Value_OnValidation(object sender, ValidationEventArgs e)
    {
      Check();
    }

    /// <summary>
    /// Returns all combinations of solvent + value
    /// </summary>
    private IEnumerable<SolventValue> GetAllSolventValues()
    {
      // A missing value counts as 0. The read-only solvent gets the remainder: settings of 30 and
      // 50 leave it 20. If the settings add up to more than 100, its value is negative and it
      // never counts as used.
      double sum = 0;
      foreach (var solventSetting in m_SolventSettings)
      {
        double value = solventSetting.SettingsNode.ValueAsDouble.HasValue ? solventSetting.SettingsNode.ValueAsDouble.Value : 0;
        sum += value;
        yield return new SolventValue(solventSetting.Symbol, value);
      }

      // Return the read only solvent with the rest to 100% as value
      yield return new SolventValue(m_ReadOnlySolvent, 100 - sum);
    }

    /// <summary>
    /// Returns all solvents
    /// </summary>
    private IEnumerable<IStruct> GetAllSolvents()
    {
      foreach (var solventSetting in m_SolventSettings)
        yield return solventSetting.Symbol;
      yield return m_ReadOnlySolvent;
    }

    /// <summary>
    /// Returns the number of pump heads
    /// </summary>
    private int GetPumpHeadCount()
    {
      // Head ids are treated as 0-based, so ids 0, 1, 1 give a count of 2. The read-only solvent
      // is always in the sequence, so Max never sees an empty one.
      return GetAllSolvents().Select(solvent => m_HeadIdFromSymbolFunc(solvent)).Max() + 1;
    }

    /// <summary>
    /// Returns all solvents, if more then one solvent is set for one head (value > 0)
    /// </summary>
    private IEnumerable<SolventValue> GetFailuresOfHead(int headId)
    {
      IEnumerable<SolventValue> solventsOfHead = GetSolventsOfHead(headId);
      // Only values above 0 count as used. On a conflict every solvent of the head is returned,
      // including those at 0, so all of them get marked.
      bool isInvalid = solventsOfHead.Where(value => value.Value > 0).Count() > 1;

      // Invalid if at least one head has more then one solvent with a value > 0
      if (isInvalid)
        return solventsOfHead;

      return Enumerable.Empty<SolventValue>();
    }

    /// <summary>
    /// Returns all solvents with a defined head id
    /// </summary>
    private IEnumerable<SolventValue> GetSolventsOfHead(int headId)
    {
      // This re-enumerates the settings on every call, so the current values are always used.
      return GetAllSolventValues().Where(value => m_HeadIdFromSymbolFunc(value.Solvent) == headId);
    }

    /// <summary>
    /// Checks the pump head id and solvent settings
    /// </summary>
    public void Check()
    {
      // Old errors are cleared first so that a conflict that has been resolved stops showing.
      foreach (INumericSymbolValue value in m_Values)
        value.ConstraintError.ResetError();

      // Do not check, if there are no valid range values
      if (m_Values.Any(value => value.ValidationState.Failed))
        return;

      // The settings are only compatible when each pump head uses at most one solvent
      bool invalidObserved = false;
      for (int i = 0; i < m_PumpHeadCount; i++)
      {
        var solvents = GetFailuresOfHead(i);

        if (solvents.Any())
        {
          SolventValue[] storage = solvents.ToArray();
          // A failure set holds at least two solvents above 0, so index 1 always exists. The names
          // come from the first two solvents of the head, and one of those may be at 0.
          string errorString = string.Format(Resources.SettingsErrorInvalidSolventMix, storage[0].Solvent.Name, storage[1].Solvent.Name);
          foreach (SolventValue failure in solvents)
          {
            // Convert at first from symbol to SolventDescription
            var solventSetting = m_SolventSettings.FirstOrDefault(setting => setting.Symbol == failure.Solvent);

            if (solventSetting != null)
            {
              // Depending on whether the value has been modified by the user, set it as error or warning. If the value has not explicitly been changed by the user,
              // the constraint check must be re-evaluated each time the value of an predecessor changes. If the value has been modified, then it is an error instead.
              ConstraintErrorSeverity severity = (solventSetting.SettingsNode.ValueModifiedByUser) ? ConstraintErrorSeverity.Error : ConstraintErrorSeverity.Warning;
              solventSetting.SettingsNode.Value.ConstraintError.SetError(errorString, severity);
            }
          }

          invalidObserved = true;
        }
      }

      // The next checker runs only when this one finds no conflict, so its errors never pile on
      // top of these.
      if (!invalidObserved)
      {
        if (m_Next != null)
          m_Next.Check();
      }
    }

    #region ICascadableConstraintChecker

    public ICascadableConstraintChecker NextConstraintChecker
    {
      get { return m_Next; }
      set { m_Next = value; }
    }

    public ICascadableConstraintChecker PreviousConstraintChecker
    {
      get { return m_Previous; }
      set
      {
        // Only the first checker in a chain listens to value changes; later ones are run through
        // NextConstraintChecker. Switching between two non-null predecessors leaves the
        // subscriptions as they are.
        if (m_Previous != value)
        {
          if (m_Previous == null)
            UnhookValueValidation();
          m_Previous = value;
          if (m_Previous == null)
            HookValueValidation();
        }
      }
    }

    #endregion
  }
}
