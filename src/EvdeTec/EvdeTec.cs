using System;
using OCBISTData;

namespace EvdeTec
{
    /// <summary>
    /// Packs an implied volatility and its status into one double: value = status * 100000 + iv.
    /// For example status 2 with iv 0.3 gives 200000.3. This only holds while 0 &lt;= iv &lt;
    /// 100000.
    /// </summary>
    public static class IVConverter
    {
        const int StatusBASE = 100000;
        public static IVStatusType GetIvStatus(double d)
        {
            // Integer division by the base removes the iv part. The (int) cast truncates, so a
            // negative packed value maps toward status 0.
            return (IVStatusType)((int)d / StatusBASE);
        }
        public static double GetIv(double d)
        {
            // The remainder gives back the iv. Rounding to Log10(100000) = 5 decimals drops the
            // floating-point noise that the packing adds, so any precision finer than 1e-5 is
            // lost.
            return Math.Round(d % StatusBASE, (int)Math.Log(StatusBASE, 10));
        }
        public static double MergeStatus(double iv, IVStatusType st)
        {
            return ((int)st * (double)StatusBASE) + iv;
        }
    }

    /// <summary>
    /// Entry points for pricing, Greeks and implied volatility. All work goes through OCClass2010
    /// routines, with time converted from days to years over 365.
    /// </summary>
    public class Binominal
    {

        #region Definitions
        public struct IVStruct
        {
            public double implVol;
            public int iterations;
            public IVStatusType Status;
        }
        #endregion

        #region Routines

        #region Gateway Models
        /// <summary>
        /// Expired contracts and a zero asset price return intrinsic value. A non-positive
        /// volatility returns 0 rather than intrinsic value.
        /// </summary>
        public static double CalculateTV(ref SyvoFenStruct OCS)
        {
            if (OCS.DaysToSettlement <= 0)
            {
                    return OCClass2010.GetIntrinsicValue(OCS.AssetPrice, OCS.OptionType, OCS.StrikePrice);
            }
            if (OCS.AssetPrice == 0)
            {
                return OCClass2010.GetIntrinsicValue(OCS.AssetPrice, OCS.OptionType, OCS.StrikePrice);
            }
            if (OCS.Volatility <= 0)
            {
                return 0;
            }

            double t = OCS.DaysToSettlement / 365.0;
            double c = OCClass2010.GetCostOfCarry(OCS.AssetType, OCS.Rate, OCS.Yield, OCS.ForeignRate);

            return OCClass2010.GetApproxOptionPrice_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, c, OCS.Volatility, OCS.ModelType, OCS.Branches, OCS.OptionStyle);
        }

        /// <summary>
        /// Expired contracts and non-positive asset or option prices return zero volatility with
        /// status OK, not an error status. Callers cannot tell these apart from a real zero result.
        /// </summary>
        public static IVStruct CalculateIV(ref SyvoFenStruct OCS)
        {
            IVStruct ivs;

            ivs.implVol = 0;
            ivs.iterations = 0;
            ivs.Status = IVStatusType.OK;
            if (OCS.DaysToSettlement <= 0)
            {
                return ivs;
            }

            if (OCS.AssetPrice <= 0)
            {
                return ivs;
            }
            if (OCS.OptionPrice <= 0)
            {
                return ivs;
            }

            double t = OCS.DaysToSettlement / 365.0;
            // Carry is written back into the caller's struct as a side effect.
            OCS.Carry = OCClass2010.GetCostOfCarry(OCS.AssetType, OCS.Rate, OCS.Yield, OCS.ForeignRate);
            return (CalculateIV_RAR(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.OptionPrice, OCS.ModelType, OCS.Branches, OCS.OptionStyle));
        }

        #endregion


