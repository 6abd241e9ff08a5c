/*
 * Shared builders and tests for SyvoFen_BL and its helpers. Call, BlackScholes and BisectionRow
 * are internal so that GatewayTests can reuse them. Call and BlackScholes share strike 105, 30
 * days and a rate and carry of 0.05, so a struct from Call can be checked against a direct
 * Black-Scholes price. The tests cover volatility solving from bisection rows, results chosen by
 * infoRequested flags, the result codes returned before any pricing, intrinsic fallbacks,
 * ImpVolBisection_BL codes, TrimVolatility and ChangeAssetPrice repricing, and TimeToSettlement's
 * count of days plus the session fraction.
 */
using System;
using EvdeTec;
using OCBISTData;
using Xunit;

namespace EvdeTec.Tests
{
    /// <summary>
    /// SyvoFen_BL with its input checks and result codes, the bisection solver, what-if changes
    /// and days to settlement.
    /// </summary>
    public class SyvoFenTests
    {
        /// <summary>
        /// A valid stock call (asset 100, strike 105, 30 days, rate 0.05, volatility 0.25) with
        /// no expiry-date rule.
        /// </summary>
        internal static SyvoFenStruct Call(int infoRequested)
        {
            // Rate and volatility are fractions here, unlike the percent wrappers. OptionPrice is
            // left at 0, which the missing-input test relies on.
            SyvoFenStruct OCS = new SyvoFenStruct();
            OCS.AssetType = OCClass2010.assetStock;
            OCS.AssetPrice = 100;
            OCS.StrikePrice = 105;
            OCS.DaysToSettlement = 30;
            OCS.Rate = 0.05;
            OCS.Volatility = 0.25;
            OCS.OptionType = OCClass2010.CallOption;
            OCS.ModelType = OCClass2010.BlackScholesModel;
            OCS.OptionTerm = OCClass2010.termIgnore;
            OCS.infoRequested = infoRequested;
            return OCS;
        }

        internal static double BlackScholes(int optionType, double assetPrice, double volatility)
        {
            // Time is 30/365 years and carry equals the rate, matching the stock struct that Call
            // builds.
            return OCClass2010.GetApproxOptionPrice_BL(optionType, assetPrice, 105, 30 / 365.0, 0.05, 0.05, volatility,
                OCClass2010.BlackScholesModel, 0, OCClass2010.styleEuropean);
        }

        /// <summary>
        /// A Book_BISTData bisection row at its quoted price. Carry equal to the rate is a stock,
        /// carry 0 a future under the Black model, else a stock whose yield is rate − carry.
        /// </summary>
        internal static SyvoFenStruct BisectionRow(int i, int infoRequested)
        {
            // No volatility is set, because the row is meant to be solved from its quoted
            // OptionPrice. ModelType stays at its default unless the row is a future.
            SyvoFenStruct OCS = new SyvoFenStruct();
            OCS.AssetPrice = Book_BISTData.GetBisectionTestAssetPrice(i);
            OCS.StrikePrice = Book_BISTData.GetBisectionTestStrike(i);
            OCS.DaysToSettlement = Book_BISTData.GetBisectionTestTime(i) * 365;
            OCS.Rate = Book_BISTData.GetBisectionTestRate(i);
            OCS.OptionPrice = Book_BISTData.GetBisectionTestOptionPrice(i);
            OCS.OptionType = (int)Book_BISTData.GetBisectionTestOptionType(i);
            OCS.OptionTerm = OCClass2010.termIgnore;
            OCS.infoRequested = infoRequested;
            double carry = Book_BISTData.GetBisectionTestCarry(i);
            // Carry is compared with exact equality, so only rows whose carry matches the rate
            // exactly are treated as a plain stock.
            if (carry == OCS.Rate)
            {
                OCS.AssetType = OCClass2010.assetStock;
            }
            else if (carry == 0)
            {
                OCS.AssetType = OCClass2010.assetFutures;
                // A futures asset is paired with the Black model; keeping Black-Scholes here would
                // return the asset/model mismatch code tested below.
                OCS.ModelType = OCClass2010.BlackModel;
            }
            else
            {
                OCS.AssetType = OCClass2010.assetStockWithDividend;
                // The yield is recovered from carry = rate − yield; for example, rate 0.10 with
                // carry 0.08 gives a yield of 0.02.
                OCS.Yield = OCS.Rate - carry;
            }
            return OCS;
        }

