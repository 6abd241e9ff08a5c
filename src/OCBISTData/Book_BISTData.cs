/*
 * Holds fixed reference cases for an option pricing model and returns them one value at a time
 * through static getters. Four aligned tables describe 23 pricing cases: a source label, six
 * inputs, and expected call and put results with six values each. A second pair of aligned tables
 * describes four implied-volatility cases with their own labels. A caller asks for a table's
 * length, loops from 0 to that length minus 1, and reads inputs and expected outputs with the same
 * index. No member of this class writes to a table after it is initialized.
 */
namespace OCBISTData
{
    using System;

    /// <summary>
    /// Every member is static, but the class itself is not marked static, so an instance can be
    /// created even though it has no state of its own.
    /// </summary>
    public class Book_BISTData
    {
        #region Variables
        /// <summary>
        /// Holds one label per row of testGreekCriteria, in the same order. Index i labels the case
        /// whose inputs are in row i of testGreekCriteria and whose answers are in row i of both
        /// result tables. Adding or removing a case means editing all four arrays at the same
        /// position; otherwise labels and expected values shift onto the wrong inputs.
        /// </summary>
        static string[] testReferenceSources = new String[] { 
            "Kolb, page 219",
            "Kolb, page 219",
            "Kolb, page 219",
            "Kolb, page 219",
            "Kolb, page 232, Questions 1 & 2",
            "Kolb, page 232, Question 8",
            "Kolb, page 232-233, Question 9",
            "Kolb, page 232-233, Question 9",
            "Kolb, page 232-233, Question 9",
            "Haug, page 26 (Call & Put Delta confirmed)",
            "Haug, page 38-39 (Call & Put Gamma confirmed)",
            "Haug, page 50-51 (Call & Put Vega confirmed)",
            "Haug, page 65 (Put Theta confirmed)",
            "Haug, page 70 (Call Rho confirmed)",
            "Hull, page 99-100, Problem 13.4 (Put price confirmed)",
            "Hull, page 105, Problem 13.14 (Put price confirmed)",
            "Hull, page 118, Problem 15.6 (Call price confirmed)",
            "Hull, page 120, Problem 15.10 (Put price confirmed)",
            "Hull, page 121, Problem 15.11 (Put price confirmed)",
            "Hull, page 128, Problem 16.7 (Put price confirmed)",
            "Hull, page 131, Problem 16.14 (Call price confirmed)",
            "Hull, page 131-132, Problem 16.15 (Put price confirmed)",
            "Hull, page 136 (Delta Call only confirmed)"
        };

