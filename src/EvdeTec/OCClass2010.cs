using System;
using System.Linq;
using OCBISTData;

namespace EvdeTec
{
    public static class OCClass2010
    {
        public const int BlackScholesModel = 0;
        public const int Bjerk1993Model = 1;
        public const int Bjerk2002Model = 2;
        public const int BinomialModel = 3;
        public const int BlackModel = 4;

        public const int assetStock = 0;
        public const int assetStockWithDividend = 1;
        public const int assetIndex = 2;
        public const int assetFutures = 3;
        public const int assetCurrencies = 4;

        /// <summary>
        /// The option-type codes are 3 and 2, not 0 and 1. Code that compares against CallOption
        /// must not assume boolean-like values.
        /// </summary>
        public const int CallOption = 3;
        public const int PutOption = 2;
        public const int NoOption = 0;

        public const int termWeekly = 0;
        public const int termMonthly = 1;
        public const int termQuarterly = 2;
        public const int termEOM = 3;
        public const int termIgnore = 99;

        public const int settledAM = 0;
        public const int settledPM = 1;

        public const int styleAmerican = 0;
        public const int styleEuropean = 1;

        public const int settlementPhysical = 0;
        public const int settlementCash = 1;

        public static readonly string STR_OC_INITIALIZED_ERR = EvdeTec.Properties.Resources.OC_INITIALIZED_ERR;
        public static readonly string STR_OC_SUCCEEDED = EvdeTec.Properties.Resources.OC_SUCCEEDED;
        public static readonly string STR_OC_ERROR_NOT_ENOUGH_DATA = EvdeTec.Properties.Resources.OC_ERROR_NOT_ENOUGH_DATA_ERR;
        public static readonly string STR_OC_VOLATILITY_NOT_ACCURATE = EvdeTec.Properties.Resources.OC_VOLATILITY_NOT_ACCURATE_WARN;
        public static readonly string STR_OC_ERROR_NEGATIVE_ASSETPRICE = EvdeTec.Properties.Resources.OC_ERROR_NEGATIVE_ASSETPRICE_ERR;
        public static readonly string STR_OC_ERROR_EXPIRED_OPTION = EvdeTec.Properties.Resources.OC_IVBS_EXPIRED_OPTION;
        public static readonly string STR_OC_INVALID_ASSETTYPE = EvdeTec.Properties.Resources.OC_INVALID_OPTIONTYPE_ERR;
        public static readonly string STR_OC_INVALID_OPTIONPRICE = EvdeTec.Properties.Resources.OC_INVALID_OPTIONPRICE_ERR;
        public static readonly string STR_OC_INVALID_STRIKEPRICE = EvdeTec.Properties.Resources.OC_INVALID_STRIKEPRICE_ERR;
        public static readonly string STR_OC_ERROR_AMPM_TERM_MISMATCH = EvdeTec.Properties.Resources.OC_ERROR_AMPM_TERM_MISMATCH_ERR;
        public static readonly string STR_OC_ERROR_OPX_TERM_MISMATCH = EvdeTec.Properties.Resources.STR_OC_ERROR_OPX_TERM_MISMATCH_ERR;
        public static readonly string STR_OC_ERROR_ASSETTYPE_TERM_MISMATCH = EvdeTec.Properties.Resources.OC_ERROR_ASSETTYPE_OPTIONSTYLE_MISMATCH_ERR;
        public static readonly string STR_OC_ERROR_ASSETTYPE_DELIVERY_MISMATCH = EvdeTec.Properties.Resources.OC_ERROR_ASSETTYPE_DELIVERY_MISMATCH_ERR;
        public static readonly string STR_OC_ERROR_ASSETTYPE_OPTIONSTYLE_MISMATCH = EvdeTec.Properties.Resources.OC_ERROR_ASSETTYPE_OPTIONSTYLE_MISMATCH_ERR;
        public static readonly string STR_OC_ERROR_ASSETTYPE_MODELTYPE_MISMATCH = EvdeTec.Properties.Resources.OC_ERROR_ASSETTYPE_MODELTYPE_MISMATCH;
        public static readonly string STR_OC_ERROR_UNINITIALIZED_DATETIME = EvdeTec.Properties.Resources.OC_ERROR_UNINITIALIZED_DATETIME_ERR;
        public static readonly string STR_OC_IVBS_EXPIRED_OPTION = EvdeTec.Properties.Resources.OC_IVBS_EXPIRED_OPTION;
        public static readonly string STR_OC_IVBS_NEGATIVE_EXTRINSIC = EvdeTec.Properties.Resources.OC_IVBS_NEGATIVE_EXTRINSIC_ERR;
        public static readonly string STR_OC_IVBS_NEGATIVE_OPTIONCOMPAREPRICE_RESULT = EvdeTec.Properties.Resources.OC_IVBS_NEGATIVE_OPTIONCOMPAREPRICE_RESULT;
        public static readonly string STR_OC_IVBS_NEGATIVE_IV_RESULT = EvdeTec.Properties.Resources.OC_IVBS_NEGATIVE_IV_RESULT;
        public static readonly string STR_OC_ERROR_NEEDVOLATILITYFORPRICE = EvdeTec.Properties.Resources.OC_ERROR_NEEDVOLATILITYFORPRICE;
        public static readonly string STR_OC_ERROR_NEEDPRICEFORVOLATILITY = EvdeTec.Properties.Resources.OC_ERROR_NEEDPRICEFORVOLATILITY;

        /// <summary>
        /// This is the smallest price span allowed between the bisection brackets.
        /// </summary>
        private static double DIVBY0GUARD = 0.000001;

        // Result/Information Codes
        public const int OC_INITIALIZED = -1;		    // No data has been calculated yet. This result code WILL NEVER RETURNED in a OC_CalcStruct
        public const int OC_SUCCEEDED = 0;
        public const int OC_ERROR_NOT_ENOUGH_DATA = 10;
        public const int OC_VOLATILITY_NOT_ACCURATE = 11;
        public const int OC_ERROR_NEGATIVE_ASSETPRICE = 12;
        public const int OC_ERROR_EXPIRED_OPTION = 13;
        public const int OC_INVALID_ASSETTYPE = 14;
        public const int OC_INVALID_OPTIONTYPE = 15;
        public const int OC_INVALID_OPTIONPRICE = 16;
        public const int OC_INVALID_STRIKEPRICE = 17;
        public const int OC_ERROR_AMPM_TERM_MISMATCH = 18;
        public const int OC_ERROR_OPX_TERM_MISMATCH = 19;
        public const int OC_ERROR_ASSETTYPE_TERM_MISMATCH = 20;
        public const int OC_ERROR_ASSETTYPE_DELIVERY_MISMATCH = 21;
        public const int OC_ERROR_ASSETTYPE_OPTIONSTYLE_MISMATCH = 22;
        public const int OC_ERROR_ASSETTYPE_MODELTYPE_MISMATCH = 23;
        public const int OC_ERROR_UNINITIALIZED_DATETIME = 24;
        public const int OC_IVBS_EXPIRED_OPTION = 25;
        public const int OC_IVBS_NEGATIVE_EXTRINSIC = 26;
        public const int OC_IVBS_NEGATIVE_OPTIONCOMPAREPRICE_RESULT = 27;
        public const int OC_IVBS_NEGATIVE_IV_RESULT = 28;
        public const int OC_ERROR_NEEDVOLATILITYFORPRICE = 29;
        public const int OC_ERROR_NEEDPRICEFORVOLATILITY = 30;

        /// <summary>
        /// These are bit flags, and any combination can be requested. Greeks groups the five
        /// sensitivities, and All additionally includes the price and implied volatility.
        /// </summary>
        public enum InfoRequested
        {
            OptionPrice = 0x01,
            Delta = 0x02,
            Gamma = 0x04,
            Theta = 0x08,
            Vega = 0x10,
            Rho = 0x20,
            Volatility = 0x40,
            Greeks = Delta | Gamma | Theta | Rho | Vega,
            All = OptionPrice | Delta | Gamma | Theta | Vega | Rho | Volatility
        };

        //-----------------------------------------------------------------------------
        // CalcTheta()
        //
        // Calculate option Theta (ticks per day)
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Calculate option Theta (ticks per day)
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="rate100"></param>
        /// <param name="optionStyle"></param>
        /// <param name="yield100"></param>
        /// <param name="foreignRate100"></param>
        /// <param name="assetType"></param>
        /// <param name="daysLeft"></param>
        /// <param name="volty100"></param>
        /// <param name="optionType"></param>
        /// <returns></returns>
        public static double CalcTheta(
            double	assetPrice,
            double	optionStrike,
            double	rate100,
            int     optionStyle,
            double	yield100,
            double	foreignRate100,
            int     assetType,
            double	daysLeft,
            double 	volty100,
            int     optionType)
        {
            double yearsLeft = 0;
            double rate = 0;
            double yield = 0;
            double foreignRate = 0;
            double costOfCarry = 0;
            double volatility = 0;
            double theta = 0;


            // Days become years on a 365-day basis, and percentages become fractions. This matches
            // SyvoFen_BL, so both paths produce the same numbers.
            yearsLeft = daysLeft / 365;

            rate = rate100 / 100;
            yield = yield100 / 100;
            foreignRate = foreignRate100 / 100;

            // optionStyle is not used here. Sensitivities always come from the European closed
            // form.
            costOfCarry = GetCostOfCarry(assetType, rate, yield, foreignRate);

            volatility = volty100 / 100;

            theta = GetTheta_BL(optionType, assetPrice, optionStrike, yearsLeft, rate, costOfCarry, volatility);

            return theta;
        }

        //-----------------------------------------------------------------------------
        // CalcDelta()
        //
        // Calculate option Delta
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Calculate option Delta
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="rate100"></param>
        /// <param name="optionStyle"></param>
        /// <param name="yield100"></param>
        /// <param name="foreignRate100"></param>
        /// <param name="assetType"></param>
        /// <param name="daysLeft"></param>
        /// <param name="volty100"></param>
        /// <param name="optionType"></param>
        /// <returns></returns>
        public static double CalcDelta(
            double 	assetPrice,
            double 	optionStrike,
            double 	rate100,
            int         optionStyle,
            double 	yield100,
            double 	foreignRate100,
            int         assetType,
            double 	daysLeft,
            double 	volty100,
            int         optionType)
        {

            double yearsLeft = 0;
            double rate = 0;
            double yield = 0;
            double foreignRate = 0;
            double costOfCarry = 0;
            double volatility = 0;
            double delta = 0;


            yearsLeft = daysLeft / 365;

            rate = rate100 / 100;
            yield = yield100 / 100;
            foreignRate = foreignRate100 / 100;

            costOfCarry = GetCostOfCarry(assetType, rate, yield, foreignRate);

            volatility = volty100 / 100;

            delta = GetDelta_BL(optionType, assetPrice, optionStrike, yearsLeft, rate, costOfCarry, volatility);

            return delta;
        }

