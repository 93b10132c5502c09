/*
 * Carries an address, a username, a password and a device id as plain strings, with no checks of
 * its own.
 */
using SYNOLIO.Mobile.GarvoTra;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class GuidedNavigationLogin
    {
        public string Address { get; set; }
		public string Username { get; set; }
        public string Password { get; set; }
        public string DeviceId { get; set; }
    }
}
