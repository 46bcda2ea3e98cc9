/*
 * Simulates the sampler in demo mode without hardware. Calls from the control layer update a
 * DemoMonitor, DemoSetup and DemoMethodManager, and timed effects are queued as
 * WorkerThreadRequest items for one background worker thread. That worker wakes about every 100
 * ms, counts down each queued request, advances the SampleInfoList and runs the requests whose
 * count has reached zero, so a request with N ticks fires roughly N passes later. Temperature
 * changes ramp on their own short-lived threads, clearing and then setting the IsReady flags that
 * NeedToWaitForTemperature reads. Connect starts the worker, and SendMethod creates the sample
 * list that the analysis calls use.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using MasterSHSControlLib;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;
using Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
	internal class DemoMasterDevice : IMasterDevice
	{
        private readonly BooleanStatusWrapper m_IsConnectedStatus;
        private readonly DemoMonitor m_Monitor;
        private readonly DemoSetup m_Setup;
        private readonly DemoMethodManager m_MethodManager;
        private readonly DemoDiagnostic m_Diagnostic;
        /// <summary>
        /// Set by PauseAnalysis and cleared by ResumeAnalysis under m_SyncObject; while it is true
        /// DoWork skips whole passes, so request counters and the sample list stop advancing.
        /// </summary>
        private bool m_PauseSampleProcessing;

        /// <summary>
        /// Guards the pause flag and reads of the analysis state.
        /// </summary>
        private readonly object m_SyncObject;
        /// <summary>
        /// Guards m_RequestList; DoWork holds it for a whole pass, so AddWorkerRequest from another
        /// thread waits for the pass to end, while a request action calling AddWorkerRequest
        /// re-enters the lock on the worker thread.
        /// </summary>
        private readonly object m_WorkerRequestSyncObject;

        /// <summary>
        /// Created by SendMethod and null until then.
        /// </summary>
        private SampleInfoList m_ListOfSampleInfos;
        private Thread m_WorkerThread;

        /// <summary>
        /// Pending timed actions; each pass of DoWork decrements all of them and removes those it
        /// runs.
        /// </summary>
        private readonly List<WorkerThreadRequest> m_RequestList;

        /// <summary>
        /// Written by UpdateAnalysisState and reset by Connect; GetAnalysisState reads it under
        /// m_SyncObject.
        /// </summary>
        private analysisStateConstants m_CurrentAnalysisState;
		private bool m_IsBusy;

        private readonly TriPlus300HSStateMachine.TriPlus300HSStateMachine m_StateMachine;
        /// <summary>
        /// The inject handler the current sample list was built with; SendMethod checks it to
        /// decide whether to rebuild the list.
        /// </summary>
        private Mivotor.Chromeleon.Symbols.IInjectHandler m_SampleInfosInjectHandler;
		/// <summary>
		/// Read by DoWork at the top of every pass; setting it ends the loop after the current pass
		/// and its sleep.
		/// </summary>
		private volatile bool m_StopWorker;
		/// <summary>
		/// Set by SendMethod until its delayed SetReadyFlag sets IsReady; the worker leaves IsReady
		/// alone meanwhile.
		/// </summary>
		private volatile bool m_ReadyFlagPending;
		/// <summary>
		/// Builds the demo parts and an unstarted background worker; nothing runs until Connect
		/// starts it. The method manager shares the DemoSetup instance built here.
		/// </summary>
		internal DemoMasterDevice(ParametersProvider<ConfigurationParameters> configuration, TriPlus300HSStateMachine.TriPlus300HSStateMachine stateMachine)
		{
			m_Diagnostic = new DemoDiagnostic();

			m_Monitor = new DemoMonitor();
			m_Setup = new DemoSetup(configuration);
			m_MethodManager = new DemoMethodManager(m_Setup);

            m_IsConnectedStatus = new BooleanStatusWrapper();
			m_StateMachine = stateMachine;

            m_SyncObject = new object();
            m_WorkerRequestSyncObject = new object();

            m_RequestList = new List<WorkerThreadRequest>();

            // A Thread can be started only once, so Connect creates a new one when this one
            // has already been used.
            m_WorkerThread = new Thread(DoWork);

            m_WorkerThread.IsBackground = true;

            m_StopWorker = false;

			m_WorkerThread.Name = "TriPlus300HSDemoWorkThread";
		}

		public void AbortAnalysis()
		{
			m_IsBusy = false;

            // Abort is signalled only while the list has samples in process; ReturnToIdleState
            // runs in every case and sets the status text to "Idle" and IsAborting back to false.
            if (m_ListOfSampleInfos != null && m_ListOfSampleInfos.SamplesStillInProcess)
			{
                ((BooleanStatusWrapper)Monitor.IsAborting).SetValue(true);

                if(m_ListOfSampleInfos != null)
					m_ListOfSampleInfos.AbortAnalysis();

				((StringStatusWrapper) Monitor.DeviceStatusStr).SetValue("Aborting");
			}

			ReturnToIdleState();
		}

		public AlarmManager AlarmManager => m_MethodManager.AlarmManager;

		public bool AutorunEnable { get; set; }

		public void BeginDeviceSequence()
		{
		
		}

		public void ClearQueueVial()
		{
			if(m_ListOfSampleInfos != null)
				m_ListOfSampleInfos.Clear();
		}

		public void Connect(CommunicationType comType)
		{
			// Any state without the Unstarted flag means Start was already called; that thread
			// cannot be restarted, so it is stopped, joined and replaced. Join waits for the
			// current pass plus its 100 ms sleep.
			if ((m_WorkerThread.ThreadState & ThreadState.Unstarted) == 0)
			{
				m_StopWorker = true;
				m_WorkerThread.Join();
				m_WorkerThread = new Thread(DoWork) { IsBackground = true, Name = "TriPlus300HSDemoWorkThread" };
			}

            m_CurrentAnalysisState = analysisStateConstants.analysisStateNone;
			m_IsBusy = false;

            ((BooleanStatusWrapper)Monitor.IsReady).SetValue(true);
            ((StringStatusWrapper)Monitor.DeviceStatusStr).SetValue("Ready");

            m_IsConnectedStatus.SetValue(true);

            // Resets the demo method and alarm settings to their defaults on each connect.
            m_MethodManager.ApplyDefaultValues();

			// Cleared just before Start, since a stop flag left over from the join above or from
			// Disconnect would make the new loop exit at once.
			m_StopWorker = false;

			m_WorkerThread.Start();
		}

		public bool DemoMode { get; set; }

		/// <summary>
		/// Only signals the worker to stop; the thread ends after its current pass and is joined by
		/// the next Connect.
		/// </summary>
		public void Disconnect()
		{
			m_StopWorker = true;

            m_IsConnectedStatus.SetValue(false);
			m_IsBusy = false;
		}

		public void EndCycleAnalysis()
		{
			// ReSharper disable once UseNullPropagation
			if(m_ListOfSampleInfos != null)
				m_ListOfSampleInfos.StopAfterCurrentSample();
		}

		public void EndDeviceSequence()
		{

		}

		public analysisStateConstants GetAnalysisState()
		{
            lock(m_SyncObject)
                return m_CurrentAnalysisState;
		}

		/// <summary>
		/// Returns the live demo instance, so changes a caller makes through it reach the settings
		/// this device uses.
		/// </summary>
		public MethodManager GetMethodManagerCopy()
		{
			return m_MethodManager;
		}

		public void ChronosSyncInternalAnalysis(short slot)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Set true by StartCustomAnalysis and false by AbortAnalysis, Connect and Disconnect.
		/// </summary>
		public bool IsBusy => m_IsBusy;

        public BooleanStatus IsConnected => m_IsConnectedStatus;

		public bool IsConnecting => false;

		public bool IsUsbAvailable => false;

		public bool LockTouchInput { get; set; }

		public MasterSHSControlLib.Monitor Monitor => m_Monitor;

		public void OvenTemperatureSet(int temperature)
		{
            DoubleReadyParameterWrapper ovenParameters = (DoubleReadyParameterWrapper)m_MethodManager.DeviceMethodManager.Cycle.Temperatures.OvenTemperature;

            // For example 37315 becomes (37315 - 27315) / 100 = 100.0.
            double gradCelsius = FromMiliKelvinToGradCelsius(temperature);

            // Measured from the monitored actual value, not the old setpoint, and taken before the
            // parameter is overwritten; with 75.0 actual and 100.0 target the ramp moves +25.
            var diffWithValue = gradCelsius - m_Monitor.ActualOvenTemperature.Value;

		    ovenParameters.Value = gradCelsius;

            ApplyNewTemperatureValueWithDelay(diffWithValue, m_Monitor.SetOvenTemperature, m_Monitor.ActualOvenTemperature);
        }

		public void PauseAnalysis()
		{
            lock (m_SyncObject)
                m_PauseSampleProcessing = true;
		}

	    /// <summary>
	    /// Read by the worker on every pass; the lock pairs with the writes in PauseAnalysis and
	    /// ResumeAnalysis.
	    /// </summary>
	    private bool DoPauseAnalysis
	    {
            get
            {
                bool retVal;
                lock(m_SyncObject)
                    retVal = m_PauseSampleProcessing;
                return retVal;
            }
	    }

		/// <summary>
		/// Adds to the list that SendMethod creates, so SendMethod has to run first.
		/// </summary>
		public void QueueVial(short vial)
		{
			m_ListOfSampleInfos.AppendSampleInfo(vial);
		}

		public void ResumeAnalysis()
		{
            lock (m_SyncObject)
                m_PauseSampleProcessing = false;
		}

		public void SendMethod(MethodManager methodManager)
		{
			// Created once and then reused by every later method; a list made before the sequence
			// handed over the inject handler is made again with it, or its vials never inject.
			if (m_ListOfSampleInfos == null || (m_SampleInfosInjectHandler == null && m_StateMachine.InjectHandler != null))
			{
				m_SampleInfosInjectHandler = m_StateMachine.InjectHandler;
				m_ListOfSampleInfos = new SampleInfoList(this, m_SampleInfosInjectHandler);
			}

            // Raised before the temperatures start ramping so that DoWork stops driving IsReady
            // from temperature readiness until SetReadyFlag clears it.
            m_ReadyFlagPending = true;
            ((BooleanStatusWrapper)Monitor.IsReady).SetValue(false);

            // Copies the incoming device method into the demo manager first, so the setters below
            // and NeedToWaitForTemperature see the new values.
            m_MethodManager.Update(methodManager);

			Temperatures temperatures = methodManager.DeviceMethodManager.Cycle.Temperatures;

		    // Convert.ToInt32 rounds each degree value to a whole number before it is converted to
		    // the unit the setters take; each setter starts a ramp thread for its zone.
		    OvenTemperatureSet(DeviceControl.TriPlus300HS.DegreToMiliKelvin(Convert.ToInt32((temperatures.OvenTemperature as IDoubleParameter).Value)));
			TransferLineTemperatureSet(DeviceControl.TriPlus300HS.DegreToMiliKelvin(Convert.ToInt32((temperatures.TransferLineTemperature as IDoubleParameter).Value)));
			ValveTemperatureSet(DeviceControl.TriPlus300HS.DegreToMiliKelvin(Convert.ToInt32((temperatures.ManifoldTemperature as IDoubleParameter).Value)));

		    // After 1500 worker passes, at least 150 s at the 100 ms sleep, SetReadyFlag checks
		    // the temperatures and keeps retrying until they are ready.
		    AddWorkerRequest(new WorkerThreadRequest(1500, SetReadyFlag, true));
		}

		public Setup Setup => m_Setup;

		public void StartCustomAnalysis(short repetitions)
		{
			(Monitor.CarouselMonitor as DemoCarouselMonitor).Reset();

			// ReSharper disable once UseNullPropagation
			if (m_ListOfSampleInfos == null || m_ListOfSampleInfos.NumberOfSamplesToProcess() <= 0)
				return;

            ((StringStatusWrapper)Monitor.DeviceStatusStr).SetValue("Running");
            m_IsBusy = true;

			// StartingAnalysis follows 100 passes later and Analyze 200 passes later, roughly 10 s
			// and 20 s after this call.
			m_ListOfSampleInfos.StartAnalysis(repetitions);

            AddWorkerRequest(new WorkerThreadRequest(100, UpdateAnalysisState, analysisStateConstants.analysisStateStartingAnalysis));
            AddWorkerRequest(new WorkerThreadRequest(200, UpdateAnalysisState, analysisStateConstants.analysisStateAnalyze));
		}

		/// <summary>
		/// Same conversion and ramp as OvenTemperatureSet, measured against the transfer line's
		/// actual value.
		/// </summary>
		public void TransferLineTemperatureSet(int temperature)
		{
			DoubleParameter transferLineTemperatureSet = m_MethodManager.DeviceMethodManager.Cycle.Temperatures.TransferLineTemperature as DoubleParameter;

            double gradCelsius = FromMiliKelvinToGradCelsius(temperature);

            var diffWithValue = gradCelsius - m_Monitor.ActualTransferLineTemperature.Value;

            transferLineTemperatureSet.Value = gradCelsius;

            ApplyNewTemperatureValueWithDelay(diffWithValue, m_Monitor.SetTransferLineTemperature, m_Monitor.ActualTransferLineTemperature);
        }

		public void ValveTemperatureSet(int temperature)
		{
			// Same as OvenTemperatureSet for the manifold zone; the parameter written is
			// ManifoldTemperature.
			DoubleParameter ovenParameters = m_MethodManager.DeviceMethodManager.Cycle.Temperatures.ManifoldTemperature as DoubleParameter;

            double gradCelsius = FromMiliKelvinToGradCelsius(temperature);

            var diffWithValue = gradCelsius - m_Monitor.ActualManifoldTemperature.Value;

            ovenParameters.Value = gradCelsius;

            ApplyNewTemperatureValueWithDelay(diffWithValue, m_Monitor.SetManifoldTemperature, m_Monitor.ActualManifoldTemperature);
        }

		public ASMonitor ASMonitor { get { throw new NotImplementedException();} }

		public ASSetup ASSetup { get { throw new NotImplementedException();} }
		
		public void AbortBakingAnalysis()
		{
			throw new NotImplementedException();
		}

		public void CarouselMoveToInsertion(short position)
		{
			throw new NotImplementedException();
		}

		public void CarouselMoveToSampling(short position)
		{
			throw new NotImplementedException();
		}

		public void CarouselShakingHigh()
		{
			throw new NotImplementedException();
		}

		public void CarouselShakingLow()
		{
			throw new NotImplementedException();
		}

		public void CarouselShakingStop()
		{
			throw new NotImplementedException();
		}

		public void ValvesLifterMask(short openEv1, short openEv2, short openEv3, short switchValveInj, short samplingLifter, short reset, short openEv4)
		{
			throw new NotImplementedException();
		}

		public CompatibilityReport getCompatibilityReport(MethodManager methodManager)
		{
			throw new NotImplementedException();
		}

		public void ResumeFromActionPause(short resumeType)
		{
			throw new NotImplementedException();
		}

		public void SamplerMoveVialToOven(short vial)
		{
			throw new NotImplementedException();
		}

		public void SamplerMoveVialToTray(short vial)
		{
			throw new NotImplementedException();
		}

		public void SamplingLifterHigh()
		{
			throw new NotImplementedException();
		}

		public void SamplingLifterLow()
		{
			throw new NotImplementedException();
		}

		public void StartAnalysis()
		{
			throw new NotImplementedException();
		}

		public void StartLeakTest()
		{
			throw new NotImplementedException();
		}

		public void StartVialAnalysis(short targetVial, short currentRepetition, short firstVial, short lastVial, short repetitions)
		{
			throw new NotImplementedException();
		}

		public void StopLeakTest()
		{
			throw new NotImplementedException();
		}

		public bool SupportPauseVial { set { throw new NotImplementedException(); } }

		public bool SupportSkipVial { set { throw new NotImplementedException(); } }

		public bool SupportSkipVialGCNotReady { set { throw new NotImplementedException(); } }

		public bool SupportSkipVialLeakTestFailed { set { throw new NotImplementedException(); } }

		/// <summary>
		/// Do not use
		/// </summary>
		public void MoveVialCommand(short operationNumber)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public void NewRow()
		{
			throw new NotImplementedException();
		}

		public string[] GetUsbAvailable()
		{
			throw new NotImplementedException();
		}

		public void InsertionLifterHigh()
		{
			throw new NotImplementedException();
		}

		public void InsertionLifterLow()
		{
			throw new NotImplementedException();
		}

		public ConnectionErrorConstants ConnectionErrorType()
		{
			throw new NotImplementedException();
		}

		public Diagnostic Diagnostic => m_Diagnostic;

		public void DisableGUIUpdate()
		{
			throw new NotImplementedException();
		}

		public void EnableGUIUpdate()
		{
			throw new NotImplementedException();
		}

		public void ExecuteReadVialBarcode(short vial)
		{
			throw new NotImplementedException();
		}

		public void FixMethodManager(MethodManager methodManager)
		{
			throw new NotImplementedException();
		}

		public MethodManager GetDefaultMethodManagerCopy()
		{
			throw new NotImplementedException();
		}

		public void SendSlotMethod(MethodManager methodManager, short vial, short slot)
		{
			throw new NotImplementedException();
		}

		public void ChronosGCReady(bool ready, bool hardwiredToDevice)
		{
			throw new NotImplementedException();
		}

		public void ChronosManage(short connected)
		{
			throw new NotImplementedException();
		}

		public void ManageCarousel(short vial, short slot, short vialType, bool extractLifter, bool startAnalysis)
		{
			throw new NotImplementedException();
		}

		public LogManager LogManager { get; set; }

		public void SetIpAddress(string ipAddress)
		{
			
		}

		public void SetLanGatewayAddress(short gw1, short gw2, short gw3, short gw4)
		{
			
		}

		public void SetLanIPAddress(short ip1, short ip2, short ip3, short ip4)
		{
			
		}

		public void SetLanNetmaskAddress(short nm1, short nm2, short nm3, short nm4)
		{
		
		}

		public void SetSerialPort(short number)
		{
			
		}

		public void SetUsbDevice(string serialNumber)
		{
			
		}

        /// <summary>
        /// Ramps the actual value toward the target on a separate thread and returns at once:
        /// IsReady of the given setpoint is cleared, the value moves in equal steps of at most 10
        /// degrees, one per second, and IsReady is set again at the end.
        /// </summary>
        private void ApplyNewTemperatureValueWithDelay(double diffFromCurrentValue, DoubleIsReadyStatus isReadyStatus, DoubleStatus propertyToChange)
        {
            var t = new Thread(delegate ()
            {
                // A status that is not of the wrapper type turns its matching step into a no-op
                // rather than an error.
                var localIsReadyStatus = isReadyStatus as DoubleIsReadyStatusWrapper;
                var localPropertyToChange = propertyToChange as DoubleStatusWrapper;

                if(localIsReadyStatus!=null)
                    localIsReadyStatus.BooleanStatusWrapper.SetValue(false);

                // For a +25 difference, Ceiling(2.5) = 3 steps of 8.333 over about 3 s; -4 gives
                // one step of -4. A zero difference gives 0 steps, so the NaN from 0/0 is never
                // applied and IsReady is set again at once.
                int iterationNeeded = (int) Math.Ceiling(Math.Abs(diffFromCurrentValue) / 10.0);
                double stepAmount = diffFromCurrentValue/(iterationNeeded);

                while (iterationNeeded>0)
                {
                    if (localPropertyToChange != null)
                        localPropertyToChange.SetValue(localPropertyToChange.Value + stepAmount);

                    iterationNeeded--;
                    Thread.Sleep(1000);
                }

                if (localIsReadyStatus != null)
                    localIsReadyStatus.BooleanStatusWrapper.SetValue(true);
            });

            t.Start();
        }

        /// <summary>
        /// Subtracts 27315 and divides by 100; for example 29815 gives 25.0.
        /// </summary>
        private static double FromMiliKelvinToGradCelsius(int value)
        {
            return (value - 27315)/100.0;
        }

		/// <summary>
		/// Runs on the worker as a request action. Values that are not defined in
		/// analysisStateConstants are ignored, and defined states other than the three handled
		/// below are stored without touching any flag. The IsReady set for None can be replaced in
		/// the same pass by DoWork's temperature-driven update.
		/// </summary>
		private void UpdateAnalysisState(object newState)
		{
			if (Enum.IsDefined(typeof(analysisStateConstants), newState))
			{
                m_CurrentAnalysisState = (analysisStateConstants)newState;

                switch (m_CurrentAnalysisState)
                {
                    case analysisStateConstants.analysisStateNone:
                        ((BooleanStatusWrapper)m_Monitor.IsStarting).SetValue(false);
                        ((BooleanStatusWrapper)m_Monitor.IsReady).SetValue(true);
                        ((BooleanStatusWrapper)m_Monitor.IsRunning).SetValue(false);
                        break;
					case analysisStateConstants.analysisStateAnalyze:
                        ((BooleanStatusWrapper)m_Monitor.IsStarting).SetValue(false);
                        ((BooleanStatusWrapper)m_Monitor.IsRunning).SetValue(true);
						break;
                    case analysisStateConstants.analysisStateStartingAnalysis:
                        ((BooleanStatusWrapper)m_Monitor.IsReady).SetValue(false);
                        ((BooleanStatusWrapper) m_Monitor.IsStarting).SetValue(true);
						break;
				}
			}
		}

		/// <summary>
		/// The barcode is "BC:" followed by the local time in the current culture's short time
		/// format.
		/// </summary>
		private void ReadBarcode(object doNotCare)
		{
			string barcode = String.Format("BC:{0}", DateTime.Now.ToShortTimeString());
            ((StringStatusWrapper) m_Monitor.CurrentBarcodeStr).SetValue(barcode);
		}

		private void ResetRemoteStartingOut(object doNotCare)
		{
            ((BooleanStatusWrapper)m_Monitor.IsRemoteStartingOut).SetValue(false);
		}

		/// <summary>
		/// Raises IsRemoteStartingOut and queues its reset 20 passes later, a pulse of about 2 s.
		/// </summary>
		private void SetRemoteStartingOut(object doNotCare)
		{
            ((BooleanStatusWrapper)m_Monitor.IsRemoteStartingOut).SetValue(true);

			AddWorkerRequest(new WorkerThreadRequest(20, ResetRemoteStartingOut, null));
		}

		/// <summary>
		/// Both requests have one tick, so they run on the first worker pass after being added; the
		/// calling thread then sleeps 100 ms before the list's injection flag is reset.
		/// </summary>
		internal void NotifyInjectionStart()
		{
			AddWorkerRequest(new WorkerThreadRequest(1, ReadBarcode, null));
			AddWorkerRequest(new WorkerThreadRequest(1, SetRemoteStartingOut, null));

		    if (m_ListOfSampleInfos != null)
		    {
		        Thread.Sleep(100);
		        m_ListOfSampleInfos.ResetInjectionStartedFlag();
		    }
		}

        private void AddWorkerRequest(WorkerThreadRequest request)
        {
            lock(m_WorkerRequestSyncObject)
                m_RequestList.Add(request);
        }

        /// <summary>
        /// The five-pass delay lets the None state, which sets IsReady and clears IsRunning, arrive
        /// after the status text has already changed to Idle.
        /// </summary>
        internal void ReturnToIdleState()
		{
            //To let time to C++ to handle it
			AddWorkerRequest(new WorkerThreadRequest(5, UpdateAnalysisState, analysisStateConstants.analysisStateNone));

            ((StringStatusWrapper)Monitor.DeviceStatusStr).SetValue("Idle");
            ((BooleanStatusWrapper)m_Monitor.IsAborting).SetValue(false);
		}

        /// <summary>
        /// Request action queued by SendMethod. Once no enabled zone is still ramping, it writes
        /// the passed value to IsReady and ends the pending period; otherwise, or when given null,
        /// it re-queues itself with true for another 250 passes.
        /// </summary>
        private void SetReadyFlag(object o)
        {
            if (o != null && !NeedToWaitForTemperature())
            {
                ((BooleanStatusWrapper)Monitor.IsReady).SetValue(Convert.ToBoolean(o));
                m_ReadyFlagPending = false;
                return;
            }

            AddWorkerRequest(new WorkerThreadRequest(250, SetReadyFlag, true));
        }

		/// <summary>
		/// Pass order: counters drop first, then the sample list ticks, then due requests run, and
		/// IsReady is refreshed last so that it reflects what those requests changed. An exception
		/// ends only the current pass, and the loop goes on after the sleep.
		/// </summary>
		private void DoWork()
		{
			while (m_StopWorker == false)
			{
				if (DoPauseAnalysis == false)
				{
					try
					{
						lock(m_WorkerRequestSyncObject)
						{
                            // Every request, due or not, loses one tick per pass; a request added
                            // with 1 tick reaches 0 here and runs in this same pass.
                            m_RequestList.ForEach(delegate(WorkerThreadRequest elem) {elem.DecreaseTickCounter();});

							if (m_ListOfSampleInfos != null)
								m_ListOfSampleInfos.Tick();

							// FindAll returns a separate list, so removing from m_RequestList
							// inside the loop is allowed, and requests added by a running action
							// wait for a later pass.
							foreach (WorkerThreadRequest request in m_RequestList.FindAll(delegate(WorkerThreadRequest elem) {return elem.NeedsExecution;}))
							{
								request.DoWork();
								m_RequestList.Remove(request);
							}

						    BooleanStatusWrapper isReadyStatus = Monitor.IsReady as BooleanStatusWrapper;
						    if (isReadyStatus != null && !m_ReadyFlagPending)
						    {
						        // Unless SendMethod's SetReadyFlag is pending, IsReady follows the
						        // temperature readiness on every pass.
						        isReadyStatus.SetValue(!NeedToWaitForTemperature());
						    }
						}
                    
					}
					catch(Exception)
					{
					}
				}

				Thread.Sleep(100);
			}
		}

	    /// <summary>
	    /// True while an enabled zone's setpoint IsReady is false. The oven needs only its enable
	    /// flag, while the manifold and transfer line also need their ReadyConditions set; with no
	    /// Temperatures object the device never waits.
	    /// </summary>
	    private bool NeedToWaitForTemperature()
	    {
            Temperatures temperatures = m_MethodManager.DeviceMethodManager.Cycle.Temperatures;

	        if (temperatures != null)
	        {
	            if (temperatures.OvenTemperatureEnable.Value &&
		            !m_Monitor.SetOvenTemperature.IsReady.Value)
	                return true;
	            if (temperatures.ManifoldTemperatureEnable.Value &&
		            temperatures.ManifoldTemperature.ReadyConditions.Value &&
		            !m_Monitor.SetManifoldTemperature.IsReady.Value)
	                return true;
	            if (temperatures.TransferLineTemperatureEnable.Value &&
		            temperatures.TransferLineTemperature.ReadyConditions.Value &&
		            !m_Monitor.SetTransferLineTemperature.IsReady.Value)
	                return true;
	        }
	        
	        return false;
	    }

        /// <summary>
        /// A countdown plus an action and its argument; DoWork decrements and runs these under the
        /// request lock, so the class itself takes no lock.
        /// </summary>
        internal class WorkerThreadRequest
        {
	        internal int Ticks { get; private set; }

            private readonly object m_Parameter;
            private readonly Action<object> m_Work;
            internal WorkerThreadRequest(int ticks, Action<object> work, object parameter)
            {
	            Ticks = ticks;
                m_Work = work;
                m_Parameter = parameter;
            }

            internal void DoWork()
            {
                if(m_Work != null)
                    m_Work(m_Parameter);
            }

            internal bool NeedsExecution
            {
                // Ticks of 0 or less count as due, so a request added with 0 or a negative count
                // also runs on the next pass.
                get { return Ticks <= 0; }
            }
            internal void DecreaseTickCounter()
            {
                Ticks--;
            }
        }
	}
}