        //-----------------------------------------------------------------------------
        // CalcGamma()
        //
        // Calculate option Gamma
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Calculate option Gamma
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="rate100"></param>
        /// <param name="optionStyle"></param>
        /// <param name="yield100"></param>
        /// <param name="foreignRate100"></param>
        /// <param name="assetType"></param>
        /// <param name="daysLeft"></param>
        /// <param name="volty100"></param>
        /// <param name="optionType"></param>
        /// <returns></returns>
        public static double CalcGamma(
            double 	assetPrice,
            double 	optionStrike,
            double 	rate100,
            int         optionStyle,
            double 	yield100,
            double 	foreignRate100,
            int         assetType,
            double 	daysLeft,
            double 	volty100,
            int         optionType)
        {
            double yearsLeft = 0;
            double rate = 0;
            double yield = 0;
            double foreignRate = 0;
            double costOfCarry = 0;
            double volatility = 0;
            double gamma = 0;

            yearsLeft = daysLeft / 365;

            rate = rate100 / 100;
            yield = yield100 / 100;
            foreignRate = foreignRate100 / 100;

            costOfCarry = GetCostOfCarry(assetType, rate, yield, foreignRate);

            volatility = volty100 / 100;

            gamma = GetGamma_BL(assetPrice, optionStrike, yearsLeft, rate, costOfCarry, volatility);

            return gamma;
        }

        //-----------------------------------------------------------------------------
        // CalcVega()
        //
        // Calculate option Vega (ticks per 1% volatility change)
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Calculate option Vega (ticks per 1% volatility change)
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="rate100"></param>
        /// <param name="optionStyle"></param>
        /// <param name="yield100"></param>
        /// <param name="foreignRate100"></param>
        /// <param name="assetType"></param>
        /// <param name="daysLeft"></param>
        /// <param name="volty100"></param>
        /// <param name="optionType"></param>
        /// <returns></returns>
        public static double CalcVega(
            double 	assetPrice,
            double 	optionStrike,
            double 	rate100,
            int         optionStyle,
            double 	yield100,
            double	foreignRate100,
            int         assetType,
            double 	daysLeft,
            double 	volty100,
            int         optionType)
        {

            double yearsLeft = 0;
            double rate = 0;
            double yield = 0;
            double foreignRate = 0;
            double costOfCarry = 0;
            double volatility = 0;
            double vega = 0;

            yearsLeft = daysLeft / 365;

            rate = rate100 / 100;
            yield = yield100 / 100;
            foreignRate = foreignRate100 / 100;

            costOfCarry = GetCostOfCarry(assetType, rate, yield, foreignRate);

            volatility = volty100 / 100;

            vega = GetVega_BL(assetPrice, optionStrike, yearsLeft, rate, costOfCarry, volatility);

            return vega;
        }

        //-----------------------------------------------------------------------------
        // CalcRho()
        //
        // Calculate option Rho (ticks per 1% rate change)
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Calculate option Rho (ticks per 1% rate change)
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="rate100"></param>
        /// <param name="optionStyle"></param>
        /// <param name="yield100"></param>
        /// <param name="foreignRate100"></param>
        /// <param name="assetType"></param>
        /// <param name="daysLeft"></param>
        /// <param name="volty100"></param>
        /// <param name="optionType"></param>
        /// <returns></returns>
        public static double CalcRho(
            double 	assetPrice,
            double	optionStrike,
            double	rate100,
            int         optionStyle,
            double	yield100,
            double	foreignRate100,
            int         assetType,
            double	daysLeft,
            double 	volty100,
            int         optionType)
        {

            double yearsLeft = 0;
            double rate = 0;
            double yield = 0;
            double foreignRate = 0;
            double costOfCarry = 0;
            double volatility = 0;
            double rho = 0;

            yearsLeft = daysLeft / 365;

            rate = rate100 / 100;
            yield = yield100 / 100;
            foreignRate = foreignRate100 / 100;

            costOfCarry = GetCostOfCarry(assetType, rate, yield, foreignRate);

            volatility = volty100 / 100;

            rho = GetRho_BL(optionType, assetPrice, optionStrike, yearsLeft, rate, costOfCarry, volatility);

            return rho;
        }

        //-----------------------------------------------------------------------------
        // CalcOptionPrice()
        //-----------------------------------------------------------------------------
        /// <summary>
        /// This function computes the fair value price of an option of the given type (put or call).
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="rate100"></param>
        /// <param name="optionStyle"></param>
        /// <param name="yield100"></param>
        /// <param name="foreignRate100"></param>
        /// <param name="assetType"></param>
        /// <param name="daysLeft"></param>
        /// <param name="volty100"></param>
        /// <param name="optionType"></param>
        /// <param name="modelType"></param>
        /// <returns></returns>
        public static double CalcOptionPrice(
            double 	assetPrice,
            double	optionStrike,
            double	rate100,
            int     optionStyle,
            double	yield100,
            double	foreignRate100,
            int     assetType,
            double	daysLeft,
            double 	volty100,
            int     optionType,
            int     modelType)
        {

            SyvoFenStruct OCS;

            // Initialize the SyvoFen structure with the data passed in

            OCS = new SyvoFenStruct();

            // Calculate option price (opx) given asset and volatility

            OCS.AssetPrice = assetPrice;
            OCS.StrikePrice = optionStrike;
            // Percentage inputs become fractions here. For example, rate100 = 5 gives 0.05.
            OCS.Rate = rate100 / 100;
            OCS.OptionStyle = optionStyle;
            OCS.Yield = yield100 / 100;
            OCS.ForeignRate = foreignRate100 / 100;

            // OC maps the asset type to a cost of carry
            OCS.AssetType = assetType;
            OCS.DaysToSettlement = daysLeft;
            // The expiry date is derived from today plus the number of days, and fractional days
            // are kept by AddDays. OptionTerm is set to termIgnore so that no term rule applies.
            OCS.ExpirationDate = DateTime.Today.AddDays(daysLeft);
            OCS.Volatility = volty100 / 100;
            OCS.OptionType = optionType;
            OCS.OptionTerm = OCClass2010.termIgnore;
            // Only the price is requested, so SyvoFen_BL skips both the volatility solve
            // and the Greeks.
            OCS.infoRequested = (int)OCClass2010.InfoRequested.OptionPrice;
            OCS.ModelType = modelType;

            SyvoFen_BL(ref OCS);
            return OCS.OptionPrice;
        }

        //-----------------------------------------------------------------------------
        // GetIntrinsicValue()
        //
        // Returns intrinsic value of option (used primarily for deep in the money,
        // volatility zero options, where newton's method converges poorly)
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Method for returns intrinsic value of option
        /// (used primarily for deep in the money, volatility zero options,
        /// where newton's method converges poorly)
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="optionType"></param>
        /// <param name="optionStrike"></param>
        /// <returns></returns>
        public static double GetIntrinsicValue(double assetPrice, int optionType, double optionStrike)
        {
            double intrinsic;

            if (optionType == CallOption)
            {
                // Intrinsic value is never negative. Any option type other than CallOption is
                // valued as a put.
                intrinsic = Math.Max(assetPrice - optionStrike, 0);
            }
            else
            {
                intrinsic = Math.Max(optionStrike - assetPrice, 0);
            }

            return intrinsic;
        }

        //-----------------------------------------------------------------------------
        // CND_BL()
        //
        // Calculate the cumulative probability for a normal distribution
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Calculate the cumulative probability for a normal distribution
        /// </summary>
        /// <param name="xValue"></param>
        /// <returns></returns>
        public static double CND_BL(double xValue)
        {
            double	dAbsX = Math.Abs(xValue);
            double	dExpMinusHalfX2;
            double	dReturnValue;

            // Beyond |x| = 37 the tail is below double precision, so it is taken as exactly 0, and
            // it becomes 1 for positive x.
            if (dAbsX > 37)
            {
                dReturnValue = 0;
            }
            else
            {
                // This exp(−x²/2) factor is shared by both branches.
                dExpMinusHalfX2 = Math.Exp(-1 * (dAbsX * dAbsX) / 2);

                // A rational polynomial approximation is used for the central range and a
                // continued fraction for the tail. Their coefficients must not be mixed between
                // the two branches.
                if (dAbsX < 7.07106781186547)
                {
                    double numerator;
                    double denominator;

                    numerator = (0.0352624965998911 * dAbsX) + 0.700383064443688;
                    numerator = (numerator * dAbsX) + 6.37396220353165;
                    numerator = (numerator * dAbsX) + 33.912866078383;
                    numerator = (numerator * dAbsX) + 112.079291497871;
                    numerator = (numerator * dAbsX) + 221.213596169931;
                    numerator = (numerator * dAbsX) + 220.206867912376;

                    denominator = (0.0883883476483184 * dAbsX) + 1.75566716318264;
                    denominator = (denominator * dAbsX) + 16.064177579207;
                    denominator = (denominator * dAbsX) + 86.7807322029461;
                    denominator = (denominator * dAbsX) + 296.564248779674;
                    denominator = (denominator * dAbsX) + 637.333633378831;
                    denominator = (denominator * dAbsX) + 793.826512519948;
                    denominator = (denominator * dAbsX) + 440.413735824752;

                    dReturnValue = dExpMinusHalfX2 * numerator / denominator;
                }
                else
                {
                    double denominator;

                    denominator = dAbsX + 0.65;
                    denominator = dAbsX + (4 / denominator);
                    denominator = dAbsX + (3 / denominator);
                    denominator = dAbsX + (2 / denominator);
                    denominator = dAbsX + (1 / denominator);

                    // 2.506628274631 is √(2π), which turns the continued fraction into a density
                    // ratio.
                    dReturnValue = dExpMinusHalfX2 / (denominator * 2.506628274631);
                } // End if (dAbsX < 7.07106781186547)

            } // End if (dAbsX > 37)

            // The branches above compute the lower tail for −|x|. For positive x this is mirrored
            // by symmetry, N(x) = 1 − N(−x).
            if (xValue > 0)
            {
                dReturnValue = 1 - dReturnValue;
            }

            return dReturnValue;
        }

        ///-----------------------------------------------------------------------------
        /// BSAmericanApprox1993_BL()
        ///
        /// 1991 Bjerksund/Stensland
        /// The Barone-Adesi and Whaley approximation uses a closed form formula
        /// for evaluating the American Put and Call options.
        /// The American call is a combination of the value of a European call C,
        /// and premium paid as a compensation to the holder of the option for his
        /// loss of opportunity to exercise early.
        /// The American put P, is expressed in terms of the value of the European put p.
        /// This formula does not incorporate dividends.
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// 1991 Bjerksund/Stensland
        /// The Barone-Adesi and Whaley approximation uses a closed form formula
        /// for evaluating the American Put and Call options.
        /// The American call is a combination of the value of a European call C,
        /// and premium paid as a compensation to the holder of the option for his
        /// loss of opportunity to exercise early.
        /// The American put P, is expressed in terms of the value of the European put p.
        /// This formula does not incorporate dividends.
        /// </summary>
        /// <param name="optionType"></param>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="yearsLeft"></param>
        /// <param name="rate"></param>
        /// <param name="carry"></param>
        /// <param name="volatility"></param>
        /// <returns></returns>
        public static double BSAmericanApprox1993_BL(
            int     optionType,
            double	assetPrice,
            double 	optionStrike,
            double 	yearsLeft,
            double 	rate,
            double 	carry,
            double 	volatility)
        {

            double optionPrice = -1;

            if (optionType == CallOption)
            {
                if (assetPrice == 0)
                    optionPrice = 0;
                else
                    optionPrice =
                        BSAmericanCallApprox1993_BL(assetPrice, 
                            optionStrike, yearsLeft, rate, carry, volatility);
            }
            else if (optionType == PutOption)
            {
                // With the asset at zero, a put is worth its strike and a call is worth nothing.
                // This also keeps a zero asset price out of the Log and Pow calls in the
                // approximation.
                if (assetPrice == 0)
                    optionPrice = optionStrike;
                else
                    optionPrice =
                        BSAmericanCallApprox1993_BL(optionStrike, assetPrice,
                            yearsLeft, (rate - carry), -carry, volatility);
            }

            return optionPrice;
        }