        /// <summary>
        /// Holds six inputs per case, read by the GetTest* getters: 0 asset price, 1 strike, 2
        /// time, 3 rate, 4 carry, 5 volatility. The trailing comment numbers are the row indices
        /// shared by all the aligned tables. Carry is given as its own value, and rows such as 5
        /// and 11 set it apart from the rate.
        /// </summary>
        static double[,] testGreekCriteria = new Double[,]{
            {100, 90,  0.4931,          0.08,   0.08,   0.3},   //0  Kolb, page 219, Fig 9-34
            {100, 100, 0.4931,          0.08,   0.08,   0.3},   //1  Kolb, page 219, Fig 9-36
            {100, 110, 0.4931,          0.08,   0.08,   0.3},   //2  Kolb, page 219, Fig 9-37
            {100, 100, 0.2466,          0.08,   0.08,   0.3},   //3  Kolb, page 219, Delta table hdr T=90
            {60,  70,  0.2466,          0.06,   0.06,   0.4},   //4  Kolb, page 232, Question 1
            {100, 100, 0.4931,          0.08,   0.05,   0.3},   //5  Kolb, page 232, Question 8
            {80,  70,  0.2466,          0.07,   0.07,   0.2},   //6  Kolb, page 232, Question 9
            {80,  75,  0.2466,          0.07,   0.07,   0.2},   //7  Kolb, page 232, Question 9
            {80,  80,  0.3287,          0.07,   0.07,   0.2},   //8  Kolb, page 232, Question 9
            {105, 100, 0.5,             0.10,   0.00,   0.36},  //9  Haug, page 26
            {55,  60,  0.75,            0.10,   0.10,   0.30},  //10 Haug, page 38-39
            {55,  60,  0.75,            0.105,  0.0695, 0.30},  //11 Haug, page 50-51
            {430, 405, 0.0833,          0.07,   0.02,   0.20},  //12 Haug, page 65
            {72,  75,  1.0,             0.09,   0.09,   0.19},  //13 Haug, page 70
            {50,  50,  0.25,            0.10,   0.10,   0.30},  //14 Hull, page 99-100, Problem 13.4
            {69,  70,  0.50,            0.05,   0.05,   0.35},  //15 Hull, page 105, Problem 13.14
            {250, 250, 0.25,            0.10,   0.07,   0.18},  //16 Hull, page 118, Problem 15.6
            {250, 245, 0.25,            0.06,   0.02,   0.1325},  //17 Hull, page 120, Problem 15.10
            {696, 700, 0.25,            0.07,   0.03,   0.30},  //18 Hull, page 121, Problem 15.11
            {19,  20,  0.4167,          0.12,   0.00,   0.20},  //19 Hull, page 128, 16.7
            {25,  26,  0.75,            0.10,   0.00,   0.30},  //20 Hull, page 131, 16.14
            {70,  65,  0.4167,          0.06,   0.00,   0.20},  //21 Hull, page 131-32, 16.15
            {50,  50,  0.5,             0.10,   0.10,   0.25}   //22 Hull, page 136, 16.21
        };

        /// <summary>
        /// Holds the expected call results in the same row order as testGreekCriteria, with columns
        /// 0 price, 1 delta, 2 theta, 3 gamma, 4 vega and 5 rho, matching the Get*CallResult
        /// getters. The figures are rounded to at most four decimals.
        /// </summary>
        static double[,] testGreekCallResults = new Double[,]{
            {16.3323,   0.786,  -0.0307,    0.0138,     0.2046,     0.3071},   //0  Kolb, page 219, Fig 9-34
            {10.3038,   0.6151, -0.0336,    0.0181,     0.2684,     0.2525},   //1  Kolb, page 219, Fig 9-36
            {6.0575,    0.4365, -0.0313,    0.0187,     0.2766,     0.1854},   //2  Kolb, page 219, Fig 9-37
            {6.9079,    0.582,  -0.0436,    0.0262,     0.1939,     0.1265},   //3  Kolb, page 219, Premium table hdr T=90
            {1.8158,    0.2735, -0.0244,    0.0279,     0.0992,     0.0360},       //4  Kolb, page 232, Question 1
            {9.4203,    0.5794, -0.0283,    0.0182,     0.2693,     0.2392},       //5  Kolb, page 232, Question 8
            {11.4049,   0.9416, -0.0174,    0.0147,     0.0464,     0.1576},       //6  Kolb, page 232, Question 9
            {7.1622,    0.8088, -0.0231,    0.0343,     0.1082,     0.1419},       //7  Kolb, page 232, Question 9
            {4.5983,    0.6018, -0.0231,    0.0421,     0.1770,     0.1431},       //8  Kolb, page 232, Question 9
            {12.4328,   0.5946, -0.0230,    0.0135,     0.2678,     0.2500},   //9  Haug, page 26
            {  5.3928,  0.5333, -0.0169,    0.0278,     0.1894,     0.1796},   //10 Haug, page 38-39
            {  4.7333,  0.4852, -0.0139,    0.0272,     0.1850,     0.1646},   //11 Haug, page 50-51
            { 27.3235,  0.8597, -0.1040,    0.0088,     0.2706,     0.2852},   //12 Haug, page 65
            {  7.2228,  0.6383, -0.0166,    0.0274,     0.2698,     0.3873},   //13 Haug, page 70
            {  3.6104,  0.5955, -0.0231,    0.0517,     0.0969,     0.0654},   //14 Hull, page 99-100, Problem 13.4
            {  7.1297,  0.5662, -0.0228,    0.0230,     0.1920,     0.1597},   //15 Hull, page 105, Problem 13.14
            { 11.1474,  0.5902, -0.0727,    0.0171,     0.4810,     0.3410},   //16 Hull, page 118, Problem 15.6
            { 10.0008,  0.6538, -0.0402,    0.0219,     0.4532,     0.3836},   //17 Hull, page 120, Problem 15.10
            { 41.7720,  0.5293, -0.2474,    0.0038,     1.3693,     0.8165},   //18 Hull, page 121, Problem 15.11
            {  0.5533,  0.3516, -0.0027,    0.1464,     0.0440,     0.0255},   //19 Hull, page 128, 16.7
            {  2.0090,  0.4561, -0.0038,    0.0570,     0.0801,     0.0704},   //20 Hull, page 131, 16.14
            {  6.3690,  0.7202, -0.0084,    0.0351,     0.1434,     0.1835},   //21 Hull, page 131-32, 16.15
            {  4.7911,  0.6448, -0.0165,    0.0421,     0.1317,     0.1372}    //22 Hull, page 136, 16.21
            };

