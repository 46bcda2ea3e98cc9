/*
 * Shows the wait cursor from construction until Dispose, for use in a using block.
 */
using System;
using System.Windows.Forms;

namespace Flux.Chromeleon.Fluspeed.Configuration
{
	public class WaitCursor : IDisposable
	{
		private readonly Cursor _originalCursor;

		public WaitCursor()
		{
			// Saved first so Dispose restores it, which lets nested waits unwind correctly.
			_originalCursor = Cursor.Current;
			
			Cursor.Current = Cursors.WaitCursor;
		}

		public void Dispose()
		{
			Cursor.Current = _originalCursor;
		}
	}
}
