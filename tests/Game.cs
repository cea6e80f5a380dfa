/*
 * Shared test harness that starts the table once, with players Alice, Bob and Carol. The static
 * constructor deletes any saved config first and captures everything written to the console during
 * start-up as Log. The helpers drive the menu through Frame.Run, pressing F5 when a frame draws
 * nothing, click buttons by label, and parse sign text into numbers and card lists. Parallel test
 * runs are disabled because every test shares this one static table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TexasHoldemMod.Tests
{
    /// <summary>The plug-in loaded once, as the start example loads it (its state is static), and the menu clicked in frames.</summary>
    static class Game
    {
        internal static readonly string ConfigPath = Path.Combine("BepInEx", "config", "britetor.bigwalk.texas.cfg");
        internal static readonly string Log;

        static Game()
        {
            // No settings saved by an earlier run are loaded, so the config text the tests read
            // back comes only from this run.
            if (File.Exists(ConfigPath)) File.Delete(ConfigPath);
            var log = new StringWriter();
            var stdout = Console.Out;
            // Console output is redirected only around the start call and is restored in finally,
            // even if starting throws.
            Console.SetOut(log);
            try { Table.Start(new[] { "Alice", "Bob", "Carol" }, false); }
            finally { Console.SetOut(stdout); }
            Log = log.ToString();
        }

        /// <summary>Runs a frame with the menu open and returns what it drew.</summary>
        internal static List<(string Kind, string Text)> Menu()
        {
            var controls = Frame.Run();
            return controls.Count > 0 ? controls : Frame.Run(KeyCode.F5);
        }

        /// <summary>Clicks the nth button (from 0) labelled with the text.</summary>
        internal static List<(string Kind, string Text)> Click(string text, int nth = 0)
        {
            var controls = Menu();
            int i = -1;
            // Each pass searches after the previous match, so nth = 1 finds the second button with
            // that label.
            for (int k = 0; k <= nth; k++) i = controls.FindIndex(i + 1, c => c.Kind == "Button" && c.Text == text);
            Assert.True(i >= 0, "no button " + text);
            return Frame.Run(click: i);
        }

        internal static void Deal() { Click(I18n.T("发牌", "Deal")); }
        internal static string[] Signs() { return Table.Signs.Select(s => s.text).ToArray(); }
        /// <summary>
        /// For "筹码: 80" with label "筹码:", the optional space is skipped and 80 is returned, and the
        /// minus sign allows negative values.
        /// </summary>
        internal static int Number(string sign, string label) { return int.Parse(Regex.Match(sign, label + @" ?(-?\d+)").Groups[1].Value); }
        internal static List<string> Cards(string sign, string label)
        {
            var line = sign.Split('\n').FirstOrDefault(l => l.StartsWith(label));
            return line == null ? new List<string>() : line.Substring(label.Length).Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
