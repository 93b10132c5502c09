/*
 * Runs a fixed sequence of device and server connectivity checks on a background thread and
 * collects SystemDiagnosticsTestEntity results in a list shared with the view. A RunDiagnostics
 * event clears the list and starts the thread. Each check broadcasts a message or makes a request,
 * then the thread polls a local flag until the callback has recorded its entry. Server checks run
 * only when mobile data or WiFi passed, and the server-side diagnostics calls need a reachable web
 * service. The final list goes to the view and is logged as one notification.
 */
namespace SYNOLIO.Mobile.Client.Controller
{
    using SYNOLIO.Broadcast;
    using SYNOLIO.Mobile.Broadcast.Notification;
    using SYNOLIO.Mobile.Client.Broadcast.Connectivity;
    using SYNOLIO.Mobile.Client.Broadcast.Location;
    using SYNOLIO.Mobile.Client.Resources;
    using SYNOLIO.Mobile.Client.View;
    using SYNOLIO.Mobile.Entity;
    using SYNOLIO.Security;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using System.Timers;

    /// <summary>
    /// System diagnostics controller
    /// </summary>
    /// <seealso cref="SYNOLIO.Mobile.Client.Controller.Controller{T}" />
    public abstract class SystemDiagnosticsController<T> : Controller<T> where T : ISystemDiagnosticsView
    {
        /// <summary>
        /// Results of the last run. The test thread appends to this same list after
        /// OnRunDiagnostics has passed it to the view, and OnDeactivated replaces it with whatever
        /// list the view returns.
        /// </summary>
        private IList<SystemDiagnosticsTestEntity> diagnostics = new List<SystemDiagnosticsTestEntity>();

        /// <summary>
        /// The mobile web service URL read from configuration at construction. It is used for the
        /// reachability check and for both MobileEntityService clients.
        /// </summary>
        private string serverAddress;
        private readonly string webServiceUtilsRoot;

        protected SystemDiagnosticsController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
            this.serverAddress = Client.ApplicationManager.Instance.GetConfiguration().ServerAddress;
            // Keeps everything up to and including the last '/' and appends Utils/, so a/b/Service
            // becomes a/b/Utils/. With no '/', LastIndexOf gives -1, the prefix is empty and the
            // result is just Utils/.
            this.webServiceUtilsRoot = serverAddress.Substring(0, serverAddress.LastIndexOf('/') + 1) + "Utils/";
        }

        /// <summary>
        /// Each RunDiagnostics raise starts a full run, passing on the app version string the view
        /// supplies.
        /// </summary>
        public override void AttachView(T viewType)
        {
            viewType.RunDiagnostics += OnRunDiagnostics;
        }

