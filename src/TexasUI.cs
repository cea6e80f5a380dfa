/*
 * Holds the three pieces behind the table's display: a hand evaluator that scores and compares
 * poker hands, a language switch kept in a config entry, and an immediate-mode menu drawn on each
 * OnGUI call. Evaluate tries every five-card subset, scores each with Eval5 into a category plus a
 * kicker array, and keeps the largest by Compare. The menu's buttons edit the shared config
 * entries and call the table's actions. Player count, ante and host mode are read at deal time, so
 * changes take effect on the next deal.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using Il2CppInterop.Runtime.Injection;
using UnityEngine;

namespace TexasHoldemMod
{
    // ============ 轻量扑克牌型判定（德州：7 选 5，纯函数，可单测）============
    // 牌表示：string[] 如 {"A♠","K♦","10♥","5♥","2♠"}；rank 字符串，suit 为 ♠/♥/♦/♣
    internal static class HandEvaluator
    {
        /// <summary>
        /// Values are ordered by strength, so comparing categories as numbers ranks the hands;
        /// NamesZh and NamesEn are indexed by the same values.
        /// </summary>
        internal enum Category { HighCard = 0, OnePair = 1, TwoPair = 2, ThreeKind = 3, Straight = 4, Flush = 5, FullHouse = 6, FourKind = 7, StraightFlush = 8 }

        internal struct Result
        {
            public Category category;
            /// <summary>用于同牌型比较的点数序列（按重要性从大到小）。</summary>
            public int[] kickers;
            public string nameZh;
            public string nameEn;
            public bool royal; // 是否皇家同花顺
        }

        static readonly string[] NamesZh = { "高牌", "一对", "两对", "三条", "顺子", "同花", "葫芦", "四条", "同花顺" };
        static readonly string[] NamesEn = { "High Card", "One Pair", "Two Pair", "Three of a Kind", "Straight", "Flush", "Full House", "Four of a Kind", "Straight Flush" };

        /// <summary>
        /// The rank text is everything before the last character: "10♠" gives 10, face cards map to
        /// 11..14, and unparsable text gives 0.
        /// </summary>
        static int Rank(string card)
        {
            string r = card.Substring(0, card.Length - 1);
            switch (r)
            {
                case "J": return 11;
                case "Q": return 12;
                case "K": return 13;
                case "A": return 14;
                default:
                {
                    int n; return int.TryParse(r, out n) ? n : 0;
                }
            }
        }

        static string Suit(string card) { return card.Substring(card.Length - 1); }

        /// <summary>两个牌型比较：先比 category，再比 kickers 逐位，返回>0 表示 a 大。</summary>
        internal static int Compare(Result a, Result b)
        {
            if (a.category != b.category) return a.category.CompareTo(b.category);
            // Kickers are compared only up to the shorter array, so both must share the same
            // category layout; equal prefixes return 0, a tie.
            int len = Math.Min(a.kickers.Length, b.kickers.Length);
            for (int i = 0; i < len; i++)
            {
                if (a.kickers[i] != b.kickers[i]) return a.kickers[i].CompareTo(b.kickers[i]);
            }
            return 0;
        }

        /// <summary>给两张底牌+公共牌（共 7 张）判最优五张牌型。</summary>
        internal static Result Evaluate(List<string> cards)
        {
            // Fewer than five cards returns HighCard with empty kickers and no names. The empty
            // kickers array marks "nothing chosen yet", so the first subset always replaces it.
            Result best = new Result { category = Category.HighCard, kickers = new int[0] };
            if (cards == null || cards.Count < 5) return best;
            int n = cards.Count;
            // 遍历所有 C(n,5)（最多 C(7,5)=21 组）
            for (int a = 0; a < n - 4; a++)
            for (int b = a + 1; b < n - 3; b++)
            for (int c = b + 1; c < n - 2; c++)
            for (int d = c + 1; d < n - 1; d++)
            for (int e = d + 1; e < n; e++)
            {
                var five = new List<string> { cards[a], cards[b], cards[c], cards[d], cards[e] };
                Result r = Eval5(five);
                if (best.kickers.Length == 0 || Compare(r, best) > 0) best = r;
            }
            best.nameZh = NamesZh[(int)best.category];
            best.nameEn = NamesEn[(int)best.category];
            // A royal flush is only a new label on an ace-high straight flush; category and
            // comparison stay the same.
            if (best.category == Category.StraightFlush && best.kickers.Length > 0 && best.kickers[0] == 14)
            {
                best.royal = true;
                best.nameZh = "皇家同花顺";
                best.nameEn = "Royal Flush";
            }
            return best;
        }

        /// <summary>固定 5 张牌判牌型（A 可作 1 低 5 高）。</summary>
        static Result Eval5(List<string> five)
        {
            // 算点数+花色
            int[] ranks = new int[5];
            string[] suits = new string[5];
            for (int i = 0; i < 5; i++) { ranks[i] = Rank(five[i]); suits[i] = Suit(five[i]); }
            // Descending order makes the Flush and HighCard kickers the five ranks from high to
            // low.
            Array.Sort(ranks); Array.Reverse(ranks); // 降序

            bool flush = true;
            for (int i = 1; i < 5; i++) if (suits[i] != suits[0]) { flush = false; break; }

            // 顺子判定（降序去重后连续 5 个；A 可作 1 低看）
            bool straight = false; int topStraight = 0;
            int[] uniq = UniqueDesc(ranks);
            if (uniq.Length == 5)
            {
                // With five distinct ranks, a gap of 4 between top and bottom means they are
                // consecutive, e.g. 9-8-7-6-5. A-5-4-3-2 scores top card 5, so it ranks below a
                // 6-high straight.
                if (uniq[0] - uniq[4] == 4) { straight = true; topStraight = uniq[0]; }
                else if (uniq[0] == 14 && uniq[1] == 5 && uniq[2] == 4 && uniq[3] == 3 && uniq[4] == 2)
                {
                    straight = true; topStraight = 5; // A5432
                }
            }

            // 统计点数出现次数
            var count = new Dictionary<int, int>();
            for (int i = 0; i < 5; i++)
            {
                int k = ranks[i];
                if (!count.ContainsKey(k)) count[k] = 0;
                count[k]++;
            }
            var ks = new List<KeyValuePair<int, int>>(count);
            // Groups sort by count, then by rank, so ks[0] is the largest group: K-K-7-7-2 orders
            // as K(2), 7(2), 2(1).
            ks.Sort(delegate(KeyValuePair<int, int> x, KeyValuePair<int, int> y)
            {
                // 先按出现次数降序，再按点数降序（用于配 pair-kicker 更准，比较时也会按 kickers 数组比）
                int cc = y.Value.CompareTo(x.Value);
                return cc != 0 ? cc : y.Key.CompareTo(x.Key);
            });

            if (straight && flush)
                return new Result { category = Category.StraightFlush, kickers = new int[] { topStraight } };

            // 按 key 摸清楚第1大组
            var g0 = ks[0];
            // Tests run from the strongest category down, so a full house is found before a flush
            // and a flush before a straight.
            if (g0.Value == 4)
                return new Result { category = Category.FourKind, kickers = new int[] { ks[0].Key, ks[1].Key } }; // 4张+1张单
            if (g0.Value == 3 && ks.Count >= 2 && ks[1].Value == 2)
                return new Result { category = Category.FullHouse, kickers = new int[] { ks[0].Key, ks[1].Key } }; // 3+2 大3+小2
            if (flush)
                return new Result { category = Category.Flush, kickers = (int[])ranks.Clone() };
            if (straight)
                return new Result { category = Category.Straight, kickers = new int[] { topStraight } };
            // Three of a kind here always has two single cards behind it, because a pair there
            // would already have made a full house.
            if (g0.Value == 3)
                return new Result { category = Category.ThreeKind, kickers = new int[] { ks[0].Key, ks[1].Key, ks[2].Key } }; // 3+两个kicker
            // For K-K-7-7-2 the kickers are {13, 7, 2}: the higher pair, then the lower pair, then
            // the fifth card.
            if (g0.Value == 2 && ks[1].Value == 2)
                return new Result { category = Category.TwoPair,
                    kickers = new int[] { Math.Max(ks[0].Key, ks[1].Key), Math.Min(ks[0].Key, ks[1].Key), ks[2].Key } }; // 大对+小对+kicker
            if (g0.Value == 2)
                return new Result { category = Category.OnePair, kickers = new int[] { ks[0].Key, ks[1].Key, ks[2].Key, ks[3].Key } };
            return new Result { category = Category.HighCard, kickers = (int[])ranks.Clone() };
        }

        static int[] UniqueDesc(int[] arr)
        {
            var list = new List<int>();
            for (int i = 0; i < arr.Length; i++) if (!list.Contains(arr[i])) list.Add(arr[i]);
            return list.ToArray();
        }
    }

    /// <summary>中英双语切换（德州专用）。语言存于 TOML「界面/UI -> English=」（默认 false=中文）；
    /// 菜单 Lang 按钮切换（实时写回 TOML）。</summary>
    internal static class I18n
    {
        static ConfigEntry<bool> _english;
        /// <summary>
        /// Until Init binds the entry, IsEnglish stays false, so T returns the Chinese text.
        /// </summary>
        internal static bool IsEnglish { get { return _english != null && _english.Value; } }

        internal static void Init(ConfigFile config)
        {
            // A second Init call keeps the first binding.
            if (_english != null) return;
            _english = config.Bind("界面/UI", "English", false, "界面语言：false=中文，true=English。也可用烟花菜单的「中/EN」按钮实时切换。");
        }
        internal static string T(string zh, string en) { return IsEnglish ? en : zh; }
        /// <summary>
        /// Writing Value updates the saved config setting; before Init, Toggle returns false and
        /// changes nothing.
        /// </summary>
        internal static bool Toggle() { if (_english == null) return false; _english.Value = !_english.Value; return _english.Value; }
        internal static string ButtonLabel { get { return IsEnglish ? "中文" : "EN"; } }
        internal static string CurrentLabel { get { return IsEnglish ? "English" : "中文"; } }
    }

    /// <summary>德州扑克菜单（菜单键开关）：只用 GUI.Box/Label/Button + Rect 即时绘制
    /// （IL2CPP 下 GUILayout 的 params 数组和 GUI.Window 的委托需额外互操作）。</summary>
    internal static class TexasUI
    {
        static bool _show;

        internal static void Toggle() { _show = !_show; }

        internal static void Draw()
        {
            if (!_show) return;
            // Positions are absolute pixels from the screen's top-left, with y advancing a fixed
            // step per row inside a 360-wide, 300-high box.
            float x = 20, y = 20, w = 360, h = 26;
            GUI.Box(new Rect(x, y, w, 300), I18n.T("德州扑克", "Texas Hold'em"));
            y += 30;
            GUI.Label(new Rect(x + 10, y, 200, h), I18n.T("语言：", "Language: ") + I18n.CurrentLabel);
            if (GUI.Button(new Rect(x + w - 90, y, 80, h), I18n.ButtonLabel)) I18n.Toggle();
            y += 30;
            GUI.Label(new Rect(x + 10, y, w - 20, 50), TexasTool.Status);
            y += 56;

            // ---------- 牌桌设置（改动即写回配置文件，下一局发牌生效） ----------
            var count = TexasTool.PlayerCountEntry;
            GUI.Label(new Rect(x + 10, y, 200, h), I18n.T("人数：", "Players: ") + count.Value);
            // Player count stays within 2..8, the same range StartGame clamps to; the ante moves
            // in steps of 10 and never goes below 0.
            if (GUI.Button(new Rect(x + w - 130, y, 55, h), "-")) count.Value = Mathf.Clamp(count.Value - 1, 2, 8);
            if (GUI.Button(new Rect(x + w - 65, y, 55, h), "+")) count.Value = Mathf.Clamp(count.Value + 1, 2, 8);
            y += 30;
            var ante = TexasTool.AnteEntry;
            GUI.Label(new Rect(x + 10, y, 200, h), I18n.T("底注：", "Ante: ") + ante.Value);
            if (GUI.Button(new Rect(x + w - 130, y, 55, h), "-")) ante.Value = Mathf.Max(ante.Value - 10, 0);
            if (GUI.Button(new Rect(x + w - 65, y, 55, h), "+")) ante.Value = ante.Value + 10;
            y += 30;
            var host = TexasTool.HostModeEntry;
            // Host mode is read only when StartGame runs, so flipping it mid-hand changes nothing
            // until the next deal.
            if (GUI.Button(new Rect(x + 10, y, w - 20, h), host.Value ? I18n.T("房主模式：开", "Host mode: on") : I18n.T("房主模式：关", "Host mode: off"))) host.Value = !host.Value;
            y += 40;

            // ---------- 牌局操作 ----------
            float bw = (w - 20) / 5f;
            // The five buttons split the width equally, each 4 pixels narrower to leave a gap.
            // Flop, Turn and River check the phase themselves, so pressing them out of order does
            // nothing, while Deal always starts a new hand.
            if (GUI.Button(new Rect(x + 10, y, bw - 4, h), I18n.T("发牌", "Deal"))) TexasTool.StartGame();
            if (GUI.Button(new Rect(x + 10 + bw, y, bw - 4, h), I18n.T("翻牌", "Flop"))) TexasTool.Flop();
            if (GUI.Button(new Rect(x + 10 + bw * 2, y, bw - 4, h), I18n.T("转牌", "Turn"))) TexasTool.Turn();
            if (GUI.Button(new Rect(x + 10 + bw * 3, y, bw - 4, h), I18n.T("河牌", "River"))) TexasTool.River();
            if (GUI.Button(new Rect(x + 10 + bw * 4, y, bw - 4, h), I18n.T("结束", "End"))) TexasTool.EndGame();
        }
    }
}
