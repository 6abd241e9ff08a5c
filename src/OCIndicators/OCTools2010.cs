using System;
using System.Collections.Generic;
using System.Linq;
using EvdeTec;
namespace OCIndicators
{
    /// <summary>
    /// Stateless helpers for price, volume and volatility figures. Every method works only on its
    /// arguments, and any list passed in is read, never changed.
    /// </summary>
    public static class OCTools
    {
        /// <summary>
        /// Calculates the real mid value of a price.
        /// </summary>
        /// <param name="bidPrice">double bidPrice</param>
        /// <param name="askPrice">double askPrice</param>
        public static double MidPrice(double bidPrice, double askPrice)
        {
            return (bidPrice + askPrice) * 0.5;
        }
        /// <summary>
        /// Calculates the change in price between two values.
        /// </summary>
        /// <param name="baseValue">double</param>
        /// <param name="currentValue">double</param>
        public static double NetChange(double baseValue, double currentValue)
        {
            return currentValue - baseValue;
        }
        /// <summary>
        /// Calculates the change in price percentage between two values. 
        /// </summary>
        /// <param name="baseValue">double</param>
        /// <param name="currentValue">double</param>
        public static double NetChangePercent(double baseValue, double currentValue)
        {
            // A zero base returns 0 rather than dividing by zero. Dividing by the absolute base
            // keeps the sign of the move: a base of -4 and a current value of -2 give +0.5.
            return baseValue == 0 ? 0 : 
                (currentValue - baseValue) / Math.Abs(baseValue);
        }

        /// <summary>
        /// Extrinsic Value of an option (premium). 
        /// </summary>
        /// <param name="assetPrice">double</param>
        /// <param name="optionType">OptionType</param>
        /// <param name="optionStrike">double</param>
        /// <param name="optionPrice">double</param>
        public static double ExtrinsicValue(double assetPrice, int optionType, double optionStrike, 
            double optionPrice)
        {
            // The result can be negative when the option trades below its intrinsic value.
            double intrinsicValue = OCClass2010.GetIntrinsicValue(assetPrice, optionType, 
                optionStrike);
            return optionPrice - intrinsicValue;
        }
        /// <summary>
        /// Put/Call ratio, number of puts / number of calls.  Number greater than 1 means more 
        ///puts than calls (fear or speculation)
        /// </summary>
        /// <param name="putVolume">double</param>
        /// <param name="callVolume">double</param>
        public static double PutCallRatio(double putVolume, double callVolume)
        {
            // A callVolume of 0 gives Infinity, or NaN when both volumes are 0, because double
            // division does not throw.
            return putVolume / callVolume;
        }
        /// <summary>
        /// Number of contracts at bid vs number of contracts at ask, used for liquidity.
        /// </summary>
        /// <param name="bidSize">int</param>
        /// <param name="askSize">int</param>
        public static string BidAskSize(int bidSize, int askSize)
        {
            // Sizes are shown in hundreds using integer division, so 250 x 1999 becomes "2 x 19"
            // and any size under 100 shows as 0.
            return (bidSize / 100) + " x " + (askSize / 100);
        }
        /// <summary>
        /// Calculation of the standard deviation, based on the length.
        /// </summary>
        /// <param name="doubleList">double</param>
        /// <param name="length">int</param>
        public static double StandardDeviation(List<double> doubleList, int length)
        {
            // Uses the last `length` entries of the list, not the first ones. If the list is
            // shorter than `length`, it returns -1 as a sentinel value.
            int count = doubleList.Count;
            double standardDeviation;
            if (doubleList.Count >= length)
            {
                List<double> y = new List<double>(); double sum = 0;
                // With 10 items and a length of 4, this copies indexes 6 to 9.
                for (int x = count - length; x < count; x++)
                {
                    y.Add(doubleList[x]);
                }
                double average = y.Average();
                foreach (double d in y)
                {
                    sum += Math.Pow(d - average, 2);
                }
                // Divides by n - 1 to give the sample deviation. A length of 1 divides 0 by 0 and
                // yields NaN, and a length of 0 makes Average() throw on an empty list.
                standardDeviation = Math.Sqrt(sum / (y.Count - 1));
            }
            else { standardDeviation = -1; }
            return standardDeviation;
        }

