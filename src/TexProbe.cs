/*
 * Checks by reflection that the game types the mod hooks still declare the named methods. It then
 * logs one info line listing the methods it found, and a warning listing any that are missing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TexasHoldemMod
{
    /// <summary>加载探针：反射查本 mod 挂钩的游戏成员（聊天补丁、指示牌写字），
    /// 游戏更新改了名字时，加载日志里就能看到缺哪个。</summary>
    internal static class TexProbe
    {
        internal static void Create()
        {
            var found = new List<string>();
            var missing = new List<string>();
            Check(typeof(TextChatSource), "AddMessage", found, missing);            // 聊天补丁
            Check(typeof(PeckEffectTextInput), "ServerSetText", found, missing);    // 房主/服务端写牌
            Check(typeof(PeckEffectTextInput), "CmdSendNewText", found, missing);   // 客户端写牌
            TexasPlugin.Log.LogInfo("[德州扑克] 探针：找到 " + string.Join("、", found.ToArray()));
            if (missing.Count > 0) TexasPlugin.Log.LogWarning("[德州扑克] 探针：缺少 " + string.Join("、", missing.ToArray()));
        }

        static void Check(Type type, string method, List<string> found, List<string> missing)
        {
            string name = type.Name + "." + method;
            // Public, non-public, instance and static methods are all searched, and any method
            // with a matching name counts, because parameters are never compared.
            foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
                if (m.Name == method) { found.Add(name); return; }
            missing.Add(name);
        }
    }
}
