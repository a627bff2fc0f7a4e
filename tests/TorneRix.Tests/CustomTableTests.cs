using System;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class CustomTableTests
    {
        [Fact]
        public void AddressesAndDataRoundTripInTheirOwnTables()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // The last entries of the table, taken from index 1 of the source array.
                Assert.Equal(0, oMmp.WriteCustomConfiguration(1020, 4, new UInt32[] { 9, 0xF0123456, 1, 0x80000000, 0xFFFFFFFF }, 1));
                // The data table is separate from the address table, so index 1020 can be used in
                // both without either overwriting the other.
                Assert.Equal(0, oMmp.WriteCustomData(1020, 2, new UInt32[] { 0xDEADBEEF, 5 }, 0));
                // Entry 1020 starts at byte 4080. Taking values from source index 1 puts
                // 0xF0123456 and then 1 there, each in big-endian byte order.
                Assert.Equal(new Byte[] { 0xF0, 0x12, 0x34, 0x56, 0, 0, 0, 1 }, oBrain.Read(JalvinixMMP.i64cMmpCustomAddresses + 1020 * 4, 8));
                Assert.Equal(new Byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, oBrain.Read(JalvinixMMP.i64cMmpCustomData + 1020 * 4, 4));

                UInt32[] u32aryRead = new UInt32[6];
                // Reading into destination offset 2 fills elements 2 to 5 and leaves elements 0
                // and 1 at zero.
                Assert.Equal(0, oMmp.ReadCustomConfiguration(1020, 4, u32aryRead, 2));
                Assert.Equal(new UInt32[] { 0, 0, 0xF0123456, 1, 0x80000000, 0xFFFFFFFF }, u32aryRead);
                Assert.Equal(0, oMmp.ReadCustomData(1020, 2, u32aryRead, 0));
                Assert.Equal(new UInt32[] { 0xDEADBEEF, 5 }, u32aryRead[0..2]);
                oMmp.Close();
            }
        }

        [Fact]
        public void StartPlusLengthAbove1024IsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                UInt32[] u32aryData = new UInt32[30];
                // 1000 + 30 = 1030 is past the last entry, so the call returns -1. The flag pair
                // passed to AssertFault matches the one every argument-fault test in this document
                // uses.
                Assert.Equal(-1, oMmp.WriteCustomData(1000, 30, u32aryData, 0));
                StandIn.AssertFault(oMmp, false, true, "i32StartIndex 1000");
                // Reads of the configuration table are checked against the same limit as writes.
                Assert.Equal(-1, oMmp.ReadCustomConfiguration(1000, 30, u32aryData, 0));
                StandIn.AssertFault(oMmp, false, true, "i32StartIndex 1000");
                oMmp.Close();
            }
        }
    }
}