        /// <summary>
        /// Restores the stored results on the view, so they survive the view being deactivated and
        /// shown again.
        /// </summary>
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            this.View.SetDiagnostics(this.diagnostics);
        }
        /// <summary>
        /// Takes the view's list back before the base deactivation runs, so a later activation
        /// shows what the view held.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            this.diagnostics = this.View.GetDiagnostics();
            base.OnDeactivated(sender, e);
        }

        /// <summary>
        /// Clears the old results and shows the empty list first. The tests then run on a
        /// background thread so the polling waits do not block the caller, and IsBackground lets
        /// the process exit without waiting. The version string travels as the thread's object
        /// argument.
        /// </summary>
        private void OnRunDiagnostics(string appVersion)
        {
            this.diagnostics.Clear();
            this.View.SetDiagnostics(this.diagnostics);
            new Thread(RunTestsThread) { IsBackground = true }.Start(appVersion);
        }

        /// <summary>
        /// Every region follows one pattern: reset testComplete, update the progress text, then
        /// start a check whose callback fills an entity, adds it to diagnostics and sets the flag.
        /// The thread then sleeps in 100 or 500 ms steps until the flag is set, which keeps the
        /// checks strictly one after another.
        /// </summary>
        private void RunTestsThread(object obj)
        {
            bool testComplete = false;
            string appVersion = (string)obj;

            // These are created before their checks so that later conditions can read their Result
            // whether or not a callback filled them in.
            SystemDiagnosticsTestEntity mobileDataTest = new SystemDiagnosticsTestEntity();
            SystemDiagnosticsTestEntity mobileWifiTest = new SystemDiagnosticsTestEntity();
            SystemDiagnosticsTestEntity mobileLocationTest = new SystemDiagnosticsTestEntity();

            #region Mobile Data/Wifi

            this.View.UpdateProgress("Testing mobile data connection....", false);
            testComplete = false;
            // A connected data link passes and anything else fails; the message's additional text
            // becomes the result information.
            this.Broadcast(new MobileDataConnectedMessage(this, (isMobileDataConnected, additionalInfo) =>
            {
                mobileDataTest.Name = "Mobile Data";
                mobileDataTest.Description = "Checks if device has mobile data connection";
                mobileDataTest.TestType = TestTypeEnum.All;
                if (isMobileDataConnected)
                {
                    mobileDataTest.Result = TestResultEnum.Pass;
                }
                else
                {
                    mobileDataTest.Result = TestResultEnum.Fail;
                }
                mobileDataTest.ResultInformation = additionalInfo;
                diagnostics.Add(mobileDataTest);

                testComplete = true;
            }));

            while (!testComplete)
            {
                Thread.Sleep(100);
            }

            this.View.UpdateProgress("Testing WiFi connection....", false);
            testComplete = false;
            // Only enabled WiFi leads on to the connection check. Disabled WiFi marks the entity
            // Fail with an explanatory text but does not add it to diagnostics, and its Result
            // still feeds the connectivity gate below.
            this.Broadcast(new WifiEnabledMessage(this, (isWifiEnabled) =>
            {
                if (isWifiEnabled)
                {
                    this.Broadcast(new WifiConnectedMessage(this, (isWifiConnected, additionalInfo) =>
                    {
                        mobileWifiTest.Name = "WiFi";
                        mobileWifiTest.Description = "Checks if device has WiFi connection";
                        mobileWifiTest.TestType = TestTypeEnum.All;
                        if (isWifiConnected)
                        {
                            mobileWifiTest.Result = TestResultEnum.Pass;
                        }
                        else
                        {
                            mobileWifiTest.Result = TestResultEnum.Fail;
                        }
                        mobileWifiTest.ResultInformation = additionalInfo;
                        diagnostics.Add(mobileWifiTest);

                        testComplete = true;
                    }));
                }
                else
                {
                    mobileWifiTest.Result = TestResultEnum.Fail;
                    mobileWifiTest.ResultInformation = "WiFi is not enabled on the device";
                }
                // This is set right after the inner broadcast is issued, so the wait below ends
                // once this outer callback returns.
                testComplete = true;
            }));

            while (!testComplete)
            {
                Thread.Sleep(100);
            }

            #endregion

            // At least one of mobile data or WiFi must have passed. Otherwise a single Fail entry
            // explains why the server checks were skipped.
            if (mobileWifiTest.Result == TestResultEnum.Pass || mobileDataTest.Result == TestResultEnum.Pass)
            {
                // Declared out here because its Result decides whether the mobile service and ERP
                // diagnostics run later.
                SystemDiagnosticsTestEntity mobileServiceTest = new SystemDiagnosticsTestEntity();

                #region VPN Status

                this.View.UpdateProgress("Testing VPN status....", false);
                testComplete = false;
                // A missing VPN only counts as Warn, so it is recorded but stops no later check.
                this.Broadcast(new VPNConnectedMessage(this, (isVPNConnected, additionalInfo) =>
                {
                    SystemDiagnosticsTestEntity mobileVpnTest = new SystemDiagnosticsTestEntity();
                    mobileVpnTest.Name = "VPN";
                    mobileVpnTest.Description = "Checks if device has VPN connection";
                    mobileVpnTest.TestType = TestTypeEnum.All;

                    if (isVPNConnected)
                    {
                        mobileVpnTest.Result = TestResultEnum.Pass;
                    }
                    else
                    {
                        mobileVpnTest.Result = TestResultEnum.Warn;
                    }
                    mobileVpnTest.ResultInformation = additionalInfo;
                    diagnostics.Add(mobileVpnTest);

                    testComplete = true;
                }));

                while (!testComplete)
                {
                    Thread.Sleep(100);
                }

                #endregion

                #region Web Service

                this.View.UpdateProgress("Testing access to mobile web service....", false);
                testComplete = false;
                // Checks that the configured server URL is reachable, with a 15000 ms limit.
                // Failure is recorded as Error rather than Fail, and the Result gates the later
                // server diagnostics.
                WebserviceTest(serverAddress, 15000, (webserviceConnectionConfirmed) =>
                {
                    mobileServiceTest.Name = "Web Service";
                    mobileServiceTest.Description = "Checks whether device can access the mobile web service";
                    mobileServiceTest.TestType = TestTypeEnum.Webservice;

                    if (webserviceConnectionConfirmed)
                    {
                        mobileServiceTest.Result = TestResultEnum.Pass;
                    }
                    else
                    {
                        mobileServiceTest.Result = TestResultEnum.Error;
                    }
                    mobileServiceTest.ResultInformation = serverAddress;
                    diagnostics.Add(mobileServiceTest);

                    testComplete = true;
                });

                while (!testComplete)
                {
                    Thread.Sleep(500);
                }

                #endregion

                #region Speed Tracking

                // Read once here and reused by the speed tracking and ERP service checks.
                Configuration.IConfigurationCollection configuration = Client.ApplicationManager.Instance.GetConfiguration();

                // Speed tracking is tested only when it is enabled in configuration; otherwise it
                // gets no entry.
                if(configuration.DeviceLocation_SpeedTracking_Enabled)
                {
                    testComplete = false;
                    this.View.UpdateProgress("Testing location services ....", false);
                    this.Broadcast(new LocationAvailableMessage(this, (resultEnum, additionalInfo) =>
                    {
                        mobileLocationTest.Name = "Speed Tracking";
                        mobileLocationTest.Description = "Checks if Location Sercices and Acceleromerter are available on device";
                        mobileLocationTest.TestType = TestTypeEnum.All;
                        // Unlike the other checks, the result value comes straight from the
                        // message, so it can be any TestResultEnum the handler chooses.
                        mobileLocationTest.Result = resultEnum;
                        mobileLocationTest.ResultInformation = additionalInfo;
                        diagnostics.Add(mobileLocationTest);

                        testComplete = true;
                    }));

                    while (!testComplete)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }

                #endregion

                #region ERP Service

                // Needs both a non-blank ERP URL and hardware integration enabled. The same
                // reachability test and 15000 ms limit apply as for the mobile web service.
                if (!string.IsNullOrWhiteSpace(configuration.ERPServiceURL) && configuration.IsHardwareIntegrationEnabled)
                {
                    this.View.UpdateProgress("Testing access to ERP service that HardwareServices will communicate with....", false);
                    testComplete = false;
                    SystemDiagnosticsTestEntity hardwareServiceTest = new SystemDiagnosticsTestEntity();
                    WebserviceTest(configuration.ERPServiceURL, 15000, (webserviceConnectionConfirmed) =>
                    {
                        hardwareServiceTest.Name = "HardwareServices ERP Service";
                        hardwareServiceTest.Description = "Checks whether device can access the ERP service that HardwareServices will communicate with";
                        hardwareServiceTest.TestType = TestTypeEnum.All;

                        if (webserviceConnectionConfirmed)
                        {
                            hardwareServiceTest.Result = TestResultEnum.Pass;
                        }
                        else
                        {
                            hardwareServiceTest.Result = TestResultEnum.Error;
                        }
                        hardwareServiceTest.ResultInformation = configuration.ERPServiceURL;
                        diagnostics.Add(hardwareServiceTest);

                        testComplete = true;
                    });

                    while (!testComplete)
                    {
                        Thread.Sleep(500);
                    }
                }

                #endregion

                #region Web Server Diagnostics

                // Set only when the server diagnostics call returns without throwing. Both this
                // flag and a passing web service test are required for the ERP checks.
                bool mobileServiceDiagnosticsSucceeded = false;
                if (mobileServiceTest.Result == TestResultEnum.Pass)
                {
                    #region Mobile Service Diagnostics

                    this.View.UpdateProgress("Performing Mobile Service Diagnostics....", false);
                    testComplete = false;

                    using (MobileEntityService client = new MobileEntityService(serverAddress, 15000))
                    {
                        try
                        {
                            // Each returned entity is retagged as Webservice before it joins the
                            // list. A null result would throw in the foreach and end up in the
                            // catch below as an Error entry.
                            var mobileServiceDiagnostics = client.PerformMobileServiceDiagnostics(new AuthenticationToken("Diagnostics", "1234", new StringEncryptor()),
                                                                                  Client.ApplicationManager.Instance.DeviceName,
                                                                                  appVersion);

                            foreach (SystemDiagnosticsTestEntity sdte in mobileServiceDiagnostics)
                            {
                                sdte.TestType = TestTypeEnum.Webservice;
                                this.diagnostics.Add(sdte);
                            }
                            mobileServiceDiagnosticsSucceeded = true;
                        }
                        catch (Exception ex)
                        {
                            // On any failure, one Error entry stands in for the server's results
                            // and the exception is broadcast as a notification; the run then
                            // carries on.
                            SystemDiagnosticsTestEntity sdte = new SystemDiagnosticsTestEntity
                            {
                                Name = "Mobile Service Diagnostics",
                                Description = "Performs Mobile Service Diagnostics",
                                TestType = TestTypeEnum.Webservice,
                                Result = TestResultEnum.Error,
                                ResultInformation = "Failed to perform Mobile Service Diagnostics."
                            };
                            diagnostics.Add(sdte);

                            this.Broadcast(new NotificationMessage(ex, "RunTestsThread"));
                        }
                    }

                    #endregion

                }
                #endregion

                #region ERP Service Diagnostics
                // For example, if the web service passed but the diagnostics call threw, the flag
                // is false and the ERP and feature checks are skipped entirely.
                if (mobileServiceTest.Result == TestResultEnum.Pass && mobileServiceDiagnosticsSucceeded)
                {
                    #region ERP Diagnostics

                    testComplete = false;

                    // One client serves both calls. The two separate try blocks let the
                    // enabled-features check run even when the ERP diagnostics call fails.
                    using (MobileEntityService client = new MobileEntityService(serverAddress, 15000))
                    {
                        try
                        {
                            this.View.UpdateProgress("Performing ERP Diagnostic Checks....", false);
                            var erpDiagnostics = client.PerformERPDiagnostics(Client.ApplicationManager.Instance.DeviceName, appVersion, Client.ApplicationManager.Instance.DeviceFriendlyName);
                            // A null result here adds nothing and raises no error entry.
                            if (erpDiagnostics != null)
                            {
                                foreach (SystemDiagnosticsTestEntity sdte in erpDiagnostics)
                                {
                                    sdte.TestType = TestTypeEnum.ERPService;
                                    this.diagnostics.Add(sdte);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SystemDiagnosticsTestEntity sdte = new SystemDiagnosticsTestEntity
                            {
                                Name = "ERP Diagnostics",
                                Description = "Performs ERP diagnostics",
                                Result = TestResultEnum.Error,
                                TestType = TestTypeEnum.ERPService,
                                ResultInformation = "Failed to perform ERP diagnostics."
                            };
                            diagnostics.Add(sdte);

                            this.Broadcast(new NotificationMessage(ex, "RunTestsThread"));
                        }
                        try
                        {
                            #region Features Enabled Diagnostics

                            this.View.UpdateProgress("Performing Enabled Feature Checks....", false);
                            var erpFeatureDiagnostics = client.PerformFeaturesEnabledDiagnostics(Client.ApplicationManager.Instance.DeviceName);
                            if (erpFeatureDiagnostics != null)
                            {
                                foreach (SystemDiagnosticsTestEntity sdte in erpFeatureDiagnostics)
                                {
                                    // Retagged so these entries differ in TestType from the ERP
                                    // results added just before.
                                    sdte.TestType = TestTypeEnum.EnabledFeatures;
                                    this.diagnostics.Add(sdte);
                                }
                            }

                            #endregion
                        }
                        catch (Exception ex)
                        {
                            SystemDiagnosticsTestEntity sdte = new SystemDiagnosticsTestEntity
                            {
                                Name = "Enabled Features Diagnostics",
                                Description = "Performs Enabled Features diagnostics",
                                Result = TestResultEnum.Error,
                                TestType = TestTypeEnum.EnabledFeatures,
                                ResultInformation = "Failed to perform Enabled Features diagnostics"
                            };
                            diagnostics.Add(sdte);

                            this.Broadcast(new NotificationMessage(ex, "RunTestsThread"));
                        }
                    }

                    #endregion
                }
                #endregion
            }
            else
            {
                // Replaces every server-side check with one Fail entry; only the data entry and
                // any WiFi entry come before it.
                SystemDiagnosticsTestEntity sdte = new SystemDiagnosticsTestEntity
                {
                    Name = "No active internet connection",
                    Result = TestResultEnum.Fail,
                    ResultInformation = "A number of system diagnostic tests could not be run because no active internet connection was found.",
                    TestType = TestTypeEnum.All
                };
                diagnostics.Add(sdte);
            }

            // Still on the test thread: the final list is pushed to the view, progress is marked
            // finished with the true flag, and the same list is logged.
            this.View.SetDiagnostics(diagnostics);
            this.View.UpdateProgress("Tests complete, dismissing dialog", true);

            //Write the results to the log
            LogResults(diagnostics);
        }

        /// <summary>
        /// Calls back with true only for an HTTP 200 response that arrives within timeout
        /// milliseconds. A timer aborts the request when it elapses, which makes EndGetResponse
        /// throw and report false. With 15000, a 200 after 2 s stops the timer and reports true,
        /// while no answer within 15 s aborts the request and reports false.
        /// </summary>
        private void WebserviceTest(string url, int timeout, Action<bool> callback)
        {
            HttpWebRequest request;
            System.Timers.Timer connectionTimeoutTimer;

            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                // With KeepAlive off, each check opens a fresh connection instead of reusing a
                // pooled one.
                request.KeepAlive = false;

                connectionTimeoutTimer = new System.Timers.Timer(timeout);
                // The handler captures request so it can abort it; the timer starts only after
                // BeginGetResponse has been issued.
                connectionTimeoutTimer.Elapsed += (sender, e) =>
                {
                    request.Abort();
                };

                request.BeginGetResponse(e =>
                {
                    // Stopped and disposed first, so a response that arrived in time is not
                    // aborted afterwards.
                    connectionTimeoutTimer.Stop();
                    connectionTimeoutTimer.Dispose();
                    try
                    {
                        // HttpWebRequest raises WebException for error status codes, so this
                        // branch mostly sees success codes. Any code other than 200 still reports
                        // false.
                        HttpWebResponse serverResponse = (HttpWebResponse)request.EndGetResponse(e);
                        if (serverResponse.StatusCode == HttpStatusCode.OK)
                        {
                            serverResponse.Close();
                            callback(true);
                        }
                        else
                        {
                            serverResponse.Close();
                            callback(false);
                        }
                    }
                    catch (WebException ex)
                    {
                        // RequestCanceled is what the timer's Abort produces; it and every other
                        // failure report false.
                        if (ex.Status == WebExceptionStatus.RequestCanceled)
                        {
                            callback(false);
                        }
                        else
                        {
                            callback(false);
                        }
                    }
                    catch
                    {
                        callback(false);
                    }
                }, null);

                connectionTimeoutTimer.Start();
            }
            catch
            {
                // Failures while creating or starting the request, such as a malformed URL, report
                // false on the calling thread.
                callback(false);
            }
        }

        /// <summary>
        /// Logs diagnostic results via a notification message
        /// </summary>
        /// <param name="diagnostics"></param>
        private void LogResults(IList<SystemDiagnosticsTestEntity> diagnostics)
        {
            // The report is the title and a blank line, then one block per entry. Each block comes
            // from the SystemDiagnosticsResultInfo format with Name, Description, Result,
            // ResultInformation and TestType as arguments, in that order.
            string diagnosticResults = strings.SystemDiagnosticsResultsTitle + Environment.NewLine + Environment.NewLine;

            foreach (SystemDiagnosticsTestEntity sdte in diagnostics)
            {
                diagnosticResults += string.Format(strings.SystemDiagnosticsResultInfo, sdte.Name, sdte.Description, sdte.Result.ToString(), sdte.ResultInformation, sdte.TestType.ToString());
            }

            diagnosticResults += Environment.NewLine + Environment.NewLine;

            // The whole report goes out as one notification with no source name.
            this.Broadcast(new NotificationMessage(diagnosticResults, null));
        }
    }


}
