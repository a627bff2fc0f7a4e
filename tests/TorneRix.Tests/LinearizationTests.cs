/*
 * Unit tests of the linearization classes and the CRC class, run with no brain. They check a
 * two-point line, ascending and descending piecewise tables with under and over flags, a
 * polynomial, and a Steinhart-Hart sensor with zero resistance rejected. The CRC-16 reverse method
 * is checked against the known check value for "123456789".
 */
using System.Text;
using Pelsarix.Crc;
using Pelsarix.Linearization;
using Xunit;

namespace TorneRix.Tests
{
    public class LinearizationTests
    {
        [Fact]
        public void LinearFitsTwoPointsAndRejectsEqualX()
        {
            Linear oLine = new Linear();
            // The line through (0,0) and (10,20) has slope 2, so 3.5 maps to 7.
            Assert.True(oLine.SetEquation(0, 0, 10, 20));
            Assert.Equal(7.0, oLine.Compute(3.5), 9);
            // Equal x values are rejected, and afterwards Compute gives NaN instead of a stale
            // result.
            Assert.False(oLine.SetEquation(5, 1, 5, 2));
            Assert.True(double.IsNaN(oLine.Compute(5)));
        }

        [Fact]
        public void PiecewiseLinearAscendingInterpolatesAndFlagsRange()
        {
            // The table has three entries with ascending x, so only indices 0 to 2 are accepted.
            PiecewiseLinear oTable = new PiecewiseLinear(3, true);
            oTable.SetLookupElement(0, 0, 0);
            oTable.SetLookupElement(1, 10, 100);
            oTable.SetLookupElement(2, 20, 50);
            Assert.False(oTable.SetLookupElement(3, 30, 0));
            // 15 lies between x = 10 and x = 20, so the output is 100 + (5/10) × (50 - 100) = 75.
            // The outputs do not have to be monotonic.
            Assert.True(oTable.Compute(15, out double dOutput, out bool bUnder, out bool bOver));
            Assert.Equal(75.0, dOutput, 9);
            // An input below the first x returns false and sets the under flag; above the last x
            // sets the over flag and the output is NaN.
            Assert.False(oTable.Compute(-1, out dOutput, out bUnder, out bOver));
            Assert.True(bUnder);
            Assert.False(oTable.Compute(21, out dOutput, out bUnder, out bOver));
            Assert.True(bOver);
            Assert.True(double.IsNaN(dOutput));
        }

        [Fact]
        public void PiecewiseLinearDescendingInterpolatesAndFlagsRange()
        {
            PiecewiseLinear oTable = new PiecewiseLinear(2, false);
            oTable.SetLookupElement(0, 100, 1);
            oTable.SetLookupElement(1, 0, 3);
            // With x descending, 25 lies between 100 and 0: 1 + (25 - 100) / (0 - 100) × (3 - 1) =
            // 2.5.
            Assert.True(oTable.Compute(25, out double dOutput, out bool bUnder, out bool bOver));
            Assert.Equal(2.5, dOutput, 9);
            // The flags follow the input value, not the table order: 101 is over and -1 is under,
            // even though the table starts at 100.
            Assert.False(oTable.Compute(101, out dOutput, out bUnder, out bOver));
            Assert.True(bOver);
            Assert.False(oTable.Compute(-1, out dOutput, out bUnder, out bOver));
            Assert.True(bUnder);
        }

        [Fact]
        public void PolynomialSumsPowers()
        {
            // There are three coefficients, for powers 0 to 2, so index 3 is rejected. At x = 2
            // the sum is 1 + 2 × 2 + 3 × 4 = 17.
            Polynomial oPoly = new Polynomial(3);
            oPoly.SetCoefficient(0, 1);
            oPoly.SetCoefficient(1, 2);
            oPoly.SetCoefficient(2, 3);
            Assert.False(oPoly.SetCoefficient(3, 4));
            Assert.Equal(17.0, oPoly.Compute(2), 9);
        }

        [Fact]
        public void SteinhartHartComputesKelvinAndRejectsZeroResistance()
        {
            // ln(e) = 1: 1 / (0.001 + 0.002 + 0.0005 + 0.0001) = 1 / 0.0036
            SteinhartHart oSensor = new SteinhartHart(0.001, 0.002, 0.0001, 0.0005);
            Assert.True(oSensor.Compute(System.Math.E, out double dKelvin));
            Assert.Equal(1.0 / 0.0036, dKelvin, 6);
            // A resistance of 0 has no logarithm, so Compute returns false.
            Assert.False(oSensor.Compute(0, out dKelvin));
        }

        [Fact]
        public void Crc16ReverseGivesTheStandardCheckValue()
        {
            Crc oCrc = new Crc(Crc.eCrcMethod.Crc16Reverse);
            byte[] byaryData = Encoding.ASCII.GetBytes("123456789");
            ushort u16Crc = 0;
            // The CRC value is passed by reference starting at 0 and holds the result when the
            // call returns.
            oCrc.GenerateCrc(byaryData, 0, byaryData.Length, ref u16Crc);
            Assert.Equal(0xBB3D, u16Crc);
        }
    }
}
