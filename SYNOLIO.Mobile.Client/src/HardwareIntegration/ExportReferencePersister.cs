/*
 * Loads and saves one string under a fixed file name by broadcasting load and save data messages
 * instead of touching storage itself. Loading returns whatever the load callback delivered during
 * the broadcast, and each failure is announced as a notification before it is rethrown.
 */
using System;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
	public class ExportReferencePersister
	{
		private readonly IBroadcastController broadcaster;
		private readonly string fileName;

		public ExportReferencePersister (IBroadcastController broadcaster, string fileName)
		{
			this.broadcaster = broadcaster;
			this.fileName = fileName;
		}

		public string GetExportReference ()
		{
			// Stays empty unless the load callback runs before BroadcastMessage returns, because
			// the value is read right after the broadcast.
			string exportReference = string.Empty;
			try
			{
				broadcaster.BroadcastMessage (new LoadDataMessage (fileName, (string data) => {
					exportReference = data;
				}));
			}
			catch (Exception exception)
			{
				broadcaster.BroadcastMessage (new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage (string.Format ("Error loading file {0}", this.fileName), exception));
				// A bare rethrow keeps the original stack trace after the notification has gone
				// out.
				throw;
			}
			return exportReference;
		}

		public void SaveExportReference(string exportReference)
		{
			// Null, empty or whitespace-only references are skipped silently, so they never
			// replace a saved one.
			if(!string.IsNullOrWhiteSpace(exportReference))
			{
				try
				{
					broadcaster.BroadcastMessage(new SaveDataMessage(this.fileName, exportReference));
				}
				catch (Exception exception)
				{
					broadcaster.BroadcastMessage (new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage (string.Format ("Error saving file {0}", this.fileName), exception));
					throw;
				}
				
			}
		}
	}
}
