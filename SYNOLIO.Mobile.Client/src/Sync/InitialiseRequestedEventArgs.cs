/*
 * Event data carrying a username and password exactly as passed to the constructor, with no
 * validation; both can be read but not set from outside the class.
 */
using System;

namespace SYNOLIO.Mobile.Client.Sync
{
    public class InitialiseRequestedEventArgs : EventArgs
    {
        public string Username { get; private set; }

        public string Password { get; private set; }

        public InitialiseRequestedEventArgs(string username, string password)
        {
            Username = username;
            Password = password;
        }
    }
}
