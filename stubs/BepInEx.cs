// Stand-in for the BepInEx plugin loader's attributes and plugin base, and HarmonyX's UnpatchSelf on Lib.Harmony.
using HarmonyLib;
using UnityEngine;

namespace BepInEx {
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute { }

    public class BepInDependency(string DependencyGUID) : Attribute { }

    public class ConfigFile {
        public bool SaveOnConfigSet;
    }

    public class BaseUnityPlugin : MonoBehaviour {
        public ConfigFile Config = new();
    }
}

namespace HarmonyLib {
    public static class HarmonyXExtensions {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
