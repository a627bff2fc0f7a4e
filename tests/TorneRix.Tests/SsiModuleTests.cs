/*
 * Round-trips the SSI settings of two ports through JalvinixMMP. It checks that clock rate and
 * inter-frame gap are stored as a clock divider and a gap count, in the two Int32 words at byte 4
 * of each port's 64-byte block. ReadSsiModuleConfiguration must turn those integers back into
 * exactly the kHz and microsecond values given. A write with eDataCode.None is then refused with
 * an argument fault.
 */
using System;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class SsiModuleTests
    {
        [Fact]
        public void WrittenSsiConfigurationReadsBackAsWritten()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // 500 kHz is the divider 40 of the 20 MHz base; 40 us is then 20 steps of 40 * 50 ns.
                Assert.Equal(0, oMmp.WriteSsiModuleConfiguration(7, 25, 500f, 40f, 24, 23, 3, true, JalvinixMMP.eDataCode.GrayCode, true));
                Int32[] i32aryStored = new Int32[2];
                // ReadInts fetches the divider and count straight from memory, bypassing the
                // configuration decoder, so the stored encoding is checked apart from the round
                // trip.
                Assert.Equal(0, oMmp.ReadInts(JalvinixMMP.i64cMMPSsiModuleBase + 64 * 7 + 4, 2, i32aryStored, 0));
                Assert.Equal(new Int32[] { 40, 20 }, i32aryStored);
                Assert.Equal(0, oMmp.ReadSsiModuleConfiguration(7, out Int32 i32FrameSize, out float f32ClockkHz, out float f32InterFrameUs,
                    out Int32 i32MsbOffset, out Int32 i32DataBits, out Int32 i32ErrorBitOffset, out Boolean bLowIsError, out JalvinixMMP.eDataCode eCoding, out Boolean bEnabled));
                Assert.Equal(25, i32FrameSize);
                Assert.Equal(500f, f32ClockkHz);
                Assert.Equal(40f, f32InterFrameUs);
                Assert.Equal(24, i32MsbOffset);
                Assert.Equal(23, i32DataBits);
                Assert.Equal(3, i32ErrorBitOffset);
                Assert.True(bLowIsError);
                Assert.Equal(JalvinixMMP.eDataCode.GrayCode, eCoding);
                Assert.True(bEnabled);

                // 125 kHz and 80 us: divider 160, count 10.
                Assert.Equal(0, oMmp.WriteSsiModuleConfiguration(26, 25, 125f, 80f, 24, 23, 3, false, JalvinixMMP.eDataCode.Binary, false));
                // Port 26 uses the block 26 * 64 = 1664 bytes past the SSI base, well apart from
                // port 7's block at 448.
                Assert.Equal(0, oMmp.ReadInts(JalvinixMMP.i64cMMPSsiModuleBase + 64 * 26 + 4, 2, i32aryStored, 0));
                Assert.Equal(new Int32[] { 160, 10 }, i32aryStored);
                Assert.Equal(0, oMmp.ReadSsiModuleConfiguration(26, out i32FrameSize, out f32ClockkHz, out f32InterFrameUs,
                    out i32MsbOffset, out i32DataBits, out i32ErrorBitOffset, out bLowIsError, out eCoding, out bEnabled));
                // Dividing 20 MHz by 160 gives 125 kHz, and 10 steps of 160 * 50 ns = 8 us gives
                // 80 us, both exactly, so exact float equality holds.
                Assert.Equal(125f, f32ClockkHz);
                Assert.Equal(80f, f32InterFrameUs);
                Assert.False(bLowIsError);
                Assert.Equal(JalvinixMMP.eDataCode.Binary, eCoding);
                Assert.False(bEnabled);

                // Every other argument here matches ones accepted above, so the -1 result and the
                // fault come from eDataCode.None.
                Assert.Equal(-1, oMmp.WriteSsiModuleConfiguration(5, 25, 500f, 40f, 24, 23, 3, false, JalvinixMMP.eDataCode.None, true));
                StandIn.AssertFault(oMmp, false, true, "Invalid SSI code");
                oMmp.Close();
            }
        }
    }
}
