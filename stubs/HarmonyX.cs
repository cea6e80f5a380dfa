// Stand-in for HarmonyX's Harmony.PatchAll(Type), which Lib.Harmony (the package served here) lacks:
// it hands on to Lib.Harmony's class processor, which applies that one class's [HarmonyPatch].
using System;

namespace HarmonyLib
{
    public static class HarmonyXPatchAll
    {
        public static void PatchAll(this Harmony harmony, Type type) { harmony.CreateClassProcessor(type).Patch(); }
    }
}
