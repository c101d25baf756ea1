/*
 * Checks how SPDInfo turns SPD text into speed and size numbers, its fallbacks and an empty slot.
 */
using Xunit;

namespace RunMemtest.Tests
{
    public class SPDInfoTests
    {
        [Fact]
        public void ReadsSizeInGBAndSpeed()
        {
            SPDInfo spd = new SPDInfo(1, "Samsung", "M378A1K43CB2", "12345678", "8192 MBytes", "DDR4-2400 (1200 MHz)");

            // 8192 MBytes becomes 8 GB and DDR4-2400 gives 2400. Dst holds speed, size, part and
            // serial in that order.
            Assert.Equal(new object[] { 2400, 8, "M378A1K43CB2", "12345678" }, spd.Dst);
            Assert.Equal(1, spd.GetSlot);
        }

        [Fact]
        public void UnreadableSizeAndSpeedFallBack()
        {
            SPDInfo spd = new SPDInfo(0, "Samsung", "", "", "unknown", "DDR4-PC4 (1200 MHz)");

            // Neither text holds a readable number, so the test expects the fallbacks 16 and 2400.
            Assert.Equal(16, spd.ModuleSize);
            Assert.Equal(2400, spd.Bandwidth);
        }

        [Fact]
        public void EmptySlotKeepsNothing()
        {
            // An empty size and speed mark the slot empty: Dst keeps zeros and empty strings, and
            // GetSlot reads 0.
            SPDInfo spd = new SPDInfo(3, "Samsung", "M378A1K43CB2", "12345678", "", "");

            Assert.Equal(new object[] { 0, 0, "", "" }, spd.Dst);
            Assert.Equal(0, spd.GetSlot);
        }
    }
}
