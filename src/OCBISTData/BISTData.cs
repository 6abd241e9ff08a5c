/*
 * Holds fixed expected values that tests of the pricing code compare against, served by static
 * getters that read private arrays by index. CND_BISTData serves one table of cumulative values.
 * CBND_BISTData keeps rows of two inputs, a correlation and an expected result. Model_BISTData
 * supplies one strike, rate and carry, lists of asset prices, times and volatilities, and call and
 * put results for each model. No getter checks bounds, so an index past an array's end throws
 * IndexOutOfRangeException.
 */
namespace OCBISTData
{
    /// <summary>
    /// Serves a single 91-entry table, so valid indexes run from 0 to 90.
    /// </summary>
    public static class CND_BISTData
    {
        //Used for CND testing

        public static double GetCNDIndexValue(int index) { return testCNDHartData[index]; }
        /// <summary>
        /// Values never decrease. They start at 0.0000, reach 0.5000 at index 45 and end with 1.000
        /// entries.
        /// </summary>
        private static double[] testCNDHartData = new double[] {
        0.0000, 0.0000, 0.0000, 0.0000, 0.0000, 0.0000, 0.0000, 0.0001, 0.0001, 0.0002,
        0.0002, 0.0003, 0.0005, 0.0007, 0.0010, 0.0013, 0.0019, 0.0026, 0.0035, 0.0047, 0.0062,
        0.0082, 0.0107, 0.0139, 0.0179, 0.0228, 0.0287, 0.0359, 0.0446, 0.0548, 0.0668, 0.0808,
        0.0968, 0.1151, 0.1357, 0.1587, 0.1841, 0.2119, 0.2420, 0.2743, 0.3085, 0.3446, 0.3821,
        0.4207, 0.4602, 0.5000, 0.5398, 0.5793, 0.6179, 0.6554, 0.6915, 0.7257, 0.7580, 0.7881,
        0.8159, 0.8413, 0.8643, 0.8849, 0.9032, 0.9192, 0.9332, 0.9452, 0.9554, 0.9641, 0.9713,
        0.9772, 0.9821, 0.9861, 0.9893, 0.9918, 0.9938, 0.9953, 0.9965, 0.9974, 0.9981, 0.9987,
        0.9990, 0.9993, 0.9995, 0.9997, 0.9998, 0.9998, 0.9999, 0.9999, 1.0000, 1.000, 1.000, 1.000,
        1.000, 1.000, 1.000};
    }

    /// <summary>
    /// Each of the 28 rows holds the first input, the second input, rho and then the expected
    /// result, as the class comment states. The last two rows set the second input and rho to
    /// -0.9999999 and expect 0.
    /// </summary>
    public static class CBND_BISTData
    {
        //CBND formula.  inputs first two asset prices, then rho, then the true value of CBND
        private static double[,] testCBNDGenzData = new double[28, 4] {
    { 0, 0, 0, .25 }, { 0, 0, -.5, 0.1666666667 }, { 0, 0, .5, 0.3333333333 }, { 0, -.5, 0, 0.1542687694 },
    { 0, -.5, -.5, 0.0816597607 }, { 0, -.5, .5, 0.2268777781 }, { 0, .5, 0, 0.3457312306 }, { 0, .5, -.5, 0.2731222219 },
    { 0, .5, .5, 0.4183402393 }, { -.5, 0, 0, 0.1542687694 }, { -.5, 0, -.5, 0.0816597607 }, { -.5, 0, .5, 0.2268777781 },
    { -.5, -.5, 0, 0.0951954128 }, { -.5, -.5, -.5, 0.0362981865 }, { -.5, -.5, .5, 0.1633195213 }, { -.5, .5, 0, 0.2133421259 },
    { -.5, .5, -.5, 0.1452180174 }, { -.5, .5, .5, 0.2722393522 }, { .5, 0, 0, 0.3457312306 }, { .5, 0, -.5, 0.2731222219 },
    { .5, 0, .5, 0.4183402393 }, { .5, -.5, 0, 0.2133421259 }, { .5, -.5, -.5, 0.1452180174 }, { .5, -.5, .5, 0.2722393522 },
    { .5, .5, 0, 0.4781203354 }, { .5, .5, -.5, 0.4192231090 }, { 0, -.9999999, -.9999999, 0 }, { .00001, -.9999999, -.9999999, 0 }};
    }

    public static class Model_BISTData
    {
        /// <summary>
        /// Every model case shares this one strike, rate and carry, so only the asset price, time
        /// left and volatility vary between cases.
        /// </summary>
        private const double testStrike = 100;
        private const double testRate = .100;
        private const double testCarry = .000;
        public static double GetTestStrike() { return testStrike; }
        public static double GetTestRate() { return testRate; }
        public static double GetTestCarry() { return testCarry; }
        /// <summary>
        /// Each getter reads straight from its array. A loop should use the matching length getter
        /// as its bound, which gives 3 prices, 2 times and 3 volatilities.
        /// </summary>
        public static double GetTestAssetPrice(int index) { return testAssetPrice[index]; }
        public static double GetTestTimeLeft(int index) { return testTimeLeft[index]; }
        public static double GetTestVolatility(int index) { return testVolatility[index]; }
        public static int GetTestAssetPriceLength() { return testAssetPrice.Length; }
        public static int GetTestTimeLeftLength() { return testTimeLeft.Length; }
        public static int GetTestVolatilityLength() { return testVolatility.Length; }