        /// <summary>
        /// Number of data points to annualize by, used for historical volatility calculation.
        /// Annualization to FX data is 360, most assets are 365 or 252.  
        /// </summary>
        public static double HistoricalVolatility(List<double> doubleList, int length,
            int DataPerYear = 252)
        {
            List<double> returns = new List<double>(); double vol;
            // Needs length + 1 prices, because each return reads the price before it. A list that
            // is too short returns 0, not the -1 that StandardDeviation uses.
            if (doubleList.Count >= length + 1)
            {
                for (int x = doubleList.Count - length; x < doubleList.Count; x++)
                {
                    // Pairs with a non-positive price are skipped so Math.Log never sees zero or a
                    // negative ratio. As a result, the returns list can end up shorter than
                    // `length`.
                    if (doubleList[x] > 0 && doubleList[x - 1] > 0)
                    {
                        returns.Add(Math.Log(doubleList[x] / doubleList[x - 1]));
                    }
                }
                // Annualizes by the square root of the periods per year. A daily deviation of 0.01
                // with 252 periods gives 0.01 * 15.87 ≈ 0.159.
                vol = OCTools.StandardDeviation(returns, returns.Count) * Math.Sqrt(DataPerYear);
            }
            else { vol = 0; }
            return vol;
        }

        /// <summary>
        /// Modified Natenberg calculation of Upside and Downside Volatility.  Trending assets 
        /// created a higher volatility on one side, this is to take that into account.  
        /// Length is the recent returns and is doubled in calculation.  Length represents 
        /// the total number of data points to go back. 
        /// </summary>
        /// <param name="UpsideVolatility">double</param>
        /// <param name="DownsideVolatility">double</param>
        /// <param name="doubleList">double</param>
        /// <param name="Length">int</param>
        /// <param name="DataPerYear">int</param>
        public static bool BiasedVolatility(ref double UpsideVolatility, ref double
            DownsideVolatility, List<double> doubleList, int Length, int DataPerYear = 252)
        {
            bool blVol = false;
            List<double> dubUpsideList = new List<double>(); List<double> dubDownsideList =
            new List<double>(); List<double> dubTotalList = new List<double>();
            // The guard only checks that 2 * Length prices exist. The walk below keeps going back
            // until it has Length up moves and Length down moves, or reaches the first price.
            if (doubleList.Count >= Length * 2)
            {
                int count = doubleList.Count - 1;
                // Walks backward from the newest price, at most to the first. Zero returns count
                // only toward the total list, so a flat run lengthens the walk without adding to
                // either side.
                while ((dubUpsideList.Count < Length || dubDownsideList.Count < Length) && count > 0)
                {
                    double returned = Math.Log(doubleList[count] / doubleList[count - 1]);
                    dubTotalList.Insert(0, returned);
                    if (returned > 0) { dubUpsideList.Insert(0, returned); }
                    else if (returned < 0)
                    { dubDownsideList.Insert(0, returned); }
                    count -= 1;
                }
                // A list with fewer than Length up or down moves, such as a steady trend, is too
                // short, as when the guard fails.
                if (dubUpsideList.Count < Length || dubDownsideList.Count < Length)
                {
                    UpsideVolatility = 0;
                    DownsideVolatility = 0;
                    return false;
                }
                
                // The lists are kept oldest first, so the last Length entries that StandardDeviation
                // reads are the newest. The up and down deviations are taken only from their own
                // signed returns.
                double upDeviation = OCTools.StandardDeviation(dubUpsideList, Length);
                double downDeviation = OCTools.StandardDeviation(dubDownsideList, Length);
                double totalDeviation = OCTools.StandardDeviation(dubTotalList, Length);
                // Splits the total deviation between the two sides by their weight. With upDeviation
                // = 3 and downDeviation = 4, the upside gets 3/5 and the downside 4/5 of
                // totalDeviation, and the squares of those shares add up to 1.
                UpsideVolatility = upDeviation / Math.Sqrt(upDeviation * upDeviation + downDeviation 
                    * downDeviation) * totalDeviation * Math.Sqrt(DataPerYear);
                DownsideVolatility = downDeviation / Math.Sqrt(upDeviation * upDeviation + downDeviation * 
                    downDeviation) * totalDeviation * Math.Sqrt(DataPerYear);
                blVol = true;
            }
            else
            {
                // Both outputs are set to zero when the guard fails, so a caller never reads
                // values left over from an earlier call.
                UpsideVolatility = 0;
                DownsideVolatility = 0;
                blVol = false;
            }

            return blVol;
        }

