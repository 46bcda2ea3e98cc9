using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.Wat2487.EditorPlugIn
{
  /// <summary>
  /// Tracks one given row in the Channel Grid and checks constaints if any of the symbol values
  /// in this row change.
  /// </summary>
  public class ChannelGridConstraintChecker : SymbolValueConstraintChecker
  {
    private readonly ChannelGridControl m_ChannelGrid;

    private readonly int m_ChannelIndex;

    /// <summary>
    /// This list is congruent to the m_SymbolValues: the i-th element contains the
    /// property name of the symbol value in the i-th element of m_SymbolValues.
    /// </summary>
    private IList<string> m_PropertyNames;

    /// <summary>
    /// Create a <code>ChannelGridConstraintChecker</code> that tracks (and validates if any of
    /// its symbol values change) one given channel in the given
    /// <code>ChannelGridControl</code>.
    /// </summary>
    public ChannelGridConstraintChecker(
      ChannelGridControl channelGrid, int channelIndex)
    {
      m_ChannelGrid = channelGrid;
      m_ChannelIndex = channelIndex;
    }

    /// <summary>
    /// Adds symbol values that need to be tracked. Get them from the
    /// <code>ChannelGridControl</code> that was specified in the constructor by
    /// name.
    /// </summary>
    public void AddSymbolValues(IList<string> propertyList)
    {
      // The list is kept by reference. Its order fixes both the index into m_SymbolValues and the
      // order of values passed to constraints.
      m_PropertyNames = propertyList;

      // Monitoring the Channel Editor 'Activated' property 
      var editor = m_ChannelGrid.ChannelsEditors[m_ChannelIndex];
      if (editor != null)
        editor.ActivatedChanged += new 
          EventHandler<EventArgs>(ChannelEditor_ActivatedChanged);

      // The grid raises this event for every channel, so the handler filters on m_ChannelIndex
      // itself. Clear unhooks it again.
      m_ChannelGrid.PropertyValueChanged += new
          EventHandler<ChannelGridPropertyChangedArgs>(
                ChannelGrid_PropertyValueChanged);

      foreach (string propertyName in m_PropertyNames)
      {
        ISymbolValue symbolValue = m_ChannelGrid.GetSymbolValue(propertyName, m_ChannelIndex);
        if (symbolValue != null)
          symbolValue.OnValidation += new EventHandler<ValidationEventArgs>(SymbolValue_OnValidation);
        // Null entries are still added so that m_SymbolValues stays index-aligned with
        // m_PropertyNames; ChannelGrid_PropertyValueChanged looks slots up by that shared index.
        m_SymbolValues.Add(symbolValue);
      }
    }

    /// <summary>
    /// Remove all posibilities for triggering the check
    /// </summary>
    public override void Clear()
    {
      // Monitoring the Channel Editor 'Activated' property 
      var editor = m_ChannelGrid.ChannelsEditors[m_ChannelIndex];
      // A freshly created delegate unhooks the earlier one because delegates compare equal by
      // target and method.
      if (editor != null)
        editor.ActivatedChanged -= new 
          EventHandler<EventArgs>(ChannelEditor_ActivatedChanged);

      m_ChannelGrid.PropertyValueChanged -= new
          EventHandler<ChannelGridPropertyChangedArgs>(
                ChannelGrid_PropertyValueChanged);

      base.Clear();
    }

    // track the new symbol values of the channel and check them when their values change
    private void ChannelGrid_PropertyValueChanged(
      object sender, ChannelGridPropertyChangedArgs e)
    {
      // ignore other channels:
      if (e.ChannelIndex != m_ChannelIndex)
        return;

      // Ignore property names that aren't in list:
      int index = m_PropertyNames.IndexOf(e.PropertyName);
      if (index < 0)
        return;

      // The symbol values in row may have actually changed, since the grid does not
      // just modify the rows but creates whole new ones on row selection!
      ISymbolValue newSymbolValue = m_ChannelGrid.GetSymbolValue(e.PropertyName, m_ChannelIndex);
      ISymbolValue oldSymbolValue = m_SymbolValues[index];
      // The handlers are rewired only when the grid has replaced the symbol value object. The old
      // one is unhooked first, so a discarded row no longer triggers checks and the new one is
      // never subscribed twice.
      if (newSymbolValue != oldSymbolValue)
      {
        if (oldSymbolValue != null)
          oldSymbolValue.OnValidation -= new EventHandler<ValidationEventArgs>(SymbolValue_OnValidation);

        if (newSymbolValue != null)
          newSymbolValue.OnValidation += new EventHandler<ValidationEventArgs>(SymbolValue_OnValidation);

        m_SymbolValues[index] = newSymbolValue;

        Check();
      }
    }

    /// <summary>
    /// Stops tracking the symbol values of the channel when it is deactivated.
    /// </summary>
    private void ChannelEditor_ActivatedChanged(object sender, EventArgs e)
    {
      // Reactivation attaches nothing here; tracking resumes when the grid reports a property
      // change for this channel.
      if (!m_ChannelGrid.ChannelsEditors[m_ChannelIndex].Activated)
      {
        for (int i = 0; i < m_SymbolValues.Count; i++)
        {
          var symbolValue = m_SymbolValues[i];
          if (symbolValue != null)
            symbolValue.OnValidation -= new EventHandler<ValidationEventArgs>(SymbolValue_OnValidation);

          // The slot is set to null rather than removed, which keeps the alignment with
          // m_PropertyNames. A later property change for this channel fills it again.
          m_SymbolValues[i] = null;
        }
      }
    }
  }
}
