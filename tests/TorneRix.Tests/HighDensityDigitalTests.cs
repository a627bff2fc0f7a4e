using System;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class HighDensityDigitalTests
    {
        /// <summary>
        /// Returns an array of the given length with only the listed indices true.
        /// </summary>
        static Boolean[] Bits(Int32 i32Length, params Int32[] i32aryOn)
        {
            Boolean[] baryBits = new Boolean[i32Length];
            foreach (Int32 i in i32aryOn) baryBits[i] = true;
            return baryBits;
        }

        /// <summary>
        /// Reads a module's two 64-bit mask words back through the same object, so the write checks
        /// depend on ReadULongs working.
        /// </summary>
        static UInt64[] Slot(JalvinixMMP oMmp, Int64 i64Address)
        {
            UInt64[] u64aryRead = new UInt64[2];
            Assert.Equal(0, oMmp.ReadULongs(i64Address, 2, u64aryRead, 0));
            return u64aryRead;
        }

        [Fact]
        public void StateAndLatchReadsDecodeTheStateLatchArea()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // 64 bytes a module: state at +0, on latches at +8, off latches at +16.
                Int64 i64Latch = JalvinixMMP.i64cMMPHighDensityDigitalStateLatch;
                Assert.Equal(0, oMmp.WriteULongs(i64Latch, 3, new UInt64[] { 0x2, 0x1, 0x0 }, 0));
                Assert.Equal(0, oMmp.WriteULongs(i64Latch + 2 * 64 + 8, 2, new UInt64[] { 0x4, 0x8 }, 0));
                // Module 3 state 0x0000010080000005 has bits 0, 2, 31 and 40 set. Its on word 0x42
                // has bits 1 and 6, and its off word 0x80000100 has bits 8 and 31.
                Assert.Equal(0, oMmp.WriteULongs(i64Latch + 3 * 64, 3, new UInt64[] { 0x0000010080000005, 0x42, 0x80000100 }, 0));

                Boolean[] baryStates = new Boolean[513];
                Assert.Equal(0, oMmp.ReadHighDensityDigitalStates(baryStates, 1));
                // Each module gives 32 elements, so module 3 bits 0, 2 and 31 land at 96, 98 and
                // 127 (plus offset 1). Bit 40 does not appear.
                Assert.Equal(Bits(513, 1 + 1, 1 + 96, 1 + 98, 1 + 127), baryStates);
                UInt32[] u32aryStates = new UInt32[16];
                Assert.Equal(0, oMmp.ReadHighDensityDigitalStates(u32aryStates, 0));
                Assert.Equal(0x2u, u32aryStates[0]);
                // Only the low 32 bits of module 3's state word appear in the UInt32 form.
                Assert.Equal(0x80000005u, u32aryStates[3]);
                // Point 127 is module 3, point 31.
                Assert.Equal(0, oMmp.ReadHighDensityDigitalState(127, out Boolean bState));
                Assert.True(bState);
                // The module-and-point form reaches bit 40, which the 32-points-per-module array
                // forms cannot.
                Assert.Equal(0, oMmp.ReadHighDensityDigitalState(3, 40, out bState));
                Assert.True(bState);

                Assert.Equal(0, oMmp.ReadHighDensityDigitalLatch(3, 6, out Boolean bOn, out Boolean bOff));
                Assert.True(bOn && !bOff);
                Assert.Equal(0, oMmp.ReadHighDensityDigitalLatch(3, 31, out bOn, out bOff));
                Assert.True(!bOn && bOff);
                UInt32[] u32aryOn = new UInt32[16], u32aryOff = new UInt32[16];
                Assert.Equal(0, oMmp.ReadOptionallyClearHighDensityDigitalLatches(false, u32aryOn, u32aryOff, 0));
                // With the flag false, latches come from the state/latch area: module 0 on is 0x1
                // and module 3 on is 0x42.
                Assert.Equal(new UInt32[] { 0x1, 0x42 }, new UInt32[] { u32aryOn[0], u32aryOn[3] });
                Assert.Equal(0x80000100u, u32aryOff[3]);
                // Two modules of 32 points need arrays of 64.
                Boolean[] baryOn = new Boolean[64], baryOff = new Boolean[64];
                Assert.Equal(0, oMmp.ReadOptionallyClearHighDensityDigitalLatches(2, 3, false, baryOn, baryOff, 0));
                // Modules 2 and 3 fill elements 0 to 31 and 32 to 63. The on bits 2, 1 and 6 land
                // at 2, 33 and 38, and the off bits 3, 8 and 31 land at 3, 40 and 63.
                Assert.Equal(Bits(64, 2, 32 + 1, 32 + 6), baryOn);
                Assert.Equal(Bits(64, 3, 32 + 8, 32 + 31), baryOff);
                oMmp.Close();
            }
        }

        [Fact]
        public void ReadAndClearLatchesComeFromTheClearArea32BytesAModule()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // 32 bytes a module: on latches at +0, off latches at +8.
                Int64 i64Clear = JalvinixMMP.i64cMMPHighDensityDigitalReadClear;
                Assert.Equal(0, oMmp.WriteULongs(i64Clear + 2 * 32, 2, new UInt64[] { 0x1, 0x80000000 }, 0));
                Assert.Equal(0, oMmp.WriteULongs(i64Clear + 3 * 32, 2, new UInt64[] { 0x10, 0x200 }, 0));

                Boolean[] baryOn = new Boolean[64], baryOff = new Boolean[64];
                // With the flag true, latches come from the read-clear area. Module 2 bits 0 and
                // 31 land at elements 0 and 31, and module 3 bits 4 and 9 land at 36 and 41.
                Assert.Equal(0, oMmp.ReadOptionallyClearHighDensityDigitalLatches(2, 3, true, baryOn, baryOff, 0));
                Assert.Equal(Bits(64, 0, 36), baryOn);
                Assert.Equal(Bits(64, 31, 41), baryOff);
                // Two modules need 64 elements, so an on array of 63 returns -1 with the expected
                // and actual lengths in the message.
                Assert.Equal(-1, oMmp.ReadOptionallyClearHighDensityDigitalLatches(2, 3, true, new Boolean[63], baryOff, 0));
                StandIn.AssertFault(oMmp, false, true, "Expect 64 but the passed table has a length of 63");

                baryOn = new Boolean[512];
                baryOff = new Boolean[512];
                Assert.Equal(0, oMmp.ReadOptionallyClearHighDensityDigitalLatches(true, baryOn, baryOff, 0));
                // In the full 512-element form, module 2 starts at 64 and module 3 at 96: on bits
                // 0 and 4 give 64 and 100, and off bits 31 and 9 give 95 and 105.
                Assert.Equal(Bits(512, 64, 100), baryOn);
                Assert.Equal(Bits(512, 95, 105), baryOff);
                UInt32[] u32aryOn = new UInt32[16], u32aryOff = new UInt32[16];
                Assert.Equal(0, oMmp.ReadOptionallyClearHighDensityDigitalLatches(true, u32aryOn, u32aryOff, 0));
                Assert.Equal(new UInt32[] { 0x1, 0x10 }, new UInt32[] { u32aryOn[2], u32aryOn[3] });
                Assert.Equal(new UInt32[] { 0x80000000, 0x200 }, new UInt32[] { u32aryOff[2], u32aryOff[3] });
                oMmp.Close();
            }
        }

        [Fact]
        public void CounterReadsTakeFourModulesA1024ByteBlock()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // Module m channel c: block m / 4 (1024 bytes), group m % 4 (256), 4 bytes a channel.
                Int64 i64Counters = JalvinixMMP.i64cMMPHighDensityDigitalCounters;
                Assert.Equal(0, oMmp.WriteUints(i64Counters, 1, new UInt32[] { 11 }, 0));
                // 1024 + 256 + 28 is block 1, group 1, channel 7, which is module 5 channel 7.
                Assert.Equal(0, oMmp.WriteUints(i64Counters + 1024 + 256 + 7 * 4, 1, new UInt32[] { 77777 }, 0));
                // In the clear area, 2048 + 256 + 124 is block 2, group 1, channel 31, which is
                // module 9 channel 31.
                Assert.Equal(0, oMmp.WriteUints(JalvinixMMP.i64cMMPHighDensityDigitalCountersClear + 2048 + 256 + 31 * 4, 1, new UInt32[] { 99 }, 0));

                UInt32[] u32aryCounters = new UInt32[513];
                Assert.Equal(0, oMmp.ReadOptionallyClearHighDensityDigitalCounters32(false, u32aryCounters, 1));
                UInt32[] u32aryExpected = new UInt32[513];
                u32aryExpected[1] = 11;
                // Counters are laid out at 32 per module, so module 5 channel 7 is element 5 × 32
                // + 7 + offset 1 = 168.
                u32aryExpected[1 + 5 * 32 + 7] = 77777;
                Assert.Equal(u32aryExpected, u32aryCounters);
                // Passing true reads the clear area, so module 9 channel 31 lands at element 319.
                Assert.Equal(0, oMmp.ReadOptionallyClearHighDensityDigitalCounters32(true, u32aryCounters, 0));
                Assert.Equal(99u, u32aryCounters[9 * 32 + 31]);
                // This single-channel read returns 77777 from the plain counter area.
                Assert.Equal(0, oMmp.ReadHighDensityDigitalCounter(5, 7, out UInt32 u32Counter));
                Assert.Equal(77777u, u32Counter);
                oMmp.Close();
            }
        }

        [Fact]
        public void WritesPutOnAndOffMasksInEachModuleSlot()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Int64 i64Write = JalvinixMMP.i64cMMPHighDensityWrite;
                // 64 bytes a module: on mask at +0, off mask at +8.
                Assert.Equal(0, oMmp.WriteHighDensityDigitalStates(1, 2, Bits(65, 1, 1 + 63), 1));
                Assert.Equal(new UInt64[] { 0x1, 0xFFFFFFFFFFFFFFFE }, Slot(oMmp, i64Write + 64));
                Assert.Equal(new UInt64[] { 0x80000000, 0xFFFFFFFF7FFFFFFF }, Slot(oMmp, i64Write + 128));
                // Source index 1 gives module 3 the word 0x5; the off mask again is its 64-bit
                // complement.
                Assert.Equal(0, oMmp.WriteHighDensityDigitalStates(3, 3, new Int32[] { 0, 0x5 }, 1));
                Assert.Equal(new UInt64[] { 0x5, 0xFFFFFFFFFFFFFFFA }, Slot(oMmp, i64Write + 192));
                // A single-point write sets the bit in one mask and leaves the other zero, here
                // bit 40 of the on mask.
                Assert.Equal(0, oMmp.WriteHighDensityDigitalState(4, 40, true));
                Assert.Equal(new UInt64[] { 0x10000000000, 0 }, Slot(oMmp, i64Write + 256));
                Assert.Equal(0, oMmp.WriteHighDensityDigitalState(6, 63, false));
                Assert.Equal(new UInt64[] { 0, 0x8000000000000000 }, Slot(oMmp, i64Write + 384));
                // The per-module form writes separate on and off arrays of 64 points with no
                // complement.
                Assert.Equal(0, oMmp.WriteHighDensityDigitalModule(5, Bits(64, 0, 63), Bits(64, 1)));
                Assert.Equal(new UInt64[] { 0x8000000000000001, 0x2 }, Slot(oMmp, i64Write + 320));
                oMmp.Close();
            }
        }

        [Fact]
        public void ModuleOutside0To15IsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(-1, oMmp.WriteHighDensityDigitalModule(16, 0x1, 0x2));
                StandIn.AssertFault(oMmp, false, true, "0 through 15");
                // Module 16's slot would be at 16 × 64 bytes, and it stays all zero after the
                // rejected call.
                Assert.Equal(new Byte[16], oBrain.Read(JalvinixMMP.i64cMMPHighDensityWrite + 16 * 64, 16));
                oMmp.Close();
            }
        }
    }
}
