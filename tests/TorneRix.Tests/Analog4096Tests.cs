using System;
using System.Buffers.Binary;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class Analog4096Tests
    {
        // 64 bytes a point in each of the read and write areas, 12 bytes a point in the min/max area.
        const Int64 i64cWriteArea = 0xFFFFF02A0000;
        const Int64 i64cReadArea = 0xFFFFF0260000;
        const Int64 i64cMinMaxArea = 0xFFFFF01D4000;

        static Byte[] BigEndian(params float[] f32aryValues)
        {
            Byte[] byaryData = new Byte[f32aryValues.Length * 4];
            for (Int32 i = 0; i < f32aryValues.Length; i++)
            {
                BinaryPrimitives.WriteSingleBigEndian(byaryData.AsSpan(i * 4), f32aryValues[i]);
            }
            return byaryData;
        }

        [Fact]
        public void WritesLandInTheOptionFieldOfThePointSlot()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(0, oMmp.WriteAnalogState4096(4095, JalvinixMMP.AnalogWriteOptions.Counts, 1.0f));
                Assert.Equal(new Byte[] { 0x3F, 0x80, 0, 0 }, oBrain.Read(i64cWriteArea + 4095 * 64 + 4, 4));
                Assert.Equal(0, oMmp.WriteAnalogState4096v2(1, JalvinixMMP.AnalogWriteOptions4096.TpoPeriod, -2.5f));
                Assert.Equal(new Byte[] { 0xC0, 0x20, 0, 0 }, oBrain.Read(i64cWriteArea + 64 + 12, 4));
                Assert.Equal(0, oMmp.WriteAnalogEu512(511, 3.0f));
                Assert.Equal(new Byte[] { 0x40, 0x40, 0, 0 }, oBrain.Read(i64cWriteArea + 511 * 64, 4));
                oMmp.Close();
            }
        }

        [Fact]
        public void ReadsDecodeTheSeededAreas()
        {
            using (Brain oBrain = StandIn.Start())
            {
                // Point 4095: EU, counts, minimum, maximum; its min/max record: minimum, maximum, spare.
                oBrain.Write(i64cReadArea + 4095 * 64, BigEndian(1.5f, 2f, -1f, 4f), 0, 16);
                oBrain.Write(i64cMinMaxArea + 4095 * 12, BigEndian(-3f, 8f, 99f), 0, 12);
                float[] f32arySeed = new float[512];
                for (Int32 i = 0; i < 512; i++)
                {
                    f32arySeed[i] = i + 0.5f;
                }
                oBrain.Write(JalvinixMMP.i64cMMPAnalogEus512, BigEndian(f32arySeed), 0, 2048);

                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(0, oMmp.ReadAnalogState4096(4095, JalvinixMMP.AnalogReadOptions.Counts, out float f32Value));
                Assert.Equal(2f, f32Value);
                Assert.Equal(0, oMmp.ReadAnalogState4096(4095, JalvinixMMP.AnalogReadOptions.Maximum, out f32Value));
                Assert.Equal(4f, f32Value);

                Assert.Equal(0, oMmp.ReadOptionallyClearAnalogMaxMin4096(4095, false, out float f32Maximum, out float f32Minimum));
                Assert.Equal(4f, f32Maximum);
                Assert.Equal(-1f, f32Minimum);
                Assert.Equal(0, oMmp.ReadOptionallyClearAnalogMaxMin4096(4095, true, out f32Maximum, out f32Minimum));
                Assert.Equal(8f, f32Maximum);
                Assert.Equal(-3f, f32Minimum);

                float[] f32aryRead = new float[513];
                Assert.Equal(0, oMmp.ReadAnalogEus512(f32aryRead, 1));
                Assert.Equal(0f, f32aryRead[0]);
                Assert.Equal(f32arySeed, f32aryRead[1..]);
                Assert.Equal(0, oMmp.ReadAnalogEu512(300, out f32Value));
                Assert.Equal(300.5f, f32Value);
                oMmp.Close();
            }
        }

        [Fact]
        public void Point4096IsRejected()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // The two reads of the 4096 areas flag their range error as a comm fault.
                Assert.Equal(-1, oMmp.ReadAnalogState4096(4096, JalvinixMMP.AnalogReadOptions.EngineeringUnits, out float f32Value));
                StandIn.AssertFault(oMmp, true, false, "(0 to 4095)");
                Assert.Equal(-1, oMmp.ReadOptionallyClearAnalogMaxMin4096(4096, true, out float f32Maximum, out float f32Minimum));
                StandIn.AssertFault(oMmp, true, false, "(0 to 4095)");
                Assert.Equal(-1, oMmp.WriteAnalogState4096(4096, JalvinixMMP.AnalogWriteOptions.EngineeringUnits, 1f));
                StandIn.AssertFault(oMmp, false, true, "0 to 4095");
                Assert.Equal(-1, oMmp.WriteAnalogState4096v2(4096, JalvinixMMP.AnalogWriteOptions4096.EngineeringUnits, 1f));
                StandIn.AssertFault(oMmp, false, true, "0 to 4095");
                Assert.Equal(-1, oMmp.WriteAnalogEu512(4096, 1f));
                StandIn.AssertFault(oMmp, false, true, "(0 to 511)");
                Assert.Equal(-1, oMmp.ReadAnalogEu512(4096, out f32Value));
                StandIn.AssertFault(oMmp, false, true, "(0 to 511)");
                oMmp.Close();
            }
        }
    }
}
