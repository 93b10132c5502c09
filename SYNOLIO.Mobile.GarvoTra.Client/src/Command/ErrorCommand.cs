/*
 * Runs a relay command's action and, if it throws, broadcasts the exception as a
 * NotificationMessage through the ApplicationManager instance instead of letting it reach the
 * caller.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using GalaSoft.MvvmLight.Command;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Command
{
    public class ErrorCommand : RelayCommand
    {
        public ErrorCommand(Action action) : base(action)
        {
        }

        public override void Execute(object parameter)
        {
            try
            {
                base.Execute(parameter);
            }
            catch(Exception ex)
            {
                TryToLog(ex);
            }
        }

        /// <summary>
        /// Any failure while broadcasting is swallowed too, so Execute does not throw.
        /// </summary>
        void TryToLog(Exception ex)
        {
            try
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex));
            }
            catch { }
        }
    }
}
