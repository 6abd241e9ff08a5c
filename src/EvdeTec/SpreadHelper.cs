/*
 * Derives the two scale factors that CalculateBreakEvenPoints uses to turn a per-unit spread price
 * into a total premium: a contract size taken from the legs, and a quantity equal to the GCD of
 * the net ratios per instrument.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvdeTec
{
    public static class SpreadHelper
    {
        /// <summary>
        /// (XCO-65) Scale function
        /// </summary>
        /// <param name="legs"></param>
        /// <returns></returns>
        public static int GetContractSize(this MaxGainLoss.OptionSpreadLeg[] legs)
        {
            // Stays 1 when no leg is an option or future; otherwise the first such leg's size is
            // used.
            int result = 1;
            foreach (var item in legs)
            {
                if (InstrumentHelper.IsOption(item.DataRow) || InstrumentHelper.IsFuture(item.DataRow))
                {
                    result = item.DataRow.ContractSize;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// (XCO-65) Scale function
        /// </summary>
        /// <param name="legs"></param>
        /// <returns></returns>
        public static int Qty(this MaxGainLoss.OptionSpreadLeg[] legs)
        {
            // Zero-ratio legs are dropped, and the rest are grouped by DataRow value equality with
            // their ratios summed per group.
            var groupQty = legs.Where(l => l.Ratio != 0)
                                .GroupBy(l => l.DataRow);

            List<int> qtys = new List<int>();
            foreach (var group in groupQty)
            {
                qtys.Add(group.Sum(l => l.Ratio));
            }

            // GCD takes absolute values, so net ratios +2 and -4 give 2; with no groups left it
            // returns 0.
            int gcd = MathHelper.GCD(qtys.ToArray());

            return gcd;
        }
    }
}
