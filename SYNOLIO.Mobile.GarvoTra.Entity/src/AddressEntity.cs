/*
 * Carries a postal address with optional coordinates, a contact and access times, plus a display
 * string assembled from some of the lines.
 */
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class AddressEntity
    {
        public string HouseNumber { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string Address4 { get; set; }

        public string Address5 { get; set; }

        public string AreaCode { get; set; }

        public string TelNo { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public string FullAddress
        {
            // Leaves out HouseNumber, Address3 and TelNo. Null parts become empty text, so with
            // only AreaCode set the result is just spaces, a comma and the area code.
            get { return $"{Address1} {Address2} {Address4}, {Address5} {AreaCode}"; }
        }

        public ContactEntity Contact { get; set; }

        public List<AccessTime> AccessTimes { get; set; }
    }
}
