/*
 * Calls getRandomNumber(0, 4) 400 times and checks that it returns only 0 through 3 and hits every
 * one of them, so the upper bound is exclusive.
 */
using System.Collections.Generic;
using WiSelection;
using Xunit;

namespace WiSelection.Tests
{
    public class FunUtilityTests
    {
        [Fact]
        public void GetRandomNumber_PicksEveryIndexOfTheRangeAndNothingOutside()
        {
            var seen = new HashSet<int>();
            for (int i = 0; i < 400; i++)
            {
                int n = FunUtility.getRandomNumber(0, 4);
                Assert.InRange(n, 0, 3);
                seen.Add(n);
            }
            Assert.Equal(4, seen.Count);
        }
    }
}
