using System;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;
using static Pelsarix.TorneRix.JalvinixMMP;

namespace TorneRix.Tests
{
    public class ScratchpadTests
    {
        static Byte[] BigEndian(UInt64 u64Value, Int32 i32Bytes)
        {
            Byte[] byaryData = new Byte[i32Bytes];
            for (Int32 i = 0; i < i32Bytes; i++) byaryData[i] = (Byte)(u64Value >> (8 * (i32Bytes - 1 - i)));
            return byaryData;
        }

        [Fact]
        public void FloatsSpanningBothAreasReadBackAndOverflowIsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(10240, oMmp.ScratchPadF32NumberofElements());
                // Elements 1000..1299: 1000..1023 in area 0, 1024..1299 in area 1.
                float[] f32aryWrite = new float[301];
                for (Int32 i = 1; i < f32aryWrite.Length; i++) f32aryWrite[i] = i * 0.5f - 7f;
                Assert.Equal(0, oMmp.ScratchpadFloatWrite(f32aryWrite, 1, 300, 1000));
                float[] f32aryRead = new float[301];
                Assert.Equal(0, oMmp.ScratchpadFloatRead(f32aryRead, 1, 300, 1000));
                Assert.Equal(f32aryWrite, f32aryRead);
                Assert.Equal(BigEndian(SingleToUInt32(f32aryWrite[24]), 4), oBrain.Read(i64cMMPF32Scratchpad0 + 4 * 1023, 4));
                Assert.Equal(BigEndian(SingleToUInt32(f32aryWrite[25]), 4), oBrain.Read(i64cMMPF32Scratchpad1, 4));
                Assert.Equal(BigEndian(SingleToUInt32(f32aryWrite[281]), 4), oBrain.Read(i64cMMPF32Scratchpad1 + 4 * 256, 4));