        #region Calculated Greeks
        /// <summary>
        /// Outputs are written into the ref struct. Degenerate inputs zero every Greek, so stale
        /// values from an earlier call never remain.
        /// </summary>
        public static void CalculateGreeks(ref SyvoFenStruct OCS)
        {
            if (OCS.DaysToSettlement <= 0)
            {
                OCS.Delta = 0;
                OCS.Theta = 0;
                OCS.Rho = 0;
                OCS.Gamma = 0;
                OCS.Vega = 0;
                // At expiry, a call in or at the money keeps delta 1 and a put keeps delta -1.
                // At-the-money counts as in the money for both types.
                if ((OCS.OptionType == OCClass2010.CallOption) && (OCS.StrikePrice <= OCS.AssetPrice))
                {
                    OCS.Delta = 1;
                    return;
                }
                if ((OCS.OptionType == OCClass2010.PutOption) && (OCS.StrikePrice >= OCS.AssetPrice))
                {
                    OCS.Delta = -1;
                }
                return;
            }
            if (OCS.AssetPrice <= 0)
            {
                OCS.Delta = 0;
                OCS.Theta = 0;
                OCS.Rho = 0;
                OCS.Gamma = 0;
                OCS.Vega = 0;
                return;
            }
            if (OCS.Volatility <= 0)
            {
                OCS.Delta = 0;
                OCS.Theta = 0;
                OCS.Rho = 0;
                OCS.Gamma = 0;
                OCS.Vega = 0;
                return;
            }

            double t = OCS.DaysToSettlement / 365.0;
            OCS.Carry = OCClass2010.GetCostOfCarry(OCS.AssetType, OCS.Rate, OCS.Yield, OCS.ForeignRate);
            OCS.Delta = OCClass2010.GetDelta_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
            OCS.Theta = OCClass2010.GetTheta_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
            OCS.Gamma = OCClass2010.GetGamma_BL(OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
            OCS.Vega = OCClass2010.GetVega_BL(OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
            OCS.Rho = OCClass2010.GetRho_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
        }
        #endregion


        #region Private Routines
        /// <summary>
        /// Runs on the infoRequested bit flags in this order: implied volatility first, then price,
        /// then Greeks. Price and Greeks read OCS.Volatility, which may have just been set by the
        /// implied-volatility step.
        /// </summary>
        public static void SyvoFen_RAR(ref SyvoFenStruct OCS)
        {
            if (OCS.DaysToSettlement <= 0)
            {
                OCS.Delta = 0;
                OCS.Theta = 0;
                OCS.Rho = 0;
                OCS.Gamma = 0;
                OCS.Vega = 0;
                OCS.OptionPrice = 0;
                if ((OCS.OptionType == OCClass2010.CallOption) && (OCS.StrikePrice <= OCS.AssetPrice))
                {
                    OCS.Delta = 1;
                }
                else if ((OCS.OptionType == OCClass2010.PutOption) && (OCS.StrikePrice >= OCS.AssetPrice))
                {
                    OCS.Delta = -1;
                }
                OCS.OptionPrice = OCClass2010.GetIntrinsicValue(OCS.AssetPrice, OCS.OptionType, OCS.StrikePrice);

                return;
            }
            if (OCS.AssetPrice == 0)
            {
                OCS.Delta = 0;
                OCS.Theta = 0;
                OCS.Rho = 0;
                OCS.Gamma = 0;
                OCS.Vega = 0;
                OCS.OptionPrice = OCClass2010.GetIntrinsicValue(OCS.AssetPrice, OCS.OptionType, OCS.StrikePrice);
                return;
            }

            double packedIv = 0;

            #region General Variables
            double t = OCS.DaysToSettlement / 365.0;
            OCS.Carry = OCClass2010.GetCostOfCarry(OCS.AssetType, OCS.Rate, OCS.Yield, OCS.ForeignRate);
            #endregion

            #region Implied Volatility Calculation
            IVStatusType ivStatus = IVStatusType.OK;
            if ((OCS.infoRequested & (int)OCSFlags.fqOptionImplVol) != 0)
            {
                // A zero market price clears volatility and all Greeks and returns early, leaving
                // OptionPrice untouched.
                if (OCS.OptionPrice == 0)
                {
                    OCS.Delta = 0;
                    OCS.Theta = 0;
                    OCS.Rho = 0;
                    OCS.Gamma = 0;
                    OCS.Vega = 0;
                    OCS.Volatility = 0;
                    return;
                }

                IVStruct ivs = CalculateIV_RAR(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.OptionPrice, OCS.ModelType, OCS.Branches, OCS.OptionStyle);
                // The packed form is kept apart because OCS.Volatility must hold the plain iv for
                // the price and Greek steps below. It is written back only at the end.
                packedIv = IVConverter.MergeStatus(ivs.implVol, ivs.Status);
                OCS.Volatility = ivs.implVol;
                ivStatus = ivs.Status;
            }

            //At this point, the IV has been determined.  If all that's asked for is the IV, then no need for further calculations
            //Reset the Greeks as no volatility valid volatility was found
            if (ivStatus == IVStatusType.NE) //No volatility, no greeks
            {
                OCS.Delta = 0;
                OCS.Theta = 0;
                OCS.Rho = 0;
                OCS.Gamma = 0;
                OCS.Vega = 0;
                OCS.Volatility = 0;

                if (OCS.OptionType == OCClass2010.CallOption)
                {
                    OCS.Delta = 1;
                }
                else if (OCS.OptionType == OCClass2010.PutOption)
                {
                    OCS.Delta = -1;
                }
            }
            #endregion

            #region Option Price Calculation
            if ((OCS.infoRequested & (int)OCSFlags.fqOCOptionPrice) != 0)
            {
                // A volatility of zero or less, including after NE, zeroes the price and the
                // Greeks, keeps the NE delta and returns with the packed iv written back.
                if (OCS.Volatility <= 0)
                {
                    if (ivStatus != IVStatusType.NE)
                    {
                        OCS.Delta = 0;
                    }
                    OCS.Theta = 0;
                    OCS.Rho = 0;
                    OCS.Gamma = 0;
                    OCS.Vega = 0;
                    OCS.OptionPrice = 0;
                    if ((OCS.infoRequested & (int)OCSFlags.fqOptionImplVol) != 0)
                    {
                        OCS.Volatility = packedIv;
                    }
                    return;
                }
                else
                {
                    OCS.OptionPrice = OCClass2010.GetApproxOptionPrice_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility, OCS.ModelType, OCS.Branches, OCS.OptionStyle);
                }
            }
            #endregion

            #region Greek Calculation
            //No volatility, no greeks
            if (ivStatus != IVStatusType.NE)
            {
                // Any single Greek flag triggers all five Greek calculations.
                if ((OCS.infoRequested & ((int)OCSFlags.fqOCDelta + (int)OCSFlags.fqOCTheta + (int)OCSFlags.fqOCRho + (int)OCSFlags.fqOCGamma + (int)OCSFlags.fqOCVega)) != 0)
                {
                    OCS.Delta = OCClass2010.GetDelta_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
                    OCS.Theta = OCClass2010.GetTheta_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
                    OCS.Gamma = OCClass2010.GetGamma_BL(OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
                    OCS.Vega = OCClass2010.GetVega_BL(OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
                    OCS.Rho = OCClass2010.GetRho_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, t, OCS.Rate, OCS.Carry, OCS.Volatility);
                }
            }
            #endregion

            //Merge the ValidIV and IV as this information is transferred back to the calling routine in the Volatility
            if ((OCS.infoRequested & (int)OCSFlags.fqOptionImplVol) != 0)
            {
                // From here on, Volatility holds the packed status-plus-iv double, to be decoded
                // with IVConverter.
                OCS.Volatility = packedIv;
            }


        }

        #region Tests
        /// <summary>
        /// Bisection on volatility against the tree price. trialPrice is the price at
        /// trialVolatility, and lowVolatility and highVolatility are the bracket ends. iteration
        /// counts tree evaluations, starting at 2 for the two probes at volatilities 0.1 and 5.
        /// </summary>
        private static IVStruct CalculateIV_RAR(
            int optionType, 
            double assetPrice, 
            double optionStrike, 
            double yearsLeft, 
            double rate, 
            double carry, 
            double targetOptionPrice,
            int modelType,
            int branches,
            int optionStyle)
        {
            IVStruct ivs;

            //Establish a range of Option Prices along with associated Volatility (could be static is presence of Vega)
            double lower = OCClass2010.GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike, yearsLeft, rate, carry, 0.1, modelType, branches, optionStyle);
            double upper = OCClass2010.GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike, yearsLeft, rate, carry, 5, modelType, branches, optionStyle);

            //Start off with an iteration changing the util to 5 and 0.1
            int iteration = 2;

            //Some quick parameter checks - LOOPLESS calculations
            if (targetOptionPrice < 0.001) // Option price under 0.1 cent, there is always an IV, but vol would be near 0.
            {
                ivs.implVol = 0;
                ivs.iterations = iteration;
                ivs.Status = IVStatusType.ZeroExtrinsicOTM_Vol0;
                return ivs;
            }

            // Checks run in a fixed order: near-zero price, below intrinsic, near-zero extrinsic,
            // then extrinsic close to the asset price. Each returns volatility 0 with its own
            // status.
            double extrinsic = targetOptionPrice - OCClass2010.GetIntrinsicValue(assetPrice, optionType, optionStrike);
            if (extrinsic < 0) //Option price is less than intrinsic || IV undefined
            {
                ivs.implVol = 0;
                ivs.iterations = iteration;
                ivs.Status = IVStatusType.NE;
                return ivs;
            }
            if (extrinsic < 0.001)
            {
                ivs.implVol = 0;
                ivs.iterations = iteration;
                ivs.Status = IVStatusType.ZeroExtrinsicITM_Parity;
                return ivs;
            }
            if (assetPrice - extrinsic < 0.001)
            {
                ivs.implVol = 0;
                ivs.iterations = iteration;
                ivs.Status = IVStatusType.CompressedExtrinsic_Parity;
                return ivs;
            }

            //Establish candidates
            double trialPrice = 0;
            double trialVolatility = 0;
            double lowVolatility = 0.001;
            double highVolatility = 15.0;

            
            //Some quick bounds checking to ensure that the result lies within a reasonable range

            //If the option price is less than the lower option price, then change the bounds of the binominal tree search
            if (targetOptionPrice <= lower)
            {
                lowVolatility = 0;
                highVolatility = 0.1;

                trialPrice = lower;
                trialVolatility = highVolatility;
            }

            //If the option price is greater than the lower option, but less than the upper option, then change the bounds of the binominal tree search
            else if (targetOptionPrice <= upper)
            {
                lowVolatility = 0.1;
                highVolatility = 5;

                trialPrice = upper;
                trialVolatility = highVolatility;
            }

            //If the option price is greater than the upper option price, then change the bounds of the binominal tree search
            if (targetOptionPrice > upper)
            {
                lowVolatility = 5.0;
                highVolatility = 15.15;
                double upper15 = OCClass2010.GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike, yearsLeft, rate, carry, 15, modelType, branches, optionStyle);
                iteration++;
                if (targetOptionPrice > upper15)
                {
                    ivs.implVol = 15;
                    ivs.iterations = iteration;
                    ivs.Status = IVStatusType.IV_Greater_1500;
                    return ivs;
                }
            }

