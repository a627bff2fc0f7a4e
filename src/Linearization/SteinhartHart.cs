using System;

namespace Pelsarix.Linearization
{
    /// <summary>
    /// Steinhart-Hart polynomial approximation used for Thermisters.
    /// </summary>
    public class SteinhartHart
    {
        /// <summary>
        /// The coefficients are fixed at construction; no setter exists.
        /// </summary>
        internal double dCoefA = 0.0;
        internal double dCoefB = 0.0;
        internal double dCoefC = 0.0;
        internal double dCoefSecond = 0.0;

        /// <summary>
        /// Configures the coefficients to use in the algorithm.
        /// </summary>
        /// <param name="dCoefA"></param>
        /// <param name="dCoefB"></param>
        /// <param name="dCoefC"></param>
        /// <param name="dCoefSecond"></param>
        public SteinhartHart(double dCoefA, double dCoefB, double dCoefC, double dCoefSecond)
        {
            this.dCoefA = dCoefA;
            this.dCoefB = dCoefB;
            this.dCoefC = dCoefC;
            this.dCoefSecond = dCoefSecond;
        }

        /// <summary>
        /// Computes the Temperature in Kelvin based on the input resistance in Ohms.
        /// </summary>
        /// <param name="dResistanceOhms">Input resistance.</param>
        /// <param name="dTemperature">Temperature Output in Kelvin.</param>
        /// <returns></returns>
        public bool Compute(double dResistanceOhms, out double dTemperature)
        {
            dTemperature = 0.0;

            // Make sure the input is valid (must be greater then zero).
            if (dResistanceOhms > 0.0)
            {
                // Computes T = 1 / (A + B*ln R + D*(ln R)^2 + C*(ln R)^3) in Kelvin, where D is
                // dCoefSecond, so C goes with the cubic term. A denominator of zero gives
                // infinity, not failure.
                dTemperature = 1.0 / (dCoefA + (dCoefB * Math.Log(dResistanceOhms)) + (dCoefSecond * Math.Pow(Math.Log(dResistanceOhms), 2)) + (dCoefC * Math.Pow(Math.Log(dResistanceOhms), 3)));

                // Return, with success.
                return true;
            }

            // Return, with failure.
            return false;
        }
    }
}
