/*
 * Checks rules of the sync layer, route expiry, local id allocation and lift matching. Recorder is
 * a DispatchProxy that can implement any interface: it answers a few lookup members with fixed
 * values and logs every other call as "label:Method". Tests compare the exact call sequence
 * MobileEntityManager makes on the handlers that a recorded sync manager hands out. Other tests
 * reach private members by reflection on objects created without running a constructor, store
 * lists in a LocalDataManager under a temporary directory, or hold an inbound handler on its
 * ManualResetEvent to see whether an immediate request still runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Client.Sync.Handler.TCPIP;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Xunit;

namespace GarvoTra.Tests
{
    // Records each call as "label:Method"; stands in for the sync manager and the entity handlers.
    public class Recorder : DispatchProxy
    {
        /// <summary>
        /// Set by Create after DispatchProxy builds the proxy; Handlers is only returned from
        /// GetEntityHandlers.
        /// </summary>
        public string Label; public Type Handled; public List<string> Log; public IList<IEntityHandler> Handlers;

        public static T Create<T>(string label, Type handled, List<string> log, IList<IEntityHandler> handlers = null)
        {
            var proxy = DispatchProxy.Create<T, Recorder>();
            // The proxy is itself a Recorder subclass instance, so this cast reaches its fields.
            var recorder = (Recorder)(object)proxy;
            recorder.Label = label; recorder.Handled = handled; recorder.Log = log; recorder.Handlers = handlers;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            // These four members answer without logging, so the log holds only calls that do work.
            switch (method.Name)
            {
                case "GetHandledType": return Handled;
                case "get_LastStartTime": return DateTime.MaxValue;
                case "GetEntityHandlers": return Handlers;
                case "get_InboundRequestParameters": return "stored";
            }
            Log.Add(Label + ":" + method.Name);
            // Methods returning a list of MobileEntity get an empty list rather than null.
            if (method.ReturnType == typeof(IList<MobileEntity>)) return new List<MobileEntity>();
            // Other value types get their default, for example 0 for an int id or false for a
            // bool; void and reference types get null.
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    public class GarvoTraRuleTests
    {
        [Fact]
        public void SyncTypeDecidesWhichHandlerPostAndInboundRequestsReach()
        {
            var log = new List<string>();
            var handlers = new List<IEntityHandler>
            {
                Recorder.Create<IOutboundEntityHandler<VehicleCheckEntity>>("out", typeof(VehicleCheckEntity), log),       // NonContainerData = Out
                Recorder.Create<ITwoWayEntityHandler<RouteMessageEntity>>("two", typeof(RouteMessageEntity), log),          // Router = InOut
                Recorder.Create<IInboundEntityHandler<SystemConfigurationEntity>>("in", typeof(SystemConfigurationEntity), log), // DriverSync = In
            };
            // The sync manager's GetEntityHandlers returns the three recorders above, and the
            // manager routes each entity to one of them by the type the handler reports.
            var manager = new MobileEntityManager(null, Recorder.Create<ISyncManager>("sync", null, log, handlers));

            manager.Post(new VehicleCheckEntity());
            // Posting to an outbound-only handler asks for the next id and then queues; an inbound
            // request to it throws ArgumentException.
            Assert.Equal(new[] { "out:GetNextId", "out:AddToOutboundQueue" }, log);
            Assert.Throws<ArgumentException>(() => manager.SendImmediateInboundRequest(new VehicleCheckEntity(), "p"));

            log.Clear();
            manager.Post(new RouteMessageEntity());
            manager.SendImmediateInboundRequest(new RouteMessageEntity(), "p");
            // A two-way handler takes Post directly. An inbound request sets the parameters,
            // raises the request and then sets the parameters again, in that order.
            Assert.Equal(new[] { "two:Post", "two:set_InboundRequestParameters", "two:OnRequestToRequestInbound", "two:set_InboundRequestParameters" }, log);

            log.Clear();
            Assert.Throws<ArgumentException>(() => manager.Post(new SystemConfigurationEntity()));
            manager.SendImmediateInboundRequest(new SystemConfigurationEntity(), "p");
            // Posting to an inbound-only handler throws before any call is logged; its inbound
            // request makes the same three calls as the two-way case.
            Assert.Equal(new[] { "in:set_InboundRequestParameters", "in:OnRequestToRequestInbound", "in:set_InboundRequestParameters" }, log);
        }

        [Fact]
        public void GetAllOfTheInboundAndOutboundQueuesReadsBoth()
        {
            var log = new List<string>();
            var handlers = new List<IEntityHandler> { Recorder.Create<ITwoWayEntityHandler<RouteMessageEntity>>("two", typeof(RouteMessageEntity), log) };
            var manager = new MobileEntityManager(null, Recorder.Create<ISyncManager>("sync", null, log, handlers));

            // Both queues are read, inbound first and then outbound.
            manager.GetAll(typeof(RouteMessageEntity), EntityQueue.InboundAndOutbound);
            Assert.Equal(new[] { "two:GetInboundQueueCopy", "two:GetOutboundQueueCopy" }, log);
        }

        [Fact]
        public void RouteExpiresAfterItsOwnDaysElseTheConfiguredDaysAndNeverAtMinusOne()
        {
            // GetUninitializedObject skips the constructor, so the private IsRouteExpired can be
            // called without building the controller's dependencies.
            var controller = RuntimeHelpers.GetUninitializedObject(typeof(WorkItemContainerSelectorController));
            var isRouteExpired = typeof(WorkItemContainerSelectorController).GetMethod("IsRouteExpired", BindingFlags.NonPublic | BindingFlags.Instance);
            bool Expired(int? days, int daysAgo) => (bool)isRouteExpired.Invoke(controller, new object[] { new CollectionRouteEntity { DaysBeforeExpiry = days, RouteDate = DateTime.UtcNow.AddDays(-daysAgo) } });
            // The configured value is shared through Instance, so it is saved here and put back in
            // finally.
            var configured = GarvoTraConfigurationCollection.Instance.DaysBeforeExpiry;
            GarvoTraConfigurationCollection.Instance.DaysBeforeExpiry = 5;
            try
            {
                // Worked cases: -1 never expires, even 100 days old. An own limit of 2 days
                // expires at 3 days old but not at 1. A null limit falls back to the configured 5:
                // expired at 6 days, not at 4. No case sits on an exact day boundary.
                Assert.False(Expired(-1, 100));
                Assert.True(Expired(2, 3));
                Assert.False(Expired(2, 1));
                Assert.True(Expired(null, 6));
                Assert.False(Expired(null, 4));
            }
            finally { GarvoTraConfigurationCollection.Instance.DaysBeforeExpiry = configured; }
        }

        [Fact]
        public void NextIdOfAFileListIsNoIdStillStoredAfterAnEarlierOneIsDeleted()
        {
            // Each LocalDataManager gets its own temporary directory, so earlier runs leave
            // nothing behind.
            var data = new LocalDataManager(new BroadcastController(), Directory.CreateTempSubdirectory("gt-data-").FullName);
            var lifts = new List<HardwareLiftEventEntity> { new() { LiftEventId = 1 }, new() { LiftEventId = 2 }, new() { LiftEventId = 3 } };
            data.SaveItems("ibq", lifts);
            // Ids 2 and 3 remain. A next id counted from the remaining items, 2 + 1 = 3, would hit
            // a stored id, so both 2 and 3 are ruled out.
            data.DeleteItem("ibq", lifts[0]);
            Assert.DoesNotContain(data.GetNextId<HardwareLiftEventEntity>("ibq"), new[] { 2, 3 });

            // A handler hands out the negated id, so stored -2 and -3 must not come back either.
            lifts.ForEach(l => l.LiftEventId = -l.LiftEventId);
            data.SaveItems("obq", lifts);
            data.DeleteItem("obq", lifts[0]);
            // The next id is negated before comparing, matching the negated ids stored under
            // "obq".
            Assert.DoesNotContain(-data.GetNextId<HardwareLiftEventEntity>("obq"), new[] { -2, -3 });
        }

        /// <summary>
        /// A handler whose pull returns nothing, so an inbound request does no data work, with its
        /// own LocalDataManager in a temporary directory.
        /// </summary>
        class EmptyPullHandler : InboundConnectedEntityHandler<HardwareLiftEventEntity>
        {
            public EmptyPullHandler() : base(new BroadcastController(), new LocalDataManager(new BroadcastController(), Directory.CreateTempSubdirectory("gt-data-").FullName)) { }
            public override IList<HardwareLiftEventEntity> PullInboundEntities(object requestParameters) => new List<HardwareLiftEventEntity>();
        }

        [Fact]
        public void ImmediateInboundRequestRunsWhileAScheduledOneWaitsForThePausedSync()
        {
            // The reset event starts unset, which holds scheduled requests.
            var handler = new EmptyPullHandler { ManualResetEvent = new ManualResetEvent(false) };
            handler.OnRequestToRequestInbound(this, new RequestInboundEventArgs("p", true));
            // A scheduled request (no parameters) blocks on the event; as a background thread it
            // cannot keep the process alive if it never wakes.
            var scheduled = new Thread(() => handler.OnRequestToRequestInbound(this, new RequestInboundEventArgs())) { IsBackground = true };
            scheduled.Start();
            while ((scheduled.ThreadState & ThreadState.WaitSleepJoin) == 0) Thread.Sleep(10);
            // The loop above waits until the scheduled thread is blocked, so the next immediate
            // request overlaps the held scheduled one.
            try
            {
                // The immediate request must finish within 5 s while the scheduled one is still
                // held.
                Assert.True(Task.Run(() => handler.OnRequestToRequestInbound(this, new RequestInboundEventArgs("p", true))).Wait(5000));
            }
            finally { handler.ManualResetEvent.Set(); }
            // The event is set in finally, so the scheduled thread is released even if the
            // assertion fails; it must then end within 5 s.
            Assert.True(scheduled.Join(5000));
        }

        /// <summary>
        /// Only gives a Broadcaster bound to the given controller, for the private field set below.
        /// </summary>
        class Sender : Broadcaster { public Sender(IBroadcastController controller) : base(controller) { } }

        [Fact]
        public void UnlinkingALiftWhoseVisitIsNoLongerStoredLeavesTheLiftMatched()
        {
            var controller = new BroadcastController();
            // Entity lookups are answered by a Recorder, so a request for the visit finds nothing.
            controller.RegisterHandler(new GetEntityByIdMessageHandler(Recorder.Create<IMobileEntityManager>("em", null, new List<string>())));
            var processor = (LiftEventProcessor)RuntimeHelpers.GetUninitializedObject(typeof(LiftEventProcessor));
            // The constructor was skipped, so the broadcaster field is set directly.
            typeof(LiftEventProcessor).GetField("broadcaster", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(processor, new Sender(controller));
            var lift = new LiftEventEntity { LiftEventId = 1, RouteVisitId = 7001, IsMatched = true };

            processor.UnMatchEventToItem(lift, new LiftEventItemMatchEntity { RouteVisitId = 7001 });

            // The visit 7001 is not found, and the lift stays matched.
            Assert.True(lift.IsMatched);
        }
    }
}
