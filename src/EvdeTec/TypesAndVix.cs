/*
 * Declares the numeric codes and value structs used by the option-pricing code, and computes a
 * 30-day volatility index from two option chains. VolatilityIndex_VSE drives the work: for each
 * chain it finds a forward price and the strike at or below it. It passes the chain to filter,
 * which keeps bid-bearing puts below that strike and calls at or above it.
 * calculateContributionSum then weights their mid prices by strike spacing. The two variances are
 * blended by time to expiry into one annualized figure; nothing is shared between calls.
 */
using System;
using System.Linq;

namespace EvdeTec
{
    public enum InstrumentCategory
    {
        /// <summary>
        /// Values 1 and 11 to 14 have no name, so casting those integers yields an unnamed enum
        /// value.
        /// </summary>
        Unknown = 0,
        Stock = 2,
        Index = 3,
        Future = 4,
        StockOption = 5,
        IndexOption = 6,
        FutureOption = 7,
        StockLeap = 8,
        IndexLeap = 9,
        CurrOption = 10,
        FutureRoot = 15,
        FutureOptionRoot = 16
    }

    public enum OptionCategory
    {
        NoType = 0,
        Put = 1,
        Call = -1,
        Stock = -2,
        Future = -3
    }

    public enum IVStatusType

    {
        OK = 0,
        NE = 1,
        /// <summary>
        /// From here values count up from NE, so BISTfailure is 2 and NoConverge is 8.
        /// </summary>
        BISTfailure,
        ZeroExtrinsicOTM_Vol0,
        ZeroExtrinsicITM_Parity,
        CompressedExtrinsic_Parity,
        IV_Greater_1500,
        Tiny_Vega_Vol0,
        NoConverge

    }

    /// <summary>
    /// The infoRequested bits read by Binominal.SyvoFen_RAR. Each takes its value from
    /// OCClass2010.InfoRequested, so one infoRequested value means the same to SyvoFen_BL.
    /// </summary>
    public enum OCSFlags
    {
        fqOCOptionPrice = (int)OCClass2010.InfoRequested.OptionPrice,
        fqOCDelta = (int)OCClass2010.InfoRequested.Delta,
        fqOCGamma = (int)OCClass2010.InfoRequested.Gamma,
        fqOCTheta = (int)OCClass2010.InfoRequested.Theta,
        fqOCVega = (int)OCClass2010.InfoRequested.Vega,
        fqOCRho = (int)OCClass2010.InfoRequested.Rho,
        fqOptionImplVol = (int)OCClass2010.InfoRequested.Volatility
    }

    /// <summary>
    /// The option-type codes as an enum, valued from OCClass2010's call and put codes.
    /// </summary>
    public enum OptionType
    {
        /// <summary>
        /// Enum initializers must be compile-time constants, so these OCClass2010 members have to
        /// be const integers.
        /// </summary>
        Call = OCClass2010.CallOption,
        Put = OCClass2010.PutOption
    }

    public struct SyvoFenStruct
    {
        public int AssetType;
        public double AssetPrice;
        public double StrikePrice;
        public double Rate;
        public double Yield;
        public double ForeignRate;
        public double Carry;
        public double Volatility;
        public int ModelType;
        public int Branches;
        public int OptionType;
        public int OptionTerm;
        public int OptionStyle;
        public int OptionSettlesAMPM;
        public int OptionSettlementDelivery;
        public DateTime CurrentDateTime;
        public DateTime ExpirationDate;
        public DateTime Session1Open;
        public DateTime Session1Close;
        public int LocalTimeOffset;
        public int ExchangeTimeOffset;
        public double DaysToSettlement;
        public double OptionPrice;
        public double Delta;
        public double Gamma;
        public double Vega;
        public double Theta;
        public double Rho;
        /// <summary>
        /// Kept as a plain int, so OCSFlags values must be cast to int and combined with bitwise OR
        /// before assignment.
        /// </summary>
        public int infoRequested;
        public int ResultCode;
    } //end struct definition

    public struct ImplVolBisectionStruct
    {
        public int vModelType;
        public double vImplVol;
        public double vOptionComparePrice;
        public int nIterations;
        public double vPriceError;
        public bool bConverged;
        public int ResultCode;
    }