        //Test Values for BS, Bjerk1993, Bjerk2002, and Binomial

        private static double[] testAssetPrice = new double[] { 90.00, 100.00, 110.00 };
        /// <summary>
        /// Volatilities and times are in decimal form, so 0.10 here and 0.15 below are taken as-is,
        /// not as percentages.
        /// </summary>
        private static double[] testTimeLeft = new double[] { .10, .50 };
        private static double[] testVolatility = new double[] { .15, .25, .35 };

        /// <summary>
        /// Each result array below holds 18 values, as many as 3 prices × 2 times × 3 volatilities.
        /// Within each model, the call and put values at indexes 1, 4, 7, 10, 13 and 16 are equal,
        /// such as 1.8757 at index 1 in this pair.
        /// </summary>
        private static double[] testBjerk2002CallData = new double[] 
        {0.0205, 1.8757, 10.0000, 0.3151, 3.1256, 10.3725, 0.9479, 4.3746, 11.1578,
        0.8099, 4.0628, 10.7898, 2.7180, 6.7661, 12.9814, 4.9665, 9.4608, 15.5137};
        private static double[] testBjerk2002PutData = new double[] 
        {10.000, 1.8757, 0.0408, 10.2280, 3.1256, 0.4552, 10.8663, 4.3746, 1.2383,
        10.5400, 4.0628, 1.0689, 12.4097, 6.7661, 3.2932, 14.6445, 9.4608, 5.8374};

        /// <summary>
        /// These values sit close to the Bjerk2002 ones at the same index, for example 1.8751
        /// against 1.8757 at index 1.
        /// </summary>
        private static double[] testBjerk1993CallData = new double[] 
        {0.0205, 1.8751, 10.0000, 0.3151, 3.1247, 10.3714, 0.9477, 4.3735, 11.1562,
        0.8089, 4.0567, 10.7828, 2.7144, 6.7571, 12.9693, 4.9604, 9.4499, 15.4998};
        private static double[] testBjerk1993PutData = new double[] 
        {10.000, 1.8751, 0.0408, 10.2273, 3.1247, 0.4551, 10.8649, 4.3735, 1.2380,
        10.5345, 4.0567, 1.0675, 12.3989, 6.7571, 3.2886, 14.6319, 9.4499, 5.8301};

        /// <summary>
        /// Index 0 holds 0.0205 in both Bjerk call tables and here too.
        /// </summary>
        private static double[] testBlackScholesCallData = new double[] { 
        0.0205,1.8733,    9.9413,0.3150,    3.1217,   10.3556, 0.9474,    4.3693,   11.1381,
        0.8069,    4.0232,   10.5769,    2.7026,    6.6997,   12.7857, 4.9329,    9.3679,   15.3086 };
        private static double[] testBlackScholesPutData = new double[] { 
            9.921,1.8733,    0.0408,   10.2155,    3.1217,    0.4551,   10.8479,    4.3693,    1.2376,
            10.3192,    4.0232,    1.0646,   12.2149,    6.6997,    3.2734,   14.4452,    9.3679,    5.7963 };

        /// <summary>
        /// Like the other models, index 4 is the same in the call and put arrays, 3.0541.
        /// </summary>
        private static double[] testBinomialCallData = new double[] { 0.0175,1.8328,   10.0060,0.2843,    3.0541,   10.3738, 0.9959,    4.2747,   11.2222,
        0.8532,    3.9847,   10.8611,    2.6471,    6.6356,   13.0017, 5.1359,    9.2784,   15.7433 };

        private static double[] testBinomialPutData = new double[] 
        {10.000,1.8328,    0.0306,   10.2395,    3.0541,    0.4289,   10.9372,    4.2747, 1.2804, 
        10.6062,    3.9847,    1.1161,   12.3595,    6.6356,    3.3061,   14.8193,    9.2784,    6.0573 };


        /// <summary>
        /// All eight result arrays are the same length, 18, so one index from 0 to 17 can run over
        /// every call and put getter below.
        /// </summary>
        public static double GetBlackScholesCallResult(int index) { return testBlackScholesCallData[index]; }
        public static double GetBlackScholesPutResult(int index) { return testBlackScholesPutData[index]; }
        
        public static double GetBjerk1993CallResult(int index) { return testBjerk1993CallData[index]; }
        public static double GetBjerk1993PutResult(int index) { return testBjerk1993PutData[index]; }

        public static double GetBjerk2002CallResult(int index) { return testBjerk2002CallData[index]; }
        public static double GetBjerk2002PutResult(int index) { return testBjerk2002PutData[index]; }

        public static double GetBinomialCallResult(int index) { return testBinomialCallData[index]; }
        public static double GetBinomialPutResult(int index) { return testBinomialPutData[index]; }
    }
}
