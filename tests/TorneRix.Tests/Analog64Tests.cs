using System;
using System.Buffers.Binary;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class Analog64Tests
    {
        static Byte[] Be(params float[] f32aryValues)
        {
            Byte[] byaryData = new Byte[4 * f32aryValues.Length];
            for (Int32 i = 0; i < f32aryValues.Length; i++)
                BinaryPrimitives.WriteSingleBigEndian(byaryData.AsSpan(4 * i), f32aryValues[i]);
            return byaryData;
        }

        static float[] Ramp(Int32 i32Length, Int32 i32Start, float f32Step)
        {
            float[] f32aryData = new float[i32Length];
            for (Int32 i = 0; i < 64; i++) f32aryData[i32Start + i] = (i - 20) * f32Step;
            return f32aryData;
        }

        [Fact]
        public void Values64WriteBanksAndPointSlotsAndReadSeededAreas()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                float[] f32aryEu = Ramp(66, 2, 1.5f);
                Assert.Equal(0, oMmp.WriteAnalogStates64(f32aryEu, true, 2));
                Assert.Equal(Be(f32aryEu[2..]), oBrain.Read(JalvinixMMP.i64cMMPAnalogBankWriteEu64, 256));
                float[] f32aryCounts = Ramp(64, 0, -0.25f);
                Assert.Equal(0, oMmp.WriteAnalogStates64(f32aryCounts, false, 0));
                Assert.Equal(Be(f32aryCounts), oBrain.Read(JalvinixMMP.i64cMMPAnalogBankWriteCount64, 256));
                Assert.Equal(0, oMmp.WriteAnalogState64(2, JalvinixMMP.AnalogWriteOptions.AnalogTpoPeriod, 12.5f));
                Assert.Equal(Be(0f, 12.5f), oBrain.Read(0xFFFFF0B00000 + 2 * 64 + 8, 8));
                Assert.Equal(0, oMmp.WriteAnalogState64(63, JalvinixMMP.AnalogWriteOptions.EngineeringUnits, -3f));
                Assert.Equal(Be(-3f), oBrain.Read(0xFFFFF0B00000 + 63 * 64, 4));

                float[] f32aryBank = Ramp(64, 0, 0.5f);
                oBrain.Write(JalvinixMMP.i64cMMPAnalogBankStates64, Be(f32aryBank), 0, 256);
                float[] f32aryRead = new float[65];
                Assert.Equal(0, oMmp.ReadAnalogStates64(f32aryRead, 1));
                Assert.Equal(f32aryBank, f32aryRead[1..]);
                Assert.Equal(0f, f32aryRead[0]);
                Assert.Equal(0, oMmp.ReadAnalogState64(63, out float f32Value));
                Assert.Equal(21.5f, f32Value);

                oBrain.Write(JalvinixMMP.i64cMMPAnalogReadClearMin + 3 * 4, Be(-7.25f), 0, 4);
                oBrain.Write(JalvinixMMP.i64cMMPAnalogReadClearMax + 3 * 4, Be(99.5f), 0, 4);
                oBrain.Write(JalvinixMMP.i64cMMPAnalogPointRead + 3 * 64 + 8, Be(-1.5f, 4.75f), 0, 8);
                Assert.Equal(0, oMmp.ReadOptionallyClearAnalogMaxMin64(3, true, out float f32Max, out float f32Min));
                Assert.Equal(new float[] { 99.5f, -7.25f }, new float[] { f32Max, f32Min });
                Assert.Equal(0, oMmp.ReadOptionallyClearAnalogMaxMin64(3, false, out f32Max, out f32Min));
                Assert.Equal(new float[] { 4.75f, -1.5f }, new float[] { f32Max, f32Min });
                oMmp.Close();
            }
        }

        [Fact]
        public void PointOutsideZeroTo63IsRefused()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(-1, oMmp.WriteAnalogState64(-1, JalvinixMMP.AnalogWriteOptions.Counts, 1f));
                StandIn.AssertFault(oMmp, false, true, "0 to 63");
                // These two flag the range error as a comm fault.
                Assert.Equal(-1, oMmp.ReadAnalogState64(64, out float _));
                StandIn.AssertFault(oMmp, true, false, "0 to 63");
                Assert.Equal(-1, oMmp.ReadOptionallyClearAnalogMaxMin64(64, false, out float _, out float _));
                StandIn.AssertFault(oMmp, true, false, "0 to 63");
                oMmp.Close();
            }
        }
    }
}
