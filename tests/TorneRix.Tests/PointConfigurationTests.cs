using System;
using System.Text;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class PointConfigurationTests
    {
        const Int64 i64cBase64 = JalvinixMMP.i64cMMPPointConfiguration64;
        const Int64 i64cBase4096 = JalvinixMMP.i64cMMPPointConfiguration4096;
        const String sLongName = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        [Fact]
        public void PointConfiguration64AndNameRoundTrip()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // The module-type word (block offset 0) is written by no method: seed it.
                oBrain.Write(i64cBase64 + 5 * 64, new Byte[] { 0, 0, 0, 7 }, 0, 4);
                oBrain.Write(i64cBase64 + 6 * 64, new Byte[] { 0, 0, 0, 9 }, 0, 4);

                Assert.Equal(0, oMmp.WriteDigitalPointConfiguration64(5, false, JalvinixMMP.eDigitalFeature.Counter, true, false, sLongName));
                Assert.Equal(0, oMmp.ReadDigitalPointConfiguration64(5, out Int32 i32Module, out Int32 i32Type, out Int32 i32Feature,
                    out Boolean bWdEnabled, out Boolean bWdValue, out String sName));
                Assert.Equal(new Object[] { 7, 1, 1, true, false, "ABCDEFGHIJKLMNO" },
                    new Object[] { i32Module, i32Type, i32Feature, bWdEnabled, bWdValue, sName });

                // Only the point-type word changes.
                Assert.Equal(0, oMmp.WritePointConfiguration64(5, 0x12345678));
                Assert.Equal(0, oMmp.ReadDigitalPointConfiguration64(5, out i32Module, out i32Type, out i32Feature, out bWdEnabled, out bWdValue, out sName));
                Assert.Equal(new Object[] { 7, 0x12345678, 1, true, "ABCDEFGHIJKLMNO" }, new Object[] { i32Module, i32Type, i32Feature, bWdEnabled, sName });

                Assert.Equal(0, oMmp.WriteAnalogPointConfiguration64(6, 4, 100f, -100f, 0.5f, 2f, 0.75f, true, 12.5f, "AnalogPointSix-Long"));
                Assert.Equal(0, oMmp.ReadAnalogPointConfiguration64(6, out i32Module, out i32Type, out Single f32High, out Single f32Low,
                    out Single f32Offset, out Single f32Gain, out Single f32Filter, out bWdEnabled, out Single f32Wd, out sName));
                Assert.Equal(new Object[] { 9, 4, 100f, -100f, 0.5f, 2f, 0.75f, true, 12.5f, "AnalogPointSix-" },
                    new Object[] { i32Module, i32Type, f32High, f32Low, f32Offset, f32Gain, f32Filter, bWdEnabled, f32Wd, sName });

                // A name longer than 16 characters keeps its first 15.
                Assert.Equal(0, oMmp.WritePointName64(7, sLongName));
                Assert.Equal(0, oMmp.ReadPointName64(7, out sName));
                Assert.Equal("ABCDEFGHIJKLMNO", sName);
                oMmp.Close();
            }
        }

        [Fact]
        public void NegativeFilterWeight64IsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(-1, oMmp.WriteAnalogPointConfiguration64(0, 4, 1f, 0f, 0f, 1f, -0.5f, false, 0f, "x"));
                StandIn.AssertFault(oMmp, false, true, "Filter Weight");
                Assert.Equal(new Byte[64], oBrain.Read(i64cBase64, 64));
                oMmp.Close();
            }
        }

        static Object[] ReadAnalog4096(JalvinixMMP oMmp, Int32 i32Point)
        {
            Assert.Equal(0, oMmp.ReadAnalogPointConfiguration4096(i32Point, out Int32 i32Type, out Single f32High, out Single f32Low,
                out Single f32Offset, out Single f32Gain, out Single f32Filter, out Boolean bWdEnabled, out Single f32Wd,
                out String sName, out Single f32LowerClamp, out Single f32UpperClamp));
            return new Object[] { i32Type, f32High, f32Low, f32Offset, f32Gain, f32Filter, bWdEnabled, f32Wd, sName, f32LowerClamp, f32UpperClamp };
        }

        [Fact]
        public void PointConfiguration4096AndNameRoundTrip()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                String sName50 = sLongName.Substring(0, 50);

                // Each overload in turn on one point; fields an overload does not send keep the earlier values.
                Assert.Equal(0, oMmp.WriteAnalogPointConfiguration4096(4095, 5, 20f, -20f, 1.5f, 3f, 0.5f, true, 2.5f, sLongName, -30f, 30f));
                Assert.Equal(new Object[] { 5, 20f, -20f, 1.5f, 3f, 0.5f, true, 2.5f, sName50, -30f, 30f }, ReadAnalog4096(oMmp, 4095));
                Assert.Equal(0, oMmp.WriteAnalogPointConfiguration4096(4095, 6, 40f, -40f, 0.25f, false, 4.5f, "Second", -50f, 50f));
                Assert.Equal(new Object[] { 6, 40f, -40f, 1.5f, 3f, 0.25f, false, 4.5f, "Second", -50f, 50f }, ReadAnalog4096(oMmp, 4095));
                Assert.Equal(0, oMmp.WriteAnalogPointConfiguration4096(4095, 7, 0.125f, true, 6.5f, "Third", -60f, 60f));
                Assert.Equal(new Object[] { 7, 40f, -40f, 1.5f, 3f, 0.125f, true, 6.5f, "Third", -60f, 60f }, ReadAnalog4096(oMmp, 4095));
                Assert.Equal(0, oMmp.WriteAnalogPointConfiguration4096(4095, 8, "Fourth"));
                Assert.Equal(new Object[] { 8, 40f, -40f, 1.5f, 3f, 0.125f, true, 6.5f, "Fourth", -60f, 60f }, ReadAnalog4096(oMmp, 4095));
                Assert.Equal(0, oMmp.WriteAnalogPointConfiguration4096(4095, 9));
                Assert.Equal(new Object[] { 9, 40f, -40f, 1.5f, 3f, 0.125f, true, 6.5f, "Fourth", -60f, 60f }, ReadAnalog4096(oMmp, 4095));

                // The module-type word (record offset 0) is written by no method: seed it.
                oBrain.Write(i64cBase4096 + 2 * 192, new Byte[] { 0, 0, 0, 11 }, 0, 4);
                Assert.Equal(0, oMmp.WriteDigitalPointConfiguration4096(2, true, JalvinixMMP.eDigitalFeature.QuadratureIndex, true, false, sLongName));
                Assert.Equal(0, oMmp.ReadDigitalPointConfiguration4096(2, out Int32 i32Module, out Int32 i32Type, out Int32 i32Feature,
                    out Boolean bWdEnabled, out Boolean bWdValue, out String sName));
                Assert.Equal(new Object[] { 11, 0, 0x41, true, false, sLongName.Substring(0, 51) },
                    new Object[] { i32Module, i32Type, i32Feature, bWdEnabled, bWdValue, sName });

                // The name field is 51 bytes at record offset 48, then a zero.
                Assert.Equal(0, oMmp.WritePointName4096(10, sLongName));
                Assert.Equal(0, oMmp.ReadPointName4096(10, out sName));
                Assert.Equal(sLongName.Substring(0, 51), sName);
                Byte[] byaryField = new Byte[52];
                Encoding.ASCII.GetBytes(sLongName, 0, 51, byaryField, 0);
                Assert.Equal(byaryField, oBrain.Read(i64cBase4096 + 10 * 192 + 48, 52));
                oMmp.Close();
            }
        }

        [Fact]
        public void Point4096OutsideRangeIsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(-1, oMmp.WriteAnalogPointConfiguration4096(4096, 1));
                StandIn.AssertFault(oMmp, false, true, "(0 to 4095)");
                Assert.Equal(-1, oMmp.ReadPointName4096(-1, out String sName));
                StandIn.AssertFault(oMmp, false, true, "(0 to 4095)");
                oMmp.Close();
            }
        }
    }
}
