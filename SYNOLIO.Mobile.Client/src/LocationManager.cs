/*
 * Runs one shared location poller that reaches the platform location service only through
 * broadcast messages on a controller. StartLocationManager clamps the configured timings, asks
 * whether the service is running, starts it if needed, and then starts a background thread. That
 * thread repeatedly requests the current location and, when enabled, the speed. It caches the
 * location and raises LocationUpdated and SpeedUpdated until Kill sets the stop flag and stops the
 * service. GetLocationOneTime is a static one-shot lookup that does not touch the shared
 * instance's state.
 */
using System;
using System.Threading;
using SYNOLIO.Mobile.Client.Broadcast.Location;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client
{
    public class LocationManager : ILocationManager
    {
        private static LocationManager instance = null;
        private static object singletonLock = new object();
        /// <summary>
        /// Read by the GPS thread at the top of each loop, set by Kill and cleared by StartThread.
        /// </summary>
        private bool killThread;
        private bool isSpeedCalculationEnabled;
        /// <summary>
        /// Milliseconds between polls, also passed as the rate when starting the service; clamped
        /// to 500–5000 in StartLocationManager.
        /// </summary>
        private int frequency = 1000;
        /// <summary>
        /// Age limit in milliseconds passed with each speed request; clamped to 1000–60000 in
        /// StartLocationManager.
        /// </summary>
        private int validLocationAge = 3000;
        private IController owner;
        /// <summary>
        /// Written by the GPS thread's location callback and read by HasValidLocation and
        /// GetCurrentLocation; null after a poll that returned no location.
        /// </summary>
        private DeviceLocation currentLocation;

        private Thread gpsThread;

        // events
        public event LocationEventHandler LocationUpdated;
        public event SpeedEventHandler SpeedUpdated;

        private LocationManager()
        {
        }

        public static LocationManager Instance
        {
            get
            {
                // The lock makes concurrent first callers share a single instance.
                lock (singletonLock)
                {
                    if (instance == null)
                    {
                        instance = new LocationManager();
                    }

                    return instance;
                }
            }
        }

        public void StartLocationManager(IController controller, IApplicationManager applicationManager, bool isSpeedCalculationEnabled)
        {
            owner = controller;
            this.isSpeedCalculationEnabled = isSpeedCalculationEnabled;

            // Out-of-range values snap to the nearest bound, e.g. 90000 becomes 60000 and 200
            // becomes 1000.
            this.validLocationAge = applicationManager.GetConfiguration().DeviceLocation_ValidLocationAgeInMilliseconds;

            if (validLocationAge > 60000)
            {
                validLocationAge = 60000;
            }
            else if (validLocationAge < 1000)
            {
                validLocationAge = 1000;
            }

            // Clamped the same way: 8000 becomes 5000 and 100 becomes 500.
            this.frequency = applicationManager.GetConfiguration().DeviceLocation_General_UpdateFrequencyInMilliseconds;

            if (frequency > 5000)
            {
                frequency = 5000;
            }
            else if (frequency < 500)
            {
                frequency = 500;
            }

            // see what the speed stuff is set to
            owner.Broadcast(new LocationAvailableMessage(owner, delegate (TestResultEnum IsAvailable, string additionalInfo)
            {
                if (!IsAvailable.Equals(TestResultEnum.Failed))
                {
                    this.isSpeedCalculationEnabled = isSpeedCalculationEnabled;
                }
            }));

            // If the service is already running, polling starts at once. Otherwise polling starts
            // only after the service reports a successful start; on failure a notification is
            // broadcast and no thread is started.
            owner.Broadcast(new IsLocationServiceRunningMessage(owner, delegate (bool isStarted)
            {
                if (!isStarted)
                {
                    owner.Broadcast(new StartLocationServiceMessage(owner, this.frequency, delegate (bool startedSuccessfully)
                    {
                        if (startedSuccessfully)
                        {
                            StartThread();
                        }
                        else
                        {
                            this.owner.Broadcast(new NotificationMessage("Problem starting GPS service...", null));
                        }
                    }));
                }
                else
                {
                    StartThread();
                }
            }));
        }

        public void Kill()
        {
            // The GPS thread checks the flag only between polls, so it exits after its current
            // sleep, up to frequency milliseconds later.
            killThread = true;
            StopLocationService(owner);
        }

        /// <summary>
        /// If the service was not running, it is started at rate 10, queried once and stopped
        /// again. Only that path passes waitForValidLocation on. The return value is whatever a
        /// callback stored before the method returns, so it is null if no callback has run by then
        /// or the start failed.
        /// </summary>
        public static Request.Location.Location GetLocationOneTime(IController callingController, bool waitForValidLocation = false, bool includeLocationBreadcrumb = false)
        {
            Request.Location.Location returnLocation = null;

            callingController.Broadcast(new IsLocationServiceRunningMessage(callingController, delegate (bool isStarted)
            {
                if (!isStarted)
                {
                    callingController.Broadcast(new StartLocationServiceMessage(callingController, 10, delegate (bool startedSuccessfully)
                    {
                        if (startedSuccessfully)
                        {
                            callingController.Broadcast(new GetCurrentLocationMessage(callingController, waitForValidLocation, delegate (Request.Location.Location foundLocation)
                            {
                                returnLocation = foundLocation;

                                callingController.Broadcast(new StopLocationServiceMessage(callingController, null));
                            }));
                        }
                        else
                        {
                            callingController.Broadcast(new NotificationMessage("Problem starting GPS service...", null));
                        }
                    }));
                }
                else
                {
                    callingController.Broadcast(new GetCurrentLocationMessage(callingController, false, delegate (Request.Location.Location foundLocation)
                    {
                        returnLocation = foundLocation;
                    }));
                }
            }));

            return returnLocation;
        }

        public bool HasValidLocation()
        {
            // True only when a location is cached and that location reports itself valid.
            return currentLocation != null && currentLocation.IsLocationValid;
        }

        public DeviceLocation GetCurrentLocation()
        {
            return currentLocation;
        }

        private void StartThread()
        {
            // Cleared before the alive check, so calling this soon after Kill lets a still-running
            // loop continue instead of exiting.
            killThread = false;

            // A new thread is created only when none exists or the previous one has ended, so
            // repeated starts do not add a second poller while one is alive.
            if (gpsThread == null || !gpsThread.IsAlive)
            {
                // A background thread does not keep the process alive at shutdown.
                this.gpsThread = new Thread(() =>
                {
                    GPSThread();
                })
                { IsBackground = true };

                gpsThread.Start();
            }
        }

        private void GPSThread()
        {
            while (!killThread)
            {
                owner.Broadcast(new GetCurrentLocationMessage(owner, false, delegate (Request.Location.Location location)
                {
                    if (location != null)
                    {
                        // Copies the request fields into an entity snapshot; the event below still
                        // receives the raw request object, which may be null.
                        currentLocation = new DeviceLocation(location.Latitude, location.Longitude, location.Precision, location.TimeStampUTC, location.Speed);
                    }
                    else
                    {
                        currentLocation = null;
                    }

                    this.LocationUpdated?.Invoke(location);
                }));

                if (isSpeedCalculationEnabled)
                {
                    // Speed is requested only when enabled, with validLocationAge as the age
                    // limit.
                    owner.Broadcast(new GetCurrentSpeedMessage(owner, validLocationAge, delegate (double? speed)
                    {
                        this.SpeedUpdated?.Invoke(speed);
                    }));
                }

                // Each loop takes the broadcast time plus frequency.
                Thread.Sleep(frequency);
            }
        }

        private void StopLocationService(IController callingController)
        {
            callingController.Broadcast(new StopLocationServiceMessage(callingController, null));
        }
    }
}
