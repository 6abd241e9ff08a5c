/*
 * Checks the Binominal gateway and the OCTools helpers against Book_BISTData rows and against
 * direct OCClass2010 results. Each test builds its input through SyvoFenTests.BisectionRow, Call
 * or BlackScholes, then changes one input to reach a status case. CalculateTV returns a price,
 * while CalculateGreeks writes its results into the struct passed by ref. CalculateIV returns an
 * IVStruct carrying a status and implVol. SyvoFen_RAR writes the volatility and its status packed
 * into the single Volatility field, and IVConverter splits them apart again.
 */
using System;
using EvdeTec;
using OCBISTData;
using OCIndicators;
using Xunit;

namespace EvdeTec.Tests
{
    /// <summary>
    /// The Binominal gateway calls, the packed implied volatility and the doubling move.
    /// </summary>
    public class GatewayTests
    {
        [Fact]
        public void TheoreticalValueAndGreeksMatchTheBook()
        {
            // Book row 14 (Hull 13.4): a stock at 50, strike 50, 0.25 years, rate 0.10, volatility 0.30.
            const int row = 14;
            SyvoFenStruct OCS = new SyvoFenStruct();
            OCS.AssetType = OCClass2010.assetStock;
            OCS.AssetPrice = Book_BISTData.GetTestAssetPrice(row);
            OCS.StrikePrice = Book_BISTData.GetTestStrike(row);
            // The struct takes whole calendar days, so the book's 0.25 years becomes 91.25 days.
            OCS.DaysToSettlement = Book_BISTData.GetTestTime(row) * 365;
            OCS.Rate = Book_BISTData.GetTestRate(row);
            OCS.Volatility = Book_BISTData.GetTestVolatility(row);
            OCS.OptionType = OCClass2010.PutOption;

            Assert.Equal(Book_BISTData.GetPricePutResult(row), Binominal.CalculateTV(ref OCS), 4);
            // Delta, Theta, Gamma, Vega and Rho are read back from OCS, so this call must come
            // before the asserts that follow it.
            Binominal.CalculateGreeks(ref OCS);
            Assert.Equal(Book_BISTData.GetDeltaPutResult(row), OCS.Delta, 4);
            Assert.Equal(Book_BISTData.GetThetaPutResult(row), OCS.Theta, 4);
            Assert.Equal(Book_BISTData.GetGammaPutResult(row), OCS.Gamma, 4);
            Assert.Equal(Book_BISTData.GetVegaPutResult(row), OCS.Vega, 4);
            Assert.Equal(Book_BISTData.GetRhoPutResult(row), OCS.Rho, 4);
        }

        [Fact]
        public void CalculateIVSolvesAndReportsItsStatuses()
        {
            // infoRequested is 0 here because CalculateIV does not read the flags; it solves from
            // OptionPrice alone.
            SyvoFenStruct OCS = SyvoFenTests.BisectionRow(0, 0);
            Binominal.IVStruct ivs = Binominal.CalculateIV(ref OCS);
            Assert.Equal(IVStatusType.OK, ivs.Status);
            Assert.Equal(Book_BISTData.GetBisectionTestVolatility(0), ivs.implVol, 4);

            // Strike 13 leaves 2 of intrinsic value under the asset at 15.
            OCS = SyvoFenTests.BisectionRow(0, 0);
            OCS.OptionPrice = 1.5;
            // Only the status is checked in this case; implVol is not asserted.
            Assert.Equal(IVStatusType.NE, Binominal.CalculateIV(ref OCS).Status);

            OCS = SyvoFenTests.BisectionRow(0, 0);
            // Strike 30 against an asset at 15 leaves the call far out of the money, and a quote
            // of 0.0005 carries almost no extrinsic value.
            OCS.StrikePrice = 30;
            OCS.OptionPrice = 0.0005;
            Assert.Equal(IVStatusType.ZeroExtrinsicOTM_Vol0, Binominal.CalculateIV(ref OCS).Status);

            // One day left: even at volatility 15 the call is worth less than the 8 quoted.
            OCS = SyvoFenTests.BisectionRow(0, 0);
            OCS.DaysToSettlement = 1;
            OCS.OptionPrice = 8;
            ivs = Binominal.CalculateIV(ref OCS);
            Assert.Equal(IVStatusType.IV_Greater_1500, ivs.Status);
            // At the ceiling the reported implVol is exactly 15, the same volatility the comment
            // above names.
            Assert.Equal(15, ivs.implVol);
        }

