/*
 * Tests of whole hands played through the menu and read back from the players' sign text. They
 * cover dealing through the river to a winner, refusing to deal when seats outnumber sign holders,
 * setting limits and saving, the English switch, and ending a hand. Each test restores what it
 * changes in finally, so later tests see 3 players, a 10 ante and Chinese labels.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace TexasHoldemMod.Tests
{
    public class TableTests
    {
        [Fact]
        public void WholeHandDealsStreetsAndSettlesToTheBestHand()
        {
            // After a 10 ante, each player shows 90 chips and the pot shows 30. Chips total 300
            // again once the pot is paid out.
            Game.Deal();
            foreach (string sign in Game.Signs())
            {
                Assert.Equal(2, Game.Cards(sign, "底牌:").Count);
                Assert.Equal(90, Game.Number(sign, "筹码:"));
                Assert.Equal(30, Game.Number(sign, "底池:"));
            }
            Game.Click("翻牌");
            Assert.All(Game.Signs(), s => Assert.Equal(3, Game.Cards(s, "公共:").Count));
            Game.Click("转牌");
            Assert.All(Game.Signs(), s => Assert.Equal(4, Game.Cards(s, "公共:").Count));
            Game.Click("河牌");
            var signs = Game.Signs();
            Assert.All(signs, s => Assert.Equal(5, Game.Cards(s, "公共:").Count));

            // Each player's best hand is rebuilt from hole plus board cards, and the winner named
            // first in Status must be at least as good as every one of them.
            var hands = signs.Select(s => HandEvaluator.Evaluate(Game.Cards(s, "底牌:").Concat(Game.Cards(s, "公共:")).ToList())).ToArray();
            int winner = Array.IndexOf(new[] { "Alice", "Bob", "Carol" }, TexasTool.Status.Split(' ')[0]);
            Assert.True(winner >= 0, TexasTool.Status);
            Assert.Contains(hands[winner].nameZh, TexasTool.Status);
            Assert.All(hands, h => Assert.True(HandEvaluator.Compare(hands[winner], h) >= 0));
            Assert.All(signs, s => Assert.Contains("牌型: ", s));
            Assert.Equal(300, signs.Sum(s => Game.Number(s, "筹码:")));
        }

        [Fact]
        public void DealWithTooFewSignHoldersSaysHowManyAndWritesNoSign()
        {
            // End clears any running hand, then "+" raises the seat count to 4 while only three
            // players hold signs, so dealing must refuse and write no sign.
            Game.Click("结束");
            foreach (var s in Table.Signs) s.writtenBy = "";
            Game.Click("+");
            try
            {
                Game.Deal();
                Assert.Equal("需要4 人各拿一块指示牌（当前3）", TexasTool.Status);
                Assert.All(Table.Signs, s => Assert.Equal("", s.writtenBy));
            }
            finally { TexasTool.PlayerCountEntry.Value = 3; }
        }

        [Fact]
        public void SettingsStayInRangeAreSavedAndUsedByTheNextDeal()
        {
            try
            {
                // Three clicks on the second "-", the ante, stop at 0. Two "+" then make 20, so
                // chips are 100 − 20 = 80 and the pot is 3 × 20 = 60.
                for (int i = 0; i < 3; i++) Game.Click("-", 1);
                Assert.Contains("底注：0", Game.Menu().Select(c => c.Text));
                Game.Click("+", 1); Game.Click("+", 1);
                Game.Deal();
                Assert.Equal(80, Game.Number(Game.Signs()[0], "筹码:"));
                Assert.Equal(60, Game.Number(Game.Signs()[0], "底池:"));

                // Eight clicks each way hit the player-count limits of 2 and 8, and the final
                // values are saved.
                for (int i = 0; i < 8; i++) Game.Click("-");
                Assert.Contains("人数：2", Game.Menu().Select(c => c.Text));
                for (int i = 0; i < 8; i++) Game.Click("+");
                Assert.Contains("人数：8", Game.Menu().Select(c => c.Text));
                string saved = File.ReadAllText(Game.ConfigPath);
                Assert.Contains("人数 = 8", saved);
                Assert.Contains("底注 = 20", saved);
            }
            finally { TexasTool.PlayerCountEntry.Value = 3; TexasTool.AnteEntry.Value = 10; }
        }

        [Fact]
        public void LanguageButtonSwitchesTheMenuAndSignsToEnglishAndIsSaved()
        {
            try
            {
                // The button list fixes the menu order: language, player and ante steppers, host
                // mode, then the five actions.
                var menu = Game.Click("EN");
                Assert.Equal(("Box", "Texas Hold'em"), menu[0]);
                Assert.Contains(("Label", "Language: English"), menu);
                Assert.Contains(("Label", "Players: 3"), menu);
                Assert.Equal(new[] { "中文", "-", "+", "-", "+", "Host mode: on", "Deal", "Flop", "Turn", "River", "End" },
                    menu.Where(c => c.Kind == "Button").Select(c => c.Text));
                Assert.Contains("English = True", File.ReadAllText(Game.ConfigPath));
                Game.Deal();
                Assert.StartsWith("Dealt", TexasTool.Status);
                Assert.All(Game.Signs(), s => Assert.Matches(@"^Texas Hold'em\s+Hole:", s));
            }
            finally { if (I18n.IsEnglish) Game.Click("中文"); }
            Assert.Contains("English = False", File.ReadAllText(Game.ConfigPath));
        }

        [Fact]
        public void EndResetsTheTable()
        {
            Game.Deal();
            Game.Click("结束");
            Assert.Equal("已结束", TexasTool.Status);
            var before = Game.Signs();
            // After End, a street button changes neither the signs nor the status.
            Game.Click("翻牌");
            Assert.Equal(before, Game.Signs());
            Assert.Equal("已结束", TexasTool.Status);
        }
    }
}
