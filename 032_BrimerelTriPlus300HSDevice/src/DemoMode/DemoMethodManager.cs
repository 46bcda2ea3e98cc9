/*
 * Supplies the demo device's method settings: it owns a DemoDeviceMethodManager and a
 * DemoAlarmManager and hands out the DemoSetup it was given. DemoMasterDevice calls
 * ApplyDefaultValues on connect and Update for each method it is sent, and reads the temperature
 * settings through DeviceMethodManager.
 */
using System;
using MasterSHSControlLib;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
    internal class DemoMethodManager : MethodManager
    {
        private readonly DemoDeviceMethodManager m_DeviceMethodManager;

        private readonly DemoAlarmManager m_DemoAlarmManager;

        private readonly DemoSetup m_Setup;

        /// <summary>
        /// The setup is shared with DemoMasterDevice, which built it; only the device and alarm
        /// managers are owned here.
        /// </summary>
        public DemoMethodManager(DemoSetup setup)
        {
            m_DemoAlarmManager = new DemoAlarmManager();
            m_DeviceMethodManager = new DemoDeviceMethodManager();

            m_Setup = setup;
        }

        internal void ApplyDefaultValues()
        {
            m_DeviceMethodManager.ApplyDefaultValues();
            m_DemoAlarmManager.ApplyDefaultValues();
        }

        /// <summary>
        /// Only the device method part is taken from the incoming manager, and the alarm settings
        /// stay as they are; a null manager changes nothing.
        /// </summary>
        internal void Update(MethodManager methodManager)
        {
            if (methodManager != null)
                m_DeviceMethodManager.Update(methodManager.DeviceMethodManager);
        }

        #region MethodManager
 
        public ASMethodManager ASMethodManager
        {
            get { throw new NotImplementedException();}
        }

        public ASSetup ASSetup
        {
            get { throw new NotImplementedException(); }
        }

        public AlarmManager AlarmManager
        {
            get { return m_DemoAlarmManager; }
        }

        public MethodManager Copy()
        {
            throw new NotImplementedException();
        }

        public void CopyToMethod(out MethodManager pVal)
        {
            throw new NotImplementedException();
        }

        public void Deserialize(byte[] pVal)
        {
            throw new NotImplementedException();
        }

        public DeviceMethodManager DeviceMethodManager
        {
            get { return m_DeviceMethodManager; }
        }

        public bool IsEqual(MethodManager IMethodManager)
        {
            throw new NotImplementedException();
        }

        public byte[] Serialize()
        {
            throw new NotImplementedException();
        }

		public bool ReadOnly { get; set; }

		/// <summary>
		/// These flags can be set from outside but read only inside this class.
		/// </summary>
		public bool SupportSkipVial { private get; set; }

		public bool SupportPauseVial { private get; set; }

		public bool SupportSkipVialLeakTestFailed { private get; set; }

		public bool SupportSkipVialGCNotReady { private get; set; }

		public string SerializeToXML()
		{
			throw new NotImplementedException();
		}

		public Setup Setup
		{
			get { return m_Setup; }
		}

		#endregion

	}
}
