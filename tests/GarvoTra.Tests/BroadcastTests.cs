using SYNOLIO.Broadcast;
using Xunit;

namespace GarvoTra.Tests
{
    public class BroadcastTests
    {
        class Ping : BroadcastMessage { }
        class Pong : BroadcastMessage { }

        class PingHandler : BroadcastMessageHandler<Ping>
        {
            public int Count;
            public bool MarkHandled;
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

            Assert.Equal((1, 0), (first.Count, second.Count));
        }
    }
}
