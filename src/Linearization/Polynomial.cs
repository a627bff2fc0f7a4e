using System;

namespace Pelsarix.Linearization
{
    /// <summary>
    /// Polynomial approximation.
    /// </summary>
    public class Polynomial
    {
        /// <summary>
        /// The length is fixed by the constructor; index i holds the coefficient of x to the power
        /// i.
        /// </summary>
        internal double[] daryCoefficients = null;
        internal object objLock = new object();

        /// <summary>
        /// Defines the coefficients for the polynomial used in the computations.  Once set this cannot be changed.
        /// </summary>
        /// <param name="i32Order">The number of coefficients;</param>
        public Polynomial(int i32Order)
        {
            // An order of 0 makes an empty array, and Compute then throws when it reads element 0.
            daryCoefficients = new double[i32Order];
        }

        /// <summary>
        /// Set an individual coefficient within the polynomial.  
        /// </summary>
        /// <param name="i32Index">Coefficient in the range of 0 to i32Order - 1</param>
        /// <param name="dCoefficient">Coefficient value</param>
        /// <returns>True if the coefficient was is succesfully set.</returns>
        public bool SetCoefficient(int i32Index, double dCoefficient)
        {
            lock (this.objLock)
            {
                // An out-of-range index returns false and leaves the table untouched.
                if (i32Index >= 0 && i32Index < daryCoefficients.Length)
                {
                    daryCoefficients[i32Index] = dCoefficient;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Computes the polynomial equation using the coefficients set using Polynomial.SetCoefficient(..).
        /// </summary>
        /// <param name="dInput"></param>
        /// <returns></returns>
        public double Compute(double dInput)
        {
            double dOutput = 0.0;

            lock (this.objLock)
            {
                // Evaluates c0 + c1*x + c2*x^2 + ...; for example, coefficients {1, 2, 3} at x = 2
                // give 1 + 4 + 12 = 17. Unset coefficients stay 0.
                dOutput = daryCoefficients[0];
                for (int i32Index = 1; i32Index < daryCoefficients.Length; i32Index++)
                {
                    dOutput = dOutput + (daryCoefficients[i32Index] * Math.Pow(dInput, i32Index));
                }
            }
            return dOutput;
        }
    }
}