            //Set the tolderance of the calculation, just because 2 double numbers are equal, doesn't mean the answers are accurate
            double tolerance = 9.999999999999999E-10;

            //Run the bisection
            while ((iteration <= 75) && (Math.Abs(trialPrice - targetOptionPrice) > tolerance))
            {
                // Takes the midpoint of the bracket. For example, with a bracket of 0.1 to 5 the
                // first trial is 0.1 + 4.9*0.5 = 2.55.
                trialVolatility = lowVolatility + Math.Abs(highVolatility - lowVolatility) * 0.5;
                trialPrice = OCClass2010.GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike, yearsLeft, rate, carry, trialVolatility, modelType, branches, optionStyle);
                iteration++;

                // The bracket moves on the assumption that price rises with volatility.
                if (trialPrice < targetOptionPrice)
                {
                    lowVolatility = trialVolatility;
                }
                else
                {
                    highVolatility = trialVolatility;
                }
            }

            //Final bounds check
            double bumpedVolatility = trialVolatility + 0.01;
            // The price is taken again at trial volatility + 0.01. A change below 1e-6 means price
            // is insensitive to volatility, so the result is reported as volatility 0 with the
            // Tiny_Vega status.
            double bumpedPrice = OCClass2010.GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike, yearsLeft, rate, carry, bumpedVolatility, modelType, branches, optionStyle);
            iteration++;

            //Check that the value of 1%, 1 tic is tthe correct price if the volatility got to an upper cycle
            double vegaPrice = bumpedPrice - trialPrice;
            IVStatusType statusmsg = IVStatusType.OK;
            if (vegaPrice < 0.000001)
            {
                trialVolatility = 0;
                statusmsg = IVStatusType.Tiny_Vega_Vol0; //No volatility, no movement, like a frozen date, no result
            }
            else if (iteration < 75)
            {
                statusmsg = IVStatusType.OK; //completed
            }
            else 
            {
                statusmsg = IVStatusType.NoConverge; //Failed to converge within 75 iterations
            }
            ivs.implVol = trialVolatility;
            //Write the results
            ivs.iterations = iteration;
            ivs.Status = statusmsg;

            return ivs;
        }
        #endregion
        #endregion

        #endregion

        #region Utilities

        /// <summary>
        /// PercentToDouble converts a percentage to an approx double comparable with the options market value
        /// </summary>
        /// <param name="OCS"></param>
        /// 
        public static double PercentToDouble(ref SyvoFenStruct OCS)
        {
            return PercentToDouble(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice, (OCS.DaysToSettlement / 365.0), OCS.Rate, OCS.Carry, OCS.OptionPrice, OCS.ModelType, OCS.Branches, OCS.OptionStyle, OCS.Volatility);
        }

        /// <summary>
        /// Bisects asset price between 0.01 and 10000 until the tree price is within 0.005 of twice
        /// targetOptionPrice. It returns that asset price as a percent move from assetPrice. A zero
        /// assetPrice divides by zero.
        /// </summary>
        public static double PercentToDouble(
            int optionType,
            double assetPrice,
            double optionStrike,
            double yearsLeft,
            double rate,
            double carry,
            double targetOptionPrice,
            int modelType,
            int branches,
            int optionStyle,
            double vol
            )
        {

            //Set the tolerance of the calculation, just because 2 double numbers are equal, doesn't mean the answers are accurate
            int iteration = 0;
            int maxIterations = 75;
            double lowAssetPrice = 0.01;
            double highAssetPrice = 10000;
            double trialAssetPrice = 0;
            double tolerance = 0.005;

            double optionPrice = 0;
            double doubledPrice = 0;

            // Targets below 0.01 return 0 without searching.
            if (targetOptionPrice < 0.01)
            {
                return 0;
            }
            else
            {
                doubledPrice = targetOptionPrice * 2;
            }

            while ((iteration <= maxIterations) && (Math.Abs(optionPrice - doubledPrice) > tolerance))
            {
                trialAssetPrice = lowAssetPrice + Math.Abs(highAssetPrice - lowAssetPrice) * 0.5;

                optionPrice = OCClass2010.GetApproxOptionPrice_BL(optionType, trialAssetPrice, optionStrike, yearsLeft, rate, carry, vol, modelType, branches, optionStyle);

                // Stops with 0 if the pricer yields NaN at some trial asset price.
                if (Double.IsNaN(optionPrice))
                {
                    return 0;
                }

                iteration++;

                // Calls gain value as the asset rises and puts lose value, so the bracket ends
                // swap between the two types. Other type codes never narrow the bracket.
                if (optionType == OCClass2010.CallOption)
                {
                    if (optionPrice < doubledPrice)
                    {
                        lowAssetPrice = trialAssetPrice;
                    }
                    else
                    {
                        highAssetPrice = trialAssetPrice;
                    }
                }
                else if (optionType == OCClass2010.PutOption)
                {
                    if (optionPrice < doubledPrice)
                    {
                        highAssetPrice = trialAssetPrice;
                    }
                    else
                    {
                        lowAssetPrice = trialAssetPrice;
                    }
                }
            }
            return ((trialAssetPrice - assetPrice) / assetPrice) * 100;
        }
        #endregion
    }
}
