/*
 * Builds the payment type pick list by broadcasting a request for all payment types, dropping
 * system ones, optionally putting a select placeholder with id 0 first, and passing the list to
 * the callback.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public class PaymentTypeHelper
    {
        /// <summary>
        /// isSystemPayment is not read; system payment types are always filtered out.
        /// </summary>
        public static void GetPaymentTypes(IBroadcaster broadcaster, bool isSystemPayment, bool insertSelectPlaceholder, System.Action<IList<PaymentTypeEntity>> callback)
        {
            var paymentTypesToReturn = new List<PaymentTypeEntity>();

            // The callback gets whatever the handler has filled in when Broadcast returns; if the
            // handler runs later, an empty list is passed on.
            broadcaster.Broadcast(new GetAllEntitiesMessage<PaymentTypeEntity>(paymentTypes => {
                if (paymentTypes != null && paymentTypes.Count > 0) {
                    paymentTypesToReturn = paymentTypes.Where(x => !x.IsSystemPayment).ToList();
                    if (insertSelectPlaceholder) {
                        var paymentTypePlaceholderEntity = new PaymentTypeEntity {
                            PaymentTypeId = 0,
                            Description = "Please select a payment type"
                        };

                        paymentTypesToReturn.Insert(0, paymentTypePlaceholderEntity);
                    }
                } else {
                    // Added regardless of insertSelectPlaceholder, but a reply made up only of
                    // system payment types still yields an empty list, or just the select
                    // placeholder.
                    var paymentTypePlaceholderEntity = new PaymentTypeEntity {
                        PaymentTypeId = 0,
                        Description = "No payment types found"
                    };

                    paymentTypesToReturn.Insert(0, paymentTypePlaceholderEntity);
                }
            }));

            callback.Invoke(paymentTypesToReturn);
        }
    }
}
