// Stand-in for the Jotunn modding library: its managers keep what the plugin adds, for the game to read.
using System.Reflection;
using System.Runtime.CompilerServices;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn {
    public class Main {
        public const string ModGuid = "com.jotunn.jotunn";
    }

    public static class Logger {
        /// <summary>
        /// Writes straight to the console behind a level tag, unlike Jotunn, which logs through a
        /// BepInEx log source.
        /// </summary>
        public static void LogWarning(object data) => Console.WriteLine("[Warning] " + data);

        public static void LogMessage(object data) => Console.WriteLine("[Message] " + data);
    }
}

namespace Jotunn.Utils {
    public static class AssetUtils {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AssetBundle LoadAssetBundleFromResources(string bundleName) {
            Assembly assembly = Assembly.GetCallingAssembly();
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(bundleName));
            return resource == null ? null : AssetBundle.LoadFromStream(assembly.GetManifestResourceStream(resource));
        }
    }

    public enum CompatibilityLevel { EveryoneMustHaveMod }

    public enum VersionStrictness { Minor }

    public class NetworkCompatibility(CompatibilityLevel level, VersionStrictness versionStrictness) : Attribute { }
}

namespace Jotunn.Configs {
    public class FermenterConversionConfig {
        public string FromItem, ToItem;
    }

    public class RequirementConfig(string item = null, int amount = 0) {
        public string Item = item;
        public int Amount = amount;
        public bool Recover;
    }

    public class RecipeConfig {
        public string Item, CraftingStation;
        public List<RequirementConfig> Requirements = new();

        public void AddRequirement(RequirementConfig requirement) => Requirements.Add(requirement);
    }

    public class PieceConfig {
        public string PieceTable, CraftingStation;
        public RequirementConfig[] Requirements;
    }
}

namespace Jotunn.Entities {
    /// <summary>
    /// Ignores fixReference, which in Jotunn asks it to resolve mock references at runtime.
    /// </summary>
    public class CustomItem(GameObject itemPrefab, bool fixReference) {
        public ItemDrop ItemDrop = itemPrefab.GetComponent<ItemDrop>();
    }

    public class CustomRecipe(RecipeConfig recipe) {
        public RecipeConfig Recipe = recipe;
    }

    public class CustomItemConversion(FermenterConversionConfig config) {
        public FermenterConversionConfig Config = config;
    }

    /// <summary>
    /// Also ignores fixReference.
    /// </summary>
    public class CustomPiece(GameObject piecePrefab, bool fixReference, PieceConfig pieceConfig) {
        public GameObject PiecePrefab = piecePrefab;
        public PieceConfig Config = pieceConfig;
    }
}

namespace Jotunn.Managers {
    public class ItemManager {
        public static ItemManager Instance = new();
        public List<CustomItem> Items = new();
        public List<CustomRecipe> Recipes = new();
        public List<CustomItemConversion> ItemConversions = new();

        public void AddItem(CustomItem item) => Items.Add(item);

        public void AddRecipe(CustomRecipe recipe) => Recipes.Add(recipe);

        public void AddItemConversion(CustomItemConversion conversion) => ItemConversions.Add(conversion);
    }

    public class PieceManager {
        public static PieceManager Instance = new();
        public List<CustomPiece> Pieces = new();

        public void AddPiece(CustomPiece piece) => Pieces.Add(piece);
    }

    public class PrefabManager {
        public static PrefabManager Instance = new();

        public static event Action OnVanillaPrefabsAvailable;

        // The game's part: its prefabs are loaded.
        public static void InvokeOnVanillaPrefabsAvailable() => OnVanillaPrefabsAvailable?.Invoke();

        public GameObject GetPrefab(string name) => ItemManager.Instance.Items.Select(i => i.ItemDrop.gameObject)
            .Concat(PieceManager.Instance.Pieces.Select(p => p.PiecePrefab))
            .Concat(ZNetScene.s_prefabs.prefabs.Values)
            .FirstOrDefault(p => p.name == name);

        public GameObject CreateClonedPrefab(string name, string baseName) => GetPrefab(baseName).Copy(name, false);
    }

    public class ConfigurationSynchronizationEventArgs : EventArgs {
        public bool InitialSynchronization;
    }

    public class SynchronizationManager {
        public static event EventHandler<ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;

        // The game's part: the server's configuration arrives.
        public static void InvokeOnConfigurationSynchronized(bool initial) =>
            OnConfigurationSynchronized?.Invoke(null, new() { InitialSynchronization = initial });
    }
}