        ///-----------------------------------------------------------------------------
        /// BSAmericanCallApprox1993_BL()
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// This function computes the American call with carry using the 
        /// Bjerksund, Per Stensland, GHJ (1993) approximation.
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="yearsLeft"></param>
        /// <param name="rate"></param>
        /// <param name="carry"></param>
        /// <param name="volatility"></param>
        /// <returns></returns>
        public static double BSAmericanCallApprox1993_BL(
            double    assetPrice, 
            double    optionStrike,
            double    yearsLeft, 
            double	rate, 
            double	carry, 
            double	volatility)
        {
            double optionPrice;
            double t, I_s, Alpha_I_s, Kp;
            double alpha, a;
            double expr;
            double xVol = Math.Pow(volatility, 2);

            // When carry is at least the rate, exercising a call early is never optimal, so the
            // European Black-Scholes value is returned exactly.
            if (carry >= rate)
            {
                optionPrice = 
                    GBlackScholes_BL(CallOption, assetPrice, optionStrike, 
                        yearsLeft, rate, carry, volatility);
            }
            else
            {
                // t is the positive root of the quadratic that defines the early-exercise power
                // function. It exceeds 1 whenever carry is below rate, so t / (t − 1) is finite
                // and positive.
                expr = carry / xVol - 0.5;
                t = 0.5 - carry/xVol + 
                    Math.Sqrt(Math.Pow(expr, 2) + 2 * rate/xVol);

                // This is the trigger price for an option with infinite life. It is always above
                // the strike.
                I_s = t / (t - 1) * optionStrike;

                // Kp is the lower end of the exercise boundary for an option at zero time to
                // expiry. The rate / (rate − carry) term applies only when the carry is negative.
                Kp = Math.Max(optionStrike, 
                    rate / (rate - carry) * optionStrike);
                a = -(carry * yearsLeft + 2 * volatility * 
                    Math.Sqrt(yearsLeft)) * Kp / (I_s - Kp);
                // The flat exercise boundary lies between Kp and the infinite-life trigger. The
                // longer the time to expiry, the closer it moves to the trigger.
                Alpha_I_s = Kp + (I_s - Kp) * (1 - Math.Exp(a));

                alpha = (Alpha_I_s - optionStrike) * Math.Pow(Alpha_I_s, -t);

                // At or above the boundary, immediate exercise is optimal and the value is just S
                // − K.
                if (assetPrice >= Alpha_I_s) 
                    optionPrice = assetPrice - optionStrike;
                else
                {
                    optionPrice = alpha * Math.Pow(assetPrice, t) 
                        - alpha * Phi_BL(assetPrice, yearsLeft, 
                                    t, Alpha_I_s, Alpha_I_s, rate, carry, volatility) 
                        + Phi_BL(assetPrice, yearsLeft, 
                                1, Alpha_I_s, Alpha_I_s, rate, carry, volatility)
                        - Phi_BL(assetPrice, yearsLeft, 
                                1, optionStrike, Alpha_I_s, rate, carry, volatility)
                        - optionStrike * Phi_BL(assetPrice, yearsLeft, 
                                0, Alpha_I_s, Alpha_I_s, rate, carry, volatility)
                        + optionStrike * Phi_BL(assetPrice, yearsLeft, 
                                0, optionStrike, Alpha_I_s, rate, carry, volatility);
                }
            }

            return optionPrice;
        }

        ///-----------------------------------------------------------------------------
        /// BSAmericanApprox2002_BL()
        ///
        /// 2002 Bjerksund/Stensland
        /// The Barone-Adesi and Whaley approximation uses a closed form formula
        /// for evaluating the American Put and Call options.
        /// The American call is a combination of the value of a European call C,
        /// and premium paid as a compensation to the holder of the option for his
        /// loss of opportunity to exercise early.
        /// The American put P, is expressed in terms of the value of the European put p.
        /// This formula does not incorporate dividends.
        ///-----------------------------------------------------------------------------
        public static double BSAmericanApprox2002_BL(
            int       optionType, 
            double    assetPrice, 
            double    optionStrike,
            double    yearsLeft, 
            double     rate, 
            double	carry, 
            double 	volatility)
        {
            double optionPrice = -1;

            if (optionType == CallOption)
            {
                if (assetPrice == 0)
                    optionPrice = 0;
                else
                    optionPrice =
                        BSAmericanCallApprox2002_BL(assetPrice, 
                            optionStrike, yearsLeft, rate, carry, volatility);
            }
            else if (optionType == PutOption)
            {
                if (assetPrice == 0)
                    optionPrice = optionStrike;
                else
                    optionPrice =
                        BSAmericanCallApprox2002_BL(optionStrike, assetPrice, 
                            yearsLeft, (rate - carry), -carry, volatility);
            }

            return optionPrice;
        }

        ///-----------------------------------------------------------------------------
        /// BSAmericanCallApprox2002_BL()
        ///
        /// This function computes the American call with carry using the 
        /// Bjerksund and Stensland (2002) approximation.
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// This function computes the American call with carry using the
        /// Bjerksund and Stensland (2002) approximation.
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="yearsLeft"></param>
        /// <param name="rate"></param>
        /// <param name="carry"></param>
        /// <param name="volatility"></param>
        /// <returns></returns>
	    public static double BSAmericanCallApprox2002_BL(
            double    assetPrice, 
            double    optionStrike,
            double    yearsLeft, 
            double	rate, 
            double	carry, 
            double	volatility)
        {
            double optionPrice;
            double I, t1, t2, Kp, I1, I2, alpha1, alpha2;
            double a1, a2, b;
            double xVol = Math.Pow(volatility, 2);

            // The life is split at the golden-ratio point t1 = (√5 − 1)/2 · T ≈ 0.618·T. Each part
            // gets its own flat exercise boundary, I1 for the later period and I2 for the earlier
            // one.
            t1 = 0.5 * (Math.Sqrt(5) - 1) * yearsLeft;
            t2 = yearsLeft;

            if (carry >= rate)
            {
                optionPrice = 
                    GBlackScholes_BL(CallOption, assetPrice, optionStrike, 
                        yearsLeft, rate, carry, volatility);
            }
            else
            {
                b = 0.5 - (carry / xVol) + 
                    Math.Sqrt(Math.Pow(((carry / xVol) - 0.5), 2) 
                    + 2 * rate / xVol);
                I = b / (b - 1) * optionStrike;
                
                Kp = Math.Max(optionStrike, (rate / (rate - carry)) * optionStrike);
                
                // The same boundary formula as the 1993 model is applied at t1 and at T. Here the
                // exponent is scaled by K² / ((I − Kp)·Kp).
                a1 = -(carry * t1 + 2 * volatility * 
                    Math.Sqrt(t1)) * Math.Pow(optionStrike, 2) / ((I - Kp) * Kp);
                a2 = -(carry * t2 + 2 * volatility * 
                    Math.Sqrt(t2)) * Math.Pow(optionStrike, 2) / ((I - Kp) * Kp);
                
                I1 = Kp + (I - Kp) * (1 - Math.Exp(a1));
                I2 = Kp + (I - Kp) * (1 - Math.Exp(a2));
                
                alpha1 = (I1 - optionStrike) * Math.Pow(I1, -b);
                alpha2 = (I2 - optionStrike) * Math.Pow(I2, -b);

                // Early exercise is tested against I2, the boundary that applies now. At or above
                // it, the value is S − K.
                if (assetPrice >= I2)
                    optionPrice = assetPrice - optionStrike;
                else
                {
                    optionPrice = alpha2 * Math.Pow(assetPrice, b) 
                        - alpha2 * Phi_BL(assetPrice, t1, b, I2, I2, rate, carry, volatility) 
                        + Phi_BL(assetPrice, t1, 1, I2, I2, rate, carry, volatility) 
                        - Phi_BL(assetPrice, t1, 1, I1, I2, rate, carry, volatility) 
                        - optionStrike * Phi_BL(assetPrice, t1, 0, I2, I2, rate, carry, volatility) 
                        + optionStrike * Phi_BL(assetPrice, t1, 0, I1, I2, rate, carry, volatility) 
                        + alpha1 * Phi_BL(assetPrice, t1, b, I1, I2, rate, carry, volatility) 
                        - alpha1 * Ksi_BL(assetPrice, yearsLeft, b, I1, I2, I1, t1, 
                                rate, carry, volatility) 
                        + Ksi_BL(assetPrice, yearsLeft, 1, I1, I2, I1, t1, 
                                rate, carry, volatility) 
                        - Ksi_BL(assetPrice, yearsLeft, 1, optionStrike, I2, I1, t1, 
                                rate, carry, volatility) 
                        - optionStrike * Ksi_BL(assetPrice, yearsLeft, 0, I1, I2, I1, t1, 
                                rate, carry, volatility) 
                        + optionStrike * Ksi_BL(assetPrice, yearsLeft, 0, 
                                optionStrike, I2, I1, t1, rate, carry, volatility);
                }
            }

            return optionPrice;
        }

        ///-----------------------------------------------------------------------------
        /// Ksi_BL()
        /// This function computes the Grant Johnson Stensland Ksi function.
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// This function computes the Grant Johnson Stensland Ksi function.
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="yearsLeft"></param>
        /// <param name="gamma"></param>
        /// <param name="h"></param>
        /// <param name="I2"></param>
        /// <param name="I1"></param>
        /// <param name="t1"></param>
        /// <param name="rate"></param>
        /// <param name="carry"></param>
        /// <param name="volatility"></param>
        /// <returns></returns>
        public static double Ksi_BL(
            double assetPrice, 
            double yearsLeft, 
            double gamma, 
            double h,
            double I2, 
            double I1, 
            double t1, 
            double rate, 
            double carry, 
            double volatility)
        {
            double d1, d2, d3, d4, e1, e2, e3, e4, k, l;
            double i;
            double xVol = Math.Pow(volatility, 2);

            // The d terms use the split point t1 and the e terms use the full life. The two are
            // linked by the correlation k = √(t1 / T) in the bivariate normal calls.
            d1 = (Math.Log(assetPrice / I1) + (carry + (gamma - 0.5) * xVol) * t1) / 
                (volatility * Math.Sqrt(t1));
            d2 = (Math.Log(Math.Pow(I2, 2) / (assetPrice * I1)) 
                + (carry + (gamma - 0.5) * xVol) * t1) / 
                (volatility * Math.Sqrt(t1));
            d3 = (Math.Log(assetPrice / I1) - (carry + (gamma - 0.5) * xVol) * t1) / 
                (volatility * Math.Sqrt(t1));
            d4 = (Math.Log(Math.Pow(I2, 2) / (assetPrice * I1)) 
                - (carry + (gamma - 0.5) * xVol) * t1) / 
                (volatility * Math.Sqrt(t1));

            e1 = (Math.Log(assetPrice / h) + (carry + (gamma - 0.5) * xVol) * yearsLeft) / 
                (volatility * Math.Sqrt(yearsLeft));
            e2 = (Math.Log(Math.Pow(I2, 2) / (assetPrice * h)) 
                + (carry + (gamma - 0.5) * xVol) * yearsLeft) / 
                (volatility * Math.Sqrt(yearsLeft));
            e3 = (Math.Log(Math.Pow(I1, 2) / (assetPrice * h)) 
                + (carry + (gamma - 0.5) * xVol) * yearsLeft) / 
                (volatility * Math.Sqrt(yearsLeft));
            e4 = (Math.Log(assetPrice * Math.Pow(I1, 2) / (h * Math.Pow(I2, 2))) 
                + (carry + (gamma - 0.5) * xVol) * yearsLeft) / 
                (volatility * Math.Sqrt(yearsLeft));

            k = Math.Sqrt(t1 / yearsLeft);
            l = (-rate + gamma * carry + 0.5 * gamma * (gamma - 1) * xVol);
            i = 2 * carry / xVol + (2 * gamma - 1);
            
            return Math.Exp(l * yearsLeft) * Math.Pow(assetPrice, gamma) 
                * (CBND_BL(-d1, -e1, k) 
                - Math.Pow(I2 / assetPrice, i) 
                    * CBND_BL(-d2, -e2, k) 
                - Math.Pow(I1 / assetPrice, i) 
                    * CBND_BL(-d3, -e3, -k) 
                + Math.Pow((I1 / I2), i) 
                    * CBND_BL(-d4, -e4, -k));
        }