        /// <summary>
        /// Takes the volatility and adjusts the price based on the distribution of returns.  
        /// </summary>
        /// <param name="AssetPrice">double</param>
        /// <param name="BiasedUpsidePrice">double</param>
        /// <param name="BiasedDownsidePrice">double</param>
        /// <param name="doubleList">double</param>
        /// <param name="length">int</param>
        /// <param name="DataPerYear">int</param>
        public static bool BiasedVolatilityPrices(double AssetPrice, ref double BiasedUpsidePrice, ref
            double BiasedDownsidePrice, List<double> doubleList, int length, int DataPerYear = 252)
        {
            bool blVol = false;
            // Repeats the length check from BiasedVolatility, so the fallback below runs when the
            // data is short.
            if (doubleList.Count >= length * 2)
            {
                // `up` and `down` start at AssetPrice only as placeholders. BiasedVolatility
                // overwrites both.
                double up = AssetPrice; double down = AssetPrice;
                blVol = BiasedVolatility(ref up, ref down, doubleList, length, DataPerYear);
                if (blVol)
                {
                    // The annualized volatility is used as a plain fraction of price. An asset at
                    // 100 with an upside volatility of 0.2 gives 120.
                    BiasedUpsidePrice = AssetPrice * (1 + up);
                    BiasedDownsidePrice = AssetPrice * (1 - down);
                }
            }
            else
            {
                // When there is too little data, both outputs collapse to the asset price and the
                // method returns false.
                BiasedUpsidePrice = AssetPrice;
                BiasedDownsidePrice = AssetPrice;
                blVol = false;
            }

            return blVol;
        }

