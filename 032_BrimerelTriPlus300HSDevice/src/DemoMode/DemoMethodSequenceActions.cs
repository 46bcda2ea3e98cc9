/*
 * Provides fixed default actions for sequence error cases in demo mode. Each
 * ChoiceParameterWrapper is built from its enum type and preset: barcode and remote errors are set
 * to alert, and leak test, missing vial and wrong vial size are set to ignore. The getters hand
 * out these same wrapper instances.
 */
using System;
using MasterSHSControlLib;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.DeviceControl;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
	internal class DemoMethodSequenceActions : MethodSequenceActions
	{
		private readonly ChoiceParameterWrapper m_BarCodeAction;
		private readonly ChoiceParameterWrapper m_LeakTestAction;
		private readonly ChoiceParameterWrapper m_MissingVialAction;
		private readonly ChoiceParameterWrapper m_RemoteAction;
		private readonly ChoiceParameterWrapper m_WrongVialAction;

		public DemoMethodSequenceActions()
		{
            m_BarCodeAction = new ChoiceParameterWrapper(typeof(BarcodeErrorActionFromDriver));
            m_LeakTestAction = new ChoiceParameterWrapper(typeof(LeakTestInRun));
            m_MissingVialAction = new ChoiceParameterWrapper(typeof(MissingVialInRun));
            m_RemoteAction = new ChoiceParameterWrapper(typeof(RelayStateType));
            m_WrongVialAction = new ChoiceParameterWrapper(typeof(WrongVialSizeInRun));

            // Value is set through each enum member's integer value.
            m_BarCodeAction.Value = Convert.ToInt32(BarcodeErrorActionFromDriver.alert);
			m_LeakTestAction.Value = Convert.ToInt32(LeakTestInRun.Ignore);
			m_MissingVialAction.Value = Convert.ToInt32(MissingVialInRun.Ignore);
			m_RemoteAction.Value = Convert.ToInt32(RelayStateType.Alert);
			m_WrongVialAction.Value = Convert.ToInt32(WrongVialSizeInRun.Ignore);
		}

		#region IMethodSequenceActions

		/// <summary>
		/// Each getter returns the stored wrapper, so changes made through it persist for this
		/// instance.
		/// </summary>
		public ChoiceParameter BarCodeAction
		{
			get { return m_BarCodeAction; }
		}

		public ChoiceParameter LeakTestAction
		{
			get { return m_LeakTestAction; }
		}

		public ChoiceParameter MissingVialAction
		{
			get { return m_MissingVialAction; }
		}

		public ChoiceParameter RemoteAction
		{
			get { return m_RemoteAction; }
		}

		public ChoiceParameter WrongVialAction
		{
			get { return m_WrongVialAction; }
		}

		#endregion
	}
}
