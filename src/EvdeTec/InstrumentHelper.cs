using System;

namespace EvdeTec
{
    /// <summary>
    /// Category predicates used by the spread math; each lists exactly the enum values it accepts,
    /// so a new InstrumentCategory value must be added here to be treated as an option or
    /// underlying.
    /// </summary>
    public static class InstrumentHelper
    {
        #region Extension method for InstrumentCategory
        /// <summary>
        /// Check if it is Option
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsOption(this InstrumentCategory t)
        {
            // All three option kinds count as options, so future options are valued and priced per
            // contract like stock options.
            return t == InstrumentCategory.StockOption ||
                   t == InstrumentCategory.IndexOption ||
                   t == InstrumentCategory.FutureOption;
        }

        /// <summary>
        /// Check if it is FutureOption
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsFutureOption(this InstrumentCategory t)
        {
            return t == InstrumentCategory.FutureOption;
        }

        /// <summary>
        /// Check if it is Stock or Index or Future
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsUnderlying(this InstrumentCategory t)
        {
            // Futures count as underlying for premium purposes, yet are not valued as stock in the
            // payoff, which uses IsStockOrIndex instead.
            return t == InstrumentCategory.Stock ||
                   t == InstrumentCategory.Index ||
                   t == InstrumentCategory.Future;
        }

        /// <summary>
        /// Check if it is Stock or Index 
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsStockOrIndex(this InstrumentCategory t)
        {
            // Excludes Future, so a future leg adds nothing to the payoff curve.
            return t == InstrumentCategory.Stock ||
                   t == InstrumentCategory.Index;
        }

        /// <summary>
        /// Check if it is Future
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsFuture(this InstrumentCategory t)
        {
            return t == InstrumentCategory.Future;
        }

        /// <summary>
        /// Check if it is FutureRoot
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsFutureRoot(this InstrumentCategory t)
        {
            // FutureRoot matches none of the other predicates, so such a leg adds neither value
            // nor premium.
            return t == InstrumentCategory.FutureRoot;
        }

        #endregion

        #region Extension method for MaxGainLoss.OptionInstrument
        /// <summary>
        /// These overloads only forward the instrument's Type, letting legs be tested directly.
        /// </summary>
        public static bool IsOption(this MaxGainLoss.OptionInstrument i)
        {
            return IsOption(i.Type);
        }

        public static bool IsUnderlying(this MaxGainLoss.OptionInstrument i)
        {
            return IsUnderlying(i.Type);
        }

        public static bool IsStockOrIndex(this MaxGainLoss.OptionInstrument i)
        {
            return IsStockOrIndex(i.Type);
        }

        public static bool IsFuture(this MaxGainLoss.OptionInstrument i)
        {
            return IsFuture(i.Type);
        }

        public static bool IsFutureOption(this MaxGainLoss.OptionInstrument i)
        {
            return IsFutureOption(i.Type);
        }

        public static bool IsFutureRoot(this MaxGainLoss.OptionInstrument i)
        {
            return IsFutureRoot(i.Type);
        }
        #endregion

    }
}