        /// <summary>
        /// Volatility index similar to VIX index.  
        /// </summary>
        /// <param name="OptionsChain1">OptionsChainStruct[]</param>
        /// <param name="yearsLeft1">double</param>
        /// <param name="OptionsChain2">OptionsChainStruct[]</param>
        /// <param name="yearsLeft2">double</param>
        /// <param name="rate">double</param>
        public static double VolatilityIndex(OptionsChainStruct[] OptionsChain1,
          double yearsLeft1, OptionsChainStruct[] OptionsChain2, double yearsLeft2,
          double rate)
        {
            // These are the growth factors e^(rT) for each expiry. They are applied to the mid
            // prices and to the call-put gap when computing the forward.
            double expOne = Math.Exp(rate * yearsLeft1);
            double expTwo = Math.Exp(rate * yearsLeft2);
            double closestStrike1 = 0;
            double closestStrike2 = 0;
            // These keep the call − put gap with its sign; the starting value 999 bounds its size.
            // A chain with no usable strike leaves the at-the-money strike at 0.
            double lowestDifference1 = 999;
            double lowestDifference2 = 999;

            // Finds the strike where the call and put mids are closest. That strike and its gap
            // give the forward for the first expiry.
            for (int x = 0; x < OptionsChain1.Length; x++)
            {
                double strike = OptionsChain1[x].Strike;
                if (strike > 0 && OptionsChain1[x].CallMid > 0 && OptionsChain1[x].PutMid > 0)
                {
                    double callMinusPut = OptionsChain1[x].CallMid - OptionsChain1[x].PutMid;
                    if (Math.Abs(callMinusPut) < Math.Abs(lowestDifference1))
                    {
                        lowestDifference1 = callMinusPut;
                        closestStrike1 = strike;
                    }
                }
            }

            for (int x = 0; x < OptionsChain2.Length; x++)
            {
                double strike = OptionsChain2[x].Strike;
                if (strike > 0 && OptionsChain2[x].CallMid > 0 && OptionsChain2[x].PutMid > 0)
                {
                    double callMinusPut = OptionsChain2[x].CallMid - OptionsChain2[x].PutMid;
                    if (Math.Abs(callMinusPut) < Math.Abs(lowestDifference2))
                    {
                        lowestDifference2 = callMinusPut;
                        closestStrike2 = strike;
                    }
                }
            }

            // Forward level F = K + e^(rT)·(C − P) at the closest strike, so it falls below the
            // strike when the put is worth more than the call.
            double fStar1 = closestStrike1 + expOne * lowestDifference1;
            double fStar2 = closestStrike2 + expTwo * lowestDifference2;

            double atmStrike1 = 0;
            double atmStrike2 = 0;
            double priceDifference1 = 999;

            //sets the indexes pointed to the correct values
            int indexOne = -1; int indexTwo = -1;
            // Picks the highest listed strike below the forward, the at-the-money strike. Its index
            // is where the put-side and call-side sweeps split.
            for (int x = 0; x < OptionsChain1.Length; x++)
            {
                double strike = OptionsChain1[x].Strike;
                if (strike > 0 && strike < fStar1 && fStar1 - strike < priceDifference1)
                {
                    priceDifference1 = fStar1 - strike;
                    atmStrike1 = strike;
                    indexOne = x;
                }
            }
            double priceDifference2 = 999;
            for (int x = 0; x < OptionsChain2.Length; x++)
            {
                double strike = OptionsChain2[x].Strike;
                if (strike > 0 && strike < fStar2 && fStar2 - strike < priceDifference2)
                {
                    priceDifference2 = fStar2 - strike;
                    atmStrike2 = strike;
                    indexTwo = x;
                }
            }

            // These are the values to add to the final calculation
            double SumQ1 = 0; double SumQ2 = 0;

            //value is to track how many zeros have been seen
            double blankCounter = 0; double callBlankCounter = 0;
            //sets the index to it's starting point
            if (indexOne <= 0 && OptionsChain1.Length != 0) { indexOne = 1; }
            // Put sweep, walking down from just below the split strike.
            for (int x = indexOne - 1; x >= 0; x--)
            {
                double TempStrike = OptionsChain1[x].Strike;
                if (TempStrike > 0)
                {
                    double BidMaybeZero = OptionsChain1[x].PutBid;
                    double Midpoint = OptionsChain1[x].PutMid;
                    double Delta; double Answer;
                    if (x == 0)
                    {
                        // The lowest strike has no lower neighbour, so its width is the full gap
                        // to the next strike.
                        Delta = OptionsChain1[x + 1].Strike - TempStrike;
                    }
                    else
                    {
                        int ExtraCheckLower = (x - 2 < 0) ? 0 : x - 2;
                        double Lower = OptionsChain1[x - 1].Strike; double Upper = OptionsChain1[x + 1].Strike;
                        // If the neighbouring put has a zero bid, the width reaches out to the
                        // next strike whose bid is non-zero, so the gap left by a skipped strike
                        // is still covered.
                        if (OptionsChain1[x - 1].PutBid == 0 && OptionsChain1[ExtraCheckLower].PutBid != 0)
                        { Lower = OptionsChain1[ExtraCheckLower].Strike; }
                        if ((OptionsChain1[x + 1].PutBid == 0) && (x + 2 < OptionsChain1.Length - 1) &&
                            OptionsChain1[x + 2].PutBid != 0)
                        { Upper = OptionsChain1[x + 2].Strike; }
                        Delta = (Upper - Lower) / 2; //1/2 width of strikes on either side of current
                    }
                    // Only out-of-the-money puts below the at-the-money strike are summed. Two
                    // zero bids in a row end the sweep.
                    if (TempStrike < atmStrike1 && blankCounter < 2)
                    {
                        if (BidMaybeZero == 0)
                        { blankCounter += 1; }
                        else
                        {
                            // Each term is ΔK / K² · e^(rT) · mid. For example, ΔK = 5, K = 100, a
                            // growth factor of 1.01 and a mid of 2 give 0.00101.
                            Answer = (Delta / (TempStrike * TempStrike)) * expOne * Midpoint;
                            SumQ1 += Answer;
                            // A single zero bid is forgiven once a priced strike follows it.
                            if (blankCounter > 0) { blankCounter = 0; }
                        }
                    }
                    if (blankCounter == 2) { break; }
                }
            }
            //loops from the index up to make sure it gets all the K values
            for (int x = indexOne; x < OptionsChain1.Length; x++)
            {
                double TempStrike = OptionsChain1[x].Strike;
                if (TempStrike > 0)
                {
                    double BidMaybeZero = OptionsChain1[x].CallBid; double Midpoint = OptionsChain1[x].CallMid;
                    double PutMidpoint = OptionsChain1[x].PutMid; double Delta; double Answer;
                    // The highest strike has no upper neighbour, so its width is the full gap to
                    // the strike below.
                    if (x == OptionsChain1.Length - 1)
                    { Delta = TempStrike - OptionsChain1[x - 1].Strike; }
                    else
                    {
                        int ExtraCheckUpper = (x + 2 > OptionsChain1.Length - 1) ?
                            OptionsChain1.Length - 1 : x + 2;
                        int ExtraCheckLower = (x - 2 < 0) ? 0 : x - 2;
                        double Lower = OptionsChain1[x - 1].Strike; double Upper = OptionsChain1[x + 1].Strike;
                        if (OptionsChain1[x - 1].CallBid == 0 && OptionsChain1[ExtraCheckLower].CallBid != 0)
                        { Lower = OptionsChain1[ExtraCheckLower].Strike; }
                        if (OptionsChain1[x + 1].CallBid == 0 && OptionsChain1[ExtraCheckUpper].CallBid != 0)
                        { Upper = OptionsChain1[ExtraCheckUpper].Strike; }
                        Delta = (Upper - Lower) / 2;
                    }
                    // Only calls above the at-the-money strike are summed, with the same rule that
                    // two zero bids in a row stop the sweep.
                    if (TempStrike > atmStrike1 && callBlankCounter < 2)
                    {
                        if (BidMaybeZero == 0) { callBlankCounter += 1; }
                        else
                        {
                            Answer = (Delta / (TempStrike * TempStrike)) * expOne * Midpoint;
                            SumQ1 += Answer;
                            if (callBlankCounter > 0) { callBlankCounter = 0; }
                        }
                    }
                    else if (TempStrike == atmStrike1)
                    { Answer = (Delta / (TempStrike * TempStrike)) * expOne * ((Midpoint + PutMidpoint) / 2); SumQ1 += Answer; }
                    if (callBlankCounter == 2) { break; }
                }
            }
            // Counters are reset so the second expiry starts with no zero bids counted.
            callBlankCounter = 0;
            blankCounter = 0;
            // The second expiry repeats the same steps as the first, using OptionsChain2 and
            // expTwo.
            if (indexTwo <= 0 && OptionsChain2.Length != 0) { indexTwo = 1; }
            for (int x = indexTwo - 1; x >= 0; x--)
            {
                double TempStrike = OptionsChain2[x].Strike;
                if (TempStrike > 0)
                {
                    double BidMaybeZero = OptionsChain2[x].PutBid;
                    double Midpoint = OptionsChain2[x].PutMid;
                    double Delta; double Answer;
                    if (x == 0)
                    {
                        Delta = OptionsChain2[x + 1].Strike - TempStrike;
                    }
                    else
                    {
                        int ExtraCheckLower = (x - 2 < 0) ? 0 : x - 2;
                        double Lower = OptionsChain2[x - 1].Strike; double Upper = OptionsChain2[x + 1].Strike;
                        if (OptionsChain2[x - 1].PutBid == 0 && OptionsChain2[ExtraCheckLower].PutBid != 0)
                        { Lower = OptionsChain2[ExtraCheckLower].Strike; }

                        if ((OptionsChain2[x + 1].PutBid == 0) && (x + 2 < OptionsChain2.Length - 1) &&
                            OptionsChain2[x + 2].PutBid != 0)
                        { Upper = OptionsChain2[x + 2].Strike; }

                        Delta = (Upper - Lower) / 2; //1/2 width of strikes on either side of current
                    }
                    if (TempStrike < atmStrike2 && blankCounter < 2)
                    {
                        if (BidMaybeZero == 0) { blankCounter += 1; }
                        else
                        {
                            Answer = (Delta / (TempStrike * TempStrike)) * expTwo * Midpoint;
                            SumQ2 += Answer;
                            if (blankCounter > 0) { blankCounter = 0; }
                        }
                    }
                    if (blankCounter == 2) { break; }
                }
            }
            //loops from the index up to make sure it gets all the K values
            for (int x = indexTwo; x < OptionsChain2.Length; x++)
            {
                double TempStrike = OptionsChain2[x].Strike;
                if (TempStrike > 0)
                {
                    double BidMaybeZero = OptionsChain2[x].CallBid;
                    double Midpoint = OptionsChain2[x].CallMid;
                    double PutMidpoint = OptionsChain2[x].PutMid;
                    double Delta; double Answer;
                    if (x == OptionsChain2.Length - 1)
                    {
                        Delta = TempStrike - OptionsChain2[x - 1].Strike;
                    }
                    else
                    {
                        int ExtraCheckUpper = (x + 2 > OptionsChain2.Length - 1) ?
                            OptionsChain2.Length - 1 : x + 2;
                        int ExtraCheckLower = (x - 2 < 0) ? 0 : x - 2;
                        double Lower = OptionsChain2[x - 1].Strike; double Upper = OptionsChain2[x + 1].Strike;
                        if (OptionsChain2[x - 1].CallBid == 0 && OptionsChain2[ExtraCheckLower].CallBid != 0)
                        { Lower = OptionsChain2[ExtraCheckLower].Strike; }

                        if (OptionsChain2[x + 1].CallBid == 0 && OptionsChain2[ExtraCheckUpper].CallBid != 0)
                        { Upper = OptionsChain2[ExtraCheckUpper].Strike; }

                        Delta = (Upper - Lower) / 2;
                    }
                    if (TempStrike > atmStrike2 && callBlankCounter < 2)
                    {
                        if (BidMaybeZero == 0) { callBlankCounter += 1; }
                        else
                        {
                            Answer = (Delta / (TempStrike * TempStrike)) * expTwo * Midpoint;
                            SumQ2 += Answer;
                            if (callBlankCounter > 0) { callBlankCounter = 0; }
                        }
                    }
                    else if (TempStrike == atmStrike2)
                    {
                        Answer = (Delta / (TempStrike * TempStrike)) * expTwo * ((Midpoint + PutMidpoint) / 2);
                        SumQ2 += Answer;
                    }
                    if (callBlankCounter == 2) { break; }
                }
            }
            // Variance per expiry is (2/T)·ΣQ − (F/K0 − 1)²/T. K0 is 0 if no strike was below the
            // forward, and then the correction term becomes infinite.
            double sigmaSquared1 = (2 / yearsLeft1) * SumQ1;
            double sigmaSquared2 = (2 / yearsLeft2) * SumQ2;
            double forwardPart1 = Math.Pow((fStar1 / atmStrike1) - 1, 2) / yearsLeft1;
            double forwardPart2 = Math.Pow((fStar2 / atmStrike2) - 1, 2) / yearsLeft2;
            double variance1 = sigmaSquared1 - forwardPart1;
            double variance2 = sigmaSquared2 - forwardPart2;
            // 43200 minutes is 30 days, so the two variances are interpolated to a 30-day horizon.
            // Equal expiries make m2 - m1 zero.
            double minutes = 43200; double minutesInYear = 525600;
            double m1 = yearsLeft1 * minutesInYear;
            double m2 = yearsLeft2 * minutesInYear;
            // Weights are linear in minutes. With m1 = 20 days and m2 = 40 days, each expiry gets
            // half.
            double Final = yearsLeft1 * variance1 * ((m2 - minutes) / (m2 - m1));
            Final += yearsLeft2 * variance2 * ((minutes - m1) / (m2 - m1));
            // Scales the 30-day variance up to a year before taking the root. A negative Final
            // gives NaN.
            return Math.Sqrt(Final * (minutesInYear / minutes));
        }
        /// <summary>
        /// Each row is read as column 0 = strike, 1 = open interest, 2 = a per-strike value. The
        /// result is the average of column 2, weighted by share of open interest and by closeness
        /// to the asset price.
        /// </summary>
        public static double IVolatility(double[,] OptionsArray, double AssetPrice)
        {
            int rows = OptionsArray.GetLength(0);
            //creates a matrix to deal with putting the coefficients in
            double[,] CoefficientMatrix = new double[rows, rows];
            //total sum of the OI used to calculate w/i
            double TotalOI = 0;
            for (int x = 0; x < rows; x++)
            {
                TotalOI += OptionsArray[x, 1];
            }
            //sets the w value, put call
            for (int x = 0; x < rows; x++)
            {
                // A total open interest of 0 makes every weight NaN.
                CoefficientMatrix[x, 0] = OptionsArray[x, 1] / TotalOI;
            }
            //loop for index calculation of w/i
            for (int x = 0; x < rows; x++)
            {
                // Distance from the asset price as a fraction of it. Strikes 25% or more away get
                // a weight of 0.
                double Distance = Math.Abs(AssetPrice - OptionsArray[x, 0]) / AssetPrice;
                if (Distance < 0.25)
                { CoefficientMatrix[x, 1] = Math.Pow(Distance - 0.25, 2) / Math.Pow(0.25, 2); }
                else
                { CoefficientMatrix[x, 1] = 0; }
            }
            double TotalTop = 0;
            double TotalBottom = 0;
            for (int x = 0; x < rows; x++)
            {
                TotalTop += CoefficientMatrix[x, 0] * CoefficientMatrix[x, 1] * OptionsArray[x, 2];
                TotalBottom += CoefficientMatrix[x, 0] * CoefficientMatrix[x, 1];
            }
            // If every row is zero-weighted, this is 0/0 and returns NaN.
            return TotalTop / TotalBottom;
        }


