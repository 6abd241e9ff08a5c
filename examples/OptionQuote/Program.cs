using System;
using EvdeTec;

namespace OptionQuote
{
    /// <summary>
    /// Prices a call and a put with SyvoFen_BL, then hands each price back to solve its implied
    /// volatility.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Quote("Call", OCClass2010.CallOption);
            Quote("Put", OCClass2010.PutOption);
        }

        private static void Quote(string name, int optionType)
        {
            SyvoFenStruct OCS = new SyvoFenStruct();
            OCS.AssetType = OCClass2010.assetStock;
            OCS.AssetPrice = 100;
            OCS.StrikePrice = 105;
            OCS.DaysToSettlement = 30;
            OCS.Rate = 0.05;
            OCS.Volatility = 0.25;
            OCS.OptionType = optionType;
            OCS.ModelType = OCClass2010.BlackScholesModel;
            OCS.OptionTerm = OCClass2010.termIgnore;
            OCS.infoRequested = (int)(OCClass2010.InfoRequested.OptionPrice | OCClass2010.InfoRequested.Greeks);
            OCClass2010.SyvoFen_BL(ref OCS);
            Console.WriteLine("{0}: price {1:F4}, delta {2:F4}, gamma {3:F4}, theta {4:F4}, vega {5:F4}, rho {6:F4}",
                name, OCS.OptionPrice, OCS.Delta, OCS.Gamma, OCS.Theta, OCS.Vega, OCS.Rho);

            // The price just computed goes back in, and the volatility is solved from it.
            OCS.Volatility = 0;
            OCS.infoRequested = (int)OCClass2010.InfoRequested.Volatility;
            OCClass2010.SyvoFen_BL(ref OCS);
            Console.WriteLine("{0}: implied volatility {1:F4} (result code {2})", name, OCS.Volatility, OCS.ResultCode);
        }
    }
}
