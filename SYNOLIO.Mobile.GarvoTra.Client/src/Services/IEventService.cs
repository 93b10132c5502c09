/*
 * Creates job events and time events for route jobs, each with a callback, and names whether an
 * event came from a geofence or a button.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public interface IEventService
    {
        EventEntity CreateAndPostJobEvent(RouteJobEntity job, Action callback, EventSource eventSource = EventSource.Button);

        EventEntity CreateTimeEvent(RouteJobEntity job, EventEntity jobEvent, Action callback);
    }
    public enum EventSource
    {
        Geofence,
        Button,
        /// <summary>
        /// User aliases Button, which is also the default source for job events.
        /// </summary>
        User = Button
    }
}