        /// <summary>
        /// Used when you need to convert a visual percent from charts into an actual double.
        /// How this is done is take a Percent as a percent (710% = 7.10) and using the pricer.  
        /// The formulas will price the options based on a fixed level of volatility.  Based on the 
        /// change in volatility, the price of the asset will also change for a constant premium.  
        /// This feature forces a constant level and tests different asset prices until correct asset
        /// price level is found via BisectionLaw.
        /// </summary>
        /// <param name="OCS">reference, SyvoFenStruct</param>
        /// <param name="assetValueResult">The actual value of the asset based on the percent given.  
        /// If -10% was given, the price would return at the -10% level based on the inputs of the structure.</param>
        public static double PercentToDouble(ref SyvoFenStruct OCS, out double assetValueResult)
        {
            assetValueResult = 0;
            // Prices once at the starting asset price to get the premium that the search works
            // against.
            OCClass2010.SyvoFen_BL(ref OCS);
            if (OCS.ResultCode != OCClass2010.OC_SUCCEEDED)
            { return 0; }
            // Premiums under 0.01 return 0 without searching, and assetValueResult stays 0.
            if (OCS.OptionPrice < 0.01) { return 0; }
            // The search stops when the option is worth twice its starting premium.
            double TargetOutcome = OCS.OptionPrice * 2;
            int currentAttempt = 0, maxAttempts = 5000;
            double origAssetValue = OCS.AssetPrice; double IncrementSize = OCS.AssetPrice * 0.001;
            // `result` is refreshed only after each step, so the first test always passes. The
            // loop moves the price at least once and at most 5000 times.
            for (double result = 0; result < TargetOutcome && currentAttempt < maxAttempts;
                currentAttempt += 1, result = OCS.OptionPrice)
            {
                // A call moves the price up by 0.1% of the start price per step, and every other
                // type moves it down.
                OCS.AssetPrice = (OCS.OptionType == OCClass2010.CallOption) ? OCS.AssetPrice +
                IncrementSize : OCS.AssetPrice - IncrementSize;
                OCClass2010.SyvoFen_BL(ref OCS);
                if (OCS.ResultCode != OCClass2010.OC_SUCCEEDED)
                { return 0; }
            }
            assetValueResult = OCS.AssetPrice;
            // Returns the move as a fraction of the starting price. Going from 100 to 90 returns
            // -0.1.
            return (OCS.AssetPrice - origAssetValue) / origAssetValue;
        }