        /// <summary>
        /// Holds the expected put results, laid out like the call table. Gamma equals the call
        /// gamma in every row, while delta, theta and rho differ in sign or size. For example, row
        /// 0 has a call delta of 0.786 and a put delta of -0.2140.
        /// </summary>
        static double[,] testGreekPutResults = new Double[,]{
            {  2.8511,  -0.2140, -0.0117,    0.0138,     0.2046, -0.1196},   //0  Kolb, page 219, Fig 9-34
            {  6.4357,  -0.3849, -0.0125,    0.0181,     0.2684, -0.2216},   //1  Kolb, page 219, Fig 9-36
            { 11.8027,  -0.5635, -0.0081,    0.0187,     0.2766, -0.3361},   //2  Kolb, page 219, Fig 9-37
            {  4.9545,  -0.418,  -0.0221,    0.0262,     0.1939, -0.1153},   //3  Kolb, page 219, Premium table hdr T=90
            { 10.7877,  -0.7265, -0.0131,    0.0279,     0.0991, -0.1341},   //4  Kolb, page 232, Question 1
            {  7.0208,  -0.406,  -0.0153,    0.0182,     0.2693, -0.2348},   //5  Kolb, page 232, Question 8
            {  0.2069,  -0.0584, -0.0042,    0.0147,     0.0464, -0.0120},   //6  Kolb, page 232, Question 9
            {  0.8786,  -0.1912, -0.0089,    0.0343,     0.1082, -0.0399},   //7  Kolb, page 232, Question 9
            {  2.7786,  -0.3982, -0.0081,    0.0421,     0.1770, -0.1138},   //8  Kolb, page 232, Question 9
            {  7.6767,  -0.3566, -0.0243,    0.0135,     0.2678, -0.2256},   //9  Haug, page 26
            {  6.0574,  -0.4667, -0.0017,    0.0278,     0.1894, -0.2379},   //10 Haug, page 38-39
            {  6.6346,  -0.4886, -0.0031,    0.0272,     0.1850, -0.2513},   //11 Haug, page 50-51
            {  1.7560,  -0.1361, -0.0855,    0.0088,     0.2706, -0.0502},   //12 Haug, page 65
            {  3.7676,  -0.3617,  0.0003,    0.0274,     0.2698, -0.2981},   //13 Haug, page 70
            {  2.3759,  -0.4045, -0.0097,    0.0517,     0.0969, -0.0565},   //14 Hull, page 99-100, Problem 13.4
            {  6.4014,  -0.4338, -0.0134,    0.0230,     0.1920, -0.1817},   //15 Hull, page 105, Problem 13.14
            {  6.8429,  -0.4023, -0.0263,    0.0171,     0.4810, -0.2686},   //16 Hull, page 118, Problem 15.6
            {  3.8408,  -0.3362, -0.0277,    0.0219,     0.4532, -0.2197},   //17 Hull, page 120, Problem 15.10
            { 40.5539,  -0.4608, -0.1910,    0.0038,     1.3693, -0.9031},   //18 Hull, page 121, Problem 15.11
            {  1.5046,  -0.5996, -0.0024,    0.1464,     0.0440, -0.0537},   //19 Hull, page 128, 16.7
            {  2.9367,  -0.4717, -0.0036,    0.0570,     0.0801, -0.1105},    //20 Hull, page 131, 16.14
            {  1.4925,  -0.2551, -0.0091,    0.0351,     0.1434, -0.0806},    //21 Hull, page 131-32, 16.15
            {  2.3526,  -0.3552, -0.0035,    0.0421,     0.1317, -0.1006}     //22 Hull, page 136, 16.21
            };
        #endregion

