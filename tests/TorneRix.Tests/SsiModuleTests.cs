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
                // A clock of 200000 is stored as the divider 100 of 20,000,000; 50 us is then 10
                // steps of 100 * 50 ns.
                Assert.Equal(0, oMmp.WriteSsiModuleConfiguration(5, 25, 200000f, 50f, 24, 23, 3, true, JalvinixMMP.eDataCode.GrayCode, true));
                Assert.Equal(0, oMmp.ReadSsiModuleConfiguration(5, out Int32 i32FrameSize, out float f32ClockkHz, out float f32InterFrameUs,
                    out Int32 i32MsbOffset, out Int32 i32DataBits, out Int32 i32ErrorBitOffset, out Boolean bLowIsError, out JalvinixMMP.eDataCode eCoding, out Boolean bEnabled));
                Assert.Equal(25, i32FrameSize);
                Assert.Equal(200000f, f32ClockkHz);
                Assert.Equal(50f, f32InterFrameUs);
                Assert.Equal(24, i32MsbOffset);
                Assert.Equal(23, i32DataBits);
                Assert.Equal(3, i32ErrorBitOffset);
                Assert.True(bLowIsError);
                Assert.Equal(JalvinixMMP.eDataCode.GrayCode, eCoding);
                Assert.True(bEnabled);

                Assert.Equal(-1, oMmp.WriteSsiModuleConfiguration(5, 25, 200000f, 50f, 24, 23, 3, false, JalvinixMMP.eDataCode.None, true));
                StandIn.AssertFault(oMmp, false, true, "Invalid SSI code");
                oMmp.Close();
            }
        }
    }
}
