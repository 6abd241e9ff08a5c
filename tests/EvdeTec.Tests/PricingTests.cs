/*
 * Checks OCClass2010 pricing against the OCBISTData tables. Every model type prices the
 * Model_BISTData grid, and OptionPriceVerified_BL compares each price with the reference result
 * for its case index. The European binomial tree is checked against put-call parity. Black-Scholes
 * prices and Greeks are checked against every Book_BISTData row. The percent-and-days Calc*
 * wrappers are checked against one futures row. The remaining tests check the normal
 * distributions, cost of carry by asset type and intrinsic value.
 */
using System;
using EvdeTec;
using OCBISTData;
using Xunit;

namespace EvdeTec.Tests
{
    /// <summary>
    /// Models, Greeks and distributions against the OCBISTData reference tables.
    /// </summary>
    public class PricingTests
    {
        [Theory]
        [InlineData(OCClass2010.BlackScholesModel)]
        [InlineData(OCClass2010.BlackModel)]
        [InlineData(OCClass2010.Bjerk1993Model)]
        [InlineData(OCClass2010.Bjerk2002Model)]
        [InlineData(OCClass2010.BinomialModel)]
        public void EveryModelPassesTheReferenceTable(int modelType)
        {
            // index counts cases in time, then volatility, then asset order and advances only in
            // the innermost loop. The loop nesting must therefore match the table's layout, and a
            // call and a put share one index.
            int index = 0;
            for (int t = 0; t < Model_BISTData.GetTestTimeLeftLength(); t++)
            {
                for (int v = 0; v < Model_BISTData.GetTestVolatilityLength(); v++)
                {
                    for (int a = 0; a < Model_BISTData.GetTestAssetPriceLength(); a++, index++)
                    {
                        foreach (int optionType in new[] { OCClass2010.CallOption, OCClass2010.PutOption })
                        {
                            // Strike, rate and carry are single table values; only time,
                            // volatility and asset price vary. Every model receives 10 and the
                            // American style.
                            double price = OCClass2010.GetApproxOptionPrice_BL(optionType, Model_BISTData.GetTestAssetPrice(a),
                                Model_BISTData.GetTestStrike(), Model_BISTData.GetTestTimeLeft(t), Model_BISTData.GetTestRate(),
                                Model_BISTData.GetTestCarry(), Model_BISTData.GetTestVolatility(v), modelType, 10, OCClass2010.styleAmerican);
                            Assert.True(OCClass2010.OptionPriceVerified_BL(optionType, modelType, price, index),
                                $"case {index}, type {optionType}: {price}");
                        }
                    }
                }
            }
        }

        [Fact]
        public void EuropeanBinomialTreeKeepsPutCallParity()
        {
            double call = OCClass2010.BinomialOptionPrice_BL(OCClass2010.CallOption, 100, 100, 0.5, 0.1, 0.1, 0.3, OCClass2010.styleEuropean, 5);
            // Five steps, European style, with carry equal to the rate, as for a non-dividend
            // stock.
            double put = OCClass2010.BinomialOptionPrice_BL(OCClass2010.PutOption, 100, 100, 0.5, 0.1, 0.1, 0.3, OCClass2010.styleEuropean, 5);

            Assert.Equal(11.2873, call, 4);
            Assert.Equal(6.4103, put, 4);
            // Parity C − P = S − K·e^(−rT) gives 100 − 100·e^(−0.05) ≈ 4.8771, which matches
            // 11.2873 − 6.4103.
            Assert.Equal(100 - 100 * Math.Exp(-0.1 * 0.5), call - put, 6);
        }

        [Fact]
        public void GreeksMatchTheBookRows()
        {
            for (int i = 0; i < Book_BISTData.GetTestLength(); i++)
            {
                double s = Book_BISTData.GetTestAssetPrice(i), k = Book_BISTData.GetTestStrike(i), t = Book_BISTData.GetTestTime(i);
                // Each book row supplies its own carry b, so stock, futures and dividend rows all
                // go through the same generic-carry calls.
                double r = Book_BISTData.GetTestRate(i), b = Book_BISTData.GetTestCarry(i), v = Book_BISTData.GetTestVolatility(i);
                foreach (int optionType in new[] { OCClass2010.CallOption, OCClass2010.PutOption })
                {
                    // Columns run price, delta, theta, gamma, vega, rho, and the book arrays below
                    // follow the same order. Gamma and vega take no option type, so calls and puts
                    // share them.
                    double[] computed =
                    {
                        OCClass2010.GetApproxOptionPrice_BL(optionType, s, k, t, r, b, v, OCClass2010.BlackScholesModel, 0, OCClass2010.styleEuropean),
                        OCClass2010.GetDelta_BL(optionType, s, k, t, r, b, v),
                        OCClass2010.GetTheta_BL(optionType, s, k, t, r, b, v),
                        OCClass2010.GetGamma_BL(s, k, t, r, b, v),
                        OCClass2010.GetVega_BL(s, k, t, r, b, v),
                        OCClass2010.GetRho_BL(optionType, s, k, t, r, b, v)
                    };
                    double[] book = optionType == OCClass2010.CallOption
                        ? new[] { Book_BISTData.GetPriceCallResult(i), Book_BISTData.GetDeltaCallResult(i), Book_BISTData.GetThetaCallResult(i),
                            Book_BISTData.GetGammaCallResult(i), Book_BISTData.GetVegaCallResult(i), Book_BISTData.GetRhoCallResult(i) }
                        : new[] { Book_BISTData.GetPricePutResult(i), Book_BISTData.GetDeltaPutResult(i), Book_BISTData.GetThetaPutResult(i),
                            Book_BISTData.GetGammaPutResult(i), Book_BISTData.GetVegaPutResult(i), Book_BISTData.GetRhoPutResult(i) };
                    for (int c = 0; c < 6; c++)
                    {
                        // An absolute tolerance of 1e-4 is used instead of Assert.Equal's rounding
                        // to decimal places, and the message names the row, type and column that
                        // failed.
                        Assert.True(Math.Abs(computed[c] - book[c]) <= 1e-4, $"row {i}, type {optionType}, column {c}: {computed[c]}");
                    }
                }
            }
        }

