/*
 * Shows a wait dialog without a control box and sets the caller's event when the form loads,
 * releasing code waiting on it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Flux.Chromeleon.Fluspeed.Configuration.Properties;

namespace Flux.Chromeleon.Fluspeed.Configuration
{
	internal partial class SendReceiveWaitingForm : Form
	{
		private readonly AutoResetEvent _formLoadedEvent;

		public SendReceiveWaitingForm(AutoResetEvent formLoadedEvent)
		{
			InitializeComponent();

			_formLoadedEvent = formLoadedEvent;
		}

		private void SendReceiveWaitingForm_Load(object sender, EventArgs e)
		{
			// Load throws if the event passed in was null; AutoResetEvent releases one waiter,
			// then resets.
			_formLoadedEvent.Set();
		}
	}
}