        /// <summary>
        /// Returns the row count of testGreekCriteria, currently 23. Valid indices for every
        /// GetTest*, Get*CallResult, Get*PutResult and GetReferenceSource call run from 0 to this
        /// value minus 1. The count comes only from the criteria table, so the other three arrays
        /// must have at least as many rows.
        /// </summary>
        public static int GetTestLength()
        {
            return testGreekCriteria.GetLength(0);
        }

        #region testInputs
        #region Input Parameters
        /// <summary>
        /// Each getter reads one column of the selected row. An index outside 0 to GetTestLength()
        /// minus 1 makes the array access throw IndexOutOfRangeException; there is no check or
        /// default here. For example, GetTestAssetPrice(12) returns 430 and GetTestStrike(12)
        /// returns 405.
        /// </summary>
        public static double GetTestAssetPrice(int index)
        {
            return testGreekCriteria[index, 0];
        }

        public static double GetTestStrike(int index)
        {
            return testGreekCriteria[index, 1];
        }

        public static double GetTestTime(int index)
        {
            return testGreekCriteria[index, 2];
        }

        public static double GetTestRate(int index)
        {
            return testGreekCriteria[index, 3];
        }

        public static double GetTestCarry(int index)
        {
            // Returns carry straight from column 4; nothing here derives it from rate, yield or
            // foreign rate the way Binominal does by calling GetCostOfCarry.
            return testGreekCriteria[index, 4];
        }

        public static double GetTestVolatility(int index)
        {
            return testGreekCriteria[index, 5];
        }
        #endregion

        #region Reference Source
        /// <summary>
        /// Reads testReferenceSources, the labels for the Greek cases; the bisection labels have
        /// their own getter and array.
        /// </summary>
        public static string GetReferenceSource(int index)
        {
            return testReferenceSources[index];
        }
        #endregion
        #endregion

        #region testResults
        #region Greeks Call
        /// <summary>
        /// The call getters read columns 0 to 5 of testGreekCallResults in the order price, delta,
        /// theta, gamma, vega, rho. For row 3 they return 6.9079, 0.582, -0.0436, 0.0262, 0.1939
        /// and 0.1265.
        /// </summary>
        public static double GetPriceCallResult(int index)
        {
            return testGreekCallResults[index, 0];
        }

        public static double GetDeltaCallResult(int index)
        {
            return testGreekCallResults[index, 1];
        }

        public static double GetThetaCallResult(int index)
        {
            return testGreekCallResults[index, 2];
        }

        public static double GetGammaCallResult(int index)
        {
            return testGreekCallResults[index, 3];
        }

        public static double GetVegaCallResult(int index)
        {
            return testGreekCallResults[index, 4];
        }

        public static double GetRhoCallResult(int index)
        {
            return testGreekCallResults[index, 5];
        }
        #endregion