                Assert.Equal(-1, oMmp.ScratchpadFloatWrite(new float[241], 0, 241, 10000));
                StandIn.AssertFault(oMmp, false, true);
                Assert.Equal(-1, oMmp.ScratchpadFloatRead(new float[241], 0, 241, 10000));
                StandIn.AssertFault(oMmp, false, true);
                oMmp.Close();
            }
        }

        [Fact]
        public void Int32sSpanningBothAreasReadBackAndOverflowIsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(10240, oMmp.ScratchPadI32NumberofElements());
                Int32[] i32aryWrite = new Int32[301];
                for (Int32 i = 1; i < i32aryWrite.Length; i++) i32aryWrite[i] = i * 1000003 - 70000;
                Assert.Equal(0, oMmp.ScratchpadI32Write(i32aryWrite, 1, 300, 1000));
                Int32[] i32aryRead = new Int32[301];
                Assert.Equal(0, oMmp.ScratchpadI32Read(i32aryRead, 1, 300, 1000));
                Assert.Equal(i32aryWrite, i32aryRead);
                Assert.Equal(BigEndian((UInt32)i32aryWrite[24], 4), oBrain.Read(i64cMMPI32Scratchpad0 + 4 * 1023, 4));
                Assert.Equal(BigEndian((UInt32)i32aryWrite[25], 4), oBrain.Read(i64cMMPI32Scratchpad1, 4));
                Assert.Equal(BigEndian((UInt32)i32aryWrite[281], 4), oBrain.Read(i64cMMPI32Scratchpad1 + 4 * 256, 4));

                Assert.Equal(-1, oMmp.ScratchpadI32Write(new Int32[241], 0, 241, 10000));
                StandIn.AssertFault(oMmp, false, true);
                Assert.Equal(-1, oMmp.ScratchpadI32Read(new Int32[241], 0, 241, 10000));
                StandIn.AssertFault(oMmp, false, true);
                oMmp.Close();
            }
        }

        [Fact]
        public void Int64sReadBackAndOverflowIsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(1024, oMmp.ScratchPadI64NumberofElements());
                // Elements 100..229 cross the 128-element block boundary.
                Int64[] i64aryWrite = new Int64[131];
                for (Int32 i = 1; i < i64aryWrite.Length; i++) i64aryWrite[i] = i * 0x100000001L - 5;
                Assert.Equal(0, oMmp.ScratchpadI64Write(i64aryWrite, 1, 130, 100));
                Int64[] i64aryRead = new Int64[131];
                Assert.Equal(0, oMmp.ScratchpadI64Read(i64aryRead, 1, 130, 100));
                Assert.Equal(i64aryWrite, i64aryRead);
                Assert.Equal(BigEndian((UInt64)i64aryWrite[130], 8), oBrain.Read(i64cMMPI64Scratchpad0 + 8 * 229, 8));

                Assert.Equal(-1, oMmp.ScratchpadI64Write(new Int64[25], 0, 25, 1000));
                StandIn.AssertFault(oMmp, false, true);
                Assert.Equal(-1, oMmp.ScratchpadI64Read(new Int64[25], 0, 25, 1000));
                StandIn.AssertFault(oMmp, false, true);
                oMmp.Close();
            }
        }

        [Fact]
        public void StringsReadBackAndStartAbove63IsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(64, oMmp.ScratchPadStringNumberofElements());
                // Slots 6..10 span two write requests and two 8-slot read blocks.
                String[] saryWrite = { null, "alpha", "", "b c", new String('z', 128), "last" };
                Assert.Equal(0, oMmp.ScratchpadStringWrite(saryWrite, 1, 5, 6));
                String[] saryRead = new String[6];
                Assert.Equal(0, oMmp.ScratchpadStringRead(saryRead, 1, 5, 6));
                Assert.Equal(saryWrite, saryRead);
                Assert.Equal(new Byte[] { 0, 4, (Byte)'l', (Byte)'a', (Byte)'s', (Byte)'t', 0 }, oBrain.Read(i64cMMPStringAddressBase + 10 * 130, 7));
                // A string longer than the 128-byte slot is cut to the slot.
                Assert.Equal(0, oMmp.ScratchpadStringWrite(new String[] { new String('y', 200) }, 0, 1, 0));
                Assert.Equal(0, oMmp.ScratchpadStringRead(saryRead, 0, 1, 0));
                Assert.Equal(new String('y', 128), saryRead[0]);

                Assert.Equal(-1, oMmp.ScratchpadStringWrite(new String[1], 0, 0, 64));
                StandIn.AssertFault(oMmp, false, true, "0-63");
                Assert.Equal(-1, oMmp.ScratchpadStringRead(new String[1], 0, 0, 64));
                StandIn.AssertFault(oMmp, false, true, "0-63");
                oMmp.Close();
            }
        }

        [Fact]
        public void BitsReadTheSeededWordAndWriteOnOffMasks()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Byte[] On() => oBrain.Read(i64cMMPScratchpadBitsWrite, 8);
                Byte[] Off() => oBrain.Read(i64cMMPScratchpadBitsWrite + 8, 8);
                oBrain.Write(i64cMMPScratchpadBitsRead, BigEndian(0x8000000000000005, 8), 0, 8);
                Assert.Equal(0, oMmp.ScratchpadBitsRead(out UInt64 u64Bits));
                Assert.Equal(0x8000000000000005ul, u64Bits);
                Boolean[] baryRead = new Boolean[66];
                Assert.Equal(0, oMmp.ScratchpadBitsRead(baryRead, 2));
                for (Int32 i = 0; i < 66; i++) Assert.Equal(i == 2 || i == 4 || i == 65, baryRead[i]);
                Assert.Equal(0, oMmp.ScratchpadBitRead(out Boolean bState, 63));
                Assert.True(bState);
                Assert.Equal(0, oMmp.ScratchpadBitRead(out bState, 1));
                Assert.False(bState);

                Assert.Equal(0, oMmp.ScratchpadBitsWrite(0x0123456789ABCDEFul, 0xFEDCBA9876543210ul));
                Assert.Equal(BigEndian(0x0123456789ABCDEFul, 8), On());
                Assert.Equal(BigEndian(0xFEDCBA9876543210ul, 8), Off());
                Boolean[] baryOn = new Boolean[67];
                Boolean[] baryOff = new Boolean[67];
                baryOn[3 + 3] = true;
                baryOff[3 + 63] = true;
                Assert.Equal(0, oMmp.ScratchpadBitsWrite(baryOn, baryOff, 3));
                Assert.Equal(BigEndian(0x8ul, 8), On());
                Assert.Equal(BigEndian(0x8000000000000000ul, 8), Off());
                Assert.Equal(0, oMmp.ScratchpadBitWrite(true, 40));
                Assert.Equal(BigEndian(1ul << 40, 8), On());
                Assert.Equal(new Byte[8], Off());
                Assert.Equal(0, oMmp.ScratchpadBitWrite(false, 7));
                Assert.Equal(new Byte[8], On());
                Assert.Equal(BigEndian(1ul << 7, 8), Off());

                // These range errors are flagged as comm faults by the library.
                Assert.Equal(-1, oMmp.ScratchpadBitRead(out bState, 64));
                StandIn.AssertFault(oMmp, true, false, "out of range");
                Assert.Equal(-1, oMmp.ScratchpadBitWrite(true, -1));
                StandIn.AssertFault(oMmp, true, false, "out of range");
                oMmp.Close();
            }
        }
    }
}