        ///-----------------------------------------------------------------------------
        /// Phi_BL()
        /// 
        /// This function computes the Grant Johnson Stensland Phi function.
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// This function computes the Grant Johnson Stensland Phi function.
        /// </summary>
        /// <param name="assetPrice"></param>
        /// <param name="yearsLeft"></param>
        /// <param name="gamma"></param>
        /// <param name="h"></param>
        /// <param name="i"></param>
        /// <param name="rate"></param>
        /// <param name="carry"></param>
        /// <param name="volatility"></param>
        /// <returns></returns>
        public static double Phi_BL(
            double assetPrice, 
            double yearsLeft, 
            double gamma, 
            double h, 
            double i, 
            double rate, 
            double carry, 
            double volatility)
        {
            double xVol = Math.Pow(volatility, 2);
            double l = (-rate + gamma * carry + 0.5 * gamma * (gamma - 1) * xVol) * yearsLeft;
            double d;
            // k is the negated d-style argument, so CND_BL(k) is the probability of staying below
            // the trigger h. The second term reflects that probability off the barrier i.
            double k = -(Math.Log(assetPrice / h) 
                + (carry + (gamma - 0.5) * xVol) * yearsLeft) 
                    / (volatility * Math.Sqrt(yearsLeft));
            
            d = 2 * carry / xVol + (2 * gamma - 1);

            return Math.Exp(l) 
                * Math.Pow(assetPrice, gamma) 
                * (CND_BL(k) - 
                    Math.Pow((i / assetPrice), d) 
                        * CND_BL(k - 2 * Math.Log(i / assetPrice) / (volatility * Math.Sqrt(yearsLeft))));
        }

        ///-----------------------------------------------------------------------------
        /// CBND_BL()
        ///
        /// This function calculates the cumulative bivariate normal distribution
        /// for correlation and Delta Parameters up to 0.9999999
        /// These approximations produce 6 decimal places of accuracy
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// This function calculates the cumulative bivariate normal distribution
        /// for correlation and Delta Parameters up to 0.9999999
        /// These approximations produce 6 decimal places of accuracy
        /// </summary>
        /// <param name="X"></param>
        /// <param name="y"></param>
        /// <param name="rho"></param>
        /// <returns></returns>
        public static double CBND_BL(
            double X, 
            double y, 
            double rho)
        {
            int Gauss;      // Guass Point
            int iTrap;      // iTrap Point
            double a, b, c, d;
            double asinRho;
            double h;
            double k;
            double ss;
            double W;
            double WW;
            double ap, bs, hk2;
            double g0, g2;
            double Z;

            // Use Saw Tooth Variables
            double[,] zArray = new double[11,4];
            double[,] wArray = new double[11,4];

            // Use Gauss points with weights
            wArray[1,1] = 0.17132449237917;
            zArray[1,1] = -0.932469514203152;

            wArray[2,1] = 0.360761573048138;
            zArray[2,1] = -0.661209386466265;

            wArray[3,1] = 0.46791393457269;
            zArray[3,1] = -0.238619186083197;

            wArray[1,2] = 0.0471753363865118;
            zArray[1,2] = -0.981560634246719;

            wArray[2,2] = 0.106939325995318;
            zArray[2,2] = -0.904117256370475;

            wArray[3,2] = 0.160078328543346;
            zArray[3,2] = -0.769902674194305;

            wArray[4,2] = 0.203167426723066;
            zArray[4,2] = -0.587317954286617;

            wArray[5,2] = 0.233492536538355;
            zArray[5,2] = -0.36783149899818;

            wArray[6,2] = 0.249147045813403;
            zArray[6,2] = -0.125233408511469;

            wArray[1,3] = 0.0176140071391521;
            zArray[1,3] = -0.993128599185095;

            wArray[2,3] = 0.0406014298003869;
            zArray[2,3] = -0.963971927277914;

            wArray[3,3] = 0.0626720483341091;
            zArray[3,3] = -0.912234428251326;

            wArray[4,3] = 0.0832767415767048;
            zArray[4,3] = -0.839116971822219;

            wArray[5,3] = 0.10193011981724;
            zArray[5,3] = -0.746331906460151;

            wArray[6,3] = 0.118194531961518;
            zArray[6,3] = -0.636053680726515;

            wArray[7,3] = 0.131688638449177;
            zArray[7,3] = -0.510867001950827;

            wArray[8,3] = 0.142096109318382;
            zArray[8,3] = -0.37370608871542;

            wArray[9,3] = 0.149172986472604;
            zArray[9,3] = -0.227785851141645;

            wArray[10,3] = 0.152753387130726;
            zArray[10,3] = -0.0765265211334973;

            // Set Guess Point
            if (Math.Abs(rho) < 0.3)
            {
                Gauss = 1;
                iTrap = 3;
            }
            else if (Math.Abs(rho) < 0.75)
            {
                Gauss = 2;
                iTrap = 6;
            }
            else
            {
                Gauss = 3;
                iTrap = 10;
            }

            // Calculate Bivariate Normal Distribution using LaPlace Expansion
            h = -X;
            k = -y;
            a = h * k;
            Z = 0;

            // Below |rho| = 0.925, the integral over the arcsine of the correlation is evaluated
            // directly. Above that, the separate near-±1 expansion is used, because 1 − ss²
            // becomes too small there.
            if (Math.Abs(rho) < 0.925)
            {
                // At rho = 0 the correction integral vanishes, and the result is the product of
                // the two marginals.
                if (Math.Abs(rho) > 0)
                {
                    b = (h * h + k * k) / 2;
                    asinRho = ArcSin_BL(rho);        // ArcSin In Excel to verify

                    for (d = 1; d <= iTrap; d++)
                    {
                        for (c = -1; c <= 1; c += 2)
                        {
                            ss = Math.Sin(asinRho * (c * zArray[(int)d, Gauss] + 1) / 2);
                            Z = Z + wArray[(int)d, Gauss] * 
                                 Math.Exp((ss * a - b) / (1 - ss * ss));
                        }
                    }

                    // The quadrature sum is scaled by asin(rho) / (4π).
                    Z = Z * asinRho / (4 * Math.PI);
                }

                Z = Z + CND_BL(-h) * CND_BL(-k);
            }
            else
            {
                // Algorithm 4.1
                if (rho < 0)
                {
                    k = -k;
                    a = -a;
                }

                // For exactly |rho| = 1, the expansion is skipped and only the marginal terms
                // below apply.
                if (Math.Abs(rho) < 1)
                {
                    ap = (1 - rho) * (1 + rho);
                    bs = Math.Sqrt(ap);
                    hk2 = Math.Pow(h - k, 2);

                    W = (12 - a) / 16;
                    WW = (4 - a) / 8;

                    b = -(hk2 / ap + a) / 2;

                    // Exponent terms below −100 underflow to nothing and are skipped.
                    if (b > -100)
                    {
                        Z = bs * Math.Exp(b) 
                            * (1 - WW * (hk2 - ap) 
                            * (1 - W * hk2 / 5) / 3 + WW * W * ap * ap / 5);
                    }

                    if (-a < 100)
                    {
                        c = Math.Sqrt(hk2);
                        Z = Z - Math.Exp(-a / 2) * Math.Sqrt(2 * Math.PI) * CND_BL(-c / bs) 
                            * c * (1 - WW * hk2 * (1 - W * hk2 / 5) / 3);
                    }

                    bs = bs / 2;

                    for (d = 1; d <= iTrap; d++)
                    {
                        for (c = -1; c <= 1; c += 2)
                        {
                            
                            g0 = Math.Pow((bs * (c * zArray[(int)d, Gauss] + 1)), 2);
                            g2 = Math.Sqrt(1 - g0);

                            b = -(hk2 / g0 + a) / 2;

                            if (b > -100)
                            {
                                Z = Z + bs * wArray[(int)d, Gauss] * Math.Exp(b) *
                                    (Math.Exp(-a * (1 - g2) / (2 * (1 + g2))) / g2 
                                    - (1 + WW * g0 * (1 + W * g0)));
                            }
                        }
                    }

                    Z = -Z / (2 * Math.PI);
                }

                // This adds the boundary terms for the perfectly correlated limit: the marginal at
                // the larger bound for positive correlation, and their difference for negative
                // correlation.
                if (rho > 0)
                {
                    Z = Z + CND_BL(-Math.Max(h, k));
                }
                else
                {
                    Z = -Z;

                    if (k > h)
                    {
                        Z = Z + CND_BL(k) - CND_BL(h);
                    }
                }
            }

            return Z;
        }

        ///-----------------------------------------------------------------------------
        /// ArcSin_BL()
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// Method for calculation inverse sine operator
        /// </summary>
        /// <param name="X"></param>
        /// <returns></returns>
        public static double ArcSin_BL(double X)
        {
            double lResult;

            // At ±1 the Atan form would divide by zero, so ±π/2 is returned directly.
            if (Math.Abs(X) == 1)
            {
                lResult = (Math.Sign(X) * Math.PI) / 2;
            }
            else
            {
                lResult = Math.Atan(X / 
                            Math.Sqrt(1 - Math.Pow(X, 2)));
            }

            return lResult;
        }

