using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using EvdeTec;
using OCIndicators;
using Xunit;

namespace EvdeTec.Tests
{
    /// <summary>
    /// Volatility indexes, quote and volatility figures, probabilities and the result messages.
    /// </summary>
    public class IndicatorTests
    {
        /// <summary>
        /// Twenty-one strikes by 5 from the lowest given (50 to 150 on an asset at 100 by default),
        /// priced by Black-Scholes at the volatility given; the ask is the model price and a bid
        /// under 0.05 is 0.
        /// </summary>
        private static OptionsChainStruct[] Chain(double days, double volatility, double asset = 100, double lowest = 50)
        {
            return Enumerable.Range(0, 21).Select(i =>
            {
                double strike = lowest + 5 * i;
                double call = OCClass2010.GetApproxOptionPrice_BL(OCClass2010.CallOption, asset, strike, days / 365, 0.05, 0.05, volatility,
                    OCClass2010.BlackScholesModel, 0, OCClass2010.styleEuropean);
                double put = OCClass2010.GetApproxOptionPrice_BL(OCClass2010.PutOption, asset, strike, days / 365, 0.05, 0.05, volatility,
                    OCClass2010.BlackScholesModel, 0, OCClass2010.styleEuropean);
                return new OptionsChainStruct { Strike = strike, CallAsk = call, CallBid = call < 0.05 ? 0 : call, PutAsk = put, PutBid = put < 0.05 ? 0 : put };
            }).ToArray();
        }

        [Fact]
        public void BothVolatilityIndexesAgreeNearTheChainsVolatility()
        {
            OptionsChainStruct[] near = Chain(23, 0.2), next = Chain(51, 0.2);

            double vse = Vix.VolatilityIndex_VSE(near, 23 / 365.0, next, 51 / 365.0, 0.05, out bool trimmedSides);
            double tools = OCTools.VolatilityIndex(near, 23 / 365.0, next, 51 / 365.0, 0.05);

            Assert.Equal(tools, vse, 10);
            Assert.InRange(vse, 0.19, 0.22);
            Assert.True(trimmedSides);

            // Bids kept on every strike: the scans run to the ends of the chain untrimmed.
            OptionsChainStruct[] quoted = near.Select(o => { o.CallBid = o.CallAsk; o.PutBid = o.PutAsk; return o; }).ToArray();
            Vix.VolatilityIndex_VSE(quoted, 23 / 365.0, next, 51 / 365.0, 0.05, out trimmedSides);
            Assert.False(trimmedSides);

            OptionsChainStruct[] noPuts = near.Select(o => { o.PutBid = 0; o.PutAsk = 0; return o; }).ToArray();
            Assert.Throws<InvalidOperationException>(() => Vix.VolatilityIndex_VSE(noPuts, 23 / 365.0, next, 51 / 365.0, 0.05, out trimmedSides));

            // The lowest call left unquoted beside an at-the-money strike near the bottom of the
            // chain: the call sweep's look two strikes down stays inside the chain. In the next
            // chain the put is worth more than the call at the closest strike, 110, so the forward
            // falls below it and the at-the-money strike is 105.
            OptionsChainStruct[] low = Chain(23, 0.2, 107, 100), lowNext = Chain(51, 0.2, 107, 100);
            low[0].CallBid = 0;
            Assert.Equal(0.2093, OCTools.VolatilityIndex(low, 23 / 365.0, lowNext, 51 / 365.0, 0.05), 4);
            Assert.Equal(0.2093, Vix.VolatilityIndex_VSE(low, 23 / 365.0, lowNext, 51 / 365.0, 0.05, out trimmedSides), 4);
        }

        [Fact]
        public void QuoteFigures()
        {
            Assert.Equal(1.05, OCTools.MidPrice(1.0, 1.1), 12);
            Assert.Equal(-1.5, OCTools.NetChange(4, 2.5));
            Assert.Equal(0.5, OCTools.NetChangePercent(-4, -2));
            Assert.Equal(0, OCTools.NetChangePercent(0, 3));
            Assert.Equal("2 x 19", OCTools.BidAskSize(250, 1999));
            Assert.Equal(-1, OCTools.ExtrinsicValue(110, OCClass2010.CallOption, 100, 9));
            Assert.Equal(2, OCTools.ExtrinsicValue(95, OCClass2010.PutOption, 100, 7));
            Assert.Equal(1.5, OCTools.PutCallRatio(300, 200));
        }

