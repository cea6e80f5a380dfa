/*
 * Runs one hand of Texas Hold'em driven from the menu. StartGame seats the sign holders, shuffles
 * a 52-card deck, deals two hole cards each and takes the ante. Flop, Turn and River then draw
 * board cards from fixed deck offsets, each allowed only in its own phase, and River ends in
 * Showdown. OnChat turns chat replies into calls or folds. After each change, RefreshSigns
 * rebuilds every seat's text and WriteSign pushes it to that player's sign over the network. All
 * state is static and shared; the phase field enforces the call order, and EndGame resets it to
 * Idle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using Mirror;
using UnityEngine;

namespace TexasHoldemMod
{
    /// <summary>
    /// 德州扑克牌桌逻辑：
    /// · 同步 = PeckEffectTextInput.ServerSetText（房主/服务端）或 CmdSendNewText（客户端），写到指示牌上全员可见。
    /// · 牌手 = 拿着指示牌的玩家（Prop.exclusiveHolder）。
    /// · 聊天「要/不要」：patch TextChatSource.AddMessage 拿 message.message / message.sendingPlayer。
    /// </summary>
    internal static class TexasTool
    {
        static ManualLogSource Log;
        static Func<PlayerCharacter> _local;
        static ConfigFile _cfg;                         // ★ 容器的上层 ConfigFile，用于持久化
        internal static ConfigEntry<int> PlayerCountEntry;
        internal static ConfigEntry<int> AnteEntry;
        internal static ConfigEntry<bool> HostModeEntry;

        // ---------- 牌桌状态 ----------
        enum Phase { Idle, Deal, Flop, Turn, River, Showdown, Over }
        /// <summary>
        /// Seat is a struct, so every update reads a copy out of _seats, changes it and writes it
        /// back by index; changing only the local copy leaves the list as it was.
        /// </summary>
        struct Seat
        {
            public Prop sign;                   // 该玩家的指示牌 Prop（exclusiveHolder==该玩家）
            public PlayerCharacter player;
            public string card1;
            public string card2;
            public int chips;
            public bool folded;
            public int contributed;            // 本轮投入（用于跟注记账）
            public HandEvaluator.Result best;
        }
        static readonly List<Seat> _seats = new List<Seat>();
        static readonly List<string> _board = new List<string>();
        static readonly List<string> _deck = new List<string>();
        /// <summary>
        /// 13 ranks times 4 suits gives 52 card strings such as "10♥"; HandEvaluator reads the last
        /// character as the suit and the rest as the rank.
        /// </summary>
        static readonly string[] Ranks = { "2","3","4","5","6","7","8","9","10","J","Q","K","A" };
        static readonly string[] Suits = { "♠","♥","♦","♣" };
        static Phase _phase = Phase.Idle;
        static int _pot;
        static int _dealer; // 庄家座号
        static bool _logicHost;

        internal static string Status = "";
        /// <summary>
        /// A game counts as running only between a successful deal and Over; outside that window
        /// OnChat and the street buttons return at once.
        /// </summary>
        internal static bool IsRunning { get { return _seats.Count > 0 && _phase != Phase.Idle && _phase != Phase.Over; } }

        // ================================================================
        // Install：聊天补丁 + 设置
        // ================================================================
        internal static void Install(ManualLogSource log, ConfigFile cfg, Func<PlayerCharacter> local)
        {
            Log = log; _cfg = cfg; _local = local;
            PlayerCountEntry = cfg.Bind("德州扑克", "人数", 3, "2-8人");
            AnteEntry = cfg.Bind("德州扑克", "底注", 10, "每人每轮底注");
            HostModeEntry = cfg.Bind("德州扑克", "房主模式", true, "开=写牌走服务器所有人可见；关=客户端改字");

            try { new Harmony("britetor.bigwalk.texas.chat").PatchAll(typeof(TexasChatPatch)); Log.LogInfo("[德州扑克] 聊天补丁安装成功"); }
            catch (Exception ex) { Log.LogWarning("[德州扑克] 聊天补丁安装失败：" + ex.GetBaseException().Message); }

            Status = I18n.T("就绪：每人拿一块指示牌，房主点发牌", "Ready: each player holds a sign, host deals");
            Log.LogInfo("[德州扑克] " + Status);
        }

        // ================================================================
        // 开局：发牌（底牌写指示牌）
        // ================================================================
        internal static void StartGame()
        {
            // Decides how WriteSign sends text. ServerSetText is server-only, so only the server
            // selects it; a client asks the server with CmdSendNewText, whatever host mode says.
            _logicHost = NetworkServer.active && HostModeEntry.Value;
            Status = I18n.T("发牌中…", "Dealing...");
            _seats.Clear(); _board.Clear();

            var signs = FindSignHolders();
            // The configured count is clamped to 2..8; if more players hold signs, only the first
            // needP are seated, in the order the scene search returned them.
            int needP = Mathf.Clamp(PlayerCountEntry.Value, 2, 8);
            if (signs.Count < needP)
            {
                Status = I18n.T("需要", "Need ") + needP + I18n.T(" 人各拿一块指示牌（当前", " sign holders (now ") + signs.Count + "）";
                Log.LogInfo("[德州扑克] " + Status);
                return;
            }
            for (int s = 0; s < needP; s++)
            {
                var sg = signs[s];
                // Every deal resets each seat to 100 chips, so no chips carry over from an earlier
                // hand.
                sg.card1 = ""; sg.card2 = ""; sg.chips = 100; sg.folded = false; sg.contributed = 0; sg.best = new HandEvaluator.Result();
                _seats.Add(sg);
            }

            _deck.Clear();
            for (int r = 0; r < Ranks.Length; r++) for (int su = 0; su < Suits.Length; su++) _deck.Add(Ranks[r] + Suits[su]);
            Shuffle(_deck);

            // Hole cards take deck positions 0 to 2n−1 in seat order, and the board reads fixed
            // offsets after that. With 3 seats: hole cards 0–5, flop 6–8, turn 9, river 10.
            int p = 0;
            for (int s = 0; s < _seats.Count; s++)
            {
                var sg = _seats[s];
                sg.card1 = _deck[p++];
                sg.card2 = _deck[p++];
                sg.chips -= AnteEntry.Value; sg.contributed = AnteEntry.Value; // 底注
                _seats[s] = sg;
            }
            // For example, ante 10 with 3 seats makes a pot of 30 and leaves each seat on 90
            // chips. _phase names the next street to deal, so Flop here enables only the Flop
            // step.
            _pot = AnteEntry.Value * _seats.Count;
            _dealer = 0; _phase = Phase.Flop;
            Status = I18n.T("发牌完成：2张底牌已发，聊天输入「要」跟注/「不要」弃牌，然后翻牌", "Dealt: 2 hole cards. Chat 要=call / 不要=fold, then Flop");

            RefreshSigns();
            Log.LogInfo("[德州扑克] 发牌完成 " + _seats.Count + " 人，底池=" + _pot);
        }

        // 翻牌=3公共牌
        internal static void Flop()
        {
            if (!IsRunning || _phase != Phase.Flop) return;
            // Starts past the 2n hole cards, so the flop takes the next three deck positions.
            int p = _seats.Count * 2;
            for (int i = 0; i < 3; i++) _board.Add(_deck[p++]);
            _phase = Phase.Turn;
            Status = I18n.T("翻牌：", "Flop: ") + Join(_board) + I18n.T("｜要=跟注 不要=弃牌", " | call/fold");
            RefreshSigns();
        }
        internal static void Turn()
        {
            if (!IsRunning || _phase != Phase.Turn) return;
            int p = _seats.Count * 2 + 3;
            _board.Add(_deck[p]);
            _phase = Phase.River;
            Status = I18n.T("转牌：", "Turn: ") + Join(_board);
            RefreshSigns();
        }
        internal static void River()
        {
            if (!IsRunning || _phase != Phase.River) return;
            // River moves straight into Showdown, so the menu has no separate showdown step.
            int p = _seats.Count * 2 + 4;
            _board.Add(_deck[p]);
            _phase = Phase.Showdown;
            Showdown();
        }
        static void Showdown()
        {
            // Scores each unfolded seat on board plus hole cards and keeps a seat only if it
            // compares strictly greater. On an exact tie the earlier seat keeps the whole pot.
            int bestIdx = -1; HandEvaluator.Result best = default(HandEvaluator.Result);
            for (int s = 0; s < _seats.Count; s++)
            {
                var sg = _seats[s]; if (sg.folded) continue;
                var all = new List<string>(_board); all.Add(sg.card1); all.Add(sg.card2);
                sg.best = HandEvaluator.Evaluate(all); _seats[s] = sg;
                if (bestIdx < 0 || HandEvaluator.Compare(sg.best, best) > 0) { bestIdx = s; best = sg.best; }
            }
            if (bestIdx >= 0)
            {
                // The winner's chips grow by the pot, but _pot keeps its value, so the signs still
                // show the final pot.
                var w = _seats[bestIdx]; w.chips += _pot; _seats[bestIdx] = w;
                Status = SeatName(bestIdx) + I18n.T(" 获胜：", " wins: ") + best.nameZh + " (" + best.nameEn + ")";
            }
            else Status = I18n.T("无人摊牌（都弃牌了）", "Showdown skipped (all folded)");
            _phase = Phase.Over;
            // Passing true makes each unfolded sign show its hand name; the kickers check holds
            // because only seats scored in Showdown have a kickers array.
            RefreshSigns(true);
            Log.LogInfo("[德州扑克] " + Status);
            // 一局结束不强清，保留结果直到再发一局（属于玩家自己点）
        }

        // ================================================================
        // 聊天「要/不要」
        // ================================================================
        internal static void OnChat(PlayerCharacter sender, string text)
        {
            if (!IsRunning) return;
            if (string.IsNullOrEmpty(text)) return;
            // Matching uses the trimmed, lower-cased text, so " CALL " counts; a sender without a
            // seat is ignored.
            string t = text.Trim().ToLowerInvariant();
            int idx = FindSeat(sender);
            if (idx < 0) return;
            if (t == "要" || t == "call" || t == "yes")
            {
                var sg = _seats[idx];
                // A folded seat cannot call; otherwise a call is accepted any number of times
                // while the game is running.
                if (sg.folded) return;
                // 最大底注计入跟注池（示意）
                int add = Mathf.Max(AnteEntry.Value, 10);
                // The call amount is the ante with a floor of 10: an ante of 0 or 5 calls 10, and
                // an ante of 30 calls 30.
                sg.chips -= add; sg.contributed += add;
                _pot += add;
                _seats[idx] = sg;
                Status = SeatName(idx) + I18n.T(" 跟注 ", " calls ") + add + I18n.T("，底池=", ", pot=") + _pot;
            }
            else if (t == "不要" || t == "fold" || t == "no")
            {
                var sg = _seats[idx]; sg.folded = true; _seats[idx] = sg;
                Status = SeatName(idx) + I18n.T(" 弃牌", " folds");
                // 只剩1人→直接收底池（算该人赢）
                int aliveCount = 0, onlyAlive = -1;
                // If this fold leaves one live seat, that seat takes the pot at once and the phase
                // moves to Over, which also blocks later streets and chat.
                for (int i = 0; i < _seats.Count; i++) if (!_seats[i].folded) { aliveCount++; onlyAlive = i; }
                if (aliveCount <= 1 && onlyAlive >= 0)
                {
                    var w = _seats[onlyAlive]; w.chips += _pot; _seats[onlyAlive] = w;
                    Status = SeatName(onlyAlive) + I18n.T(" 获胜（其他人弃牌），底池=", " wins (all folded), pot=") + _pot;
                    _phase = Phase.Over;
                }
            }
            else return;
            // Only a recognised call or fold reaches this refresh and log; any other text has
            // already returned.
            RefreshSigns();
            Log.LogInfo("[德州扑克] " + Status);
        }

        // ================================================================
        // 按玩家找座位号（找不到返回 -1）
        // ================================================================
        static int FindSeat(PlayerCharacter pc)
        {
            if (pc == null) return -1;
            for (int i = 0; i < _seats.Count; i++) if (_seats[i].player == pc) return i;
            return -1;
        }

        // ================================================================
        // 把文字写到指示牌（所有客户端可见）
        // ================================================================
        static void RefreshSigns(bool showdown = false)
        {
            // Each sign shows only its own seat's hole cards, plus the shared board, that seat's
            // chips and amount put in, and the pot.
            for (int i = 0; i < _seats.Count; i++)
            {
                var sg = _seats[i];
                var sb = new StringBuilder();
                sb.AppendLine(I18n.T("德州扑克", "Texas Hold'em"));
                sb.AppendLine(I18n.T("底牌:", "Hole:") + " " + sg.card1 + " " + sg.card2);
                if (_board.Count > 0) sb.AppendLine(I18n.T("公共:", "Board:") + " " + Join(_board));
                sb.AppendLine(I18n.T("筹码:", "Chips:") + " " + sg.chips + "  " + I18n.T("本轮:", "Bet:") + sg.contributed);
                sb.AppendLine(I18n.T("底池:", "Pot:") + " " + _pot);
                if (sg.folded) sb.AppendLine(I18n.T("已弃牌", "FOLDED"));
                else if (showdown && sg.best.kickers != null) sb.AppendLine(I18n.T("牌型:", "Hand:") + " " + sg.best.nameZh + "/" + sg.best.nameEn);
                else sb.AppendLine(I18n.T("要=跟注 不要=弃牌", "要=call 不要=fold"));
                WriteSign(sg.sign, sb.ToString());
            }
        }

        // ================================================================
        // 工具
        // ================================================================
        static string SeatName(int i)
        {
            // Prefers username, then Networkusername, and falls back to a 1-based label, so index
            // 1 becomes Player2.
            if (i < 0 || i >= _seats.Count) return "?";
            try
            {
                var pc = _seats[i].player;
                if (pc != null && pc.playerNetworking != null)
                {
                    string u = pc.playerNetworking.username;
                    if (string.IsNullOrEmpty(u)) u = pc.playerNetworking.Networkusername;
                    if (!string.IsNullOrEmpty(u)) return u;
                }
            }
            catch { }
            return I18n.T("玩家", "Player") + (i + 1);
        }

        // ★ 核心：收集「带指示牌的玩家」——Prop 名字含 SignProp（排除 SignPropPermo），
        //   场上 exclusiveHolder != null 的才算现实里拿着的牌，返回的是「该玩家自己的那块」。
        static List<Seat> FindSignHolders()
        {
            var list = new List<Seat>();
            try
            {
                // Scans every loaded Prop on each deal. A sign counts if its object name, ignoring
                // case, contains signprop but not permo, and it has an exclusive holder at that
                // moment.
                var props = UnityEngine.Object.FindObjectsOfType<Prop>();
                if (props == null) return list;
                for (int i = 0; i < props.Length; i++)
                {
                    var pr = props[i];
                    if (pr == null || pr.gameObject == null) continue;
                    string gn = pr.gameObject.name;
                    if (string.IsNullOrEmpty(gn)) continue;
                    string low = gn.ToLowerInvariant();
                    // 指示牌名字含 "signprop"（SignProp 预制体）
                    if (!low.Contains("signprop")) continue;
                    if (low.Contains("permo")) continue; // 排除 SignPropPermo
                    PlayerCharacter holder = null;
                    try { holder = pr.exclusiveHolder; } catch { }
                    if (holder == null) continue;
                    list.Add(new Seat { sign = pr, player = holder });
                }
            }
            catch (Exception ex) { Log.LogWarning("[德州扑克] 找指示牌异常：" + ex.GetBaseException().Message); }
            return list;
        }

        // ★ 用 PeckEffectTextInput.ServerSetText（房主/服务端）或 CmdSendNewText（联机）改字 = 全员可见
        static void WriteSign(Prop sign, string text)
        {
            if (sign == null || sign.gameObject == null) return;
            try
            {
                // A sign without a PeckEffectTextInput is logged and left as it was.
                var typed = sign.GetComponent<PeckEffectTextInput>();
                if (typed != null)
                {
                    string t = text ?? "";
                    // On the server the text is set directly with a fixed label; a client sends
                    // the change to the server as a command.
                    if (NetworkServer.active || _logicHost) typed.ServerSetText(t, "德州扑克");
                    else typed.CmdSendNewText(t, null);
                }
                else Log.LogInfo("[德州扑克] 指示牌无PeckEffectTextInput：" + sign.gameObject.name);
            }
            catch (Exception ex) { Log.LogWarning("[德州扑克] 写牌异常：" + ex.GetBaseException().Message); }
        }

        static void Shuffle(List<string> d)
        {
            // Fisher–Yates shuffle: each position from the end swaps with a random index in 0..i,
            // since Random.Range's integer upper bound is exclusive.
            for (int i = d.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                string tmp = d[i]; d[i] = d[j]; d[j] = tmp;
            }
        }
        static string Join(List<string> cards) { return string.Join(" ", cards.ToArray()); }

        internal static void EndGame()
        {
            // Clears seats, board and pot without writing to the signs, so they keep their last
            // text.
            _seats.Clear(); _board.Clear(); _phase = Phase.Idle; _pot = 0;
            Status = I18n.T("已结束", "Ended");
            Log.LogInfo("[德州扑克] 已结束");
        }
    }
}