        ///-----------------------------------------------------------------------------
        /// GBlackScholes_BL()
        ///
        /// This function computes the Black and Scholes option pricing formula with carry.
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// This function computes the Black and Scholes option pricing formula with carry.
        /// </summary>
        /// <param name="optionType"></param>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="yearsLeft"></param>
        /// <param name="rate"></param>
        /// <param name="carry"></param>
        /// <param name="volatility"></param>
        /// <returns></returns>
        internal static double GBlackScholes_BL(
            int optionType, 
            double assetPrice, 
            double optionStrike,
            double yearsLeft, 
            double rate, 
            double carry, 
            double volatility)
        {
            double d1, d2;
            double optionPrice = -1;

            // With zero volatility or zero years this divides by zero. The callers only reach it
            // through GetApproxOptionPrice_BL, which catches the zero-year at-the-money case.
            d1 = (Math.Log(assetPrice / optionStrike) + 
                (carry + Math.Pow(volatility, 2)/ 2) * yearsLeft) / 
                (volatility * Math.Sqrt(yearsLeft));
            d2 = d1 - volatility * Math.Sqrt(yearsLeft);

            if (optionType == CallOption)
            {
                // Carry b sets the asset's discount factor e^((b−r)T). The same formula covers
                // stocks (b = r), dividend payers (b = r − q), futures (b = 0) and currencies (b =
                // r − rf).
                optionPrice = assetPrice * Math.Exp((carry - rate) * yearsLeft) 
                    * CND_BL(d1) - optionStrike * Math.Exp(-rate * yearsLeft) * CND_BL(d2);
            }
            else if (optionType == PutOption)
            {
                optionPrice = optionStrike * Math.Exp(-rate * yearsLeft) 
                    * CND_BL(-d2) - assetPrice * Math.Exp((carry - rate) * yearsLeft) * CND_BL(-d1);
            }

            return optionPrice;
        }

        ///-----------------------------------------------------------------------------
        /// GetApproxOptionPrice_BL()
        /// 
        /// First we check the option type and marry the model type with option type
        /// Then we calculate the option price with these five models:
        /// 
        ///	BlackScholesModel:	This is the basic model for an European option.
        ///	Bjerk1993Model:		This model is equal to the Barone-Androi and
        ///						Whaley model with a choice of a ven as input
        ///	Bjerk2002Model:		This is an improvment ?? from the Bjerk-1993 model(??).
        ///	BinomialModel:		The prise is calculated with a binominal tree.
        ///	BlackModel:		The Black model is calculting the option prise with the forward
        ///						price of an asset.
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// First we check the option type and marry the model type with option type
        /// Then we calculate the option price with these five models:
        ///
        /// BlackScholesModel:	This is the basic model for an European option.
        /// Bjerk1993Model:		This model is equal to the Barone-Androi and
        ///						Whaley model with a choice of a ven as input
        /// Bjerk2002Model:		This is an improvment ?? from the Bjerk-1993 model(??).
        /// BinomialModel:		The prise is calculated with a binominal tree.
        /// BlackModel:		The Black model is calculting the option prise with the forward
        ///						price of an asset.
        /// </summary>
        /// <param name="optionType"></param>
        /// <param name="assetPrice"></param>
        /// <param name="optionStrike"></param>
        /// <param name="yearsLeft"></param>
        /// <param name="rate"></param>
        /// <param name="carry"></param>
        /// <param name="volatility"></param>
        /// <param name="modelType"></param>
        /// <param name="branches"></param>
        /// <param name="optionStyle"></param>
        /// <returns></returns>
        public static double GetApproxOptionPrice_BL(
            int     optionType, 
            double	assetPrice, 
            double 	optionStrike, 
            double 	yearsLeft, 
            double 	rate, 
            double 	carry, 
            double 	volatility,
            int     modelType, 
            int     branches, 
            int 	optionStyle)
        {
            double optionPrice = 0;

            // Negative time is clamped to zero before any model sees it.
            if (yearsLeft < 0) yearsLeft = 0;

            // At zero time and at the money, the value is 0 directly, which avoids the 0/0 in d1.
            // Zero time away from the money still reaches the models.
            if (yearsLeft == 0 && assetPrice == optionStrike)
            {
                optionPrice = 0;
            }
            else if (modelType == BlackScholesModel || modelType == BlackModel)
            {
                optionPrice =
                    GBlackScholes_BL(optionType, assetPrice,
                                    optionStrike, yearsLeft, rate, carry, volatility);
            }
            else if (modelType == Bjerk1993Model)
            {
                optionPrice =
                    BSAmericanApprox1993_BL(optionType, assetPrice,
                                            optionStrike, yearsLeft, rate, carry, volatility);
            }
            else if (modelType == Bjerk2002Model)
            {
                optionPrice =
                    BSAmericanApprox2002_BL(optionType, assetPrice,
                                            optionStrike, yearsLeft, rate, carry, volatility);
            }
            else if (modelType == BinomialModel)
            {
                optionPrice =
                    BinomialOptionPrice_BL(optionType, assetPrice,
                            optionStrike, yearsLeft, rate, carry, volatility, optionStyle, branches);
            }

            return optionPrice;
        }	// End GetApproxOptionPrice_BL()
        

        ///-----------------------------------------------------------------------------
        /// ImpVolBisection_BL()
        /// 
        /// This function returns the implied volatility of an option
        /// using the bisection method. The first guess should be much better
        /// than the other options for Short Term Options (T=7 days in DEC,1994)
        /// but as soon as something goes wrong the procedure takes forever (many iterations).
        ///-----------------------------------------------------------------------------
        public static ImplVolBisectionStruct ImpVolBisection_BL(
            int optionType, 
            double assetPrice, 
            double optionStrike,
            double yearsLeft, 
            double rate, 
            double carry, 
            double optionPrice, 
            int modelType, 
            int branches, 
            int optionStyle, 
            double epsilon, 
            int iterations = 200
        )
        {
            // Volatilities here are fractions, so the initial search range is 1% to 1600%.
            double volatilityFirstBracket = 0.01;      // Sigma low
            double volatilitySecondBracket = 16;     // Sigma hi
            double firstBracketPrice, secondBracketPrice, volatility;
            double optionComparePrice = 0;
            double priceError = 0;
            int    iIter = 0;
            bool bConverged = false;
            int ResultCode = OCClass2010.OC_SUCCEEDED;
            double[,] tableList = new double[iterations, 2];

            if (yearsLeft > 0)
            {
                // A price below intrinsic value has negative time value, and no volatility can
                // reproduce it. This check returns before any model is called.
                if (optionPrice < GetIntrinsicValue(assetPrice, optionType, optionStrike))
                {
                    volatility = -999;
                    optionComparePrice = -1;
                    iIter = -1;
                    priceError = -1;
                    bConverged = false;
                    ResultCode = OCClass2010.OC_IVBS_NEGATIVE_EXTRINSIC;
                    return new ImplVolBisectionStruct()
                       {
                           vModelType = modelType,
                           vImplVol = volatility,
                           vOptionComparePrice = optionComparePrice,
                           nIterations = iIter,
                           vPriceError = priceError,
                           bConverged = bConverged,
                           ResultCode = ResultCode,
                       };
                    }

                iIter = 0;
                firstBracketPrice = GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike,
                                                    yearsLeft, rate, carry,
                                                    volatilityFirstBracket, modelType, branches, optionStyle);
                // A NaN price at the low bracket is replaced by a small constant so that the first
                // interpolation can still produce a number.
                if (double.IsNaN(firstBracketPrice))
                    firstBracketPrice = 0.02;

                secondBracketPrice = GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike,
                                                    yearsLeft, rate, carry,
                                                    volatilitySecondBracket, modelType, branches, optionStyle);

                // This guard keeps the secant step below from dividing by zero or by a negative
                // span. A negative span can appear when a model returns NaN or a non-increasing
                // price at the bracket ends.
                if (secondBracketPrice - firstBracketPrice < DIVBY0GUARD)
                    secondBracketPrice = firstBracketPrice + DIVBY0GUARD;

                // The next guess is a linear interpolation between the two brackets (the regula
                // falsi method), not the midpoint. For example, with brackets at 0.01 and 16
                // priced at 0.5 and 80, and a target of 4, the guess is 0.01 + 3.5 × 15.99 / 79.5
                // ≈ 0.714.
                volatility = volatilityFirstBracket +
                            (optionPrice - firstBracketPrice) *
                                (volatilitySecondBracket - volatilityFirstBracket) /
                                (secondBracketPrice - firstBracketPrice);

                optionComparePrice =
                    GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike,
                                            yearsLeft, rate, carry,
                                            volatility, modelType, branches, optionStyle);

                // The loop stops when the repriced option is within epsilon of the target price.
                // It also stops after `iterations` passes, after a negative volatility, or after a
                // negative model price.
                while (Math.Abs(optionPrice - optionComparePrice) > epsilon)
                {
                    // Each pass records its price and volatility in tableList. The table holds
                    // exactly `iterations` rows, and the break below exits before iIter can index
                    // past the last one.
                    tableList[iIter, 0] = optionComparePrice;
                    tableList[iIter, 1] = volatility;

                    iIter++;
                    if (iIter == iterations)
                        break;

                    // The bracket is narrowed by comparing the model price at the current guess
                    // with the target. This relies on price increasing with volatility, so an
                    // underpriced guess becomes the new lower bound.
                    if (GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike,
                                                yearsLeft, rate, carry,
                                                volatility, modelType, branches, optionStyle) < optionPrice)
                    {
                        // Eliminating
                        volatilityFirstBracket = volatility;
                    }
                    else
                    {
                        // Eliminating
                        volatilitySecondBracket = volatility;
                    }

