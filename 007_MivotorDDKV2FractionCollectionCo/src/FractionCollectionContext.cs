/*
 * Holds the state a fraction collection editor shares: the edit method, the chosen injection,
 * channel names, collection mode, pump description and preview layout. It also runs a simulation
 * of fraction collection against a recorded injection. An injection is found either from the
 * sequence the method was opened from (GetAppropriateInjection) or picked by the user
 * (BrowseInjection). Both set the injection URI that StartSimulation requires. StartSimulation
 * runs FractionCollectionSimulator on a BackgroundWorker with its own ItemCache. The completion
 * handler then wraps each requested channel's chromatogram with the simulated audit trail and
 * raises SimulationCompleted, while a start during a busy run cancels it and restarts once it
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Model;
using Mivotor.DDK.V2.FractionCollection.Components.Properties;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    public class FractionCollectionContext
    {
        /// <summary>
        /// Channel names whose chromatograms are collected after each simulation; the ChannelNames
        /// setter replaces the list object, so the list last assigned there is the one iterated.
        /// </summary>
        IList<string> m_ChannelNames = new List<string>();
        /// <summary>
        /// Readonly and refilled in place, so a caller holding the reference from
        /// SimulatedChromatograms sees each new result set without fetching it again.
        /// </summary>
        private readonly List<IChromatogram> m_SimulatedChromatograms = new List<IChromatogram>();
        private FractionCollectionMode m_FractionCollectionMode = FractionCollectionMode.ByTime;

        private bool m_PreviewCollapsed;
        private int? m_PreviewExpandedWidth;
        private IWizardPlotViewAdapterInterface m_PlotViewAdapter;

        private readonly FractionCollectionLogic m_Logic;
        private IEditMethod m_EditMethod;
        /// <summary>
        /// Created on the first StartSimulation and reused afterwards; set to null after a run that
        /// ended with an error, so the next start builds a fresh worker.
        /// </summary>
        private BackgroundWorker m_BackgroundWorker;
        /// <summary>
        /// Set when a start is requested while a run is busy; the completion handler checks it to
        /// rerun instead of publishing the stale results.
        /// </summary>
        private bool m_RestartBackgroundWorker;
        /// <summary>
        /// Location of the item the method was opened from, or the sequence of a browsed injection;
        /// used as the picker's starting folder.
        /// </summary>
        private Uri m_ParentUri;
        /// <summary>
        /// StartSimulation and both worker handlers load the injection from this URI, not from
        /// m_Injection, and the Injection setter does not change it.
        /// </summary>
        private Uri m_InjectionUri;
        private IInjection m_Injection;
        /// <summary>
        /// Written by the worker thread from the simulator's result, set to null on cancellation,
        /// and read by the completion handler to build the simulated audit trail.
        /// </summary>
        private AuditTrailMessageList m_AuditTrailMessageList;
        private string m_SelectedChannelName;
        private string m_ErrorMessage;
        private IPumpDescription m_PumpDescription;
        private DelayMode m_DelayMode;

        public event EventHandler<EventArgs> SimulationCompleted;

        /// <summary>
        /// Raised both when a simulation finishes and, synchronously inside StartSimulation, when
        /// no injection URI is set.
        /// </summary>
        protected void OnSimulationCompleted(EventArgs e)
        {
            if (null != this.SimulationCompleted)
            {
                this.SimulationCompleted(this, e);
            }
        }

        public event EventHandler<EventArgs> FractionCollectionModeChanged;

        protected void OnFractionCollectionModeChanged(EventArgs e)
        {
            if (null != this.FractionCollectionModeChanged)
            {
                this.FractionCollectionModeChanged(this, e);
            }
        }

        public event EventHandler<EventArgs> PumpDescriptionChanged;

        protected void OnPumpDescriptionChanged(EventArgs e)
        {
            if (null != this.PumpDescriptionChanged)
            {
                this.PumpDescriptionChanged(this, e);
            }
        }

        public bool PreviewCollapsed
        {
            get { return this.m_PreviewCollapsed; }
            set { this.m_PreviewCollapsed = value; }
        }

        public int? ExpandedPreviewWidth
        {
            get { return this.m_PreviewExpandedWidth; }
            set { this.m_PreviewExpandedWidth = value; }
        }

        public IWizardPlotViewAdapterInterface PlotViewAdapter
        {
            get { return this.m_PlotViewAdapter; }
            set { this.m_PlotViewAdapter = value; }
        }

        public FractionCollectionLogic Logic
        {
            get { return this.m_Logic; }
        }

        public IEditMethod EditMethod
        {
            get { return this.m_EditMethod; }
            set { this.m_EditMethod = value; }
        }

        public IInjection Injection
        {
            get { return this.m_Injection; }
            set { this.m_Injection = value; }
        }

        /// <summary>
        /// Gets or sets the list of chromatogram channel names used for simulation.
        /// </summary>
        public IList<string> ChannelNames
        {
            get { return this.m_ChannelNames; }
            set { this.m_ChannelNames = value; }
        }

        /// <summary>
        /// Gets the list of chromatograms that are the result of simulation using <see cref="StartSimulation"/>.
        /// </summary>
        public List<IChromatogram> SimulatedChromatograms
        {
            get { return this.m_SimulatedChromatograms; }
        }

        public string ErrorMessage
        {
            get { return this.m_ErrorMessage; }
            set { this.m_ErrorMessage = value; }
        }

        public FractionCollectionMode FractionCollectionMode
        {
            get { return this.m_FractionCollectionMode; }
            set
            {
                // The change event is raised on every assignment, even when the value is
                // unchanged.
                this.m_FractionCollectionMode = value;
                this.OnFractionCollectionModeChanged(EventArgs.Empty);
            }
        }

        public IPumpDescription PumpDescription
        {
            get { return this.m_PumpDescription; }
            set
            {
                // As with the mode, subscribers are notified on every assignment, including a
                // repeated value.
                this.m_PumpDescription = value;
                this.OnPumpDescriptionChanged(EventArgs.Empty);
            }
        }

        public DelayMode DelayMode
        {
            get { return this.m_DelayMode; }
            set { this.m_DelayMode = value; }
        }

        public string SelectedChannelName
        {
            get { return this.m_SelectedChannelName; }
            set { this.m_SelectedChannelName = value; }
        }

        public FractionCollectionContext(ISymbol fractionCollectionDevice)
        {
            // Only the logic is built here; the edit method, injection and channel names start
            // unset and must be assigned before simulating.
            this.m_Logic = new FractionCollectionLogic(fractionCollectionDevice);
        }

        /// <summary>
        /// Leaves the injection unchanged when the edit method lacks the extensions interface or
        /// has no parent location; note m_ParentUri is overwritten, even with null, before that
        /// second check.
        /// </summary>
        internal void GetAppropriateInjection()
        {
           // get the injection the edit method was originally called with (if that is possible)

            var instrumentMethodEditExtensions = this.m_EditMethod as IEditMethodExtensions;

            if (instrumentMethodEditExtensions == null)
            {
                return;
            }

            this.m_ParentUri = instrumentMethodEditExtensions.ParentLocation;
            if (this.m_ParentUri == null)
            {
                return;
            }

            // Only a parent whose item type extension is "seq" is searched; any other parent
            // leaves the injection fields as they were.
            var itemType = ItemCache.GetItemTypeFromUri(this.m_ParentUri);

            try
            {
                if (itemType.Extension == "seq")
                {
                    var sequence = ItemCache.GetItem(this.m_ParentUri) as ISequence;
                    if (sequence != null)
                    {
                        // get the first injection in the sequence that has no error and was a real injection (not a blank injection)
                        this.m_Injection =
                            sequence.Injections.FirstOrDefault(
                                inj =>
                                    InjectionStatus.Okay == inj.Status &&
                                    InjectionType.InjectBlank != inj.Type &&
                                    inj.HasRawData());
                        // When no injection qualifies, m_Injection becomes null while
                        // m_InjectionUri keeps any earlier value.
                        if (this.m_Injection != null)
                        {
                            this.m_InjectionUri = this.m_Injection.Url;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures while loading the sequence are not rethrown; the message is stored for
                // the caller to show.
                this.m_ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Shows a modal picker filtered to injections, starting at the parent location, and
        /// returns true only when the first selected item resolves to an IInjection.
        /// </summary>
        internal bool BrowseInjection(IWin32Window owner)
        {
            using (var dlg = new ObjectPickerDialog())
            {
                dlg.Title = Resources.SelectInjection;
                dlg.PickButtonText = Resources.SelectInjection;
                dlg.AddFilter(ItemTypeId.Injection);
                dlg.DefaultView = ObjectPickerView.LIST_DETAIL;
                dlg.DisableChannelSelection = true;
                dlg.InitialUrl = this.m_ParentUri;
                if (DialogResult.OK == dlg.ShowDialog(owner) && dlg.SelectedUrls.Count > 0)
                {
                    var item = ItemCache.GetItem(new Uri(dlg.SelectedUrls[0].ToString()));
                    // A selected item that is not an injection sets m_Injection to null and
                    // returns false, while m_InjectionUri keeps its previous value.
                    this.m_Injection = item as IInjection;
                    if (this.m_Injection != null)
                    {
                        // The parent is moved only when the injection lives in a sequence, so the
                        // next browse opens in that sequence.
                        var seq = this.m_Injection.Parent as ISequence;
                        if (seq != null)
                        {
                            this.m_ParentUri = seq.Url;
                        }
                        this.m_InjectionUri = this.m_Injection.Url;
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Simulates fraction collection. This runs asynchronously in the background. Before calling this method initialize <see cref="FractionCollectionContext.Injection"/>,
        /// <see cref="FractionCollectionContext.EditMethod"/> and <see cref="FractionCollectionContext.ChannelNames"/>. Subscribe to the
        /// <see cref="FractionCollectionContext.SimulationCompleted"/> to know when the simulation has completed and the <see cref="FractionCollectionContext.SimulatedChromatograms"/> are available.
        /// </summary>
        public void StartSimulation()
        {
            // Without an injection URI the results are cleared and subscribers are notified at
            // once with an error message instead of running the worker.
            if (this.m_InjectionUri == null)
            {
                this.m_SimulatedChromatograms.Clear();
                this.m_ErrorMessage = Resources.NoSimulationInjectionAvailable;
                OnSimulationCompleted(EventArgs.Empty);
                return;
            }

            // The rerun happens in OnRunWorkerCompleted, so several calls during one run collapse
            // into a single restart with the settings current at that moment.
            if (this.m_BackgroundWorker != null && this.m_BackgroundWorker.IsBusy)
            {
                this.m_RestartBackgroundWorker = true;
                this.m_BackgroundWorker.CancelAsync();
                return;
            }

            // Handlers are attached only when the worker is created, so reusing it never
            // subscribes them twice.
            if (this.m_BackgroundWorker == null)
            {
                this.m_BackgroundWorker = new BackgroundWorker();
                this.m_BackgroundWorker.WorkerSupportsCancellation = true;
                this.m_BackgroundWorker.RunWorkerCompleted += OnRunWorkerCompleted;
                this.m_BackgroundWorker.DoWork += this.BackgroundWorker_DoWork;
            }

            this.m_BackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Clearing the restart flag keeps a pending restart from being honoured; if the simulator
        /// reacts by throwing OperationCanceledException, the completion handler returns without
        /// raising SimulationCompleted.
        /// </summary>
        internal void CancelSimulation()
        {
            if (this.m_BackgroundWorker != null)
            {
                if (this.m_BackgroundWorker.IsBusy)
                {
                    this.m_RestartBackgroundWorker = false;
                    this.m_BackgroundWorker.CancelAsync();
                }
            }
        }

        /// <summary>
        /// Order matters: a pending restart wins over everything, then a plain cancellation drops
        /// the run, then an error is logged, and only then are results published.
        /// </summary>
        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || this.m_RestartBackgroundWorker)
            {
                // Restarts even when the finished run was not cancelled, discarding its results in
                // favour of a run with the newer settings.
                if (this.m_RestartBackgroundWorker && this.m_BackgroundWorker != null && this.m_InjectionUri != null)
                {
                    this.m_RestartBackgroundWorker = false;
                    this.m_BackgroundWorker.RunWorkerAsync();
                    return;
                }
                if (e.Cancelled)
                {
                    return;
                }
            }

            // The error is logged into a fresh audit trail list so the chromatograms below are
            // still wrapped, with that error in their trail.
            if (e.Error != null)
            {
                this.m_ErrorMessage = e.Error.Message;
                List<InstrumentServerInterfaces.AuditTrailMessage> list = new List<InstrumentServerInterfaces.AuditTrailMessage>();
            
                FractionCollectionSimulator.LogError(list, e.Error.Message);
                this.m_AuditTrailMessageList = new AuditTrailMessageList(list);
                this.m_BackgroundWorker = null;
            }
       
            // at this point, ItemCache.Current is restored to what it was before the logic was started on this thread
            var auditTrailMessages = new SimulatedAuditTrail(this.m_AuditTrailMessageList);
            // Reloaded through this thread's cache, because the injection fetched in DoWork
            // belonged to the cache disposed when DoWork returned.
            var injection = ItemCache.GetItem(this.m_InjectionUri) as IInjection;
            var simulatedInjection = new SimulatedInjection(injection, auditTrailMessages);

            // wrap the injection, sample and chromatograms in in-memory objects to avoid deadlocks
            this.m_SimulatedChromatograms.Clear();
            // Empty channel names yield null and are skipped; chromatograms that report an Error
            // are added as they are, others are wrapped with the simulated injection.
            foreach (string channelName in this.m_ChannelNames)
            {
                var chromatogram = TryGetChromatogram(injection, channelName);
                if (chromatogram != null)
                {
                    if (chromatogram.Error == null)
                    {
             
                        m_SimulatedChromatograms.Add(new SimulatedChromatogram(chromatogram, simulatedInjection));
                    }
                    else
                    {
                        m_SimulatedChromatograms.Add(chromatogram);
                    }                  
                }
            }

            // let the render host know we are done
            if (this.m_SimulatedChromatograms.Any(chm => chm.Error == null))
            {
                // successful retrieved fraction collector chromatogram
                this.m_ErrorMessage = String.Empty;  
         
            }
            else
            {            
                // Reached when no chromatogram is error-free, including when ChannelNames is
                // empty; with two channels, one error-free result is enough to clear the message
                // instead.
                this.m_ErrorMessage = Resources.SimulationChannelNotAvailableInInjection;
            }
            // Raised for successful and failed runs alike, but not for runs that were cancelled or
            // restarted.
            this.OnSimulationCompleted(EventArgs.Empty);
        }

        /// <summary>
        /// Runs on a worker thread with a private ItemCache made current for this thread and
        /// disposed at the end; exceptions other than OperationCanceledException reach the
        /// completion handler as e.Error.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            using (var cache = new ItemCache())
            {
                // the background thread needs its own item cache since the data center is accessed within this thread
                ItemCache.Current = cache;

                // If the URI does not resolve to an injection, null is passed on to RunSimulation.
                var injection = ItemCache.GetItem(this.m_InjectionUri) as IInjection;
                try
                {
                    // The simulator is given the worker itself, alongside the edit method, for the
                    // run.
                    FractionCollectionSimulator sim = new FractionCollectionSimulator(this.m_EditMethod,this.m_BackgroundWorker);
                  
                    this.m_AuditTrailMessageList = sim.RunSimulation(injection);
                }
                catch (OperationCanceledException)
                {
                    // Marks the run as cancelled so the completion handler can drop or restart it,
                    // and clears the audit trail so no partial result is published.
                    e.Cancel = true;
                    this.m_AuditTrailMessageList = null;
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty name, the injection's chromatogram when it has a signal
        /// of that name, and otherwise a NullChromatogram for the channel, also when the injection
        /// is null.
        /// </summary>
        internal static IChromatogram TryGetChromatogram(IInjection injection, string channelName)
        {
            if (string.IsNullOrEmpty(channelName))
            {
                return null;
            }
            ISignal signal;
            if (injection != null && injection.Signals.TryGetValue(channelName, out signal))
            {
                return signal.Chromatogram;
            }
            return new NullChromatogram(injection, new Channel(channelName));
        }
    }
}
