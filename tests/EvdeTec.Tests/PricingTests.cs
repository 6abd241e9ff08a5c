using EvdeTec;
using OCBISTData;
using Xunit;

namespace EvdeTec.Tests
{
    public class PricingTests
    {
        [Fact]
        public void BlackScholesPricesPassTheReferenceTable()
        {
            int index = 0;
            for (int t = 0; t < Model_BISTData.GetTestTimeLeftLength(); t++)
            {
                for (int v = 0; v < Model_BISTData.GetTestVolatilityLength(); v++)
                {
                    for (int a = 0; a < Model_BISTData.GetTestAssetPriceLength(); a++, index++)
                    {
                        foreach (int optionType in new[] { OCClass2010.CallOption, OCClass2010.PutOption })
                        {
                            double price = OCClass2010.GetApproxOptionPrice_BL(optionType, Model_BISTData.GetTestAssetPrice(a),
                                Model_BISTData.GetTestStrike(), Model_BISTData.GetTestTimeLeft(t), Model_BISTData.GetTestRate(),
                                Model_BISTData.GetTestCarry(), Model_BISTData.GetTestVolatility(v), OCClass2010.BlackScholesModel, 0, OCClass2010.styleAmerican);
                            Assert.True(OCClass2010.OptionPriceVerified_BL(optionType, OCClass2010.BlackScholesModel, price, index),
                                $"case {index}, type {optionType}: {price}");
                        }
                    }
                }
            }
        }
    }
}
