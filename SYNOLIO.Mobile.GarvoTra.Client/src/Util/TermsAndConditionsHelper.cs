using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
   
    public class TermsAndConditionsHelper
    {
        private readonly IBroadcaster owner;

        public TermsAndConditionsHelper(IBroadcaster owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Method will retrieve the terms and conditions with the the supplied id
        /// </summary>
        /// <param name="id">The id of the requested terms and conditions</param>
        /// <param name="termsAndConditions">The content of the terms and conditions</param>
        /// <returns>Boolean indicating whether the retrieval from the local db was successful</returns>

        public bool GetTermsAndConditions(int? id, out string termsAndConditions)
        {
            if (id.HasValue)
            {
                var getTermsAndConditionsSucceeded = false;
                string content = null;
                using (var waitForEntity = new ManualResetEvent(false))
                {
                    this.owner.Broadcast(new GetEntityByIdMessage<TermsAndConditionsEntity>(id.Value, false, (termsAndConditionsEntity) =>
                    {
                        if (termsAndConditionsEntity != null)
                        {
                            content = termsAndConditionsEntity.Content;
                            getTermsAndConditionsSucceeded = true;
                        }

                        waitForEntity.Set();
                    }));

                    waitForEntity.WaitOne();
                }

                termsAndConditions = content;
                return getTermsAndConditionsSucceeded;
            }

            termsAndConditions = null;
            // No id counts as success, with null content.
            return true;
        }
    }
}
