using System;
using SYNOLIO.Mobile;
using SYNOLIO.Mobile.Entity;
using Xunit;

namespace GarvoTra.Tests
{
    public class CompactSerialiserTests
    {
        [Fact]
        public void EntitiesRoundTripThroughXmlWithoutControlCharacters()
        {
            var serialiser = new CompactSerialiser(typeof(HardwareLiftEventEntity[]));
            var lift = new HardwareLiftEventEntity { LiftEventId = 7, RouteId = 3, Tag = "TAG\u001F1", NetWeight = 12.5m, CollectionDate = new DateTime(2024, 5, 6, 7, 8, 9) };

            var xml = serialiser.SerialiseToXmlString(new[] { lift });
            var back = (HardwareLiftEventEntity[])serialiser.DeserializeFromXmlString(xml);

            var read = Assert.Single(back);
            Assert.Equal((7, 3, "TAG1", 12.5m, lift.CollectionDate), (read.LiftEventId, read.RouteId, read.Tag, read.NetWeight, read.CollectionDate));
        }

        [Fact]
        public void EscapedLineBreaksAndCharactersAreKeptWhenDeserialising()
        {
            var serialiser = new CompactSerialiser(typeof(HardwareLiftEventEntity[]));
            var xml = serialiser.SerialiseToXmlString(new[] { new HardwareLiftEventEntity { LiftEventId = 7, Tag = "TAG" } })
                .Replace(">TAG<", ">Bin 1&#xD;&#xA;Gate &#x2116;5<");

            var read = Assert.Single((HardwareLiftEventEntity[])serialiser.DeserializeFromXmlString(xml));

            Assert.Equal("Bin 1\r\nGate \u21165", read.Tag);
        }
    }
}