    public static class Vix
    {
        /// <summary>
        /// With strikes in ascending order, the put side is reversed so the scan starts at the
        /// strike nearest AtmStrike and moves down. The scan stops at the first pair of consecutive
        /// zero bids. Example: put bids nearest-first 1.2, 0, 0.5, 0, 0, 0.1 stop at the fifth
        /// entry, and the Where then drops the zeros, leaving 1.2 and 0.5. The put side is reversed
        /// back to ascending order before the calls are appended.
        /// </summary>
        private static OCIndicators.OptionsChainStruct[] filter(OCIndicators.OptionsChainStruct[] arr, double AtmStrike, out bool trimFrontEnd)
        {
            var trimFront = false;
            var trimEnd = false;
            OCIndicators.OptionsChainStruct[] arrLessAtm = arr.Where(ocs => ocs.Strike < AtmStrike).Reverse().ToArray(); 
            var arrPut = arrLessAtm.TakeWhile((item, index) =>
            {
                if (index > 0 && item.PutBid == 0 && arrLessAtm[index - 1].PutBid == 0)
                {
                    trimFront = true;
                    return false;
                }

                return true;
            }).Where(ocs => ocs.PutBid > 0).Reverse().ToArray();
            // The strike equal to AtmStrike falls on the call side, so it survives only if its
            // CallBid is positive.
            OCIndicators.OptionsChainStruct[] arrGreaterAtm = arr.Where(ocs => ocs.Strike >= AtmStrike).ToArray();
            var arrCall = arrGreaterAtm.TakeWhile((item, index) =>
            {
                if (index > 0 && item.CallBid == 0 && arrGreaterAtm[index - 1].CallBid == 0)
                {
                    trimEnd = true;
                    return false;
                }

                return true;
            }).Where(ocs => ocs.CallBid > 0).ToArray();
            // Reports true only when both the put side and the call side hit a double-zero stop.
            trimFrontEnd = trimFront && trimEnd;
            return arrPut.Concat(arrCall).ToArray();
        }

        private static double calculateContributionSum(OCIndicators.OptionsChainStruct[] arr, double GrowthFactor, double AtmStrike)
        {
            // Each strike needs a neighbour to measure its spacing, so fewer than two strikes
            // yield 0.
            if (arr.Length <= 1)
            {
                return 0;
            }
            var sum = 0.0;
            for (var i = 0; i < arr.Length; i++)
            {
                var k_i = arr[i].Strike;
                var Q_k_i = 0.0;
                var DeltaK_i = 0.0;
                var contribution = 0.0;

                if (k_i < AtmStrike)
                {
                    Q_k_i = arr[i].PutMid;
                }
                else if (k_i > AtmStrike)
                {
                    Q_k_i = arr[i].CallMid;
                }
                else
                {
                    Q_k_i = (arr[i].PutMid + arr[i].CallMid) / 2.0;
                }
                // End strikes use a one-sided gap and interior strikes use half the gap between
                // their neighbours. Example: strikes 95, 100, 105 give gaps 5, 5, 5.
                if (i == 0)
                {
                    DeltaK_i = arr[i + 1].Strike - k_i;
                }
                else if (i == (arr.Length - 1))
                {
                    DeltaK_i = k_i - arr[i - 1].Strike;
                }
                else
                {
                    DeltaK_i = (arr[i + 1].Strike - arr[i - 1].Strike) / 2.0;
                }
                // Example: strike 100, gap 5, mid 2.0, growth 1.002 gives 5/10000 × 1.002 × 2.0 ≈
                // 0.001.
                contribution = (DeltaK_i / (k_i * k_i)) * GrowthFactor * Q_k_i;
                sum += contribution;
            }
            return sum;
        }