        [Fact]
        public void DeviationAndVolatilityFromPrices()
        {
            Assert.Equal(Math.Sqrt(5 / 3.0), OCTools.StandardDeviation(new List<double> { 100, 1, 2, 3, 4 }, 4), 12);
            Assert.Equal(-1, OCTools.StandardDeviation(new List<double> { 1, 2, 3 }, 4));

            // Log returns ln(1.1), ln(0.9), ln(1.1): mean m, sample deviation over 2.
            List<double> prices = new List<double> { 50, 100, 110, 99, 108.9 };
            double up = Math.Log(1.1), down = Math.Log(0.9), m = (2 * up + down) / 3;
            double sd = Math.Sqrt((2 * Math.Pow(up - m, 2) + Math.Pow(down - m, 2)) / 2);
            Assert.Equal(sd * Math.Sqrt(252), OCTools.HistoricalVolatility(prices, 3), 10);
            // Five returns need six prices.
            Assert.Equal(0, OCTools.HistoricalVolatility(prices, 5));

            // Calm moves, then a rally of four volatile up moves, newest last: with Length 3 each
            // side reads its newest three returns, not the calm ones collected last by the walk.
            List<double> walk = new List<double> { 100 };
            foreach (double r in new[] { 0.001, -0.001, 0.002, -0.002, 0.001, -0.003, 0.01, 0.03, 0.02, 0.04 })
            {
                walk.Add(walk[walk.Count - 1] * (1 + r));
            }
            double upside = 0, downside = 0;
            Assert.True(OCTools.BiasedVolatility(ref upside, ref downside, walk, 3));
            Assert.Equal(0.1533, upside, 4);
            Assert.Equal(0.0158, downside, 4);

            double upPrice = 0, downPrice = 0;
            Assert.True(OCTools.BiasedVolatilityPrices(walk[walk.Count - 1], ref upPrice, ref downPrice, walk, 3));
            Assert.Equal(127.0183, upPrice, 4);
            Assert.Equal(108.3909, downPrice, 4);

            upside = downside = 5;
            Assert.False(OCTools.BiasedVolatility(ref upside, ref downside, walk, 6));
            Assert.Equal(0, upside);
            Assert.Equal(0, downside);
            // A steady rise has no down moves: the walk stops at the first price.
            upside = downside = 5;
            Assert.False(OCTools.BiasedVolatility(ref upside, ref downside, walk.GetRange(6, 5), 2));
            Assert.Equal(0, upside);
            Assert.Equal(0, downside);
            Assert.False(OCTools.BiasedVolatilityPrices(100, ref upPrice, ref downPrice, walk, 6));
            Assert.Equal(100, upPrice);
            Assert.Equal(100, downPrice);
        }

        [Fact]
        public void IVolatilityWeighsOpenInterestAndDistance()
        {
            // Weights: open interest share times ((distance - 0.25) / 0.25)²; strike 130 is 30% away and weighs nothing.
            double[,] rows = { { 100, 10, 0.2 }, { 110, 10, 0.3 }, { 130, 1000, 0.9 } };
            Assert.Equal((0.2 * 1 + 0.3 * 0.36) / 1.36, OCTools.IVolatility(rows, 100), 10);
        }

        [Fact]
        public void ProbabilitiesOfExpiringAndTouching()
        {
            double d2 = (Math.Log(100 / 105.0) + (0.05 - 0.02) * 0.5) / (0.2 * Math.Sqrt(0.5));
            double call = OCTools.ProbabilityOfExpiring(OCClass2010.CallOption, 100, 105, 0.5, 0.2, 0.05);
            Assert.Equal(OCClass2010.CND_BL(d2), call, 12);
            Assert.Equal(1 - call, OCTools.ProbabilityOfExpiring(OCClass2010.PutOption, 100, 105, 0.5, 0.2, 0.05), 12);

            // With rate = σ²/2 the log price has no drift, and touching is twice as likely as ending past the barrier.
            Assert.Equal(2 * (1 - OCClass2010.CND_BL(Math.Log(1.1) / 0.2)), OCTools.ProbabilityOfTouch(100, 110, 1, 0.02, 0.2), 10);
            Assert.Equal(2 * OCClass2010.CND_BL(Math.Log(0.9) / 0.2), OCTools.ProbabilityOfTouch(100, 90, 1, 0.02, 0.2), 10);

            Assert.Equal(1, PriceProb.ProbMaxPTUB(0.05, 0.2, 0.5, 110, 100) + PriceProb.ProbMaxPTBB(0.05, 0.2, 0.5, 110, 100), 12);
        }

        [Fact]
        public void EveryResultMessageComesFromTheResourceFile()
        {
            ResourceSet resources = EvdeTec.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, false);
            HashSet<string> texts = new HashSet<string>(resources.Cast<System.Collections.DictionaryEntry>().Select(e => (string)e.Value));
            var fields = typeof(OCClass2010).GetFields().Where(f => f.Name.StartsWith("STR_OC_")).ToArray();

            Assert.Equal(22, fields.Length);
            Assert.Equal("Option price successfully calculated.", OCClass2010.STR_OC_SUCCEEDED);
            foreach (var field in fields)
            {
                string text = (string)field.GetValue(null);
                Assert.False(string.IsNullOrEmpty(text), field.Name);
                Assert.Contains(text, texts);
            }
        }
    }
}
