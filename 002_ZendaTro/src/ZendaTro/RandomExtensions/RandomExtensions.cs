using System;
using dortelor.tech;

namespace ZendaTro.RandomExtensions
{
    public static class RandomExtensions
    {
        /// <summary>
        /// One draw from the normal distribution the parameters give: the last two values are the
        /// mean and the sigma, and a value before them is added to the draw. The draw is not
        /// clamped.
        /// </summary>
        public static double Gaussian(this IRandom r, GaussianParams p)
        {
            int n = p.Count;
            double value = r.NextGauss(p[n - 2], p[n - 1]);
            if (n > 2)
            {
                value += p[0];
            }
            return value;
        }
    }
}
