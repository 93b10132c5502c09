/*
 * Tests the broadcast controller and the request code built on it. Handlers are picked by message
 * type and run in the order they were registered, and a handler that sets Handled stops the ones
 * after it. Entity-manager handlers answer typed messages and their non-generic base forms: each
 * calls the manager, which a recorder logs as "em:Method", and then the message's callback. The
 * tests also check that an awaited outbound send completes, that two requests placed at once get
 * different ids, and that the installer agent calls back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Android.Request.Update;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Xunit;

namespace GarvoTra.Tests
{
    public class BroadcastTests
    {
        /// <summary>
        /// Ping and Pong have no members and differ only by type, so the first test shows the
        /// controller choosing handlers by type.
        /// </summary>
        class Ping : BroadcastMessage { }
        class Pong : BroadcastMessage { }

        class PingHandler : BroadcastMessageHandler<Ping>
        {
            public int Count;
            public bool MarkHandled;
            /// <summary>
            /// Count records each call. With MarkHandled true the handler sets Handled on the
            /// message, and later handlers should then skip it.
            /// </summary>
            public override void HandleBroadcastMessage(Ping message) { Count++; message.Handled = MarkHandled; }
        }

        [Fact]
        public void MessageReachesOnlyTheHandlerOfItsType()
        {
            var controller = new BroadcastController();
            var handler = new PingHandler();
            controller.RegisterHandler(handler);

            controller.BroadcastMessage(new Ping());
            controller.BroadcastMessage(new Pong());

            // Only Ping has a handler, so the Pong broadcast leaves the count at 1.
            Assert.Equal(1, handler.Count);
        }

        [Fact]
        public void HandledMessageSkipsLaterHandlers()
        {
            var controller = new BroadcastController();
            var first = new PingHandler { MarkHandled = true };
            var second = new PingHandler();
            controller.RegisterHandler(first);
            controller.RegisterHandler(second);

            controller.BroadcastMessage(new Ping());

            // first sets Handled, so second is never called, giving (1, 0). This also relies on
            // first, which was registered first, running first.
            Assert.Equal((1, 0), (first.Count, second.Count));
        }

        [Fact]
        public void EntityHandlersAnswerMailboxAndBaseParameterMessages()
        {
            var log = new List<string>();
            var controller = new BroadcastController();
            controller.RegisterHandler(new GetMailboxEntriesMessageHandler(Recorder.Create<IMobileEntityManager>("em", null, log)));
            controller.RegisterHandler(new SetInboundRequestParametersMessageHandler(Recorder.Create<IMobileEntityManager>("em", null, log)));

            // The mailbox message asks for the Outbox. Its callback adds "callback" to the same
            // log the manager calls go to, which makes the order of the two checkable.
            var mailbox = new GetMailboxEntriesMessage(GetMailboxEntriesMessage.Mailbox.Outbox, list => log.Add("callback"));
            controller.BroadcastMessage(mailbox);
            Assert.True(mailbox.Handled);

            // The non-generic base form, rebuilt by the handler into the typed message.
            var parameters = (SetInboundRequestParametersMessage)Activator.CreateInstance(typeof(SetInboundRequestParametersMessage),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new RouteVisitEntity(), null, "p", (Action)(() => log.Add("callback")) }, null);
            controller.BroadcastMessage(parameters);
            // Each handler calls the manager first and its message's callback after that, so the
            // four entries alternate: manager call, callback, manager call, callback.
            Assert.Equal(new[] { "em:GetOutboxEntries", "callback", "em:SetInboundRequestParameters", "callback" }, log);
        }

        [Fact]
        public void AnAwaitedOutboundSendOfABaseMessageCompletes()
        {
            var log = new List<string>();
            var controller = new BroadcastController();
            controller.RegisterHandler(new SendImmediateOutboundRequestMessageHandler(Recorder.Create<IMobileEntityManager>("em", null, log)));

            var send = (SendImmediateOutboundRequestMessage)Activator.CreateInstance(typeof(SendImmediateOutboundRequestMessage),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new RouteVisitEntity(), null, null }, null);

            // Wait returns false if the task has not finished within 5 seconds, so a send that
            // never completes fails the test instead of hanging it.
            Assert.True(new AsyncBroadcaster(controller).BroadcastAsync(send).Wait(5000));
            Assert.Equal(new[] { "em:SendImmediateOutboundRequest" }, log);
        }

        /// <summary>
        /// Executing and completing this request do nothing; only its id assignment matters to the
        /// test.
        /// </summary>
        public class HeldRequest : IRequest<HeldAgent>
        {
            /// <summary>
            /// A barrier for two participants shared by both requests. Each RequestId setter waits
            /// at it, up to 500 ms, for the other.
            /// </summary>
            public Barrier Both;
            private int id;
#pragma warning disable CS0067
            public event EventHandler<RequestExecutedEventArgs> RequestExecuted;
#pragma warning restore CS0067
            // Waits a moment for the other placing thread, so both take their id at the same time.
            public int RequestId { get => id; set { id = value; Both.SignalAndWait(500); } }
            public void ExecuteRequest(HeldAgent agent) { }
            public void CompleteRequest() { }
        }

        public class HeldAgent : IRequestAgent<HeldRequest>
        {
            /// <summary>
            /// Both constructor arguments are ignored.
            /// </summary>
            public HeldAgent(IBroadcastController broadcastController, IRequestManager requestManager) { }
        }

        [Fact]
        public void RequestsPlacedAtTheSameTimeGetTheirOwnIds()
        {
            var manager = new RequestManager(new BroadcastController(), typeof(BroadcastTests).Assembly);
            var both = new Barrier(2);
            // Both requests are placed on thread-pool threads at once, so each one is given its id
            // while the other placement is also in progress.
            var first = Task.Run(() => manager.PlaceRequest(new HeldRequest { Both = both }));
            var second = Task.Run(() => manager.PlaceRequest(new HeldRequest { Both = both }));

            // The results of the two PlaceRequest calls must differ, even though the two were
            // placed at the same time.
            Assert.NotEqual(first.Result, second.Result);
        }

        // The installer agent calls back once it has started the installer, so the run-installer request completes.
        [Fact]
        public void InstallerAgentCallsBackOnceItHasStartedTheInstaller()
        {
            var calledBack = false;
            // The context wraps a null base context. The test passes only if LaunchInstaller calls
            // the callback before it returns, because nothing waits afterwards.
            new RunInstallerRequestAgent(new BroadcastController(), null).LaunchInstaller(new Android.Content.ContextWrapper(null), "client-1.2.0.0.apk", () => calledBack = true);

            Assert.True(calledBack);
        }
    }
}
