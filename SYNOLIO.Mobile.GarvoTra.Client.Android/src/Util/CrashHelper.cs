/*
 * Deliberately freezes the UI thread, or throws a chain of nested exceptions that is left
 * uncaught.
 */
using System;
using Android.App;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
	public static class CrashHelper
	{
		public static void SimulateAnr(this Activity activity)
		{
			// Blocks the UI thread for 10,000 ms.
			activity.RunOnUiThread(() => System.Threading.Thread.Sleep(10000));
		}

		public static void SimulateDeepCrash()
		{
			try
			{
				try
				{
					try
					{
						string? input = null;
#pragma warning disable CS8604 // Possible null reference argument.
						var length = input.Length;
#pragma warning restore CS8604 // Possible null reference argument.
					}
					catch (NullReferenceException ex)
					{
						throw new InvalidOperationException("Exception 1", ex);
					}
				}
				catch (InvalidOperationException ex)
				{
					throw new ArgumentException("Exception 2", ex);
				}
			}
			catch (ArgumentException ex)
			{
				// The escaping ApplicationException wraps ArgumentException, then
				// InvalidOperationException, then the first NullReferenceException.
				throw new ApplicationException("Exception 3", ex);
			}
		}
	}
}
