/*
 * Boots the mod inside a BepInEx IL2CPP host. Load sets up the language setting, creates the
 * probe, binds the menu key and installs the poker table logic with its chat patch. It then
 * registers and spawns a persistent MonoBehaviour: its Update toggles the menu on the key press
 * and its OnGUI draws the menu. A Harmony prefix on the chat intake passes each message to the
 * table logic, dropping quick repeats. I18n.Init runs before TexasTool.Install, so the status text
 * built during Install already follows the saved language.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using Il2CppInterop.Runtime.Injection;
using Mirror;
using UnityEngine;

namespace TexasHoldemMod
{
    /// <summary>
    /// 德州扑克 V1.0.0 中英双语 — 玩法：每人拿一块指示牌（看自己牌），
    /// 房主点发牌 → 每人自动得 2 张底牌（写在自己指示牌上）→ 公共牌 →
    /// 玩家之间用聊天文字「要/不要」决定跟注/弃牌。
    /// </summary>
    [BepInPlugin("britetor.bigwalk.texas", "BigWalkTexasHoldem", "1.0.0")]
    public sealed class TexasPlugin : BasePlugin
    {
        internal static ManualLogSource Log;
        internal static ConfigEntry<KeyCode> MenuKey;

        public override void Load()
        {
            Log = base.Log;
            Log.LogInfo("德州扑克mod 加载中 v1.0.0（中英双语，照斗地主原理）");
            I18n.Init(Config);

            TexProbe.Create();

            MenuKey = Config.Bind("按键", "打开菜单", KeyCode.F5, "打开/关闭德州扑克菜单（默认 F5）");

            // ===== 德州牌局工具（设置 + 聊天补丁） =====
            TexasTool.Install(Log, Config, () => FindLocal());

            // The injected type must be registered with the IL2CPP runtime before AddComponent can
            // create it, so this registration has to stay ahead of the next three lines.
            ClassInjector.RegisterTypeInIl2Cpp<TexasBehaviour>();
            var go = new GameObject("BigWalkTexasHoldem");
            // DontDestroyOnLoad keeps this object across scene loads, so the key check and the
            // menu drawing survive level changes.
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<TexasBehaviour>();

            Log.LogInfo("德州扑克mod 加载完成：" + MenuKey.Value + "=菜单");
        }

        /// <summary>找本机具身玩家（遍历全部玩家，可明确判空）。</summary>
        static PlayerCharacter FindLocal()
        {
            // Any interop exception while walking the player list is swallowed and reported as no
            // local player.
            try
            {
                var all = PlayerCharacter.allPlayerCharacters;
                if (all == null) return null;
                for (int i = 0; i < all.Count; i++)
                {
                    PlayerCharacter pc = all[i];
                    if (pc == null) continue;
                    if (pc.playerNetworking == null) continue;
                    // Returns the first character whose networking component reports
                    // isLocalPlayer; null entries and characters without that component are
                    // skipped.
                    if (pc.playerNetworking.isLocalPlayer) return pc;
                }
            }
            catch { }
            return null;
        }

        // 常驻行为：Update 检测按键 + OnGUI 画菜单
        public sealed class TexasBehaviour : MonoBehaviour
        {
            public TexasBehaviour(IntPtr ptr) : base(ptr) { }
            /// <summary>
            /// The parameterless constructor serves creation from managed code such as
            /// AddComponent; the IntPtr one wraps an existing native object.
            /// </summary>
            public TexasBehaviour() : base(ClassInjector.DerivedConstructorPointer<TexasBehaviour>())
            {
                ClassInjector.DerivedConstructorBody(this);
            }
            private void Update()
            {
                try { if (Input.GetKeyDown(MenuKey.Value)) TexasUI.Toggle(); }
                catch (Exception ex) { Log.LogWarning("Update异常：" + ex.GetBaseException().Message); }
            }
            private void OnGUI() { TexasUI.Draw(); }
        }
    }

    // ===================== 德州聊天补丁（照斗地主） =====================
    [HarmonyPatch(typeof(TextChatSource), "AddMessage")]
    internal static class TexasChatPatch
    {
        private static string _last;
        private static float _lastAt;
        private static void Prefix(TextChatMessage message)
        {
            try
            {
                string text = null; PlayerCharacter sender = null;
                try { text = message.message; sender = message.sendingPlayer; } catch { }
                if (string.IsNullOrEmpty(text)) return;
                string key = (sender != null ? sender.GetInstanceID().ToString() : "0") + "|" + text;
                // A message with the same sender id and text as the previous one, within 0.30
                // seconds, is dropped, so a message delivered twice reaches the table once; a null
                // sender keys as "0".
                if (key == _last && Time.unscaledTime - _lastAt < 0.30f) return; // 去重复
                _last = key; _lastAt = Time.unscaledTime;
                TexasTool.OnChat(sender, text);
            }
            catch { /* 不影响游戏原聊天显示 */ }
        }
    }

}
