/*
 * An editor page in which the "TempCtrl" checkbox enables or disables the nominal temperature text
 * box. Initialize must be called with the hosting page; it assigns the temperature-control help
 * topic and links the checkbox's controller to the controlled text box through an
 * EnableController.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Utilities;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols;


namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    internal partial class TemperatureControlPage : UserControl, IInitPage
    {
        /// <summary>
        /// Created in Initialize; it holds the link between the checkbox and its controlled
        /// controls.
        /// </summary>
        EnableController m_EnableController;

        public TemperatureControlPage()
        {
            InitializeComponent();
        }

        #region IInitPage Members

        /// <summary>
        /// Expects the page to implement IPageHelpSupport, because the cast result is used without
        /// a check.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            (page as IPageHelpSupport).TopicId = (HelpTopicId)CmHelpTopicId.TemperatureControl;

            m_EnableController =
                new EnableController(page.Component,
                    m_CheckBoxUseTemperatureControl.Controller);

            // Only the nominal temperature text box is controlled; the range label and the other
            // labels are not.
            m_EnableController.ControlledItems.AddRange(
                new Control[] { 
                    m_PropertyStepTextBoxNominalTemperature
                });

        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
