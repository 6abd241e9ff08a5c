/*
 * Computes the expiry payoff profile of a multi-leg option spread: each leg's value at an
 * underlying price is its intrinsic value scaled by ratio and contract size, and the spread value
 * is the sum over legs. The profile is piecewise linear with bends only at option strikes. So
 * CalcMaxMin and CalculateBreakEvenPoints sample it only at price 0, at each distinct strike in
 * ascending order, and at one point past the highest strike, then use the far slope to detect
 * unbounded gain or loss. The adjusted results and break-even points subtract a net premium, taken
 * from LegPremium or from a caller-supplied spread price scaled through SpreadHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeTec
{
    public static class MaxGainLoss
    {
        /// <summary>
        /// This structure is used by both long and short positions
        /// </summary>
        public struct OptionSpreadLeg
        {
            private OptionInstrument _dataRow;
            /// <summary>
            /// The sign selects the side: positive is long (long payoffs, priced at Ask) and
            /// negative is short (short payoffs, priced at Bid), while the magnitude is the
            /// quantity; a zero ratio yields zero value and zero premium.
            /// </summary>
            public int Ratio { get; set; }
            public OptionInstrument DataRow
            {
                get
                {
                    return _dataRow;
                }
            }
            public OptionSpreadLeg(int ratio, string symbol, string root, InstrumentCategory type, double strike, OptionCategory optType, int contractSize, double ask, double bid)
            {
                Ratio = ratio;
                // Ask comes before bid here and in the OptionInstrument constructor, and both are
                // passed on in matching order.
                _dataRow = new OptionInstrument(symbol, root, type, strike, optType, contractSize, ask, bid);
            }
        }

        /// <summary>
        /// Read-only snapshot of one instrument; Qty in SpreadHelper groups legs by this struct's
        /// default value equality, so two legs count as the same instrument only when every field
        /// matches, prices included.
        /// </summary>
        public struct OptionInstrument
        {
            private string _symbol;
            private string _root;
            private InstrumentCategory _type;
            private double _strike;
            private OptionCategory _optType;
            /// <summary>
            /// Multiplies option payoffs and option premiums; stock and index payoffs ignore it.
            /// </summary>
            private int _contractSize; // (XCO-65) 
            private double _bid;
            private double _ask;

            public string Symbol
            {
                get
                {
                    return _symbol;
                }
            }
            public string Root
            {
                get
                {
                    return _root;
                }
            }
            public InstrumentCategory Type
            {
                get
                {
                    return _type;
                }
            }
            public double Strike
            {
                get
                {
                    return _strike;
                }
            }
            public OptionCategory OptType
            {
                get
                {
                    return _optType;
                }
            }
            public int ContractSize
            {
                get
                {
                    return _contractSize;
                }
            }
            public double Bid
            {
                get
                {
                    return _bid;
                }
            }
            public double Ask
            {
                get
                {
                    return _ask;
                }
            }
            public OptionInstrument(string symbol, string root, InstrumentCategory type, double strike, OptionCategory optType, int contractSize, double ask, double bid)
            {
                _symbol = symbol;
                _root = root;
                _type = type;
                _strike = strike;
                _optType = optType;
                _contractSize = contractSize;
                _bid = bid;
                _ask = ask;
            }
        }

        /// <summary>
        /// One break-even result: Price is where the net value crosses zero, or positive infinity
        /// for the region past the last strike, and MinMaxBefore is the net value at the sample
        /// just before it, or an infinity when that tail grows without bound.
        /// </summary>
        public struct BEData
        {
            public double Price;
            public double MinMaxBefore;
        }

        /// <summary>
        /// Highest raw payoff before premium, or positive infinity when the value keeps rising past
        /// the highest strike.
        /// </summary>
        public static double MaxGain(OptionSpreadLeg[] legs)
        {
            double gain = 0;
            double loss = 0;
            CalcMaxMin(legs, out gain, out loss);
            return gain;
        }

        /// <summary>
        /// Lowest raw payoff before premium, or negative infinity when the value keeps falling past
        /// the highest strike.
        /// </summary>
        public static double MaxLoss(OptionSpreadLeg[] legs)
        {
            double gain = 0;
            double loss = 0;
            CalcMaxMin(legs, out gain, out loss);
            return loss;
        }

        /// <summary>
        /// Like MaxGain but net of PremiumPaid and floored at zero; for example, a raw max of 1000
        /// with 130 paid gives 870, while a raw max of 100 with 130 paid gives 0.
        /// </summary>
        public static double AdjustedMaxGain(OptionSpreadLeg[] legs)
        {
            double gain, loss;
            CalAdjustedMaxMin(legs, out gain, out loss);

            return gain;
        }

        /// <summary>
        /// Net-of-premium minimum, capped at zero, so a spread that can never lose reports 0.
        /// </summary>
        public static double AdjustedMaxLoss(OptionSpreadLeg[] legs)
        {
            double gain, loss;
            CalAdjustedMaxMin(legs, out gain, out loss);
            return loss;
        }
        /// <summary>
        ///  (XCO-10) Breakeven Point Algorithm
        /// </summary>
        /// <param name="legs"></param>
        /// <returns></returns>
        public static BEData[] CalculateBreakEvenPoints(OptionSpreadLeg[] legs, double spreadUserPrice = double.NaN)
        {
            var result = new List<BEData>();

            //value of whole legs of spread when stock price = 0
            var strikePrices = from m in legs where InstrumentHelper.IsOption(m.DataRow) select m.DataRow.Strike;
            // Ascending distinct strikes of option legs only; stock and index legs add no bends to
            // the profile, so they need no sample points.
            var distinctStrikes = from m in strikePrices.Distinct()
                                  orderby m
                                  select m;

            double premiumPaid = 0;

            // With a user price, the premium is that per-unit price times the first option or
            // future leg's contract size times the GCD of net ratios; for example, 1.30 with size
            // 100 and ratios +2 and -2 gives 1.30 × 100 × 2 = 260.
            if (!double.IsNaN(spreadUserPrice))
            {
                premiumPaid = spreadUserPrice * legs.GetContractSize() * legs.Qty(); //(XCO-65) Scale, Qty:must be the same at first.
            }
            else
            {
                premiumPaid = PremiumPaid(legs);
            }
            double lastStockPrice = 0;
            // The scan starts at underlying price 0, the left edge of the profile.
            double lastValue = CalcSpreadValue(legs, lastStockPrice) - premiumPaid; //Xco-65 
            // A NaN value, for example from a NaN price or strike on a leg, aborts the scan with
            // no break-even points.
            if (double.IsNaN(lastValue))
            {
                return new BEData[0];
            }

            foreach (var currentStockPrice in distinctStrikes)
            {
                double value = CalcSpreadValue(legs, currentStockPrice) - premiumPaid;
                if (double.IsNaN(value))
                {
                    return new BEData[0];
                }
                // A sign change between consecutive samples means the linear segment between them
                // crosses zero, and because Math.Sign(0) is 0, landing exactly on zero also counts
                // as a change.
                if (Math.Sign(lastValue) != Math.Sign(value))
                {
                    var p = CalculateBePoint(lastStockPrice, lastValue, currentStockPrice, value);
                    // CalculateBePoint returns NaN for a flat segment, and a crossing at price 0
                    // is dropped.
                    if (!double.IsNaN(p) && p > 0)
                    {
                        result.Add(new BEData() { Price = p, MinMaxBefore = lastValue });
                    }
                }
                lastStockPrice = currentStockPrice;
                lastValue = value;
            }

            // handle the last strike price at stock price = infinity (XCO-32)
            if (distinctStrikes.Count() > 0)
            {
                // Every price past the highest strike lies on the final linear segment, so one
                // extra sample 10 above it fixes that segment's slope.
                double currentStockPrice = lastStockPrice + 10;
                double value = CalcSpreadValue(legs, currentStockPrice) - premiumPaid;
                if (double.IsNaN(value))
                {
                    return new BEData[0];
                }
                // Flat tail: the net value stays at lastValue for all higher prices.
                if (value == lastValue)
                {
                    result.Add(new BEData() { Price = double.PositiveInfinity, MinMaxBefore = lastValue });
                }

                else if (Math.Sign(lastValue) > 0 && value > lastValue)
                {
                    // Profitable and still rising, so the gain is unbounded and no further
                    // crossing exists.
                    result.Add(new BEData() { Price = double.PositiveInfinity, MinMaxBefore = double.PositiveInfinity });
                }
                else if (Math.Sign(lastValue) < 0 && value < lastValue)
                {
                    // Losing and still falling, so the loss is unbounded and no further crossing
                    // exists.
                    result.Add(new BEData() { Price = double.PositiveInfinity, MinMaxBefore = double.NegativeInfinity });
                }
                else
                {
                    // The tail heads toward zero, so the crossing is extrapolated along the final
                    // segment, possibly beyond the extra sample; for example, net 50 at 110 and 30
                    // at 120 gives slope -2 and a break-even at 135.
                    var p = CalculateBePoint(lastStockPrice, lastValue, currentStockPrice, value);
                    if (!double.IsNaN(p) && p > 0)
                    {
                        result.Add(new BEData() { Price = p, MinMaxBefore = lastValue });
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Finds the raw payoff extremes over all prices: sampling 0 and every strike reaches every
        /// vertex of the piecewise linear profile, and the slope past the highest strike turns an
        /// extreme into an infinity when it grows without bound.
        /// </summary>
        private static void CalcMaxMin(OptionSpreadLeg[] legs, out double max, out double min)
        {
            var strikePrices = from m in legs where InstrumentHelper.IsOption(m.DataRow) select m.DataRow.Strike;
            var distinctStrikes = from m in strikePrices.Distinct()
                                  orderby m
                                  select m;

            // Price 0 is the lower end of the domain, so its value is a candidate extreme.
            max = CalcSpreadValue(legs, 0);
            min = max;
            foreach (var currentStockPrice in distinctStrikes)
            {
                double value = CalcSpreadValue(legs, currentStockPrice);
                max = Math.Max(max, value);
                min = Math.Min(min, value);
                CalDelta(legs, currentStockPrice);
            }

            // handle the last strike price at stock price = infinity 
            double currentStockPrice2 = distinctStrikes.Count() > 0 ? distinctStrikes.Max() + 10 : 10;
            // With no option legs the profile is a single line, so sampling price 10 is enough to
            // fix its slope.
            max = Math.Max(max, CalcSpreadValue(legs, currentStockPrice2));
            min = Math.Min(min, CalcSpreadValue(legs, currentStockPrice2));
            // A rising tail sets max to positive infinity and a falling tail sets min to negative
            // infinity, while a flat tail keeps the sampled values.
            int delta = CalDelta(legs, currentStockPrice2);
            if (delta == -1)
            {
                min = double.NegativeInfinity;
            }
            else if (delta == 1)
            {
                max = double.PositiveInfinity;
            }
        }

        /// <summary>
        /// Returns where the line through (X1, Y1) and (X2, Y2) meets zero, extrapolating outside
        /// the interval if needed, or NaN when the line is flat; for example, (100, -2) and (110,
        /// 3) give slope 0.5 and x = 104.
        /// </summary>
        private static double CalculateBePoint(double X1, double Y1, double X2, double Y2)
        {
            if (X1 >= X2)
                throw new ArgumentException("X1 must precede X2");
            double slope = (Y1 - Y2) / (X1 - X2);
            if (slope == 0)
                return double.NaN;
            return -(Y1 - slope * X1) / slope;  // X = - intercept/slope
        }

        private static void CalAdjustedMaxMin(OptionSpreadLeg[] legs, out double max, out double min)
        {
            CalcMaxMin(legs, out max, out min);

            double premiumPaid = PremiumPaid(legs);
            // Infinite extremes stay infinite, while finite ones lose the premium and are clamped
            // so the loss is never positive and the gain never negative.
            min = double.IsNegativeInfinity(min) ? min : min - premiumPaid;
            if (min > 0)
                min = 0;
            max = double.IsPositiveInfinity(max) ? max : max - premiumPaid;
            if (max < 0)
                max = 0;
        }

        /// <summary>
        /// Gives the direction of the profile at a price by comparing its value there with its
        /// value one cent higher: 1 when rising, -1 when falling, 0 when flat.
        /// </summary>
        private static int CalDelta(OptionSpreadLeg[] legs, double stockPrice)
        {
            double val1 = CalcSpreadValue(legs, stockPrice);
            double val2 = CalcSpreadValue(legs, stockPrice + 0.01);
            return val1 < val2 ? 1 : val1 > val2 ? -1 : 0;
        }

        /// <summary>
        /// Net value at one underlying price; the 6-decimal rounding drops summation residue from
        /// the 2-decimal leg values, which exact comparisons such as value == lastValue rely on.
        /// </summary>
        private static double CalcSpreadValue(OptionSpreadLeg[] legs, double dPrice)
        {
            return Math.Round(legs.Sum(leg => CalLegValue(leg, dPrice)), 6);
        }

        /// <summary>
        /// Intrinsic value of one leg at expiry; a leg that is neither an option nor a stock or
        /// index, such as a future, contributes 0.
        /// </summary>
        private static double CalLegValue(OptionSpreadLeg leg, double stockPrice)
        {
            double result = 0;
            if (InstrumentHelper.IsOption(leg.DataRow))
            {
                var option = leg.DataRow; //(XCO-65) ratio, usage 'ContractSize'
                switch (option.OptType)
                {
                    case OptionCategory.Call:
                        // For example, ratio 2, strike 100 and contract size 100 at price 105:
                        // LongCallValue gives 5, times 2 times 100 is 1000, and ratio -2 gives
                        // -1000 through ShortCallValue.
                        result = (leg.Ratio > 0 ? LongCallValue(stockPrice, option.Strike) : ShortCallValue(stockPrice, option.Strike)) * Math.Abs(leg.Ratio) * option.ContractSize;
                        break;
                    case OptionCategory.Put:
                        result = (leg.Ratio > 0 ? LongPutValue(stockPrice, option.Strike) : ShortPutValue(stockPrice, option.Strike)) * Math.Abs(leg.Ratio) * option.ContractSize;
                        break;
                }
            }
            else if (InstrumentHelper.IsStockOrIndex(leg.DataRow))
            {
                // Stock and index legs move one-for-one with the price per unit of ratio, with no
                // contract size.
                result = (leg.Ratio > 0 ? LongStockValue(stockPrice) : ShortStockValue(stockPrice)) * Math.Abs(leg.Ratio);
            }
            return Math.Round(result, 2);
        }

        /// <summary>
        /// max(S − K, 0), rounded to cents before clamping.
        /// </summary>
        private static double LongCallValue(double stockprice, double strike)
        {
            var val = Math.Round(stockprice - strike, 2);
            return val < 0 ? 0 : val;
        }

        /// <summary>
        /// min(K − S, 0), the mirror of the long call.
        /// </summary>
        private static double ShortCallValue(double stockprice, double strike)
        {
            var val = Math.Round(-1 * stockprice + strike, 2);
            return val > 0 ? 0 : val;
        }
        /// <summary>
        /// min(S − K, 0), the mirror of the long put.
        /// </summary>
        private static double ShortPutValue(double stockprice, double strike)
        {
            var val = Math.Round(stockprice - strike, 2);
            return val > 0 ? 0 : val;
        }
        private static double LongStockValue(double stockPrice)
        {
            return Math.Round(stockPrice, 2);
        }

        private static double ShortStockValue(double stockPrice)
        {
            return Math.Round(stockPrice * -1, 2);
        }

        /// <summary>
        /// max(K − S, 0), rounded to cents before clamping.
        /// </summary>
        private static double LongPutValue(double stockprice, double strike)
        {
            var val = Math.Round(-stockprice + strike, 2);
            return val < 0 ? 0 : val;
        }

        /// <summary>
        /// Signed cash for one leg: long legs pay the ask for a positive amount, and short legs
        /// collect the bid, which the negative ratio turns into a negative amount; options scale by
        /// contract size, while underlyings, futures included, do not.
        /// </summary>
        private static double LegPremium(OptionSpreadLeg leg)
        {
            double result = 0;
            if (InstrumentHelper.IsOption(leg.DataRow))
            {
                var option = leg.DataRow;
                // For example, ratio 1 with ask 2.50 and size 100 gives 250, and ratio -1 with bid
                // 1.20 gives -120, so together PremiumPaid is 130.
                result = leg.Ratio * (leg.Ratio > 0 ? option.Ask : option.Bid) * option.ContractSize;
            }
            else if (InstrumentHelper.IsUnderlying(leg.DataRow))
            {
                var option = leg.DataRow;
                result = leg.Ratio * (leg.Ratio > 0 ? option.Ask : option.Bid);
            }
            return Math.Round(result, 2);
        }

        /// <summary>
        /// Net premium of the spread: positive means a net debit and negative a net credit, and the
        /// adjusted results and default break-even scan subtract it.
        /// </summary>
        private static double PremiumPaid(OptionSpreadLeg[] legs)
        {
            return legs.Sum(leg => LegPremium(leg));
        }
    }
}
