using System;
using EvdeTec;

namespace OCIndicators
{
    /// <summary>
    /// Single- and double-barrier probabilities for a lognormal price with the given drift and
    /// volatility. All of them share d = drift − σ²/2 as the drift of the log price.
    /// </summary>
    public static class PriceProb
    {
        /// <summary>
        /// Probability that a down and out option will expire in the money.  Single Barrier.  
        /// </summary>
        public static double ProbPTBB(double drift, double stddev, double time, 
            double upBarrier, double ST) 
        { double d = drift - (stddev * stddev) / 2;
            // Uses the local snorm approximation instead of OCClass2010.CND_BL, so results can
            // differ slightly from methods that call CND_BL.
            return snorm((Math.Log(upBarrier / ST) - d * time) / (stddev * (Math.Sqrt(time))));
        }
        
        /// <summary>
        /// Probability that an up and out option will expire in the money.  Single Barrier.  
        /// </summary>
        public static double ProbPTUB(double drift, double stddev, double time, 
            double downBarrier, double startPrice)
        { double d = drift - (stddev * stddev) / 2;
            return 1 - OCClass2010.CND_BL((Math.Log(downBarrier / startPrice) - d * time) / 
            (stddev * (Math.Sqrt(time))));
        }
        
        /// <summary>
        /// This is most likely used for a down and out option.  Price will be knocked out if it
        /// increases to the barrier level and then closes in the money.  Single Barrier. 
        /// </summary>
        public static double ProbMaxPTUB(double drift, double stddev, double time, 
            double upBarrier, double startPrice)
        {  double d = drift - (stddev * stddev) / 2;
            // The first term covers ending past the barrier. The second uses the reflection factor
            // (H/S)^(2d/σ²) to count paths that reached the barrier and came back.
            return OCClass2010.CND_BL((-Math.Log(upBarrier / startPrice) + d * time) / 
            (stddev * (Math.Sqrt(time)))) + Math.Pow(upBarrier / startPrice, (2 * d) / 
            (stddev * stddev)) * snorm((-Math.Log(upBarrier / startPrice) 
            - d * time) / (stddev * (Math.Sqrt(time))));
        } 
        
        /// <summary>
        /// This is most likely used for an up and out option.  Price is is knocked out if it decreases
        /// to the barrier level and then closes in the money.  Single Barrer.  
        /// </summary>
        public static double ProbMaxPTBB(double drift, double stddev, double time, 
            double upBarrier, double startPrice)
        { double d = drift - (stddev * stddev) / 2; return 1 - (OCClass2010.CND_BL
            ((-Math.Log(upBarrier / startPrice) + d * time) / (stddev * (Math.Sqrt(time)))) 
            + Math.Pow(upBarrier / startPrice, (2 * d) / (stddev * stddev)) *
            snorm((-Math.Log(upBarrier / startPrice) - d * time) / 
            (stddev * (Math.Sqrt(time)))));
        }

        /// <summary>
        /// This is most likely used for a down and in option.  Option is in the money if it closes
        /// in the money and at its knock in time.  Single Barrier. 
        /// </summary>
        public static double ProbMinPTBB(double drift, double stddev, double time, 
            double downBarrier, double startPrice)
        {  double d = drift - (stddev * stddev) / 2; return OCClass2010.CND_BL
            ((Math.Log(downBarrier / startPrice) - d * time) / (stddev * (Math.Sqrt(time)))) + 
            Math.Pow(downBarrier / startPrice, (2 * d) / (stddev * stddev)) * snorm
            ((Math.Log(downBarrier / startPrice) + d * time) / (stddev * (Math.Sqrt(time))));
        }

        /// <summary>
        /// This is most likely used for an up and in option.  Option is in the money if it closes
        /// in the money and at its knock in time.  Single Barrier.
        /// </summary>
        public static double ProbMinPTUB(double drift, double stddev, double time, 
            double downBarrier, double startPrice)
        { double d = drift - (stddev * stddev) / 2; return 1 - (OCClass2010.CND_BL
            ((Math.Log(downBarrier / startPrice) - d * time) / (stddev * (Math.Sqrt(time))))
            + Math.Pow(downBarrier / startPrice, (2 * d) / (stddev * stddev)) * snorm
            ((Math.Log(downBarrier / startPrice) + d * time) / (stddev * (Math.Sqrt(time)))));
        }

        /// <summary>
        /// This is most likely used for an up and out option.  Price is is knocked out if it still
        /// within the barrier at its knock in time.  Double Barrier.  
        /// </summary>
        public static double ProbFPBBMaxPTUB(double drift, double stddev, double time,
            double upBarrier, double K1, double startPrice)
        { double d = drift - (stddev * stddev) / 2;
            // The strike enters through a log term reflected across the barrier: ln(K1/S) −
            // 2·ln(H/S).
            return Math.Pow(upBarrier / startPrice, (2 * d) / (stddev * stddev)) * 
            OCClass2010.CND_BL((Math.Log(K1 / startPrice) - 2 * 
            Math.Log(upBarrier / startPrice) - d * time) / (stddev * (Math.Sqrt(time))));
        }

        /// <summary>
        /// This should be called on a down and out option.  Price is knocked out if it still
        /// within the barrier at its knock in time.  Double Barrier.  
        /// </summary>
        public static double ProbFPUBMinPTBB(double drift, double stddev, double time, 
            double downBarrier, double K2, double startPrice)
        { double d = drift - (stddev * stddev) / 2; return Math.Pow(downBarrier / startPrice, 
            (2 * d) / (stddev * stddev)) * OCClass2010.CND_BL((-Math.Log(K2 / startPrice) + 
            2 * Math.Log(downBarrier / startPrice) + d * time) / (stddev * (Math.Sqrt(time))));
        }

        #region HELPER FUNCTION
        /// <summary>
        /// Polynomial approximation of the standard normal CDF, accurate to about 1e-7.
        /// </summary>
        private static double snorm(double sigma) 
        {
            double returnValue;
            // 0.3989423 is 1/√(2π), so this is the normal density at sigma.
            double APRIME = 0.3989423 * Math.Exp(-(sigma * sigma) * 0.5);
            double BPRIME = (1 / (1 + 0.2316419 * Math.Abs(sigma)));
            //exp function is as follows
            double FIRST = BPRIME * BPRIME;
            //2nd exp
            double SECOND = FIRST * BPRIME;
            double THIRD = SECOND * BPRIME;
            double FOURTH = THIRD * BPRIME;
            // these are the component parts
            double Part1 = (0.3193815 * BPRIME);
            double Part2 = (-0.3565638 * FIRST);
            double Part3 = (1.781478 * SECOND);
            double Part4 = (-1.821256 * THIRD);
            double Part5 = (1.330274 * FOURTH);
            double TAIL = APRIME * (Part1 + Part2 + Part3 + Part4 + Part5);
            double Final = 1 - TAIL;

            // Negative inputs use symmetry: N(−x) = 1 − N(x). A NaN input fails both comparisons
            // and throws.
            if (sigma >= 0)
            { returnValue = Final; }
            else if (sigma < 0)
            { returnValue = 1 - Final; }// fudge for when its -INF
            else
            { throw new Exception("Sigma was NaN!"); }

            return returnValue;
        }
        #endregion
    }
}
