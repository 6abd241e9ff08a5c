using System;

namespace EvdeTec
{
    /// <summary>
    /// Integer helpers used to find the common leg quantity when scaling a spread price.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// find the greatest common divisor (XCO-65)
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static int GCD(int[] arr)
        {
            // An empty list yields 0, which makes a scaled spread price zero.
            if (arr.Length == 0)
                return 0;

            // Abs keeps a short leg's negative total from giving a negative divisor; e.g. totals 2
            // and -4 give 2.
            int result = Math.Abs(arr[0]);
            for (int i = 1; i < arr.Length; i++)
            {
                result = MathHelper.GCD(result, Math.Abs(arr[i]));
            }

            return result;
        }

        public static int GCD(int Value1, int Value2)
        {
            int tmp;

            try
            {
                // A zero operand returns the other value, so GCD(0, 6) is 6.
                if (Value1 == 0 || Value2 == 0)
                {
                    return Math.Abs(Value1 + Value2);
                }

                int dividend = Math.Abs(Value1), divisor = Math.Abs(Value2);

                // The equal and divisible checks are shortcuts; Euclid's loop below gives the same
                // results for them.
                if (dividend == divisor)
                {
                    return dividend;
                }
                //when dividend is bigger than divisor and can divided by divisor
                if (dividend > divisor && dividend % divisor == 0)
                {
                    return divisor;
                }
                //when divisor is bigger than dividend and can divided by dividend
                if (divisor > dividend && divisor % dividend == 0)
                {
                    return dividend;
                }

                // Euclid's algorithm: 12 and 18 go to (18, 12), (12, 6), (6, 0), giving 6.
                while (divisor != 0)
                {
                    tmp = divisor;
                    divisor = dividend % divisor;
                    dividend = tmp;
                }

                return dividend;
            }
            catch
            {
                throw;
            }
        }
    }
}