        [Fact]
        public void PercentAndDayWrappersGiveTheBookGreeks()
        {
            // Row 9 (Haug, page 26): carry 0 at rate 0.10 is a futures asset; 0.5 years is 182.5 days.
            const int row = 9;
            double s = Book_BISTData.GetTestAssetPrice(row), k = Book_BISTData.GetTestStrike(row);
            // The Calc* wrappers take the rate and volatility in percent and time in days, so 0.10
            // becomes 10 and 0.5 years becomes 182.5 days.
            double days = Book_BISTData.GetTestTime(row) * 365, rate100 = Book_BISTData.GetTestRate(row) * 100;
            double volty100 = Book_BISTData.GetTestVolatility(row) * 100;
            // assetFutures yields a carry of 0 (see the GetCostOfCarry check below), which matches
            // the book row's carry of 0 at rate 0.10.
            int futures = OCClass2010.assetFutures, style = OCClass2010.styleEuropean, call = OCClass2010.CallOption;

            Assert.Equal(Book_BISTData.GetDeltaCallResult(row), OCClass2010.CalcDelta(s, k, rate100, style, 0, 0, futures, days, volty100, call), 4);
            Assert.Equal(Book_BISTData.GetThetaCallResult(row), OCClass2010.CalcTheta(s, k, rate100, style, 0, 0, futures, days, volty100, call), 4);
            Assert.Equal(Book_BISTData.GetGammaCallResult(row), OCClass2010.CalcGamma(s, k, rate100, style, 0, 0, futures, days, volty100, call), 4);
            Assert.Equal(Book_BISTData.GetVegaCallResult(row), OCClass2010.CalcVega(s, k, rate100, style, 0, 0, futures, days, volty100, call), 4);
            Assert.Equal(Book_BISTData.GetRhoCallResult(row), OCClass2010.CalcRho(s, k, rate100, style, 0, 0, futures, days, volty100, call), 4);
        }

        [Fact]
        public void DistributionsCarryAndIntrinsicValue()
        {
            for (int i = 0; i < 91; i++)
            {
                // Index i maps to x = (i − 45) / 10, covering −4.5 to 4.5 in steps of 0.1.
                Assert.True(Math.Abs(OCClass2010.CND_BL((i - 45) / 10.0) - CND_BISTData.GetCNDIndexValue(i)) <= 1e-4, $"x = {(i - 45) / 10.0}");
            }

            // At x = y = 0 the exact value is 1/4 + asin(ρ)/2π, which gives 1/4 + 1/12 = 1/3 for ρ
            // = 0.5.
            Assert.Equal(1.0 / 3, OCClass2010.CBND_BL(0, 0, 0.5), 8);
            Assert.Equal(0.4192231090, OCClass2010.CBND_BL(0.5, 0.5, -0.5), 8);
            // Above |rho| = 0.925 the near-one expansion runs; at (0, 0) the exact value is 1/4 + asin(rho) / 2π.
            Assert.Equal(0.25 + Math.Asin(0.95) / (2 * Math.PI), OCClass2010.CBND_BL(0, 0, 0.95), 6);

            Assert.Equal(0.05, OCClass2010.GetCostOfCarry(OCClass2010.assetStock, 0.05, 0.02, 0.03));
            // Both stock and index return the rate, 0.05, whatever the other two inputs are.
            Assert.Equal(0.05, OCClass2010.GetCostOfCarry(OCClass2010.assetIndex, 0.05, 0.02, 0.03));
            // The dividend stock and currency results, 0.03 and 0.02, each equal the rate of 0.05
            // less one of the other two inputs.
            Assert.Equal(0.03, OCClass2010.GetCostOfCarry(OCClass2010.assetStockWithDividend, 0.05, 0.02, 0.03), 12);
            Assert.Equal(0.0, OCClass2010.GetCostOfCarry(OCClass2010.assetFutures, 0.05, 0.02, 0.03));
            Assert.Equal(0.02, OCClass2010.GetCostOfCarry(OCClass2010.assetCurrencies, 0.05, 0.02, 0.03), 12);

            // The argument order is asset, type, strike: a call at 110 over strike 100 is worth
            // 10.
            Assert.Equal(10, OCClass2010.GetIntrinsicValue(110, OCClass2010.CallOption, 100));
            Assert.Equal(0, OCClass2010.GetIntrinsicValue(110, OCClass2010.PutOption, 100));
            // A put pays strike minus asset, 100 − 95 = 5, while the put at 110 above is floored
            // at 0.
            Assert.Equal(5, OCClass2010.GetIntrinsicValue(95, OCClass2010.PutOption, 100));
        }
    }
}