        /// <summary>
        /// This is used for the probability function.  It converts a normal value into a probability
        /// based on inputs.
        /// </summary>
        /// <param name="asset">double</param>
        /// <param name="strike">double</param>
        /// <param name="yearsLeft">double</param>
        /// <param name="volatility">double</param>
        /// <param name="rate">double</param>
        public static double ProbabilityOfExpiring(int OptionType, double asset, double strike, 
            double yearsLeft, double volatility, double rate)
        {
            //the underlying formula (spot/strike) requires the log distribution of it as
            //the actual spread is a log one and not a normal one.  ln(2) is not 2x ln(1).  
            double aSection = Math.Log(asset / strike); double returnValue;
            //mu, drift component of N(d1/d2).  Also the expected return - variance
            double bSection = rate - (Math.Pow(volatility, 2)) / 2;
            //numerator to solve, the standard deviation sans the T
            double cSection = volatility * (Math.Sqrt(yearsLeft));
            //the input to use in the normal function
            double dSection = (aSection + (bSection * yearsLeft)) / cSection;
            //if put, subtract the normal function, reason for 1 - N(d2) with precision changes.  
            //has to do with the asymmetrical nature of lognormal distribution
            if (OptionType == OCClass2010.CallOption) { returnValue = OCClass2010.CND_BL(dSection); }
            else { returnValue = 1 - OCClass2010.CND_BL(dSection); }
            return returnValue;
        }