        [Fact]
        public void SyvoFenRARPacksTheVolatilityWithItsStatus()
        {
            // One SyvoFen_RAR call with these flags solves the volatility first, then fills the
            // price and the delta at that volatility.
            int ivPriceDelta = (int)(OCSFlags.fqOptionImplVol | OCSFlags.fqOCOptionPrice | OCSFlags.fqOCDelta);
            SyvoFenStruct OCS = SyvoFenTests.BisectionRow(0, ivPriceDelta);
            Binominal.SyvoFen_RAR(ref OCS);
            Assert.Equal(IVStatusType.OK, IVConverter.GetIvStatus(OCS.Volatility));
            Assert.Equal(Book_BISTData.GetBisectionTestVolatility(0), IVConverter.GetIv(OCS.Volatility), 4);
            Assert.Equal(Book_BISTData.GetBisectionTestOptionPrice(0), OCS.OptionPrice, 6);
            // 15, 13, 0.25 and 0.05 restate bisection row 0 so that delta can be recomputed at the
            // unpacked volatility.
            Assert.Equal(OCClass2010.GetDelta_BL(OCClass2010.CallOption, 15, 13, 0.25, 0.05, 0.05, IVConverter.GetIv(OCS.Volatility)), OCS.Delta, 4);

            OCS = SyvoFenTests.BisectionRow(0, ivPriceDelta);
            OCS.OptionPrice = 1.5;
            Binominal.SyvoFen_RAR(ref OCS);
            Assert.Equal(IVStatusType.NE, IVConverter.GetIvStatus(OCS.Volatility));
            Assert.Equal(0, IVConverter.GetIv(OCS.Volatility));
            // When the quote is below intrinsic, the call's delta is reported as 1 and the
            // volatility part is 0.
            Assert.Equal(1, OCS.Delta);

            OCS = SyvoFenTests.BisectionRow(0, ivPriceDelta);
            OCS.OptionPrice = 0;
            OCS.Volatility = 0.5;
            OCS.Delta = 0.5;
            // A zero price clears both Volatility and Delta to 0, overwriting the 0.5 values set
            // beforehand.
            Binominal.SyvoFen_RAR(ref OCS);
            Assert.Equal(0, OCS.Volatility);
            Assert.Equal(0, OCS.Delta);

            double packed = IVConverter.MergeStatus(0.3, IVStatusType.BISTfailure);
            // The status adds a whole-number offset to the volatility, so 0.3 with BISTfailure
            // becomes 200000.3, and GetIv still recovers exactly 0.3.
            Assert.Equal(200000.3, packed, 6);
            Assert.Equal(IVStatusType.BISTfailure, IVConverter.GetIvStatus(packed));
            Assert.Equal(0.3, IVConverter.GetIv(packed));
        }

        [Fact]
        public void PercentToDoubleFindsTheMoveThatDoublesThePremium()
        {
            // A stock call at 100, strike 105, 30 days, rate and carry 0.05, volatility 0.25.
            double premium = SyvoFenTests.BlackScholes(OCClass2010.CallOption, 100, 0.25);
            // The result is a percentage: the check reprices the asset at 100 × (1 + percent/100)
            // and expects that price within 0.005 of twice the premium.
            double percent = Binominal.PercentToDouble(OCClass2010.CallOption, 100, 105, 30 / 365.0, 0.05, 0.05, premium,
                OCClass2010.BlackScholesModel, 0, OCClass2010.styleEuropean, 0.25);
            double doubled = SyvoFenTests.BlackScholes(OCClass2010.CallOption, 100 * (1 + percent / 100), 0.25);
            Assert.True(Math.Abs(doubled - 2 * premium) <= 0.005, $"{percent}% gives {doubled}");
            // A premium of 0.005 makes the function return 0.
            Assert.Equal(0, Binominal.PercentToDouble(OCClass2010.CallOption, 100, 105, 30 / 365.0, 0.05, 0.05, 0.005,
                OCClass2010.BlackScholesModel, 0, OCClass2010.styleEuropean, 0.25));

            // OCTools steps the asset by 0.1% of its start until the premium has doubled.
            SyvoFenStruct OCS = SyvoFenTests.Call((int)OCClass2010.InfoRequested.OptionPrice);
            OCS.OptionType = OCClass2010.PutOption;
            OCS.StrikePrice = 95;
            OCClass2010.SyvoFen_BL(ref OCS);
            double putPremium = OCS.OptionPrice;
            // Unlike Binominal's version, this one returns a fraction ((assetValue − 100) / 100),
            // moves OCS by ref to the doubling asset price, and hands that price back as
            // assetValue.
            double move = OCTools.PercentToDouble(ref OCS, out double assetValue);
            Assert.Equal((assetValue - 100) / 100, move, 10);
            Assert.True(OCS.OptionPrice >= 2 * putPremium);
            SyvoFenStruct stepBack = OCS;
            // The put gains as the asset falls, so assetValue + 0.1 (0.1% of the start price of
            // 100) is the step before doubling, and it must still price under twice the premium.
            OCClass2010.ChangeAssetPrice(assetValue + 0.1, ref stepBack, true);
            Assert.True(stepBack.OptionPrice < 2 * putPremium);

            OCS = SyvoFenTests.Call((int)OCClass2010.InfoRequested.OptionPrice);
            OCS.StrikePrice = 200;
            // A call struck at 200 does not double within the search, so both the move and
            // assetValue come back as 0.
            Assert.Equal(0, OCTools.PercentToDouble(ref OCS, out assetValue));
            Assert.Equal(0, assetValue);
        }
    }
}