                    firstBracketPrice = GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike,
                                yearsLeft, rate, carry, volatilityFirstBracket, modelType, branches, optionStyle);

                    secondBracketPrice = GetApproxOptionPrice_BL(optionType, assetPrice, optionStrike,
                                yearsLeft, rate, carry, volatilitySecondBracket, modelType, branches, optionStyle);

                    if (secondBracketPrice - firstBracketPrice < DIVBY0GUARD)
                        secondBracketPrice = firstBracketPrice + DIVBY0GUARD;

                    volatility =    volatilityFirstBracket +
                                    (optionPrice - firstBracketPrice) *
                                        (volatilitySecondBracket - volatilityFirstBracket) / (secondBracketPrice - firstBracketPrice);

                    // Future Volatility retests
                    if (volatility < 0)
                    {
                        bConverged = false;
                        ResultCode = OCClass2010.OC_IVBS_NEGATIVE_IV_RESULT;
                        break;
                    }

                    optionComparePrice = GetApproxOptionPrice_BL(optionType, assetPrice, 
                            optionStrike, yearsLeft, rate,
                            carry, volatility, modelType, branches, optionStyle);

                    if (optionComparePrice < 0)
                    {
                        bConverged = false;
                        ResultCode = OCClass2010.OC_IVBS_NEGATIVE_OPTIONCOMPAREPRICE_RESULT;
                        break;
                    }

                } // End While

                // Convergence is judged only when no error code was set inside the loop. Hitting
                // the iteration cap is reported as OC_VOLATILITY_NOT_ACCURATE, not as a failure.
                if (ResultCode == OCClass2010.OC_SUCCEEDED)
                {
                    priceError = optionPrice - optionComparePrice;
                    bConverged = iIter < iterations;
                    ResultCode = bConverged ? OCClass2010.OC_SUCCEEDED : OCClass2010.OC_VOLATILITY_NOT_ACCURATE;
                }
            }
            else
            {
                // At or past expiry, implied volatility is undefined. The input price is echoed
                // back with volatility 0 and the code OC_IVBS_EXPIRED_OPTION.
                volatility = 0;
                optionComparePrice = optionPrice;
                iIter = 0;
                priceError = 0;
                bConverged = true;
                ResultCode = OCClass2010.OC_IVBS_EXPIRED_OPTION;
            }

            return new ImplVolBisectionStruct()
            {
                vModelType = modelType,
                vImplVol = volatility,
                vOptionComparePrice = optionComparePrice,
                nIterations = iIter,
                vPriceError = priceError,
                bConverged = bConverged,
                ResultCode = ResultCode,
            };

        } // End ImpVolBisection_BL()

        /// <summary>
        /// These functions all return dollar units on a per share
        /// basis.  If the API is calling delta, it will require the
        /// result be expressed in terms of a percentage.
        /// </summary>
        public static double GetDelta_BL(
            int         optionType,
            double 	assetPrice,
            double	optionStrike,
            double 	yearsLeft,
            double	rate,
            double	carry,
            double 	volatility)
        {
            double optionDelta;
            double d1;

            optionDelta = 0;

            // Due to missing data in some markets (scheduled holidays, transcrtion errors, etc, 
            // it is necessary to confirm that there are some days left in the option's life (from
            // the developer)
            if (yearsLeft > 0)
            {
                d1 = (Math.Log(assetPrice / optionStrike) +
                        (carry + Math.Pow(volatility, 2) / 2) * yearsLeft)
                     / (volatility * Math.Sqrt(yearsLeft));

                if (optionType == OCClass2010.CallOption)
                    optionDelta = Math.Exp((carry - rate) * yearsLeft) * CND_BL(d1);
                else if (optionType == OCClass2010.PutOption)
                    optionDelta = -Math.Exp((carry - rate) * yearsLeft) * CND_BL(-d1);
            }
            else
            {
                optionDelta = 0;
            }

            return optionDelta;
        } // End GetDelta_BL()

        public static double GetTheta_BL(
            int         optionType,
            double 	assetPrice,
            double	optionStrike,
            double 	yearsLeft,
            double	rate,
            double	carry,
            double 	volatility)
        {
            double d1, d2, density;
            double optionTheta;

            optionTheta = 0;

            // Due to missing data in some markets (scheduled holidays, transcrtion errors,
            // etc, it is necessary to confirm that there are some days left in the
            // option's life (from the developer)
            if (yearsLeft > 0)
            {
                // Time is floored at one day (1/365 of a year), so the 1/√T term in theta cannot
                // blow up when the time left is very short.
                if (yearsLeft < 0.0027397260273972603)
                    yearsLeft = 0.0027397260273972603;

                d1 = (Math.Log(assetPrice / optionStrike) +
                        (carry + Math.Pow(volatility, 2) / 2) * yearsLeft)
                     / (volatility * Math.Sqrt(yearsLeft));

                // 0.398942280407 is 1/√(2π), so this is the standard normal density at d1.
                density = Math.Exp(-Math.Pow(d1, 2) * 0.5) * 0.398942280407;

                d2 = d1 - volatility * Math.Sqrt(yearsLeft);

                if (optionType == OCClass2010.CallOption)
                {
                    optionTheta = (-density * assetPrice * volatility *
                                Math.Exp((carry - rate) * yearsLeft) /
                                (2 * Math.Sqrt(yearsLeft)) -
                                CND_BL(d1) * (carry - rate) * assetPrice *
                                Math.Exp((carry - rate) * yearsLeft) -
                                CND_BL(d2) * rate * optionStrike * Math.Exp(-rate * yearsLeft)) *
                            0.002739726027;
                }
                else if (optionType == OCClass2010.PutOption)
                {
                    optionTheta = (-density * assetPrice * volatility *
                                Math.Exp((carry - rate) * yearsLeft) /
                                (2 * Math.Sqrt(yearsLeft)) +
                                (1.0 - CND_BL(d1)) * (carry - rate) * assetPrice *
                                Math.Exp((carry - rate) * yearsLeft) +
                                (1.0 - CND_BL(d2)) * rate * optionStrike *
                                Math.Exp(-rate * yearsLeft)) *
                            0.002739726027;
                }
            }
            else
            {
                optionTheta = 0;
            }

            return optionTheta;
        } // End GetTheta_BL()

        public static double GetRho_BL(
            int         optionType,
            double 	assetPrice,
            double	optionStrike,
            double 	yearsLeft,
            double	rate,
            double	carry,
            double 	volatility)
        {
            double d2;
            double optionRho;

            optionRho = 0;

            // Due to missing data in some markets (scheduled holidays, transcrtion errors,
            // etc, it is necessary to confirm that there are some days left in the
            // option's life (from the developer)
            if (yearsLeft > 0)
            {
                // Rho uses d2 = d1 − σ√T.
                d2 = (Math.Log(assetPrice / optionStrike) +
                        (carry + Math.Pow(volatility, 2) / 2) * yearsLeft)
                     /
                     (volatility *
                      Math.Sqrt(yearsLeft)) - volatility * Math.Sqrt(yearsLeft);


                if (optionType == OCClass2010.CallOption)
                    optionRho = CND_BL(d2) * yearsLeft * optionStrike *
                                Math.Exp(-rate * yearsLeft) * 0.01;
                else if (optionType == OCClass2010.PutOption)
                    optionRho = (CND_BL(d2) - 1) * yearsLeft * optionStrike *
                                Math.Exp(-rate * yearsLeft) * 0.01;
            }
            else
            {
                optionRho = 0;
            }
            return optionRho;
        }

        public static double GetGamma_BL(
            double 	assetPrice,
            double	optionStrike,
            double 	yearsLeft,
            double	rate,
            double	carry,
            double 	volatility)
        {
            double optionGamma;
            double density;

            // Gamma is set to zero unless the price, time and volatility are all positive, which
            // keeps the division and the Log finite.
            if ((assetPrice > 0) && (yearsLeft > 0) && (volatility > 0))
            {
                double d1 = (Math.Log(assetPrice / optionStrike) +
                    (carry + Math.Pow(volatility, 2) / 2) * yearsLeft)
                    / (volatility * Math.Sqrt(yearsLeft));
                density = Math.Exp(-Math.Pow(d1, 2) * 0.5) * 0.398942280407;
                optionGamma = (density * Math.Exp((carry - rate) * yearsLeft) /
                                (assetPrice * volatility * Math.Sqrt(yearsLeft)));
            }
            else
            {
                optionGamma = 0;  // fail-safety
            }

            return optionGamma;
        }

        public static double GetVega_BL(
            double 	assetPrice,
            double	optionStrike,
            double 	yearsLeft,
            double	rate,
            double	carry,
            double 	volatility)
        {
            double optionVega;
            double density;

            optionVega = 0;

            if (yearsLeft > 0)
            {
                density = Math.Exp(-Math.Pow((Math.Log(assetPrice / optionStrike) +
                                                (carry + Math.Pow(volatility, 2) / 2) * yearsLeft) /
                                               (volatility * Math.Sqrt(yearsLeft)), 2) * 0.5) * 0.398942280407;

                // Multiplying by 0.01 gives vega per 1 volatility point. For example, a raw vega
                // of 25 becomes 0.25.
                optionVega = density * assetPrice * Math.Sqrt(yearsLeft) *
                            Math.Exp((carry - rate) * yearsLeft) * 0.01;
            }
            else
            {
                optionVega = 0;
            }

            return optionVega;
        }

        private static bool ValidateExpirationDateVSTerm(System.DateTime ExpDate, int OptionTerm)
        {
            bool valid = true;
            int lastDay = 0;

            // termIgnore, and any other value, matches no case and keeps valid true, so the check
            // passes.
            switch (OptionTerm)
            {
                case termWeekly:
                    // The weekly check compares only day-of-month numbers, so an expiry in the
                    // next month gives a negative difference and passes.
                    valid = (ExpDate.DayOfWeek == System.DayOfWeek.Friday && (ExpDate.Day - System.DateTime.Today.Day) < 9);
                    break;
                case termMonthly:
                    valid = (ExpDate.DayOfWeek == System.DayOfWeek.Saturday && (ExpDate.Day >= 16 && ExpDate.Day <= 23));
                    break;
                case termQuarterly:
                    switch (ExpDate.Month)
                    {
                        case 3:
                        case 12:
                            lastDay = 31;
                            break;
                        case 6:
                        case 9:
                            lastDay = 30;
                            break;
                    }
                    if (lastDay > 0)
                    {
                        System.DateTime quarterEnd;

                        // The last day of the quarter month, for March, June, September and
                        // December only, is rolled back from a weekend to Friday. Any other month
                        // fails the check.
                        quarterEnd = new System.DateTime(ExpDate.Year, ExpDate.Month, lastDay);

                        if (quarterEnd.DayOfWeek == System.DayOfWeek.Saturday)
                            quarterEnd = quarterEnd.AddDays(-1);
                        else if (quarterEnd.DayOfWeek == System.DayOfWeek.Sunday)
                            quarterEnd = quarterEnd.AddDays(-2);

                        valid = (quarterEnd.Day == ExpDate.Day);		// quarterEnd = adjusted end of month day
                    }
                    else
                    {
                        valid = false;
                    }
                    break;

                // End-of-month expiry is the last calendar day of the month, moved back to Friday
                // when it falls on a weekend.
                case termEOM:
                    System.DateTime monthEnd;
                    monthEnd = new System.DateTime(ExpDate.Year, ExpDate.Month, System.DateTime.DaysInMonth(ExpDate.Year, ExpDate.Month));

                    if (monthEnd.DayOfWeek == System.DayOfWeek.Saturday)
                    {
                        monthEnd = monthEnd.AddDays(-1);
                    }
                    else if (monthEnd.DayOfWeek == System.DayOfWeek.Sunday)
                    {
                        monthEnd = monthEnd.AddDays(-2);
                    }

                    valid = (monthEnd.Day == ExpDate.Day);
                    break;
            }
            return valid;
        }  // End ValidateExpirationDateVSTerm()

        private static int CheckForInvalidEntries(SyvoFenStruct OCS)
        {
            int RetValue = 0;

            // Validate AssetType - must be stock, index, futures or currencies
            if (OCS.AssetType != assetStock &&
                 OCS.AssetType != assetStockWithDividend &&
                 OCS.AssetType != assetIndex &&
                 OCS.AssetType != assetFutures &&
                 OCS.AssetType != assetCurrencies)
            {
                RetValue = OCClass2010.OC_INVALID_ASSETTYPE;
            }

            // Validate OptionType - must be CALL or PUT
            if (OCS.OptionType != PutOption &&
                 OCS.OptionType != CallOption)
            {
                RetValue = OCClass2010.OC_INVALID_OPTIONTYPE;
            }

            // Validate StrikePrice - must > 0
            if (OCS.StrikePrice <= 0)
            {
                RetValue = OCClass2010.OC_INVALID_STRIKEPRICE;
            }

            // OptionSettlementDelivery must equal terminationDelivery (1 = cash) if a Index contact
            if ((OCS.AssetType == assetIndex &&
                  OCS.OptionSettlementDelivery != settlementCash) ||
                 (OCS.AssetType != assetIndex &&
                  OCS.OptionSettlementDelivery == settlementCash))
            {
                RetValue = OCClass2010.OC_ERROR_ASSETTYPE_DELIVERY_MISMATCH;
            }

            // Futures contracts must use the Black model
            if ((OCS.AssetType == assetFutures) &&
                 (OCS.ModelType != BlackModel))
            {
                RetValue = OCClass2010.OC_ERROR_ASSETTYPE_MODELTYPE_MISMATCH;
            }

            if (!ValidateExpirationDateVSTerm(OCS.ExpirationDate, OCS.OptionTerm))
                RetValue = OCClass2010.OC_ERROR_OPX_TERM_MISMATCH;

            if (OCS.AssetPrice < 0)
                RetValue = OCClass2010.OC_ERROR_NEGATIVE_ASSETPRICE;

            return RetValue;
        }   //	End CheckForInvalidEntries()

        ///---------------------------------------------------------------
        /// SyvoFen_BL()
        /// 
        /// Main procedure for SyvoFen cacluations
        ///---------------------------------------------------------------
        /// <summary>
        /// Main procedure for SyvoFen cacluations.
        /// </summary>
        /// <param name="OCS"></param>
	    public static void SyvoFen_BL(ref SyvoFenStruct OCS)
        {
            // The input checks run first, and a code other than OC_SUCCEEDED returns before any
            // calculation. Each later stage may overwrite ResultCode, so the value the caller
            // sees comes from the last stage that ran.
            OCS.ResultCode = CheckForInvalidEntries(OCS);
            if (OCS.ResultCode != OCClass2010.OC_SUCCEEDED)
                return;

            // An expired option, or one with zero days left, is settled at intrinsic value without
            // calling any model. Delta is +1 or -1 only when the option is in the money, and
            // at-the-money counts as in the money for both calls and puts. The Volatility request
            // flag is ignored on this path.
            if (OCS.DaysToSettlement <= 0)
            {
                OCS.Delta = 0;
                OCS.Theta = 0;
                OCS.Rho = 0;
                OCS.Gamma = 0;
                OCS.Vega = 0;
                OCS.OptionPrice = 0;

                // delta = 1 in the money if call
                if (OCS.OptionType == OCClass2010.CallOption && OCS.StrikePrice <= OCS.AssetPrice)
                {
                    OCS.Delta = 1;
                }
                else if (OCS.OptionType == OCClass2010.PutOption && OCS.StrikePrice >= OCS.AssetPrice)
                {
                    OCS.Delta = -1;
                }

                OCS.OptionPrice = GetIntrinsicValue(OCS.AssetPrice, OCS.OptionType, OCS.StrikePrice);
                return;
            }

            // With the asset at zero, a put is worth its full strike and every sensitivity is
            // zero. Returning here keeps Log(0) out of the d1 formulas used below.
            if (OCS.AssetPrice == 0 && OCS.OptionType == OCClass2010.PutOption)
            {
                OCS.Delta = 0;
                OCS.Theta = 0;
                OCS.Rho = 0;
                OCS.Gamma = 0;
                OCS.Vega = 0;
                OCS.OptionPrice = OCS.StrikePrice;
                return;
            }

            // The days left become years. For example, 73 days becomes 73 / 365 = 0.2 years.
            double yearsToSettlement = OCS.DaysToSettlement / 365;

            OCS.Carry =
                GetCostOfCarry(OCS.AssetType, OCS.Rate, OCS.Yield, OCS.ForeignRate);

            // Implied volatility is solved before pricing and Greeks, because those stages read
            // OCS.Volatility. A negative or zero solved volatility leads to the
            // OC_ERROR_NEEDVOLATILITYFORPRICE branch below.
            if ((OCS.infoRequested & (int)OCClass2010.InfoRequested.Volatility) != 0)
            {
                ///
                /// These API's assume there is enough data in the database to
                /// perform these calculations, but not in all cases.
                /// In the case of implied volatility, we need a few checks before
                /// continuing.
                ///
                if (OCS.OptionPrice > 0)
                {
                    double estError = .00001;
                    var ivbsresult =
                        ImpVolBisection_BL(
                            OCS.OptionType, 
                            OCS.AssetPrice, 
                            OCS.StrikePrice,
                            yearsToSettlement, 
                            OCS.Rate, 
                            OCS.Carry, 
                            OCS.OptionPrice,
                            OCS.ModelType, 
                            OCS.Branches, 
                            OCS.OptionStyle, 
                            estError, 
                            200);

                    OCS.Volatility = ivbsresult.vImplVol;
                    OCS.ResultCode = ivbsresult.ResultCode;

                    // If the quoted price is below intrinsic value, bisection cannot bracket a
                    // solution. The option is then reported at intrinsic value with a full delta
                    // of +1 or -1 and zero for every other Greek. The -999 volatility acts as a
                    // sentinel value that callers can test for.
                    if (OCS.ResultCode == OCClass2010.OC_IVBS_NEGATIVE_EXTRINSIC)
                    {
                        OCS.OptionPrice = GetIntrinsicValue(OCS.AssetPrice, OCS.OptionType, OCS.StrikePrice);
                        OCS.Volatility = -999.0;
                        OCS.Delta = (OCS.OptionType == OCClass2010.CallOption ? 1 : -1);
                        OCS.Theta = 0;
                        OCS.Gamma = 0;
                        OCS.Vega = 0;
                        OCS.Rho = 0;
                        return;
                    }
                }
                else
                {
                    OCS.ResultCode = OCClass2010.OC_ERROR_NEEDPRICEFORVOLATILITY;
                }
            }

            // This runs after the implied-volatility block on purpose. When both Volatility and
            // OptionPrice are requested, the price is re-derived from the volatility just solved
            // for, and its OC_SUCCEEDED overwrites any bisection result code such as
            // OC_VOLATILITY_NOT_ACCURATE.
            if ((OCS.infoRequested & (int)OCClass2010.InfoRequested.OptionPrice) != 0)
            {
                if (OCS.Volatility > 0)
                {
                    OCS.OptionPrice =
                        GetApproxOptionPrice_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice,
                                                yearsToSettlement, OCS.Rate, OCS.Carry, OCS.Volatility, OCS.ModelType,
                                                OCS.Branches, OCS.OptionStyle);

                    OCS.ResultCode = OCClass2010.OC_SUCCEEDED;
                }
                else
                {
                    OCS.ResultCode = OCClass2010.OC_ERROR_NEEDVOLATILITYFORPRICE;
                }
            }


            // Requesting Greeks is quite intensive for just a single value (especially OptionPrice)
            // so we create a subroutine to verify all or any of the info types and calculate them
            // as needed

            if ((OCS.infoRequested &
                    (int)OCClass2010.InfoRequested.Greeks) != 0)
            {
                OCS.Delta =
                    GetDelta_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice,
                                yearsToSettlement, OCS.Rate, OCS.Carry, OCS.Volatility);
                OCS.Theta =
                    GetTheta_BL(OCS.OptionType, OCS.AssetPrice, OCS.StrikePrice,
                                yearsToSettlement, OCS.Rate, OCS.Carry, OCS.Volatility);
                OCS.Gamma =
                    GetGamma_BL(OCS.AssetPrice, OCS.StrikePrice,
                                yearsToSettlement, OCS.Rate, OCS.Carry, OCS.Volatility);
                OCS.Vega =
                    GetVega_BL(OCS.AssetPrice, OCS.StrikePrice,
                                yearsToSettlement, OCS.Rate, OCS.Carry, OCS.Volatility);
                OCS.Rho =
                    GetRho_BL(OCS.OptionType, OCS.AssetPrice,
                                OCS.StrikePrice, yearsToSettlement, OCS.Rate,
                                OCS.Carry, OCS.Volatility);
            }

            return;

        }	// End SyvoFen_BL()

        ///-----------------------------------------------------------------------------
        /// GetCostOfCarry()
        /// 
        /// Calculates net cost of carry for futures, indexes, dividend futures and stocks, and currency
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// Calculates net cost of carry for futures, indexes,
        /// dividend futures and stocks, and currency.
        /// </summary>
        /// <param name="assetType"></param>
        /// <param name="rate"></param>
        /// <param name="yield"></param>
        /// <param name="foreignRate"></param>
        /// <returns></returns>
        public static double GetCostOfCarry(int assetType, double rate, double yield, double foreignRate)
        {
            double costOfCarry;
            switch (assetType)
            {
                case assetStock:
                case assetIndex:
                    // Stocks and indexes carry at the full rate, with any yield on them ignored.
                    // Dividends are only taken into account for assetStockWithDividend.
                    costOfCarry = rate;
                    break;
                case assetStockWithDividend:
                    costOfCarry = rate - yield;
                    break;
                // A zero carry turns Black-Scholes into the Black futures model.
                case assetFutures: 
                    costOfCarry = 0;
                    break;
                case assetCurrencies:
                    costOfCarry = rate - foreignRate;
                    break;
                // An unknown asset type falls back to zero carry instead of failing.
                // CheckForInvalidEntries is the only place that rejects it.
                default:
                    costOfCarry = 0;
                    break;
            }

            return costOfCarry;
        }	// End: GetCostOfCarry()

        public static bool OptionPriceVerified_BL(int optionType, int modelType, double dValue, int indexResult)
        {
            bool bReturnResult = false;

            // Results are compared with the stored reference values to within 0.0001. Any other
            // option or model type returns false.
            if (optionType == CallOption)
            {
                switch (modelType)
                {
                    case BlackScholesModel:
                    case BlackModel:
                        bReturnResult =
                            (Math.Abs(dValue - Model_BISTData.GetBlackScholesCallResult(indexResult)) <= 0.0001);
                        break;

                    case Bjerk1993Model:
                        bReturnResult =
                            (Math.Abs(dValue - Model_BISTData.GetBjerk1993CallResult(indexResult)) <= 0.0001);
                        break;

                    case Bjerk2002Model:
                        bReturnResult =
                            (Math.Abs(dValue - Model_BISTData.GetBjerk2002CallResult(indexResult)) <= 0.0001);
                        break;

                    case BinomialModel:
                        bReturnResult =
                            (Math.Abs(dValue - Model_BISTData.GetBinomialCallResult(indexResult)) <= 0.0001);
                        break;
                }
            }
            else if (optionType == PutOption)
            {
                switch (modelType)
                {
                    case BlackScholesModel:
                    case BlackModel:
                        bReturnResult =
                            (Math.Abs(dValue - Model_BISTData.GetBlackScholesPutResult(indexResult)) <= 0.0001);
                        break;

                    case Bjerk1993Model:
                        bReturnResult =
                            (Math.Abs(dValue - Model_BISTData.GetBjerk1993PutResult(indexResult)) <= 0.0001);
                        break;

                    case Bjerk2002Model:
                        bReturnResult =
                            (Math.Abs(dValue - Model_BISTData.GetBjerk2002PutResult(indexResult)) <= 0.0001);
                        break;

                    case BinomialModel:
                        bReturnResult =
                            (Math.Abs(dValue - Model_BISTData.GetBinomialPutResult(indexResult)) <= 0.0001);
                        break;
                }
            } // End if (optionType == CALL_OP)

            return bReturnResult;
        }

        public static int TimeToSettlement(ref SyvoFenStruct OCS)
        {
            if (OCS.ExpirationDate == System.DateTime.MinValue || OCS.CurrentDateTime == System.DateTime.MinValue)
            {
                // The error code is recorded, but the calculation carries on with the MinValue
                // dates.
                OCS.ResultCode = OC_ERROR_UNINITIALIZED_DATETIME;
            }

            // The expiry instant is moved to the close time of the first session on the expiry
            // date, so the day count is measured to the close.
            OCS.ExpirationDate = OCS.ExpirationDate.Date + OCS.Session1Close.TimeOfDay;

            TimeSpan ts = OCS.ExpirationDate - OCS.CurrentDateTime;

            // ts.Days truncates toward zero, so a partial day left before the close does not count
            // as a whole day.
            double adjustment = ts.Days;

            // The extra day is added only when expiry falls on a different calendar date from the
            // current one. It is added only for quarterly terms, weekly terms and futures.
            if ((OCS.ExpirationDate.Day != OCS.CurrentDateTime.Day) ||
                 (OCS.ExpirationDate.Month != OCS.CurrentDateTime.Month) ||
                 (OCS.ExpirationDate.Year != OCS.CurrentDateTime.Year))
            {
                // Add an exp day (after 12am)
                // Since Index settles their current day's puts being stopped out on
                // the morning of the expiration, they close 24 hours earlier
                if (OCS.OptionTerm == termQuarterly ||
                    OCS.OptionTerm == termWeekly ||
                    OCS.AssetType == assetFutures)
                    adjustment++;

            }

            // AM-settled options
            if (settledAM == OCS.OptionSettlesAMPM)
                adjustment--;

            // Monthly options
            if (OCS.OptionTerm == termMonthly)
                adjustment--;

            // This value is in hours, and it enters the session minutes below as minutes.
            double timeDiffHours = OCS.LocalTimeOffset - OCS.ExchangeTimeOffset;

            // A session whose open and close fall on different calendar days is treated as opening
            // at midnight of its open date. This keeps the open-to-close minute span from going
            // negative.
            if (OCS.Session1Open.Day != OCS.Session1Close.Day)
            {
                OCS.Session1Open = OCS.Session1Open.Date;                // Midnite
            }

            TimeSpan soTime = OCS.Session1Open.TimeOfDay;
            TimeSpan scTime = OCS.Session1Close.TimeOfDay;
            TimeSpan cwTime = OCS.CurrentDateTime.TimeOfDay;

            double totalSessionMinutesAvailable = scTime.TotalMinutes - soTime.TotalMinutes;
            double minutesRemaininginSession = scTime.TotalMinutes - cwTime.TotalMinutes + timeDiffHours * 60;

            // The remaining session minutes are clamped to the range 0 to the full session length,
            // so the fraction below stays between 0 and 1. For example, a 390-minute session with
            // 195 minutes left gives 0.5 of a day.
            if (minutesRemaininginSession < 0)
                minutesRemaininginSession = 0;

            if (minutesRemaininginSession > totalSessionMinutesAvailable)
                minutesRemaininginSession = totalSessionMinutesAvailable;

            double fractionaldays = 0;

            // A session of zero or negative length leaves the fractional day at zero instead of
            // dividing by it.
            if (totalSessionMinutesAvailable > 0)
                fractionaldays = minutesRemaininginSession / totalSessionMinutesAvailable;

            OCS.DaysToSettlement = adjustment + fractionaldays;

            return OCS.ResultCode;
        }

        ///-----------------------------------------------------------------------------
        /// BinomialOptionPrice_BL()
        ///
        /// Calculates an option using the binomial model
        ///
        ///	Arguments
        ///		optionType		OCClass2010.PutOption, OCClass2010.CallOption
        ///		assetPrice		Current asset price
        ///		optionStrike	Option strike
        ///		yearsLeft		Years until expiration of option
        ///		rate			rate (1.00 = 100%)
        ///		carry			cost of carry (1.00 = 100%)
        ///		volatility		volatility (1.00 = 100%)
        ///		optionStyle		OCClass2010.styleAmerican, OCClass2010.styleEuropean
        ///		branches		Number of nodes in binomial tree
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// Calculates an option using the binomial model
        /// </summary>
        /// <param name="optionType">OCClass2010.PutOption, OCClass2010.CallOption</param>
        /// <param name="assetPrice">Current asset price</param>
        /// <param name="optionStrike">Option strike</param>
        /// <param name="yearsLeft"></param>
        /// <param name="rate">rate (1.00 = 100%)</param>
        /// <param name="carry"></param>
        /// <param name="volatility">volatility (1.00 = 100%)</param>
        /// <param name="optionStyle">OCClass2010.styleAmerican, OCClass2010.styleEuropean</param>
        /// <param name="branches">Number of nodes in binomial tree</param>
        /// <returns></returns>
        public static double BinomialOptionPrice_BL(
            int         optionType,
            double 	assetPrice,
            double 	optionStrike,
            double 	yearsLeft,
            double 	rate,
            double 	carry,
            double 	volatility,
            int         optionStyle,
            int 	branches)
        {
            double upLimit, dnLimit, risklessP, discount;
            int b, i;
            double optionPrice;

            // The tree depth is clamped to between 5 and 200 steps. This bounds both the running
            // time and the size of ovArray, whatever count the caller passes in.
            int numBranches = branches;
            if (numBranches > 200)
                numBranches = 200;
            else if (numBranches < 5)
                numBranches = 5;

            double[] ovArray = new double[numBranches+1];

            short phi;

            // phi turns the payoff into max(S − K, 0) for calls and max(K − S, 0) for puts. Any
            // option type other than CallOption is priced as a put.
            if (optionType == CallOption)
            {
                phi = 1;
            }
            else
            {
                phi = -1;
            }

            double deltaT = yearsLeft / numBranches;

            // These are Cox-Ross-Rubinstein steps. Because the down factor is exactly 1/up, the
            // nodes recombine and one array is enough. For example, with σ = 0.2 and Δt = 0.01, up
            // = e^0.02 ≈ 1.0202 and down ≈ 0.9802.
            upLimit = Math.Exp(volatility * Math.Sqrt(deltaT));
            dnLimit = 1 / upLimit;

            // This is the risk-neutral probability of an up move under carry b. It lies between 0
            // and 1 only when e^(bΔt) falls between the down and up factors, which large carry
            // over coarse steps can break.
            risklessP = (Math.Exp(carry * deltaT) - dnLimit) / (upLimit - dnLimit);
            discount = Math.Exp(-rate * deltaT);

            //	Set the final option values
            //          Calc option values at last i(branches) level
            for (i = 0; i <= numBranches; i++)
            {
                ovArray[i] = Math.Max(0, phi *
                            (assetPrice * Math.Pow(upLimit, i) *
                            Math.Pow(dnLimit, numBranches-i) - optionStrike));
            }

            // Backward induction overwrites ovArray in place. This is correct only because slot i
            // at step b reads slots i and i+1 from step b+1 before slot i is reused.
            for (b = numBranches - 1; b >= 0; b--)
            {
                for (i = 0; i <= b; i++)
                {
                    //	Determine whether the option should be exercised early
                    if (optionStyle == styleEuropean)
                    {
                        ovArray[i] = (risklessP * ovArray[i + 1] +
                                    (1 - risklessP) * ovArray[i]) * discount;
                    }
                    else if (optionStyle == styleAmerican)
                    {
                        ovArray[i] = Math.Max(phi * (assetPrice * Math.Pow(upLimit, i) *
                                    Math.Pow(dnLimit, b - i) - optionStrike),
                            (risklessP * ovArray[i + 1] + (1 - risklessP) * ovArray[i]) * discount);
                    }
                }
            }

            optionPrice = ovArray[0];

            // Ensure within boundaries before exit
            if (optionType == PutOption && optionPrice > optionStrike)
            {
                optionPrice = optionStrike;
            }

            // International option contracts NEVER can be worth
            // less than intrinsic value (unlike US options)
            double intrinsicValue = GetIntrinsicValue(assetPrice, optionType, optionStrike);
            if (optionPrice < intrinsicValue)
            {
                optionPrice = intrinsicValue;
            }

            return optionPrice;
        }

        public static int TrimAssetPrice(
            double 	change,
            bool 		bUsePercent,
            ref SyvoFenStruct OCS,
            bool 		bRecalc)
        {
            if (bUsePercent)
            {
                // With bUsePercent, change is a fraction of the current value, so 0.1 raises the
                // value by 10%. Without it, change is added as an absolute amount.
                OCS.AssetPrice = OCS.AssetPrice + OCS.AssetPrice * change;
            }
            else
            {
                OCS.AssetPrice += change;
            }

            // Without bRecalc, only the input is changed, and the returned ResultCode is the one
            // from the last calculation.
            if (bRecalc)
                SyvoFen_BL(ref OCS);

            return OCS.ResultCode;
        }

        public static int TrimVolatility(
            double 	change,
            bool 		bUsePercent,
            ref SyvoFenStruct OCS,
            bool 		bRecalc)
        {
            if (bUsePercent)
            {
                OCS.Volatility = OCS.Volatility + OCS.Volatility * change;
            }
            else
            {
                OCS.Volatility += change;
            }

            if (bRecalc)
                SyvoFen_BL(ref OCS);

            return OCS.ResultCode;
        }

        public static int TrimDaysToSettlement(
            double 	change,
            bool 		bUsePercent,
            ref SyvoFenStruct OCS,
            bool 		bRecalc)
        {
            if (bUsePercent)
            {
                OCS.DaysToSettlement = OCS.DaysToSettlement + OCS.DaysToSettlement * change;
            }
            else
            {
                OCS.DaysToSettlement += change;
            }

            if (bRecalc)
                SyvoFen_BL(ref OCS);

            return OCS.ResultCode;
        }

        public static int TrimRate(
            double 	change,
            bool 		bUsePercent,
            ref SyvoFenStruct OCS,
            bool 		bRecalc)
        {
            if (bUsePercent)
            {
                OCS.Rate = OCS.Rate + OCS.Rate * change;
            }
            else
            {
                OCS.Rate += change;
            }

            if (bRecalc)
                SyvoFen_BL(ref OCS);

            return OCS.ResultCode;
        }

        public static int ChangeAssetPrice(
            double 	change,
            ref SyvoFenStruct OCS,
            bool       bRecalc)
        {
            // Here change is the new value itself, not a delta.
            OCS.AssetPrice = change;

            if (bRecalc)
                SyvoFen_BL(ref OCS);

            return OCS.ResultCode;
        }

        public static int ChangeVolatility(
            double 	change,
            ref SyvoFenStruct OCS,
            bool 		bRecalc)
        {
            OCS.Volatility = change;

            if (bRecalc)
                SyvoFen_BL(ref OCS);

            return OCS.ResultCode;
        }

        public static int ChangeDaysToSettlement(
            double 	change,
            ref SyvoFenStruct OCS,
            bool 		bRecalc)
        {
            OCS.DaysToSettlement = change;

            if (bRecalc)
                SyvoFen_BL(ref OCS);

            return OCS.ResultCode;
        }

        public static int ChangeRate(
            double 	change,
            ref SyvoFenStruct OCS,
            bool 		bRecalc)
        {
            OCS.Rate = change;

            if (bRecalc)
                SyvoFen_BL(ref OCS);

            return OCS.ResultCode;
        }	// End ChangeRate()
    }

} // end namespace