        [Fact]
        public void BisectionRowsSolveBackToTheirVolatility()
        {
            for (int i = 0; i < Book_BISTData.GetBisectionTestLength(); i++)
            {
                SyvoFenStruct OCS = BisectionRow(i, (int)OCClass2010.InfoRequested.Volatility);
                // Only the Volatility flag is set, so SyvoFen_BL solves for volatility from the
                // row's OptionPrice.
                OCClass2010.SyvoFen_BL(ref OCS);

                Assert.Equal(OCClass2010.OC_SUCCEEDED, OCS.ResultCode);
                // The solved volatility must fall within 1e-4 of the row's volatility, and the
                // message names the failing row.
                Assert.True(Math.Abs(OCS.Volatility - Book_BISTData.GetBisectionTestVolatility(i)) <= 1e-4, $"row {i}: {OCS.Volatility}");
            }
        }

        [Fact]
        public void PriceAndGreeksByFlags()
        {
            // Only the price and delta flags are set; the struct is checked just for those two
            // outputs.
            SyvoFenStruct OCS = Call((int)(OCClass2010.InfoRequested.OptionPrice | OCClass2010.InfoRequested.Delta));
            OCClass2010.SyvoFen_BL(ref OCS);

            Assert.Equal(OCClass2010.OC_SUCCEEDED, OCS.ResultCode);
            Assert.Equal(BlackScholes(OCClass2010.CallOption, 100, 0.25), OCS.OptionPrice, 10);
            Assert.Equal(OCClass2010.GetDelta_BL(OCClass2010.CallOption, 100, 105, 30 / 365.0, 0.05, 0.05, 0.25), OCS.Delta, 10);

            // CalcOptionPrice takes the rate as 5 and the volatility as 25 in percent, with time
            // in days, and must match the put priced in fractions.
            Assert.Equal(BlackScholes(OCClass2010.PutOption, 100, 0.25),
                OCClass2010.CalcOptionPrice(100, 105, 5, OCClass2010.styleEuropean, 0, 0, OCClass2010.assetStock, 30, 25, OCClass2010.PutOption, OCClass2010.BlackScholesModel), 10);
        }

        [Fact]
        public void InvalidInputsReturnTheirCodesBeforeAnyCalculation()
        {
            SyvoFenStruct OCS = Call((int)OCClass2010.InfoRequested.OptionPrice);
            OCS.StrikePrice = 0;
            OCClass2010.SyvoFen_BL(ref OCS);
            Assert.Equal(OCClass2010.OC_INVALID_STRIKEPRICE, OCS.ResultCode);
            // The price stays 0, showing that the strike check returns before any pricing.
            Assert.Equal(0, OCS.OptionPrice);

            OCS = Call((int)OCClass2010.InfoRequested.OptionPrice);
            OCS.OptionType = 5;
            OCClass2010.SyvoFen_BL(ref OCS);
            Assert.Equal(OCClass2010.OC_INVALID_OPTIONTYPE, OCS.ResultCode);

            OCS = Call((int)OCClass2010.InfoRequested.OptionPrice);
            // Call leaves the Black-Scholes model set, which does not match a futures asset.
            OCS.AssetType = OCClass2010.assetFutures;
            OCClass2010.SyvoFen_BL(ref OCS);
            Assert.Equal(OCClass2010.OC_ERROR_ASSETTYPE_MODELTYPE_MISMATCH, OCS.ResultCode);

            OCS = Call((int)OCClass2010.InfoRequested.OptionPrice);
            OCS.AssetType = OCClass2010.assetIndex;
            // An index settled by physical delivery is rejected with its own code.
            OCS.OptionSettlementDelivery = OCClass2010.settlementPhysical;
            OCClass2010.SyvoFen_BL(ref OCS);
            Assert.Equal(OCClass2010.OC_ERROR_ASSETTYPE_DELIVERY_MISMATCH, OCS.ResultCode);

            // 2026-12-14 is a Monday, which no monthly expiry falls on.
            OCS = Call((int)OCClass2010.InfoRequested.OptionPrice);
            OCS.OptionTerm = OCClass2010.termMonthly;
            OCS.ExpirationDate = new DateTime(2026, 12, 14);
            OCClass2010.SyvoFen_BL(ref OCS);
            Assert.Equal(OCClass2010.OC_ERROR_OPX_TERM_MISMATCH, OCS.ResultCode);
        }

