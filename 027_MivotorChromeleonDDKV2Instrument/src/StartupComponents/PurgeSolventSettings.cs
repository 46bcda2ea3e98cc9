using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
  /// <summary>
  /// Container for solvents with additional information about UI representation
  /// </summary>
  public class PurgeSolventSettings
  {
    /// <summary>
    /// Arrangement for solvents in GUI and more important in list of generated step blocks for the purge task
    /// </summary>
    public class SolventDescription
    {
      /// <summary>
      /// PumpHeadIndex starts at 0, so any solvent whose name is not remapped by the owner belongs
      /// to head 1.
      /// </summary>
      internal SolventDescription(IStruct solventSymbol)
      {
        Symbol = solventSymbol;
        PumpHeadIndex = 0;
      }

      /// <summary>
      /// Solvent symbol
      /// </summary>
      public IStruct Symbol { get; private set; }

      /// <summary>
      /// The generated UI for solvent
      /// </summary>
      public ISmartXCategoryNode Node { get; set; }

      /// <summary>
      /// The pump head index
      /// </summary>
      public int PumpHeadIndex { get; set; }

      /// <summary>
      /// Indicates if this solvent is a read only symbol
      /// </summary>
      public bool IsReadyOnlySolvent
      {
        // A solvent without a DefaultSetProperty counts as read-only.
        get { return Symbol.DefaultSetProperty == null; }
      }

      /// <summary>
      /// Default comparision of solvent names
      /// </summary>
      /// <param name="first">first value</param>
      /// <param name="second">second value</param>
      /// <returns>-1 if first comes before second, 1 if second comes before first, 0 if it doesn't matter</returns>
      public static int Compare(SolventDescription first, SolventDescription second)
      {
        // Uses the same invariant-culture ordering as the constructor's sort.
        StringComparer comparer = StringComparer.InvariantCulture;
        return comparer.Compare(first.Symbol.Name, second.Symbol.Name);
      }
    }

    #region members

    private ISymbol DeviceSymbol { get; set; }

    private int HeadCount { get; set; }

    private IList<int> UsedPumpHeads { get; set; }

    private ISmartX SmartX { get; set; }

    #endregion

    #region methods

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="smartX">The smartx object</param>
    /// <param name="deviceSymbol">The device symbol</param>
    public PurgeSolventSettings(ISmartX smartX, ISymbol deviceSymbol)
    {
      if (smartX == null)
      {
        throw new ArgumentNullException("smartX");
      }

      if (deviceSymbol == null)
      {
        throw new ArgumentNullException("deviceSymbol");
      }

      UsedPumpHeads = new int[1]; // by default only head 1 is used (head index is zero based)

      SmartX = smartX;
      DeviceSymbol = deviceSymbol;
      this.Solvents = new List<IStruct>(DeviceHelper.GenericPump.GetSolventSymbols(DeviceSymbol, false));
      // Sorting by name makes the order of descriptions, UI nodes and purge solvents independent
      // of the order the symbol table returns.
      this.Solvents.Sort((a, b) =>
      {
        StringComparer comparer = StringComparer.InvariantCulture;
        return comparer.Compare(a.Name, b.Name);
      });

      // create the solvent nodes
      SolventDescriptions = new List<SolventDescription>();
      foreach (IStruct solvent in Solvents)
      {
        SolventDescription description = new SolventDescription(solvent);
        SolventDescriptions.Add(description);

        // The solvent name is part of the id, so each solvent of a device gets a distinct node id.
        SettingsID nodeId = new SettingsID(deviceSymbol, "PurgeSolvent" + solvent.Name);
        var solventDisplayName = MethodSolventValueHelper.GetSolventDisplayName(smartX, solvent);
        ISmartXCategoryNode category = smartX.Settings.CreateCategoryNode(nodeId, solventDisplayName);
        // The help text uses the raw symbol name, while the display name comes from the method
        // solvent helper and changes with the base method.
        category.HelpText = string.Format(Resources.StartupSettingsPurgeChannelHelpText, solvent.Name);
        category.SetSelectable(true);
        description.Node = category;
      }

      // for dual head pumps we know solvent to pump head-1 mapping is fixed
      // do the mapping based on the symbol name
      HeadCount = MethodSolventValueHelper.GetPumpHeadCount(DeviceSymbol);
      // On multi-head pumps only %A/%C and %B/%D are mapped, case-insensitively, and any other
      // name keeps head index 0.
      if (HeadCount > 1)
      {
        foreach (var sd in SolventDescriptions)
        {
          if (SolventEqualsName(sd, "%A") || SolventEqualsName(sd, "%C"))
          {
            sd.PumpHeadIndex = 0; // head 1 has index 0
          }
          else if (SolventEqualsName(sd, "%B") || SolventEqualsName(sd, "%D"))
          {
            sd.PumpHeadIndex = 1; // head 2 has index 1
          }
        }
      }

      // solvent display names depend on the base method
      smartX.PlugIn.BaseMethodChanged += OnBaseMethodChanged;
    }

    /// <summary>
    /// Handles change of the base method
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">event arguments</param>
    private void OnBaseMethodChanged(object sender, SmartXMethodChangedArgs e)
    {
      // update node names
      foreach (var sd in SolventDescriptions.Where(sd => sd.Node != null))
      {
        // Only display names are refreshed here; help texts keep the symbol name.
        sd.Node.DisplayName = MethodSolventValueHelper.GetSolventDisplayName(SmartX, sd.Symbol);
      }
    }

    /// <summary>
    /// Checks if the passed solvent symbol has the specified name
    /// </summary>
    /// <param name="desc">description using the solvent symbol</param>
    /// <param name="name">string name</param>
    /// <returns>is name of solvent symbol equals string</returns>
    private bool SolventEqualsName(SolventDescription desc, string name)
    {
      return desc.Symbol.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Standard solvents
    /// </summary>
    public List<IStruct> Solvents { get; private set; }

    /// <summary>
    /// Indicates whether two purge steps are needed
    /// </summary>
    /// <returns>true if more than one used solvent shares a pump head</returns>
    public bool NeedGenerateTwoPurgeSteps()
    {
      // On a dual-head pump with A, B and C selected, head 0 has A and C, so this returns true.
      return NeedTwoPurgeSteps(desc => IsUsedForPurgeStepGeneration(desc));
    }

    /// <summary>
    /// Returns the list of solvents to purge on pump head 1.
    /// </summary>
    /// <remarks>
    /// In dual pump heads mode this method they returns only solvent symbols used by pump head 1.
    /// To retrieve the solvents of pump head 2 use the GetSecondSolventsToPurge method.
    /// In single head mode this method returns all solvents.
    /// </remarks>
    /// <returns>The solvents intended to be purged</returns>
    public IEnumerable<IStruct> GetFirstSolventsToPurge()
    {
      // A single-head pump returns every used solvent in name order, so GetSecondSolventsToPurge
      // is empty.
      if (HeadCount == 1)
        return SolventDescriptions.Where(desc => (IsUsedForPurgeStepGeneration(desc))).Select(desc => desc.Symbol);

      // At most one used solvent per head is returned, the first in name order; with A–D all
      // selected this yields A and B.
      return GetFirstSolventsToPurge(desc => IsUsedForPurgeStepGeneration(desc), false);
    }

    /// <summary>
    /// Returns the list of solvents to purge on pump head 2
    /// </summary>
    /// <remarks>
    /// This method is only interesing for dual head pumps.
    /// </remarks>
    /// <returns>The list of solvent symbols</returns>
    public IEnumerable<IStruct> GetSecondSolventsToPurge()
    {
      if (HeadCount == 1)
        return Enumerable.Empty<IStruct>();

      // This returns the used solvents not returned as first; with A–D all selected this yields C
      // and D. Except also drops duplicates.
      return SolventDescriptions.Where(desc => (IsUsedForPurgeStepGeneration(desc)))
                                .Select(desc => desc.Symbol)
                                .Except(GetFirstSolventsToPurge());
    }

    /// <summary>
    /// Returns a list of solvent description objects
    /// </summary>
    public List<SolventDescription> SolventDescriptions { get; private set; }

    /// <summary>
    /// Adds all settings generated from the settings children list. The sequence of the settings corresponds to the purge step sequence. Symbol names of solvents should match the %A, %B and so on solvent mapping
    /// </summary>
    /// <param name="parentNode">parent object</param>
    public void AddSettingsNodesToParent(ISmartXSettingsNode parentNode)
    {
      if (parentNode == null)
      {
        throw new ArgumentNullException("parentNode");
      }

      // Nodes are added in sorted solvent order, which the purge step order follows, and
      // descriptions without a node are skipped.
      foreach (var desc in this.SolventDescriptions)
      {
        if (desc.Node != null)
        {
          parentNode.Children.Add(desc.Node);
        }
      }
    }

    /// <summary>
    /// Indicates if solvent is to be used for step dialog
    /// </summary>
    /// <param name="desc">description object</param>
    /// <returns>solvent used for step dialog</returns>
    private static bool IsUsedForPurgeStepGeneration(SolventDescription desc)
    {
      // A description without a UI node always counts as used.
      return desc.Node == null || desc.Node.CanCreateSteps;
    }

    /// <summary>
    /// Returns the first solvents to be purged
    /// </summary>
    /// <param name="usedSolventFunc">Function object that indicates whether a solvent is required to be included in the resulting list</param>
    /// <param name="fillUp">If true solvent descriptions are intendent to be returned that are exclude via the used solvent function</param>
    /// <returns>The first solvents to be purged</returns>
    private IEnumerable<IStruct> GetFirstSolventsToPurge(Func<SolventDescription, bool> usedSolventFunc, bool fillUp)
    {
      if (HeadCount == 1)
      {
        // The single-head branch ignores both usedSolventFunc and fillUp and yields every solvent.
        foreach (IStruct solvent in this.Solvents)
        {
          yield return solvent;
        }
      }
      else
      {
        for (int pumpHeadIndex = 0; pumpHeadIndex < HeadCount; ++pumpHeadIndex)
        {
          SolventDescription solventDescription = null;

          // first try a valid solvent description fulfilling the used solvent requirement
          solventDescription = SolventDescriptions
            .FirstOrDefault(desc => usedSolventFunc.Invoke(desc) && desc.PumpHeadIndex == pumpHeadIndex);

          // if fillup is on and no solvent description is found so far, use a invalid one that matches the required pump head (and label)
          if (solventDescription == null && fillUp)
          {
            // With fillUp, a solvent on this head is taken even if it is not used.
            solventDescription = SolventDescriptions
              .FirstOrDefault(desc => desc.PumpHeadIndex == pumpHeadIndex);
          }

          // A head with no matching solvent yields nothing, so the result can hold fewer entries
          // than HeadCount.
          if (solventDescription != null)
          {
            yield return solventDescription.Symbol;
          }
        }
      }
    }

    /// <summary>
    /// Indicates if there are two indications of purge step generation
    /// </summary>
    /// <param name="usedSolventFunc">The function object</param>
    /// <returns>indicator</returns>
    private bool NeedTwoPurgeSteps(Func<SolventDescription, bool> usedSolventFunc)
    {
      // A single-head pump never needs two purge steps, however many solvents it has.
      if (HeadCount == 1)
      {
        return false;
      }

      for (int pumpHeadIndex = 0; pumpHeadIndex < HeadCount; ++pumpHeadIndex)
      {
        if (SolventDescriptions
          .Count(desc => usedSolventFunc.Invoke(desc) && desc.PumpHeadIndex == pumpHeadIndex) > 1)
        {
          return true;
        }
      }

      return false;
    }

    #endregion
  }
}