        public static double VolatilityIndex_VSE(OCIndicators.OptionsChainStruct[] OptionsChain1, double yearsLeft1, OCIndicators.OptionsChainStruct[] OptionsChain2, double yearsLeft2, double rate, out bool trimmedSides)
        {
            trimmedSides = false;
            var exp1 = Math.Exp(rate * yearsLeft1);
            var exp2 = Math.Exp(rate * yearsLeft2);
            // Picks the strike where call and put mids are closest. On a tie the later strike
            // wins, and Aggregate throws InvalidOperationException if no strike has both mids
            // positive.
            var res = OptionsChain1.Where(ocs => ocs.CallMid > 0 && ocs.PutMid > 0).Select(ocs => new
            {
                Diff = ocs.CallMid - ocs.PutMid,
                Strike = ocs.Strike
            }).Aggregate((p1, p2) => Math.Abs(p1.Diff) < Math.Abs(p2.Diff) ? p1 : p2);
            var diff1 = res.Diff;
            var ClosestStrike1 = res.Strike;
            var res2 = OptionsChain2.Where(ocs => ocs.CallMid > 0 && ocs.PutMid > 0).Select(ocs => new
            {
                Diff = ocs.CallMid - ocs.PutMid,
                Strike = ocs.Strike
            }).Aggregate((p1, p2) => Math.Abs(p1.Diff) < Math.Abs(p2.Diff) ? p1 : p2);
            var diff2 = res2.Diff;
            var ClosestStrike2 = res2.Strike;
            // Find ForwardPrice : Strike* = Strike + exp(rate * time) * (call mid - put mid)
            var ForwardPrice1 = ClosestStrike1 + exp1 * diff1;
            var ForwardPrice2 = ClosestStrike2 + exp2 * diff2;
            // Find ATM_step : Strike Below Strike*
            OCIndicators.OptionsChainStruct optsStruct1 = OptionsChain1.LastOrDefault(ocs => ocs.Strike <= ForwardPrice1);
            OCIndicators.OptionsChainStruct optsStruct2 = OptionsChain2.LastOrDefault(ocs => ocs.Strike <= ForwardPrice2);
            // When no strike lies at or below the forward, LastOrDefault returns a default struct
            // whose Strike is 0. The method then returns 0 before any division by that strike.
            if ((optsStruct1.Strike == 0) || (optsStruct2.Strike == 0))
            {
                return 0;
            }
            var AtmStrike1 = optsStruct1.Strike;
            var AtmStrike2 = optsStruct2.Strike;

            var arr1 = filter(OptionsChain1, optsStruct1.Strike, out bool trimmed1);
            var arr2 = filter(OptionsChain2, optsStruct2.Strike, out bool trimmed2);

            var optsSum1 = calculateContributionSum(arr1, exp1, AtmStrike1);
            var optsSum2 = calculateContributionSum(arr2, exp2, AtmStrike2);

            // Find sigma1 squared
            var sigma1_sq = (2 / yearsLeft1) * optsSum1;
            var sigma2_sq = (2 / yearsLeft2) * optsSum2;
            // Find ForwardPart1 & ForwardPart2
            var ForwardPart1 = Math.Pow((ForwardPrice1 / AtmStrike1) - 1, 2) / yearsLeft1;
            var ForwardPart2 = Math.Pow((ForwardPrice2 / AtmStrike2) - 1, 2) / yearsLeft2;


            // Find Variance1 & Variance2
            var Variance1 = sigma1_sq - ForwardPart1;
            var Variance2 = sigma2_sq - ForwardPart2;

            // Find T1 and T2 minutes
            var minutesInTarget = 30 * 24 * 60.0;
            var minutesInYear = 365 * 24 * 60.0;


            var T1 = yearsLeft1 * minutesInYear;
            var T2 = yearsLeft2 * minutesInYear;
            // Final calculations
            var VIX1 = yearsLeft1 * Variance1 * ((T2 - minutesInTarget) / (T2 - T1));
            var VIX2 = yearsLeft2 * Variance2 * ((minutesInTarget - T1) / (T2 - T1));
            // Annualizes by 365/30 and takes the square root, returning a decimal fraction without
            // scaling by 100.
            var Vix = Math.Sqrt((VIX1 + VIX2) * (minutesInYear / minutesInTarget));
            // Return result
            trimmedSides = trimmed1 && trimmed2;
            return Vix;
        }
    } //end class definition
} //end namespace
