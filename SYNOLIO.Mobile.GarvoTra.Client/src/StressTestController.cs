/*
 * Runs a concurrency stress test against the entity broadcast layer whenever the attached view
 * raises its RunStressTest event. On the first trigger, Init reads all collection schedules,
 * creates a new schedule whose id is 1000 above the highest existing one, and starts the test only
 * after that save succeeds. Later triggers reuse that id. RunStressTest starts 500 threads that
 * stagger reads and writes of jobs and vehicles and report each outcome to the view as a success
 * flag plus text. Ids of the jobs it creates go into a list shared under a static lock, which
 * CleanUp uses to delete those jobs once the view has been told the run finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

#nullable enable
#pragma warning disable CS0108
namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class StressTestController(SYNOLIO.Broadcast.IBroadcastController broadcastController, SYNOLIO.Mobile.Client.IToaster toaster, SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster) : SYNOLIO.Mobile.Client.Controller.Controller<SYNOLIO.Mobile.GarvoTra.Client.View.IStressTestView>(broadcastController, toaster)
    {
        /// <summary>
        /// Zero means no test schedule exists yet. Init sets it once, and every worker thread reads
        /// it when building its job query.
        /// </summary>
        private int newScheduleId = 0;
        /// <summary>
        /// Sets both the number of loop iterations and the size of the thread array.
        /// </summary>
        private readonly int MaxThreadCount = 500;
        /// <summary>
        /// Used only by CleanUp, which awaits each message, while the rest of the class uses
        /// callback-based Broadcast.
        /// </summary>
        protected readonly SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster = asyncBroadcaster;
        /// <summary>
        /// Filled from worker threads while a run is in progress and emptied at the end of CleanUp.
        /// </summary>
        private List<int> IdsList = new();

        public override void AttachView(SYNOLIO.Mobile.GarvoTra.Client.View.IStressTestView viewType)
        {         
            base.AttachView(viewType);
            // Each time the view raises the event, a new run starts.
            viewType.RunStressTest += Init;
        }

        private void Init()
        {
            if (newScheduleId == 0)
            {
                this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Entity.GetAllEntitiesMessage<SYNOLIO.Mobile.GarvoTra.Entity.CollectionScheduleEntity>(schedules =>
                {
                    // With no schedules, nothing is broadcast and newScheduleId stays 0, so this
                    // trigger runs no test.
                    if (schedules != null && schedules.Count() > 0)
                    {
                        // After the ascending sort, the last element has the highest ScheduleId.
                        SYNOLIO.Mobile.GarvoTra.Entity.CollectionScheduleEntity? lastSchedule = schedules.OrderBy(x => x.ScheduleId).LastOrDefault();

                        // For example, a highest ScheduleId of 42 gives 1042, and later triggers
                        // go straight to RunStressTest with that value.
                        newScheduleId = lastSchedule!.ScheduleId + 1000;

                        var newSchedule = new SYNOLIO.Mobile.GarvoTra.Entity.CollectionScheduleEntity()
                        {
                            ScheduleId = newScheduleId
                        };

                        // The test starts only from the save's success callback, so it never
                        // queries a schedule that has not been stored yet.
                        this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Entity.SaveEntityMessage<SYNOLIO.Mobile.GarvoTra.Entity.CollectionScheduleEntity>(newSchedule, () =>
                        {
                            RunStressTest();
                        }));
                    }
                }));
            }
            else
            {
                RunStressTest();
            }

        }
        private void RunStressTest()
        {
            var threads = new Thread[MaxThreadCount];
            // Empties the view's result collection so each run reports only its own outcomes.
            View.GetResults().Clear();
            // Each loop body starts its own thread and then joins it, so a pool worker blocks
            // until that thread's body returns. The loop ends only after every index has gone
            // through this.
            Parallel.For(0, MaxThreadCount, (i, state) =>
            {
                threads[i] = new Thread(() =>
                {
                    try
                    {
                        // Next(0, 3) yields 0, 1 or 2, so the delay is 0, 1000 or 2000 ms. This
                        // spreads the requests over time.
                        Thread.Sleep(new Random().Next(0, 3) * 1000);
                        // The template schedule carries only the id, and it selects which jobs
                        // count as children.
                        this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Entity.GetEntitiesByParentTemplateMessage<SYNOLIO.Mobile.GarvoTra.Entity.CollectionJobEntity>(new SYNOLIO.Mobile.GarvoTra.Entity.CollectionScheduleEntity() { ScheduleId = newScheduleId }, jobs =>
                        {
                            var _ = jobs.Where(x => x.AllowQuantityBasedBreakdown);
                            View?.PublishResult(Tuple.Create(true, $"Thread[{i}]: SUCCESSFUL READ in GetEntitiesByParentTemplate"));
                        }, errorMessage =>
                        {
                            View?.PublishResult(Tuple.Create(false, $"Thread[{i}]: ERROR ON QUERYING VIA GetEntitiesByParentTemplate {errorMessage}"));
                        }));


                        Thread.Sleep(new Random().Next(0, 3) * 1000);
                        this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Entity.GetAllEntitiesMessage<SYNOLIO.Mobile.GarvoTra.Entity.CollectionJobEntity>(routeJobs =>
                        {
                            var routeJob = routeJobs.LastOrDefault();

                            if (routeJob != null)
                            {
                                var tempId = ((SYNOLIO.Mobile.Entity.MobileEntity)routeJob).GetId();
                                // For example, a source id of 500 at index 7 gives 1507, so
                                // indices sharing the same source job get distinct ids.
                                int newId = tempId + 1000 + i;
                                var newRouteJob = new SYNOLIO.Mobile.GarvoTra.Entity.CollectionJobEntity();
                                newRouteJob.SetId(newId);
                                newRouteJob.JobId = newId;
                                
                                // Several threads add at once, so the Add happens inside the
                                // static lock rather than on an unguarded list.
                                lock (readLock)
                                {
                                    GetIdList().Add(newId);
                                }

                                // The edited existing job is saved only after the new job's save
                                // succeeds.
                                routeJob.Notes = $"Thread[{i}] Test";

                                this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Entity.SaveEntityMessage<SYNOLIO.Mobile.GarvoTra.Entity.CollectionJobEntity>(newRouteJob, () =>
                                {
                                    this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Entity.SaveEntityMessage<SYNOLIO.Mobile.GarvoTra.Entity.CollectionJobEntity>(routeJob, () =>
                                    {
                                        View?.PublishResult(Tuple.Create(true, $"Thread[{i}]: SUCCESSFUL WRITE VIA SaveEntity FOR NEW ROUTEJOB"));
                                    }, errorMessage =>
                                    {
                                        View?.PublishResult(Tuple.Create(false, $"Thread[{i}]: ERROR ON SAVING EXISTING ROUTEJOB {errorMessage}"));
                                    }));
                                    // This is published as soon as the second save has been
                                    // issued, without waiting for its own callbacks.
                                    View?.PublishResult(Tuple.Create(true, $"Thread[{i}]: SUCCESSFUL WRITE VIA SaveEntity FOR EXISTING ROUTEJOB"));

                                }, errorMessage =>
                                {
                                    View?.PublishResult(Tuple.Create(false, $"Thread[{i}]: ERROR ON SAVING NEW ROUTEJOB {errorMessage}"));
                                }));
                            }
                        }, errorMessage =>
                        {
                            View?.PublishResult(Tuple.Create(false, $"Thread[{i}]: ERROR ON GetAllEntitiesMessage {errorMessage}{errorMessage}"));
                        }));

                        this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Entity.GetAllEntitiesMessage<SYNOLIO.Mobile.GarvoTra.Entity.VehicleEntity>(true, vehicles =>
                        {
                            var vehicle = vehicles.LastOrDefault();

                            if (vehicle != null)
                            {
                                var tempId = ((SYNOLIO.Mobile.Entity.MobileEntity)vehicle).GetId();
                                // Uses the same id scheme as jobs: source id + 1000 + index.
                                int newId = tempId + 1000 + i;
                                var newVehicle = new SYNOLIO.Mobile.GarvoTra.Entity.VehicleEntity();
                                newVehicle.SetId(newId);
                                // The existing vehicle with this value is saved only from the
                                // success callback of the new vehicle's save.
                                vehicle.OdometerData = 10001;

                                this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Entity.SaveEntityMessage<SYNOLIO.Mobile.GarvoTra.Entity.VehicleEntity>(newVehicle, () =>
                                {
                                    this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.Entity.SaveEntityMessage<SYNOLIO.Mobile.GarvoTra.Entity.VehicleEntity>(vehicle, () =>
                                    {
                                        View?.PublishResult(Tuple.Create(true, $"Thread[{i}]: SUCCESSFUL WRITE VIA SaveEntity FOR VEHICLE"));
                                    }, errorMessage =>
                                    {
                                        View?.PublishResult(Tuple.Create(false, $"Thread[{i}]: ERROR ON SAVING VEHICLE {errorMessage}"));
                                    }));
                                    View?.PublishResult(Tuple.Create(true, $"Thread[{i}]: SUCCESSFUL WRITE VIA SaveEntity FOR NEW VEHICLE"));
                                }, errorMessage =>
                                {
                                    View?.PublishResult(Tuple.Create(false, $"Thread[{i}]: ERROR ON SAVING NEW VEHICLE {errorMessage}"));
                                }));
                            }
                        }, errorMessage =>
                        {
                            View?.PublishResult(Tuple.Create(false, $"Thread[{i}]: ERROR ON GetAllEntitiesMessage VEHICLE {errorMessage}"));
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Adds straight to the view's collection and also broadcasts a
                        // notification carrying the full exception text.
                        View.GetResults().Add(Tuple.Create(false, ex.Message));
                        this.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage($"#STRESS_TEST: GENERAL ERROR {ex}"));
                    }
                });
                threads[i].Start();
                threads[i].Join();
            });

            // Runs after all worker threads have been joined.
            View.Finished();
            // The returned Task is not awaited. CleanUp runs synchronously up to its first await
            // and then continues asynchronously.
            CleanUp();
        }

        /// <summary>
        /// Being static, it is one lock shared by every instance of the controller.
        /// </summary>
        private static readonly object readLock = new();

        /// <summary>
        /// For each recorded id, it fetches the job and then deletes it, one id at a time, because
        /// each broadcast is awaited before the next.
        /// </summary>
        private async Task CleanUp()
        {
            var idList = GetIdList();
            foreach (int id in idList)
            {
                var routeJob = await this.asyncBroadcaster.BroadcastAsync(new SYNOLIO.Mobile.Client.Broadcast.Entity.GetEntityByIdMessage<SYNOLIO.Mobile.GarvoTra.Entity.CollectionJobEntity>(id));
                await this.asyncBroadcaster.BroadcastAsync(new SYNOLIO.Mobile.Client.Broadcast.Entity.DeleteEntityMessage<SYNOLIO.Mobile.GarvoTra.Entity.CollectionJobEntity>(routeJob, false));
            }

            // Leaves the shared list empty, so the next run records only its own ids.
            idList.Clear();
        }

        /// <summary>
        /// The lock covers only fetching the reference. The iteration in CleanUp runs after it
        /// has been released.
        /// </summary>
        private List<int> GetIdList()
        {
            lock(readLock) 
            { 
                return IdsList; 
            }
        }
    }
}
