using System;

namespace Pelsarix.Linearization
{
    /// <summary>
    /// Lookup table of (x, y) points joined by straight segments; x must be monotonic in the
    /// direction given to the constructor.
    /// </summary>
    public class PiecewiseLinear
    {
        /// <summary>
        /// Both arrays are created at the same length and always filled together, so an index
        /// refers to the same point in each.
        /// </summary>
        internal double[] daryInput = null;
        internal double[] daryOutput = null;
        internal bool bAscendingInput;
        internal object objLock = new object();

        /// <summary>
        /// Initializes the number of lookup table elements in the piecewise linear data set.
        /// </summary>
        /// <param name="i32Length"></param>
        /// <param name="bAscendingInput">Set to TRUE if the lookup table is in ascending order. Set to False if the lookup table is in descending order.</param>
        #region PiecewiseLinear

        public PiecewiseLinear(int i32Length, bool bAscendingInput)
        {
            daryInput = new double[i32Length];
            daryOutput = new double[i32Length];
            this.bAscendingInput = bAscendingInput;
        }

        #endregion

        /// <summary>
        /// Set the values in the lookup table.
        /// 
        /// The values in an ascendingInput must be in ascending order, while descendingInput
        /// values must alwasy be in descending order.
        /// 
        /// </summary>
        /// <param name="i32Index">Zero to i32Length - 1</param>
        /// <param name="dInput">The EU input to be used for the computation (x values)</param>
        /// <param name="dOutput">The output for this line (Y value).</param>
        /// <returns></returns>
        public bool SetLookupElement(int i32Index, double dInput, double dOutput)
        {
            lock (this.objLock)
            {
                // The bound check uses only the input array, which is valid because both arrays
                // share one length.
                if (i32Index >= 0 && i32Index < daryInput.Length)
                {
                    daryInput[i32Index] = dInput;
                    daryOutput[i32Index] = dOutput;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Computes the value of Y based on the value of X.  This computation will return a value if it is within one of the configured lines.
        /// </summary>
        /// <param name="dInput">Input value to be computed.  A Value between the smallest X and largest X will compute.  X can also take the dUnderRange/dOverRange value set.</param>
        /// <param name="dOutput">Value of Y based on the lines configured.  May be NaN.</param>
        /// <param name="bUnderRange">True, if the computation was outside the smallest X value (defined by ascending/descending). False if not.</param>
        /// <param name="bOverRange"> True, if the computation was outside the largest X value (defined by ascending/descending). False if not.</param>
        /// <returns>True if the comutation succeeded, false if not.</returns>
        public bool Compute(double dInput, out double dOutput, out bool bUnderRange, out bool bOverRange)
        {
            int i32Index;
            int i32Index2;
            // Compute gets a fresh Linear for each call, so segment slopes are recomputed every
            // time rather than cached.
            Linearization.Linear VirtualLine = new Linearization.Linear();
            bool bRetVal = false;

            // Set default output values.
            dOutput = double.NaN;
            bUnderRange = false;
            bOverRange = false;

            lock (this.objLock)
            {
                // Verify the count is at least two;
                if ((null != daryInput) && (null != daryOutput))
                {
                    // At least two points are needed to form one segment; shorter tables return
                    // false and NaN with neither range flag set.
                    if ((daryInput.Length > 1) && (daryOutput.Length > 1))
                    {
                        if (true == bAscendingInput)
                        {
                            // Out-of-range inputs are flagged and never extrapolated.
                            if (dInput < daryInput[0])
                            {
                                // Under Range of the first element.
                                bUnderRange = true;
                            }
                            else if (dInput > daryInput[daryInput.Length - 1])
                            {
                                // Over the final range
                                bOverRange = true;
                            }
                            else
                            {
                                // Run the computations between the two appropriate units.
                                for (i32Index = 0; i32Index < daryInput.Length - 1; i32Index++)
                                {
                                    i32Index2 = i32Index + 1;
                                    // Check to see if the value falls between the two points, if so compute it.
                                    if ((dInput >= daryInput[i32Index]) && (dInput <= daryInput[i32Index2]))
                                    {
                                        // If two neighbouring x values are equal, SetEquation
                                        // fails and Compute yields NaN, yet the method still
                                        // returns true.
                                        VirtualLine.SetEquation(this.daryInput[i32Index], this.daryOutput[i32Index], this.daryInput[i32Index2], this.daryOutput[i32Index2]);
                                        dOutput = VirtualLine.Compute(dInput);
                                        bRetVal = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In descending order the first element is the largest x, so a value
                            // above it counts as over-range, not under-range.
                            if (dInput > daryInput[0])
                            {
                                // Over the first range
                                bOverRange = true;
                            }
                            else if (dInput < daryInput[daryInput.Length - 1])
                            {
                                // Under the last range
                                bUnderRange = true;
                            }
                            else
                            {
                                // Run the computations between the two appropriate units.
                                for (i32Index = 0; i32Index < daryInput.Length - 1; i32Index++)
                                {
                                    i32Index2 = i32Index + 1;
                                    // Check to see if the value falls between the two points, if so compute it.
                                    if ((dInput <= daryInput[i32Index]) && (dInput >= daryInput[i32Index2]))
                                    {
                                        VirtualLine.SetEquation(this.daryInput[i32Index], this.daryOutput[i32Index], this.daryInput[i32Index2], this.daryOutput[i32Index2]);
                                        dOutput = VirtualLine.Compute(dInput);
                                        bRetVal = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bRetVal;
        }
    }
}