        [Fact]
        public void MissingInputsAndQuotesBelowIntrinsic()
        {
            SyvoFenStruct OCS = Call((int)OCClass2010.InfoRequested.Volatility);
            OCClass2010.SyvoFen_BL(ref OCS);
            // Call never sets OptionPrice, so asking for volatility alone fails for lack of a
            // price.
            Assert.Equal(OCClass2010.OC_ERROR_NEEDPRICEFORVOLATILITY, OCS.ResultCode);

            OCS = Call((int)OCClass2010.InfoRequested.OptionPrice);
            // With volatility 0, a price request has nothing to price from.
            OCS.Volatility = 0;
            OCClass2010.SyvoFen_BL(ref OCS);
            Assert.Equal(OCClass2010.OC_ERROR_NEEDVOLATILITYFORPRICE, OCS.ResultCode);

            foreach (int optionType in new[] { OCClass2010.CallOption, OCClass2010.PutOption })
            {
                // Strike 90 for the call and 110 for the put: 10 in the money, quoted at 5.
                OCS = Call((int)OCClass2010.InfoRequested.All);
                OCS.OptionType = optionType;
                OCS.StrikePrice = optionType == OCClass2010.CallOption ? 90 : 110;
                OCS.OptionPrice = 5;
                OCClass2010.SyvoFen_BL(ref OCS);
                Assert.Equal(OCClass2010.OC_IVBS_NEGATIVE_EXTRINSIC, OCS.ResultCode);
                // A quote of 5 against an intrinsic value of 10 marks the volatility as −999 and
                // replaces OptionPrice with the intrinsic value.
                Assert.Equal(-999, OCS.Volatility);
                Assert.Equal(10, OCS.OptionPrice);
                // The delta reported is that of a fully in-the-money option: 1 for the call and −1
                // for the put.
                Assert.Equal(optionType == OCClass2010.CallOption ? 1 : -1, OCS.Delta);
            }

            OCS = Call((int)OCClass2010.InfoRequested.All);
            OCS.DaysToSettlement = 0;
            OCS.OptionType = OCClass2010.PutOption;
            OCClass2010.SyvoFen_BL(ref OCS);
            // At zero days the put struck at 105 on an asset at 100 is worth its intrinsic 5, with
            // delta −1 and gamma 0.
            Assert.Equal(5, OCS.OptionPrice);
            Assert.Equal(-1, OCS.Delta);
            Assert.Equal(0, OCS.Gamma);
        }

        [Fact]
        public void ImpVolBisectionErrorCodes()
        {
            // The argument order is type, asset, strike, years, rate, carry and the price to
            // match; the call here is 10 in the money but quoted at 5.
            var below = OCClass2010.ImpVolBisection_BL(OCClass2010.CallOption, 110, 100, 0.25, 0.05, 0.05, 5,
                OCClass2010.BlackScholesModel, 0, OCClass2010.styleEuropean, 1e-5);
            Assert.Equal(OCClass2010.OC_IVBS_NEGATIVE_EXTRINSIC, below.ResultCode);
            Assert.Equal(-999, below.vImplVol);

            var expired = OCClass2010.ImpVolBisection_BL(OCClass2010.CallOption, 110, 100, 0, 0.05, 0.05, 12,
                OCClass2010.BlackScholesModel, 0, OCClass2010.styleEuropean, 1e-5);
            // At zero time the expired code is returned with the quoted 12 echoed in
            // vOptionComparePrice and an implied volatility of 0.
            Assert.Equal(OCClass2010.OC_IVBS_EXPIRED_OPTION, expired.ResultCode);
            Assert.Equal(12, expired.vOptionComparePrice);
            Assert.Equal(0, expired.vImplVol);
        }

