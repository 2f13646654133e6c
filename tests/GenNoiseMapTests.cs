/*
 * Checks Pin and PinSource. A new pin is its own source, and Invert leaves it without one. Link
 * stores a copy that is equal to the given source but is a separate object. Invert then flips only
 * that copy, which no longer equals the original.
 */
using Xunit;

namespace iSetupCom.Tests
{
    public class GenNoiseMapTests
    {
        [Fact]
        public void LinkStoresACopyAndInvertChangesOnlyLinkedPins()
        {
            Pin pin = new Pin(1, 0, false, 7);
            Assert.True(pin.IsSource());
            pin.Invert();
            Assert.Null(pin.source);

            PinSource given = new PinSource("03_04", false);
            pin.Link(given);
            Assert.False(pin.IsSource());
            Assert.NotSame(given, pin.source);
            Assert.True(pin.source.IsEqual(given));

            pin.Invert();
            Assert.True(pin.source.invert);
            Assert.False(given.invert);
            Assert.False(pin.source.IsEqual(given));
            Assert.False(new PinSource("03_05", true).IsEqual(pin.source));
        }
    }
}
