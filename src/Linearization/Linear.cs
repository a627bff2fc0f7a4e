namespace Pelsarix.Linearization
{
    /// <summary>
    /// Linear Interpolation.
    /// </summary>
    public class Linear
    {
        /// <summary>
        /// Slope and intercept are only meaningful while bSet is true; Compute checks the flag, not
        /// these fields.
        /// </summary>
        internal double dSlope;
        internal double dIntercept;
        /// <summary>
        /// The lock makes SetEquation's three-field update atomic, so Compute never sees a new
        /// slope paired with an old intercept.
        /// </summary>
        internal object objLock = new object();
        internal bool bSet = false;

        /// <summary>
        /// Configures a Linear computation with two points.  This must be called before calling Linear.Compute.
        /// </summary>
        /// <param name="dInput1"></param>
        /// <param name="dOutput1"></param>
        /// <param name="dInput2"></param>
        /// <param name="dOutput2"></param>
        /// <returns>True if the input points are valid, false if they are not</returns>
        public bool SetEquation(double dInput1, double dOutput1, double dInput2, double dOutput2)
        {
            // The slope formula is Y2 - Y1/X2 - X1 
            double denominator = dInput2 - dInput1;
            lock (this.objLock)
            {
                // Equal X values would give a vertical line, so the equation is marked unset and
                // Compute returns NaN. Example: (0,0) and (10,20) give slope 2 and intercept 0.
                if (denominator != 0.0)
                {
                    dSlope = (dOutput2 - dOutput1) / (denominator);
                    dIntercept = dOutput2 - (dSlope * dInput2);
                    bSet = true;
                }
                else
                {
                    bSet = false;
                }
                return bSet;
            }
        }

        /// <summary>
        /// Computes the output value based on the input value for the lines in EU space.
        /// </summary>
        /// <param name="dInput">Value between the X1 and X2 values.</param>
        /// <returns>Value of Y based on the lines configured.  This will be NaN if computed on an input outside of the valid input.</returns>
        public double Compute(double dInput)
        {
            lock (this.objLock)
            {
                if (bSet == true)
                {
                    return ((dInput * dSlope) + dIntercept);
                }
                else
                {
                    return double.NaN;
                }
            }
        }
    }
}
