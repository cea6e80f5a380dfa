/*
 * Tests of start-up and chat play on the shared Game table. The first checks the start-up log and
 * config, and that F5 toggles the menu while F6 does not. The second plays a hand through chat
 * commands. The third checks which sign-writing method runs, depending on host mode and
 * NetworkServer.active.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Mirror;
using UnityEngine;
using Xunit;

namespace TexasHoldemMod.Tests
{
    public class PluginTests
    {
        [Fact]
        public void LoadLogsProbeAndMenuKeyOpensAndClosesMenu()
        {
            Assert.Contains("[德州扑克] 探针：找到 TextChatSource.AddMessage、PeckEffectTextInput.ServerSetText、PeckEffectTextInput.CmdSendNewText", Game.Log);
            Assert.DoesNotContain("探针：缺少", Game.Log);
            Assert.EndsWith("德州扑克mod 加载完成：F5=菜单", Game.Log.TrimEnd());
            Assert.Contains("打开菜单 = F5", File.ReadAllText(Game.ConfigPath));

            // The menu may be open or closed from earlier tests, so each check is relative to the
            // state found here.
            bool open = Frame.Run().Count > 0;
            Assert.Equal(!open, Frame.Run(KeyCode.F5).Count > 0);
            Assert.Equal(open, Frame.Run(KeyCode.F5).Count > 0);
            Assert.Equal(open, Frame.Run(KeyCode.F6).Count > 0);
        }

        [Fact]
        public void ChatCallsOnceWithinWindowAndLastPlayerInTakesThePot()
        {
            var alice = Table.Player("Alice"); var bob = Table.Player("Bob"); var carol = Table.Player("Carol");
            void Say(PlayerCharacter who, string text) { Table.Chat.AddMessage(new TextChatMessage { message = text, sendingPlayer = who }); }
            Game.Deal();
            // Bob's first call costs the 10 ante: his chips go from 90 to 80 and the pot from 30
            // to 40.
            Say(bob, "要");
            Assert.Equal(80, Game.Number(Game.Signs()[1], "筹码:"));
            Assert.Equal(40, Game.Number(Game.Signs()[0], "底池:"));
            // A repeat inside the window is ignored. After a 350 ms wait, a padded upper-case
            // "CALL" counts (chips 70, pot 50), and all three messages still reach the chat.
            Say(bob, "要");
            Assert.Equal(80, Game.Number(Game.Signs()[1], "筹码:"));
            Thread.Sleep(350);
            Say(bob, " CALL ");
            Assert.Equal(70, Game.Number(Game.Signs()[1], "筹码:"));
            Assert.Equal(50, Game.Number(Game.Signs()[1], "底池:"));
            Assert.Equal(3, Table.Chat.messages.Count(m => m.sendingPlayer == bob));

            // Messages from a player not at the table, from no sender, or with unrecognised text
            // must leave every sign unchanged.
            var before = Game.Signs();
            var stranger = new GameObject("Dave").AddComponent<PlayerCharacter>();
            Say(stranger, "要");
            Say(null, "要");
            Say(alice, "hello");
            Assert.Equal(before, Game.Signs());

            Say(alice, "不要");
            Assert.Contains("已弃牌", Game.Signs()[0]);
            // With Alice and Bob folded, Carol's 90 chips plus the 50 pot make 140, the hand
            // stops, and a later call changes nothing.
            Say(bob, "fold");
            Assert.StartsWith("Carol ", TexasTool.Status);
            Assert.Equal(140, Game.Number(Game.Signs()[2], "筹码:"));
            Assert.False(TexasTool.IsRunning);
            Say(carol, "要");
            Assert.Equal(140, Game.Number(Game.Signs()[2], "筹码:"));
        }

        [Fact]
        public void SignsAreWrittenByServerElseByClientCommand()
        {
            string WrittenBy()
            {
                foreach (var s in Table.Signs) s.writtenBy = "";
                Game.Deal();
                return string.Join(",", Table.Signs.Select(s => s.writtenBy).Distinct());
            }
            // Clicking the button labelled on saves host mode as False. The server still writes
            // while NetworkServer.active is true, and with the server inactive the client command
            // writes whichever host mode is set.
            Game.Click(I18n.T("房主模式：开", "Host mode: on"));
            Assert.Contains("房主模式 = False", File.ReadAllText(Game.ConfigPath));
            try
            {
                NetworkServer.active = true;
                Assert.Equal("ServerSetText", WrittenBy());
                NetworkServer.active = false;
                Assert.Equal("CmdSendNewText", WrittenBy());
                Game.Click(I18n.T("房主模式：关", "Host mode: off"));
                Assert.Equal("CmdSendNewText", WrittenBy());
            }
            finally { NetworkServer.active = true; TexasTool.HostModeEntry.Value = true; }
        }
    }
}
