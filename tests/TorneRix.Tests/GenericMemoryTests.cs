using System;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class GenericMemoryTests
    {
        /// <summary>
        /// Base address of the scratch area. The 0x100 steps used below keep each type's values
        /// from overlapping the others.
        /// </summary>
        const Int64 i64cArea = 0xFFFFF0500000;

        [Fact]
        public void EachTypedReadReturnsWhatItsWriteStored()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Int32[] i32aryRead = new Int32[3];
                // Length 2 from source index 1 writes -1 and 2. The read puts them back at index 1
                // of a 3-element array, and element 0 stays 0, so the whole array matches the
                // source.
                Assert.Equal(0, oMmp.WriteInts(i64cArea, 2, new Int32[] { 0, -1, 2 }, 1));
                Assert.Equal(0, oMmp.ReadInts(i64cArea, 2, i32aryRead, 1));
                Assert.Equal(new Int32[] { 0, -1, 2 }, i32aryRead);

                UInt32[] u32aryRead = new UInt32[2];
                Assert.Equal(0, oMmp.WriteUints(i64cArea + 0x100, 2, new UInt32[] { 0xFFFFFFFE, 3 }, 0));
                Assert.Equal(0, oMmp.ReadUints(i64cArea + 0x100, 2, u32aryRead, 0));
                Assert.Equal(new UInt32[] { 0xFFFFFFFE, 3 }, u32aryRead);

                float[] f32aryRead = new float[2];
                // Equality is exact because the same float literals are written and read back bit
                // for bit.
                Assert.Equal(0, oMmp.WriteSingles(i64cArea + 0x200, 2, new float[] { -1.25f, 3e10f }, 0));
                Assert.Equal(0, oMmp.ReadSingles(i64cArea + 0x200, 2, f32aryRead, 0));
                Assert.Equal(new float[] { -1.25f, 3e10f }, f32aryRead);

                Int64[] i64aryRead = new Int64[2];
                // 0x123456789A needs more than 32 bits, so this checks that both halves of each
                // 64-bit value survive.
                Assert.Equal(0, oMmp.WriteLongs(i64cArea + 0x300, 2, new Int64[] { -2, 0x123456789A }, 0));
                Assert.Equal(0, oMmp.ReadLongs(i64cArea + 0x300, 2, i64aryRead, 0));
                Assert.Equal(new Int64[] { -2, 0x123456789A }, i64aryRead);

                UInt64[] u64aryRead = new UInt64[1];
                Assert.Equal(0, oMmp.WriteULongs(i64cArea + 0x400, 1, new UInt64[] { 0xFEDCBA9876543210 }, 0));
                Assert.Equal(0, oMmp.ReadULongs(i64cArea + 0x400, 1, u64aryRead, 0));
                Assert.Equal(0xFEDCBA9876543210, u64aryRead[0]);
                // The first two bytes at the address are 0xFE and 0xDC, the high end of the value,
                // which shows big-endian storage.
                Assert.Equal(new Byte[] { 0xFE, 0xDC }, oBrain.Read(i64cArea + 0x400, 2));
                oMmp.Close();
            }
        }

        [Fact]
        public void ZeroLengthIsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // Length 0 is rejected even though the array and offset are valid. AssertFault is
                // called without a message here, so only the fault flags are checked.
                Assert.Equal(-1, oMmp.WriteSingles(i64cArea, 0, new float[1], 0));
                StandIn.AssertFault(oMmp, false, true);
                Assert.Equal(-1, oMmp.ReadULongs(i64cArea, 0, new UInt64[1], 0));
                StandIn.AssertFault(oMmp, false, true);
                oMmp.Close();
            }
        }
    }
}
