/*
 * Unit tests for HandEvaluator built from space-separated card strings such as "K♠". Hand
 * evaluates a card list, and Compare gives a positive, zero or negative result for two evaluated
 * hands. The tests cover category order, the ace-low straight, royal flush naming, kicker
 * tie-breaks and choosing the best five of seven cards.
 */
using System.Linq;
using Xunit;

namespace TexasHoldemMod.Tests
{
    public class HandEvaluatorTests
    {
        static HandEvaluator.Result Hand(string cards) { return HandEvaluator.Evaluate(cards.Split(' ').ToList()); }
        static int Compare(string a, string b) { return HandEvaluator.Compare(Hand(a), Hand(b)); }

        [Fact]
        public void CategoriesRankInOrder()
        {
            string[] hands =
            {
                "2♠ 5♥ 9♦ J♣ K♠", "2♠ 2♥ 9♦ J♣ K♠", "2♠ 2♥ 9♦ 9♣ K♠", "2♠ 2♥ 2♦ 9♣ K♠", "5♠ 6♥ 7♦ 8♣ 9♠",
                "2♠ 5♠ 9♠ J♠ K♠", "2♠ 2♥ 2♦ 9♣ 9♠", "2♠ 2♥ 2♦ 2♣ K♠", "5♠ 6♠ 7♠ 8♠ 9♠",
            };
            // The array is ordered so that index i equals the Category value, from high card up to
            // straight flush, and each hand must beat the one before it.
            for (int i = 0; i < hands.Length; i++)
            {
                Assert.Equal((HandEvaluator.Category)i, Hand(hands[i]).category);
                if (i > 0) Assert.True(Compare(hands[i], hands[i - 1]) > 0, hands[i]);
            }
        }

        [Fact]
        public void WheelIsTheLowestStraightAndOnlyAceHighStraightFlushIsRoyal()
        {
            Assert.Equal(HandEvaluator.Category.Straight, Hand("A♠ 2♥ 3♦ 4♣ 5♠").category);
            Assert.True(Compare("2♠ 3♥ 4♦ 5♣ 6♠", "A♠ 2♥ 3♦ 4♣ 5♠") > 0);
            Assert.Equal("Royal Flush", Hand("10♥ J♥ Q♥ K♥ A♥").nameEn);
            Assert.Equal("Straight Flush", Hand("A♥ 2♥ 3♥ 4♥ 5♥").nameEn);
        }

        [Fact]
        public void EqualCategoriesAreDecidedByKickers()
        {
            // Ties in category are broken by the higher pair before the fifth card, so fours over
            // threes win despite the ace, and a full house compares its trips before its pair.
            Assert.True(Compare("K♠ K♥ 4♦ 4♣ 9♠", "K♦ K♣ 3♦ 3♣ A♠") > 0);
            Assert.True(Compare("K♠ K♥ 4♦ 4♣ 9♠", "K♦ K♣ 4♥ 4♠ 8♠") > 0);
            Assert.True(Compare("4♠ 4♥ 4♦ 2♣ 2♠", "3♠ 3♥ 3♦ K♣ K♠") > 0);
            Assert.True(Compare("9♠ 9♥ A♦ 7♣ 4♠", "9♦ 9♣ A♣ 7♦ 3♥") > 0);
            Assert.True(Compare("10♠ 10♥ 2♦ 3♣ 4♠", "9♦ 9♣ A♣ K♦ Q♥") > 0);
            Assert.Equal(0, Compare("9♠ 9♥ A♦ 7♣ 4♠", "9♦ 9♣ A♣ 7♦ 4♥"));
        }

        [Fact]
        public void BestFiveOfSevenAreFound()
        {
            var flush = Hand("A♥ 2♥ 5♥ 9♥ K♥ 3♣ 4♦");
            Assert.Equal(HandEvaluator.Category.Flush, flush.category);
            // Ace counts as 14, and only the five best ranks of the suit are kept, high to low.
            // With two sets of trips, the queens (12) form the three and the sevens the pair.
            Assert.Equal(new[] { 14, 13, 9, 5, 2 }, flush.kickers);
            var fullHouse = Hand("Q♠ Q♥ Q♦ 7♣ 7♠ 7♦ 2♥");
            Assert.Equal(HandEvaluator.Category.FullHouse, fullHouse.category);
            Assert.Equal(new[] { 12, 7 }, fullHouse.kickers);
            Assert.Equal("葫芦", fullHouse.nameZh);
        }
    }
}