        [Fact]
        public void TrimAndChangeRecalculateOnlyWhenAsked()
        {
            SyvoFenStruct OCS = Call((int)OCClass2010.InfoRequested.OptionPrice);
            OCClass2010.SyvoFen_BL(ref OCS);
            double before = OCS.OptionPrice;

            // With true, 0.2 acts as a relative change: 0.25 × 1.2 = 0.3. The final true reprices
            // the option at the new volatility.
            Assert.Equal(OCClass2010.OC_SUCCEEDED, OCClass2010.TrimVolatility(0.2, true, ref OCS, true));
            Assert.Equal(0.3, OCS.Volatility, 12);
            Assert.Equal(BlackScholes(OCClass2010.CallOption, 100, 0.3), OCS.OptionPrice, 10);

            double repriced = OCS.OptionPrice;
            // With false, 0.1 is added to the volatility (0.3 becomes 0.4), and the last false
            // leaves OptionPrice at its earlier value.
            OCClass2010.TrimVolatility(0.1, false, ref OCS, false);
            Assert.Equal(0.4, OCS.Volatility, 12);
            Assert.Equal(repriced, OCS.OptionPrice);
            Assert.True(repriced > before);

            // The asset moves to 110, and the option is repriced at the volatility of 0.4 left by
            // the last trim.
            OCClass2010.ChangeAssetPrice(110, ref OCS, true);
            Assert.Equal(110, OCS.AssetPrice);
            Assert.Equal(BlackScholes(OCClass2010.CallOption, 110, 0.4), OCS.OptionPrice, 10);
        }

        [Fact]
        public void TimeToSettlementCountsDaysAndTheSessionLeft()
        {
            // Monday 2026-12-14, weekly expiry on Friday 2026-12-18, session 09:30 to 16:00 (390 minutes).
            SyvoFenStruct weekly = new SyvoFenStruct();
            weekly.CurrentDateTime = new DateTime(2026, 12, 14, 10, 0, 0);
            weekly.ExpirationDate = new DateTime(2026, 12, 18);
            weekly.Session1Open = new DateTime(2026, 12, 14, 9, 30, 0);
            weekly.Session1Close = new DateTime(2026, 12, 14, 16, 0, 0);
            weekly.OptionTerm = OCClass2010.termWeekly;
            weekly.OptionSettlesAMPM = OCClass2010.settledPM;

            SyvoFenStruct OCS = weekly;
            Assert.Equal(OCClass2010.OC_SUCCEEDED, OCClass2010.TimeToSettlement(ref OCS));
            // The expected value is 5 whole days plus the 360 of 390 session minutes left after
            // 10:00.
            Assert.Equal(5 + 360 / 390.0, OCS.DaysToSettlement, 10);

            // 13:00 local is 12:00 at an exchange one hour behind.
            OCS = weekly;
            OCS.CurrentDateTime = new DateTime(2026, 12, 14, 13, 0, 0);
            OCS.LocalTimeOffset = -5;
            OCS.ExchangeTimeOffset = -6;
            // The exchange clock is one hour behind local time, so 240 minutes remain after 12:00,
            // added to the same 5 days.
            OCClass2010.TimeToSettlement(ref OCS);
            Assert.Equal(5 + 240 / 390.0, OCS.DaysToSettlement, 10);

            OCS = weekly;
            OCS.OptionTerm = OCClass2010.termMonthly;
            OCS.OptionSettlesAMPM = OCClass2010.settledAM;
            // A monthly term settled AM on the same dates gives 2 whole days instead of 5, with
            // the same session fraction.
            OCClass2010.TimeToSettlement(ref OCS);
            Assert.Equal(2 + 360 / 390.0, OCS.DaysToSettlement, 10);

            OCS = weekly;
            OCS.CurrentDateTime = DateTime.MinValue;
            // DateTime.MinValue for the current time is rejected with the uninitialized date-time
            // code.
            Assert.Equal(OCClass2010.OC_ERROR_UNINITIALIZED_DATETIME, OCClass2010.TimeToSettlement(ref OCS));
        }
    }
}
