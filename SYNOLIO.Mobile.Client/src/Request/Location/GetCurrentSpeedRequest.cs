/*
 * Gets the current speed through an agent, passing it an allowed location age. CompleteRequest
 * hands the result, which may be null, to a required callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using System;

namespace SYNOLIO.Mobile.Client.Request.Location
{
    public class GetCurrentSpeedRequest : Request<IGetCurrentSpeedRequestAgent>
    {
		private double? speed;
		/// <summary>
		/// Passed to the agent unchanged; this class does no range check on it.
		/// </summary>
		private readonly int validLocationAge;
		private readonly Action<double?> speedRequestCallback;

        public GetCurrentSpeedRequest(IBroadcastController broadcastController, IController owner, int validLocationAge, Action<double?> speedRequestCallback): base(broadcastController, owner)
        {
	        this.speedRequestCallback = speedRequestCallback;
			this.validLocationAge = validLocationAge;

			// Null is rejected at construction because CompleteRequest calls the callback without
			// a check.
			if (this.speedRequestCallback == null)
			{
				throw new InitialisationException("speedRequestCallback must not be null.");
			}
        }

        public override void ExecuteRequest(IGetCurrentSpeedRequestAgent agent)
        {
            try
            {
	            // The nullable parameter shadows the field; a null speed is stored as is.
	            Action<double?> callback = (speed) =>
				{
					this.speed = speed;
					OnRequestExecuted();
				};

	            agent.GetCurrentSpeed(OwningView, validLocationAge, callback);
            }
            catch(Exception e)
            {
                throw new Exception("Could not get current speed.", e);
            }
        }

        public override void CompleteRequest()
        {
			speedRequestCallback(speed);
        }
    }
}