        #region Greeks Put
        /// <summary>
        /// The put getters mirror the call getters column for column. In row 13, for example,
        /// GetThetaPutResult returns a positive 0.0003 while the call theta is -0.0166.
        /// </summary>
        public static double GetPricePutResult(int index)
        {
            return testGreekPutResults[index, 0];
        }

        public static double GetDeltaPutResult(int index)
        {
            return testGreekPutResults[index, 1];
        }

        public static double GetThetaPutResult(int index)
        {
            return testGreekPutResults[index, 2];
        }

        public static double GetGammaPutResult(int index)
        {
            return testGreekPutResults[index, 3];
        }

        public static double GetVegaPutResult(int index)
        {
            return testGreekPutResults[index, 4];
        }

        public static double GetRhoPutResult(int index)
        {
            return testGreekPutResults[index, 5];
        }
        #endregion


        /// <summary>
        /// Holds four labels, one per row of testBisectionCriteria in the same order, read by
        /// GetBisectionReferenceSource.
        /// </summary>
        static string[] testBisectionReference = new String[] { 
                "Hull, page 105, Problem 13.15",
                "Hull, page 120, Problem 15.10",
                "Haug, page 456",
                "Haug, page 457"
            };

        /// <summary>
        /// Holds the implied-volatility cases in eight columns: 0 asset price, 1 strike, 2 time, 3
        /// rate, 4 carry, 5 option price, 6 option type code, 7 expected volatility. Row 1 ties to
        /// the Greek table: its inputs equal row 17 of testGreekCriteria, whose volatility is
        /// 0.1325 and whose expected call price is 10.0008. This row pairs a price of 10 with that
        /// same expected volatility of 0.1325.
        /// </summary>
        static double[,] testBisectionCriteria = new Double[,]{
                {15,    13, 0.25,   0.05,   0.05,   2.5,    3, 0.3964},
                {250,   245, 0.25,   0.06,   0.02,   10,     3, 0.1325},
                {59,    60, 0.25,   0.067,  0.067,  2.82,   3,  0.2399},
                {108,   100, 0.5,    0.105,  0,      5.08,   2,  0.3000}
                };

        #region Bisection Inputs
        /// <summary>
        /// Returns the row count of testBisectionCriteria, currently 4. It bounds the index for
        /// every GetBisection* getter and for GetBisectionReferenceSource, since both arrays have
        /// four entries.
        /// </summary>
        public static int GetBisectionTestLength()
        {
            return testBisectionCriteria.GetLength(0);
        }

        public static double GetBisectionTestAssetPrice(int index)
        {
            return testBisectionCriteria[index, 0];
        }

        public static double GetBisectionTestStrike(int index)
        {
            return testBisectionCriteria[index, 1];
        }

        public static double GetBisectionTestTime(int index)
        {
            return testBisectionCriteria[index, 2];
        }

        public static double GetBisectionTestRate(int index)
        {
            return testBisectionCriteria[index, 3];
        }

        public static double GetBisectionTestCarry(int index)
        {
            return testBisectionCriteria[index, 4];
        }

        public static double GetBisectionTestOptionPrice(int index)
        {
            return testBisectionCriteria[index, 5];
        }

        /// <summary>
        /// The type code is stored in the double table and returned as a double, here 3 or 2, so a
        /// caller comparing it with an integer option type needs a cast. This class does not map
        /// the codes to call or put.
        /// </summary>
        public static double GetBisectionTestOptionType(int index)
        {
            return testBisectionCriteria[index, 6];
        }

        /// <summary>
        /// Column 7 is the expected answer, not an input: it is the volatility paired with the
        /// option price in column 5.
        /// </summary>
        public static double GetBisectionTestVolatility(int index)
        {
            return testBisectionCriteria[index, 7];
        }


        /// <summary>
        /// Reads testBisectionReference, which is separate from testReferenceSources, so a
        /// Greek-case index above 3 throws here.
        /// </summary>
        public static string GetBisectionReferenceSource(int index)
        {
            return testBisectionReference[index];
        }

        #endregion
        #endregion
    }
}
