/*
 * Builds call legs with a helper and checks MaxGainLoss against hand-worked payoffs. The checks
 * cover raw and premium-adjusted maximum gain and loss, break-even points with the value just
 * below each point, a user price scaled by contract size and leg GCD, unquoted legs, and the
 * MathHelper.GCD edge cases.
 */
using System.Linq;
using EvdeTec;
using Xunit;
using Leg = EvdeTec.MaxGainLoss.OptionSpreadLeg;

namespace EvdeTec.Tests
{
    /// <summary>
    /// Spread payoff at expiry, break-even points and the leg quantity GCD.
    /// </summary>
    public class SpreadTests
    {
        private static Leg Call(int ratio, double strike, double ask, double bid)
        {
            // A positive ratio is a long leg and a negative one a short leg; every leg here covers
            // 100 shares of XYZ.
            return new Leg(ratio, "XYZ " + strike + " C", "XYZ", InstrumentCategory.StockOption, strike, OptionCategory.Call, 100, ask, bid);
        }

        [Fact]
        public void BullCallSpreadGainLossAndBreakEven()
        {
            // Long the 100 call at 5 and short the 110 call at 2, 100 shares each: a 300 debit.
            Leg[] legs = { Call(1, 100, 5, 4.8), Call(-1, 110, 2.2, 2) };

            Assert.Equal(1000, MaxGainLoss.MaxGain(legs));
            Assert.Equal(0, MaxGainLoss.MaxLoss(legs));
            // The debit is the long leg's ask minus the short leg's bid, (5 − 2) × 100 = 300. The
            // adjusted figures are therefore 1000 − 300 and 0 − 300.
            Assert.Equal(700, MaxGainLoss.AdjustedMaxGain(legs));
            Assert.Equal(-300, MaxGainLoss.AdjustedMaxLoss(legs));

            MaxGainLoss.BEData[] points = MaxGainLoss.CalculateBreakEvenPoints(legs);
            Assert.Equal(2, points.Length);
            // Break-even is 100 + 3 = 103. MinMaxBefore gives the value of the region below each
            // point: −300 below 103, and 700 for the final PositiveInfinity entry above.
            Assert.Equal(103, points[0].Price, 6);
            Assert.Equal(-300, points[0].MinMaxBefore);
            Assert.Equal(double.PositiveInfinity, points[1].Price);
            Assert.Equal(700, points[1].MinMaxBefore);
        }

        [Fact]
        public void NakedShortCallLosesWithoutLimit()
        {
            Leg[] legs = { Call(-1, 100, 2.2, 2) };

            Assert.Equal(double.NegativeInfinity, MaxGainLoss.MaxLoss(legs));
            // The short call's premium is not counted in the unadjusted gain, so MaxGain stays at
            // 0.
            Assert.Equal(0, MaxGainLoss.MaxGain(legs));
        }

        [Fact]
        public void UserPriceIsScaledByContractSizeAndQuantity()
        {
            // Legs 2 and -4 reduce to a quantity of 2, so a price of 1.5 is 1.5 × 100 × 2 = 300.
            Leg[] legs = { Call(2, 100, 5, 4.8), Call(-4, 110, 2.2, 2) };
            Assert.Equal(100, legs.GetContractSize());
            Assert.Equal(2, legs.Qty());

            double[] points = MaxGainLoss.CalculateBreakEvenPoints(legs, 1.5).Select(p => p.Price).ToArray();
            // With 200 long and 400 short shares and a cost of 300: (S − 100)·200 = 300 gives
            // 101.5, and −200S + 23700 = 0 gives 118.5.
            Assert.Equal(new[] { 101.5, 118.5 }, points.Select(p => System.Math.Round(p, 6)));

            Leg[] unquoted = { Call(1, 100, double.NaN, double.NaN), Call(-1, 110, double.NaN, double.NaN) };
            // Legs quoted at NaN yield no break-even points at all.
            Assert.Empty(MaxGainLoss.CalculateBreakEvenPoints(unquoted));
        }

        [Fact]
        public void GcdZeroAndEmptyRules()
        {
            Assert.Equal(6, MathHelper.GCD(0, 6));
            Assert.Equal(0, MathHelper.GCD(new int[0]));
            // Zero is skipped, an empty set gives 0, and the sign of a negative quantity does not
            // carry into the result.
            Assert.Equal(6, MathHelper.GCD(new[] { 12, -18 }));
        }
    }
}
