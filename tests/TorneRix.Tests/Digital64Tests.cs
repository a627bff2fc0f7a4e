using System;
using System.Buffers.Binary;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class Digital64Tests
    {
        /// <summary>
        /// Packs each word big-endian into 8 bytes, so Be(on, off) is the 16-byte image that a mask
        /// write is expected to leave.
        /// </summary>
        static Byte[] Be(params UInt64[] u64aryWords)
        {
            Byte[] byaryData = new Byte[8 * u64aryWords.Length];
            for (Int32 i = 0; i < u64aryWords.Length; i++)
                BinaryPrimitives.WriteUInt64BigEndian(byaryData.AsSpan(8 * i), u64aryWords[i]);
            return byaryData;
        }

        /// <summary>
        /// Builds i32Count zeroed 4-byte slots and then, for each (point, value) pair, writes the
        /// value big-endian into that slot. For example, Words(64, 0, 1, 40, 0x01000000) sets slot
        /// 0 and slot 40.
        /// </summary>
        static Byte[] Words(Int32 i32Count, params Int32[] i32aryPointWordPairs)
        {
            Byte[] byaryData = new Byte[4 * i32Count];
            for (Int32 i = 0; i < i32aryPointWordPairs.Length; i += 2)
                BinaryPrimitives.WriteInt32BigEndian(byaryData.AsSpan(4 * i32aryPointWordPairs[i]), i32aryPointWordPairs[i + 1]);
            return byaryData;
        }

        /// <summary>
        /// Returns an array of the given length with only the listed indices true.
        /// </summary>
        static Boolean[] Bools(Int32 i32Length, params Int32[] i32aryTrue)
        {
            Boolean[] baryData = new Boolean[i32Length];
            foreach (Int32 i in i32aryTrue) baryData[i] = true;
            return baryData;
        }

        [Fact]
        public void States64WriteOnOffMasksAndReadTheBank()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                const Int64 i64cWrite = JalvinixMMP.i64cMMPDigitalBankWrite64;
                // The single-word form writes the given on mask and its complement as the off
                // mask, so every point not turned on is turned off.
                Assert.Equal(0, oMmp.WriteDigitalStates64(0x105L));
                Assert.Equal(Be(0x105, ~0x105UL), oBrain.Read(i64cWrite, 16));
                // With offset 2, element 2 is point 0 and element 65 is point 63. That gives on
                // mask 0x8000000000000001 and, as the complement, off mask 0x7FFFFFFFFFFFFFFE.
                Assert.Equal(0, oMmp.WriteDigitalStates64(Bools(66, 2, 65), 2));
                Assert.Equal(Be(0x8000000000000001, 0x7FFFFFFFFFFFFFFE), oBrain.Read(i64cWrite, 16));
                // The MoMo form writes both masks exactly as given, with no complement, so points
                // in neither mask stay unchanged.
                Assert.Equal(0, oMmp.WriteDigitalStatesMoMo64(0x30L, 0x0CL));
                Assert.Equal(Be(0x30, 0x0C), oBrain.Read(i64cWrite, 16));
                // With offset 1, on element 1 is point 0 (0x1), and off element 64 is point 63
                // (0x8000000000000000).
                Assert.Equal(0, oMmp.WriteDigitalStatesMoMo64(Bools(65, 1), Bools(65, 64), 1));
                Assert.Equal(Be(0x1, 0x8000000000000000), oBrain.Read(i64cWrite, 16));
                // A single-point write sets that bit in one mask and leaves the other mask zero.
                Assert.Equal(0, oMmp.WriteDigitalState64(63, true));
                Assert.Equal(Be(0x8000000000000000, 0), oBrain.Read(i64cWrite, 16));
                // Turning point 5 off puts 0x20 in the off mask and zero in the on mask.
                Assert.Equal(0, oMmp.WriteDigitalState64(5, false));
                Assert.Equal(Be(0, 0x20), oBrain.Read(i64cWrite, 16));

                // The bank area holds three words: state, on latches and off latches. The latch
                // words are set to all ones here so that a read taking the wrong word would fail.
                oBrain.Write(JalvinixMMP.i64cMMPLowDensityDigitalBankArea64, Be(0x8000000000000012, ~0UL, ~0UL), 0, 24);
                Assert.Equal(0, oMmp.ReadDigitalStates64(out Int64 i64States));
                // The top bit is set, so the expected Int64 needs an unchecked cast and is
                // negative.
                Assert.Equal(unchecked((Int64)0x8000000000000012), i64States);
                Assert.Equal(0, oMmp.ReadDigitalStates64(out UInt64 u64States));
                Assert.Equal(0x8000000000000012, u64States);
                Boolean[] baryStates = new Boolean[67];
                // 0x8000000000000012 has bits 1, 4 and 63 set, which land at elements 4, 7 and 66
                // with offset 3.
                Assert.Equal(0, oMmp.ReadDigitalStates64(baryStates, 3));
                Assert.Equal(Bools(67, 4, 7, 66), baryStates);
                // Bit 4 of 0x12 is set and bit 0 is clear.
                Assert.Equal(0, oMmp.ReadDigitalState64(4, out Boolean bOn));
                Assert.True(bOn);
                Assert.Equal(0, oMmp.ReadDigitalState64(0, out bOn));
                Assert.False(bOn);
                oMmp.Close();
            }
        }

        [Fact]
        public void Latches64ReadFromTheBankAndTheReadClearAreas()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // The state word is set to all ones so that any latch read that took the state
                // word would show up. The second word is the on latches and the third is the off
                // latches.
                oBrain.Write(JalvinixMMP.i64cMMPLowDensityDigitalBankArea64, Be(~0UL, 0x8000000000000002, 0x9), 0, 24);
                Assert.Equal(0, oMmp.ReadDigitalLatches64(out Int64 i64On, out Int64 i64Off));
                Assert.Equal(unchecked((Int64)0x8000000000000002), i64On);
                Assert.Equal(0x9L, i64Off);
                Boolean[] baryOn = new Boolean[65], baryOff = new Boolean[65];
                // With offset 1, on bits 1 and 63 map to elements 2 and 64, and off bits 0 and 3
                // map to elements 1 and 4.
                Assert.Equal(0, oMmp.ReadDigitalLatches64(baryOn, baryOff, 1));
                Assert.Equal(Bools(65, 2, 64), baryOn);
                Assert.Equal(Bools(65, 1, 4), baryOff);
                // Bit 3 is clear in the on word 0x8000000000000002 and set in the off word 0x9.
                Assert.Equal(0, oMmp.ReadDigitalLatch64(3, out Boolean bOnLatch, out Boolean bOffLatch));
                Assert.False(bOnLatch);
                Assert.True(bOffLatch);

                // These tables hold one big-endian slot per point. Slot values 1 and 0x01000000
                // are both expected to read as latched.
                oBrain.Write(JalvinixMMP.i64cMMPOnLatchBase64, Words(64, 0, 1, 40, 0x01000000), 0, 256);
                oBrain.Write(JalvinixMMP.i64cMMPOffLatchBase64, Words(64, 63, -1), 0, 256);
                // Passing true selects the on-latch table, so slots 0 and 40 become bits 0 and 40.
                Assert.Equal(0, oMmp.ReadClearDigitalLatches64(true, out Int64 i64Latches));
                Assert.Equal((1L << 40) | 1L, i64Latches);
                Boolean[] baryLatches = new Boolean[66];
                // Passing false selects the off-latch table. Point 63 lands at element 65 because
                // of offset 2.
                Assert.Equal(0, oMmp.ReadClearDigitalLatches64(false, baryLatches, 2));
                Assert.Equal(Bools(66, 65), baryLatches);
                Assert.Equal(0, oMmp.ReadClearDigitalLatch64(40, true, out Boolean bLatch));
                Assert.True(bLatch);
                // Single-point reads use the same two tables, chosen by the same flag as the array
                // reads.
                Assert.Equal(0, oMmp.ReadClearDigitalLatch64(63, false, out bLatch));
                Assert.True(bLatch);
                oMmp.Close();
            }
        }

        [Fact]
        public void Counters64WriteMasksAndReadStatusAndCounts()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                const Int64 i64cActivate = JalvinixMMP.i64cMMPDigitalActivateCounters64;
                // Enable and disable masks are written as given at the activate address, with no
                // complement.
                Assert.Equal(0, oMmp.WriteDigitalEnableorDisableCounters64(0x11L, 0x22L));
                Assert.Equal(Be(0x11, 0x22), oBrain.Read(i64cActivate, 16));
                // With offset 1, element 63 is point 62 (0x4000000000000000) and element 1 is
                // point 0.
                Assert.Equal(0, oMmp.WriteDigitalEnableorDisableCounters64(Bools(65, 63), Bools(65, 1), 1));
                Assert.Equal(Be(0x4000000000000000, 0x1), oBrain.Read(i64cActivate, 16));
                Assert.Equal(0, oMmp.WriteDigitalEnableorDisableCounter64(63, true));
                Assert.Equal(Be(0x8000000000000000, 0), oBrain.Read(i64cActivate, 16));
                // Disabling counter 7 puts 0x80 in the second word and zero in the first.
                Assert.Equal(0, oMmp.WriteDigitalEnableorDisableCounter64(7, false));
                Assert.Equal(Be(0, 0x80), oBrain.Read(i64cActivate, 16));

                // Counter status is one big-endian word; bits 2 and 63 are set here.
                oBrain.Write(JalvinixMMP.i64cMMPCounterStatus, Be(0x8000000000000004), 0, 8);
                Assert.Equal(0, oMmp.ReadDigitalCountersStatus64(out Int64 i64Active));
                Assert.Equal(unchecked((Int64)0x8000000000000004), i64Active);
                Boolean[] baryActive = new Boolean[65];
                Assert.Equal(0, oMmp.ReadDigitalCountersStatus64(baryActive, 1));
                Assert.Equal(Bools(65, 3, 64), baryActive);
                Assert.Equal(0, oMmp.ReadDigitalCounterStatus64(2, out Boolean bActive));
                Assert.True(bActive);
                Assert.Equal(0, oMmp.ReadDigitalCounterStatus64(1, out bActive));
                Assert.False(bActive);

                // The plain counter table and the read-clear table are separate areas, seeded with
                // different values so the test can tell which one a read used.
                oBrain.Write(JalvinixMMP.i64cMMPReadCounterBase64, Words(64, 0, 7, 63, -1), 0, 256);
                oBrain.Write(JalvinixMMP.i64cMMPReadClearCounterBase64, Words(64, 5, 0x12345678), 0, 256);
                UInt32[] u32aryCounts = new UInt32[65];
                // Passing false reads the plain table. With offset 1, points 0 and 63 map to
                // elements 1 and 64, and the slot holding -1 comes back as 0xFFFFFFFF.
                Assert.Equal(0, oMmp.ReadOptionallyClearCounters64(false, u32aryCounts, 1));
                UInt32[] u32aryExpected = new UInt32[65];
                u32aryExpected[1] = 7;
                u32aryExpected[64] = 0xFFFFFFFF;
                Assert.Equal(u32aryExpected, u32aryCounts);
                // Passing true reads the read-clear table, where slot 4 is zero and slot 5 holds
                // 0x12345678.
                Assert.Equal(0, oMmp.ReadOptionallyClearCounters64(true, u32aryCounts, 0));
                Assert.Equal(new UInt32[] { 0, 0x12345678 }, new UInt32[] { u32aryCounts[4], u32aryCounts[5] });
                Assert.Equal(0, oMmp.ReadOptionallyClearCounter64(63, false, out UInt32 u32Count));
                Assert.Equal(0xFFFFFFFF, u32Count);
                Assert.Equal(0, oMmp.ReadOptionallyClearCounter64(5, true, out u32Count));
                Assert.Equal(0x12345678u, u32Count);
                oMmp.Close();
            }
        }

        [Fact]
        public void PointOutsideZeroTo63IsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(-1, oMmp.WriteDigitalState64(64, true));
                // Each method's own range message is matched as written, so "0 to 63" and "0
                // through 63" both appear.
                StandIn.AssertFault(oMmp, false, true, "0 to 63");
                Assert.Equal(-1, oMmp.ReadDigitalState64(-1, out Boolean _));
                StandIn.AssertFault(oMmp, false, true, "0 through 63");
                Assert.Equal(-1, oMmp.ReadDigitalLatch64(64, out Boolean _, out Boolean _));
                StandIn.AssertFault(oMmp, false, true, "0 through 63");
                Assert.Equal(-1, oMmp.ReadClearDigitalLatch64(-1, true, out Boolean _));
                StandIn.AssertFault(oMmp, false, true, "0 to 63");
                Assert.Equal(-1, oMmp.ReadOptionallyClearCounter64(64, false, out UInt32 _));
                StandIn.AssertFault(oMmp, false, true, "0 to 63");
                oMmp.Close();
            }
        }
    }
}
