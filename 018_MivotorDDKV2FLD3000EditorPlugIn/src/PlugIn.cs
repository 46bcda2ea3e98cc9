/*
 * Builds the instrument method editor pages for a fluorescence detector and keeps the autozero and
 * baseline-behavior steps its pages need. Initialize registers the device model and sorts the
 * device's channel symbols into detection channels and a separate acquisition channel. It then
 * creates channel, timetable, optional FL field and general settings pages and adds them to the
 * wizard and the device view in a fixed order. Grid columns depend on the model number and on
 * whether the first detection channel has a PMT child. The pages are given this object; its
 * CreateCommands and RemoveSteps add and later remove two method steps, held in fields between
 * those calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
	[DriverID("Mivotor.FLD3000")]
	public class PlugIn : IInitEditorPlugIn
	{
        /// <summary>
        /// Column order for the FLD-3400RS model; GetPropertiesToEdit keeps this order, so it is
        /// the grid's column order, except PMT is dropped when the first detection channel lacks a
        /// PMT child.
        /// </summary>
        static readonly string[] s_PropertiesToShowForRs = { "ExWavelength", 
                                                          "EmWavelength", 
                                                          "Sensitivity", 
                                                          "PMT",
                                                          "FilterWheel" };

        /// <summary>
        /// Used for every ModelNo other than FLD-3400RS; same order as above without FilterWheel.
        /// </summary>
        static readonly string[] s_PropertiesToShowFor3100 = { "ExWavelength",
                                                               "EmWavelength",
                                                               "Sensitivity",
                                                               "PMT" };

        /// <summary>
        /// The non-detection channel found by RegisterSystemComponents; if several exist the last
        /// one wins, and it stays null if none does.
        /// </summary>
        ISymbol m_FlowCellChannelSymbol;
        const string FLD_3400RS = "FLD-3400RS";
        /// <summary>
        /// Written only as a side effect of GetPropertiesToEdit, so it is meaningful only after
        /// that method has run.
        /// </summary>
        bool m_PmtAvailable;
        BasicDetectorComponent m_DetectorComponent;
        /// <summary>
        /// Counts detection channels; while it is 0 no channel or timetable page is built.
        /// </summary>
        int m_NumberOfChannels;

        const string Autozero = "AutoZero";
        const string BaselineBehavior = "BaselineBehavior";

        /// <summary>
        /// Steps created or looked up by CreateCommands and removed by RemoveSteps; they are not
        /// cleared after removal.
        /// </summary>
        ISymbolStep m_AutoZeroStep;
        IPropertyStep m_BaselineStep;

        #region IInitEditorPlugIn
        /// <summary>
        /// Order matters: the detector component must exist before RegisterSystemComponents adds
        /// channels to it, and m_NumberOfChannels is only valid after that call.
        /// </summary>
        void IInitEditorPlugIn.Initialize( IEditorPlugIn plugIn )
        {
            IDeviceModel deviceModel = plugIn.DeviceModels.Add( plugIn.Symbol, DeviceIcon.FluorescenceDetector );
            // Create detector component --  for generic detector handling
            m_DetectorComponent = new BasicDetectorComponent( deviceModel );
            RegisterSystemComponents( plugIn );
            MainDeviceName = plugIn.Symbol.Name;

            IPage generalSettingsPage = null;
            IPage channelWizPage = null;
            ChannelPage channelPage = null;
            IPage deviceParamPage = null;

            // page will only be created if channels are available
            if ( m_NumberOfChannels > 0 )
            {
                // C# evaluates arguments left to right, so GetPropertiesToEdit() runs before
                // m_PmtAvailable is read and the page receives the freshly computed flag.
                channelPage = new ChannelPage( m_DetectorComponent.Detector, GetPropertiesToEdit(), CheckForRs(), m_PmtAvailable, this );

                channelWizPage = deviceModel.CreatePage(channelPage,
                                                        Resources.PageCaptionChannelSettings,
                                                        plugIn.Symbol
                                                        );
                var timetablePage = new TimetablePage( m_DetectorComponent.Detector, GetPropertiesToEdit(), channelPage, CheckForRs(), m_PmtAvailable );
                generalSettingsPage = deviceModel.CreatePage( timetablePage, Resources.PageCaptionTimeTableSettings, plugIn.Symbol );

                // The timetable page needs the channel page in its constructor, so the reverse
                // link can only be set once both exist.
                channelPage.SetTimetablePage( timetablePage );
            }

            var flField = CheckForFlField( plugIn );
            IPage flFieldWizPage = null;
            FlFieldPage flFieldPage = null;
            if ( flField != null )
            {
                flFieldPage = new FlFieldPage( flField, this );
                flFieldWizPage = deviceModel.CreatePage( flFieldPage, Resources.PageCaptionFlField, plugIn.Symbol );
            }


            // The general page is always built; channelPage and flFieldPage are passed as null
            // when their pages were not created.
            IPage generalPage = deviceModel.CreatePage( new GeneralSettingsPage( channelPage, flFieldPage, m_FlowCellChannelSymbol, this ), Resources.PageCaptionGeneralSettigns, plugIn.Symbol );


            // these wizardpages are shown as sheets in the editor and as tabpages in the device view page
            // The order of the pages depends on the calling order.
            IEditorDeviceView deviceView = deviceModel.EditorDeviceViews.Add( EditorViewOrder.Detector );

            if ( generalPage != null )
            {
                deviceModel.WizardPages.Add( generalPage, WizardPageOrder.Detector_General );
                deviceView.Pages.Add( generalPage );
            }
            // The timetable page is added only to the device view, never to the wizard pages, and
            // only together with the channel page.
            if ( channelWizPage != null )
            {
                deviceModel.WizardPages.Add( channelWizPage, WizardPageOrder.Detector_General );
                deviceView.Pages.Add( channelWizPage );
                if ( generalSettingsPage != null )
                {
                    deviceView.Pages.Add( generalSettingsPage );
                }
            }
            if ( flFieldWizPage != null )
            {
                deviceModel.WizardPages.Add( flFieldWizPage, WizardPageOrder.Detector_General );
                deviceView.Pages.Add( flFieldWizPage );
            }
        }

        /// <summary>
        /// Channels whose AuditLevel, read as an int, is -32 or lower are skipped and neither
        /// counted nor registered.
        /// </summary>
        void RegisterSystemComponents( IEditorPlugIn plugIn )
        {
            foreach ( ISymbol symbol in plugIn.Symbol.ChildrenOfType( SymbolType.Channel ) )
            {
                if ( (int)symbol.AuditLevel <= -32 )
                    continue;

                if ( IsDetectionChannel( symbol ) )
                {
                    m_DetectorComponent.Detector.Channels.Add( symbol );
                    m_NumberOfChannels++;
                }
                else
                {
                    // register symbol if not taken externally
                    m_FlowCellChannelSymbol = symbol;
                    plugIn.System.DataAcquisition.Channels.Add( symbol );
                }
            }
        }

        /// <summary>
        /// Returns an empty list when there are no detection channels. Otherwise it walks the
        /// model's name array and maps each name to a resource caption. For a 3100-type model with
        /// a PMT child the result is Excitation, Emission, Sensitivity, PMT.
        /// </summary>
        IList<ChannelGridColumnInfo> GetPropertiesToEdit()
        {
            List<ChannelGridColumnInfo> list = new List<ChannelGridColumnInfo>();
            if (m_DetectorComponent.Detector.Channels.Count == 0)
                return list;

            string[] Wavelengths;
            if ( CheckForRs() ) Wavelengths = s_PropertiesToShowForRs;
            else                Wavelengths = s_PropertiesToShowFor3100;

            foreach ( var s in Wavelengths )
            {
                if ( s == "EmWavelength" )
                    list.Add( new ChannelGridColumnInfo( s, Resources.ColumnName_Emission ) );
                else if ( s == "ExWavelength" )
                    list.Add( new ChannelGridColumnInfo( s, Resources.ColumnName_Excitation ) );
                else if ( s == "PMT" )
                {
                    // Reset on every call so a later call cannot keep a stale true from an earlier
                    // one.
                    m_PmtAvailable = false;
                    if ( m_DetectorComponent.Detector.Channels != null && m_DetectorComponent.Detector.Channels.Count > 0 && m_DetectorComponent.Detector.Channels[ 0 ].Symbol.Child( "PMT" ) != null )
                    {
                        list.Add( new ChannelGridColumnInfo( s, Resources.ColumnName_Pmt ) );
                        m_PmtAvailable = true;
                    }
                }
                else if ( s == "Sensitivity" )
                    list.Add( new ChannelGridColumnInfo( s, Resources.ColumnName_Sensitivity ) );
                else if ( s == "FilterWheel" )
                    list.Add( new ChannelGridColumnInfo( s, Resources.ColumnName_FilterWheel ) );
            }

            return list;
        }

        /// <summary>
        /// A channel is treated as a detection channel only if it is an IChannel that has an
        /// EmWavelength child.
        /// </summary>
        static bool IsDetectionChannel(ISymbol symbol)
        {
            var channel = symbol as IChannel;
            return channel != null && channel.Child("EmWavelength") != null;
        }

        bool CheckForRs()
        {
            // Exact, case-sensitive comparison; the cast assumes the detector symbol has a ModelNo
            // child of string type.
            if ( ((IStringProperty)m_DetectorComponent.Detector.Symbol.Child( "ModelNo" )).Value == FLD_3400RS )
                return true;

            return false;
        }

        /// <summary>
        /// Returns the first device child that has a ScanMode child, as IDevice; the search stops
        /// there even if that cast yields null.
        /// </summary>
        IDevice CheckForFlField( IEditorPlugIn plugIn )
        {
            foreach ( var symbol in plugIn.Symbol.ChildrenOfType( SymbolType.Device ) )
            {
                if ( symbol.Child( "ScanMode" ) != null )
                {
                    return symbol as IDevice;
                }
            }
            return null;
        }

        #endregion

        #region PadLink Handling

        /// <summary>
        /// Set from the plug-in symbol's name during Initialize.
        /// </summary>
        internal String MainDeviceName { get; private set; }

        /// <summary>
        /// Adds an autozero command at the start of the Initial stage and a baseline-behavior
        /// property step in the DeviceCommands stage. This happens only while a device view session
        /// is open on a modified method, and only for symbols that have no initial or timed steps
        /// yet.
        /// </summary>
        internal void CreateCommands( IPage page )
        {
            if ( page == null ) return;

            IEditMethod editMethod = page.Component.EditMethod;
            if ( editMethod == null ) return;

            if ( editMethod.IsDeviceViewSessionOpen && editMethod.Modified )
            {
                //autozero
                var command = page.Component.Symbol.Child( Autozero ) as ICommand;
                if ( command != null && !editMethod.Queries.HasTimedSteps( command ) && !editMethod.Queries.HasInitialSteps( command ) )
                {
                    m_AutoZeroStep = editMethod.CreateStep( command, page.Component );
                    if ( m_AutoZeroStep != null )
                    {
                        ITimeStep initalComponentTimedStep = editMethod.Stages.GetStage( SeparationMethodStage.Initial, true ).TimeSteps[ 0 ];
                        // Inserted at index 0 so the autozero comes before any other symbol step
                        // in the first Initial time step.
                        initalComponentTimedStep.SymbolSteps.Insert( 0, m_AutoZeroStep );
                    }
                }

                // baselienbehavior
                ISymbol baseline = page.Component.Symbol.Child( BaselineBehavior );
                if ( baseline != null && !editMethod.Queries.HasTimedSteps( baseline ) && !editMethod.Queries.HasInitialSteps( baseline ) )
                {
                    m_BaselineStep = editMethod.CreateStep( baseline, page.Component ) as IPropertyStep;
                    if ( m_BaselineStep != null )
                    {
                        (m_BaselineStep.SymbolValue as INumericSymbolValue).Value = 2;
                        ITimeStep initalComponentTimedStep = editMethod.Stages.GetStage( SeparationMethodStage.DeviceCommands, true ).TimeSteps[ 0 ];
                        initalComponentTimedStep.SymbolSteps.Add( m_BaselineStep );
                    }
                }

                // second attempt to get the commands, when the components have not been added to the method yet
                if ( m_BaselineStep == null || m_AutoZeroStep == null )
                {
                    List<ISymbolStep> symbolSteps = GetAllSymbolSteps( editMethod );

                    m_AutoZeroStep = symbolSteps.FirstOrDefault( sStep => sStep.Symbol == command );
                    m_BaselineStep = symbolSteps.FirstOrDefault( sStep => sStep.Symbol == baseline ) as IPropertyStep;
                }
            }
        }

        /// <summary>
        /// Flattens the symbol steps of all time steps into one list in enumeration order; 50 is
        /// only the initial capacity.
        /// </summary>
        static List<ISymbolStep> GetAllSymbolSteps( IEditMethod editMethod )
        {
            List<ISymbolStep> symbolSteps = new List<ISymbolStep>( 50 );
            foreach ( ITimeStep step in editMethod.Stages.GetAllTimeSteps() )
            {
                symbolSteps.AddRange( step.SymbolSteps );
            }
            return symbolSteps;
        }

        /// <summary>
        /// Removes only under the same open-session-and-modified condition as CreateCommands; the
        /// Removed check avoids removing a step twice.
        /// </summary>
        internal void RemoveSteps( IPage page )
        {
            if ( page == null ) return;

            IEditMethod editMethod = page.Component.EditMethod;
            if ( editMethod == null ) return;

            if ( editMethod.IsDeviceViewSessionOpen && editMethod.Modified )
            {
                // autozero
                if ( m_AutoZeroStep != null && !m_AutoZeroStep.Removed )
                    m_AutoZeroStep.Remove();

                // baseline
                if ( m_BaselineStep != null && !m_BaselineStep.Removed )
                    m_BaselineStep.Remove();
            }
        }

        #endregion
    }
}