        /// <summary>
        /// This is used to solve the probability of touch function, is based on a second condition. 
        /// Due to the nature of the touch formulas, there is a requirement to see if the barrier 
        /// is above or below the asset price.  
        /// </summary>
        public static double ProbabilityOfTouch(double asset, double strike, double time,
            double rate, double volatility, double yield = 0)
        {
            // A strike equal to the asset price counts as an upper barrier.
            if (asset > strike)
            { return Prob_HitLowerBarrier(asset, strike, time, rate, volatility, yield); }
            else
            { return Prob_HitUpperBarrier(asset, strike, time, rate, volatility, yield); }
        }
        //calls the functions to return a std norm of these values.  
        public static double Prob_HitUpperBarrier(double asset, double strike, double time,
            double rate, double volatilty, double yield = 0)
        {
            // Drift of the log price under carry rate − yield. With rate 0.05, yield 0 and
            // volatility 0.2, b = 0.03.
            double b = rate - yield - Math.Pow(volatilty, 2) / 2;
            // This is the reflection form: the terminal-crossing term plus a term scaled by
            // (H/S)^(2b/σ²) for paths that touch and come back. Zero time or zero volatility
            // divides by zero.
            return 1 - OCClass2010.CND_BL((Math.Log(strike / asset) - (b * time))
                / (volatilty * (Math.Sqrt(time)))) + (Math.Pow(strike / asset, (2 * (b / Math.Pow(volatilty, 2)))) * OCClass2010.CND_BL((Math.Log(asset / strike) - (b * time)) / (volatilty * (Math.Sqrt(time)))));
        }
        public static double Prob_HitLowerBarrier(double asset, double strike, double time,
                    double rate, double volatilty, double yield = 0)
        {
            double b = rate - yield - Math.Pow(volatilty, 2) / 2;
            return 1 - OCClass2010.CND_BL((Math.Log(asset / strike) + (b * time))
                / (volatilty * (Math.Sqrt(time)))) + (Math.Pow(strike / asset, (2 * (b / Math.Pow(volatilty, 2)))) * OCClass2010.CND_BL((Math.Log(strike / asset) + (b * time)) / (volatilty * (Math.Sqrt(time)))));
        }
    }



    #region ADVANCED CHAIN CODE
    /// <summary>
    /// OptionsChainStruct struct to create OptionsChain arrays for volatility index calculation
    /// </summary>
    public struct OptionsChainStruct
    {
        public double Strike { get; set; }
        public double CallBid { get; set; }
        public double CallAsk { get; set; }
        public double PutBid { get; set; }
        public double PutAsk { get; set; }
        public double CallMid
        {
            get { return (CallBid + CallAsk) / 2; }
        }
        public double PutMid
        {
            get { return (PutBid + PutAsk) / 2; }
        }
    }
    #endregion
}
