using System;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class LoadCellTests
    {
        // Load cell 64: 8 bytes at offset 20 of the point's 64-byte slot in 0xFFFFF0B00000.
        const Int64 i64cLoadCell64 = 0xFFFFF0B00000 + 63 * 64 + 20;
        // Load cell 4096: 8 bytes at offset 20 of the point's 64-byte slot in the 4096 write area.
        const Int64 i64cLoadCell4096 = 0xFFFFF02A0000 + 4095 * 64 + 20;

        [Fact]
        public void LoadCell64RoundTripsAtItsSlot()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(0, oMmp.WriteAnalogLoadCellConfiguration64(63, 0xFFFFFFFF, 7));
                Assert.Equal(new Byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0, 0, 0, 7 }, oBrain.Read(i64cLoadCell64, 8));
                Assert.Equal(0, oMmp.ReadAnalogLoadCellConfiguration64(63, out UInt32 u32FastSettle, out UInt32 u32FilterWeight));
                Assert.Equal(0xFFFFFFFFu, u32FastSettle);
                Assert.Equal(7u, u32FilterWeight);
                oMmp.Close();
            }
        }

        [Fact]
        public void LoadCell64PointOutside0To63IsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(-1, oMmp.WriteAnalogLoadCellConfiguration64(64, 1, 1));
                StandIn.AssertFault(oMmp, false, true, "(0 to 63)");
                Assert.Equal(-1, oMmp.ReadAnalogLoadCellConfiguration64(-1, out UInt32 u32FastSettle, out UInt32 u32FilterWeight));
                StandIn.AssertFault(oMmp, false, true, "(0 to 63)");
                oMmp.Close();
            }
        }

        [Fact]
        public void LoadCell4096AndSteinhartHart4096RoundTripAtTheirPlaces()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(0, oMmp.WriteAnalogLoadCellConfiguration4096(4095, 0x80000001, 9));
                Assert.Equal(new Byte[] { 0x80, 0, 0, 1, 0, 0, 0, 9 }, oBrain.Read(i64cLoadCell4096, 8));
                Assert.Equal(0, oMmp.ReadAnalogLoadCellConfiguration4096(4095, out UInt32 u32FastSettle, out UInt32 u32FilterWeight));
                Assert.Equal(0x80000001u, u32FastSettle);
                Assert.Equal(9u, u32FilterWeight);

                // A, B, Second, C at offset 0x64 of the point's 192-byte configuration record.
                Assert.Equal(0, oMmp.WriteSteinhartHart4096(4095, 1.5f, -2f, 0.25f, 4f));
                Assert.Equal(new Byte[] { 0x3F, 0xC0, 0, 0, 0xC0, 0, 0, 0, 0x40, 0x80, 0, 0, 0x3E, 0x80, 0, 0 },
                    oBrain.Read(JalvinixMMP.i64cMMPPointConfiguration4096 + 4095 * 192 + 0x64, 16));
                Assert.Equal(0, oMmp.ReadSteinhartHart4096(4095, out float f32A, out float f32B, out float f32C, out float f32Second));
                Assert.Equal(new float[] { 1.5f, -2f, 0.25f, 4f }, new float[] { f32A, f32B, f32C, f32Second });
                oMmp.Close();
            }
        }

        [Fact]
        public void LoadCellAndSteinhartHart4096PointOutside0To4095IsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(-1, oMmp.WriteAnalogLoadCellConfiguration4096(4096, 1, 1));
                StandIn.AssertFault(oMmp, false, true, "(0 to 4095)");
                Assert.Equal(-1, oMmp.ReadAnalogLoadCellConfiguration4096(-1, out UInt32 u32FastSettle, out UInt32 u32FilterWeight));
                StandIn.AssertFault(oMmp, false, true, "(0 to 4095)");
                Assert.Equal(-1, oMmp.WriteSteinhartHart4096(4096, 1f, 1f, 1f, 1f));
                StandIn.AssertFault(oMmp, false, true, "(0 to 4095)");
                Assert.Equal(-1, oMmp.ReadSteinhartHart4096(-1, out float f32A, out float f32B, out float f32C, out float f32Second));
                StandIn.AssertFault(oMmp, false, true, "(0 to 4095)");
                oMmp.Close();
            }
        }
    }
}
