/*
 * Registers a Valheim brewing mod through Jotunn: a hops item, a beer base brewed at the cauldron
 * from hops, honey and barley, a hops plant placed with the cultivator, and a fermenter conversion
 * from the beer base to carbonated beer. Awake loads the embedded "brew" asset bundle, registers
 * these, then unloads the bundle. The carbonated beer is cloned from vanilla mead only once
 * vanilla prefabs exist, which means loading the bundle again. At that same point, trolls gain a
 * hops drop and boars and lox gain hops as food.
 */
using System;
using BepInEx;
using Jotunn.Managers;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Utils;
using Logger = Jotunn.Logger;
using UnityEngine;
using HarmonyLib;

namespace Brew
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    internal class Brew : BaseUnityPlugin
    {
        public const string PluginGUID = "org.bepinex.plugins.bid.brew";
        public const string PluginName = "Brew";
        public const string PluginVersion = "0.2.2";

        // Harmony implementation
        private readonly Harmony harmony = new Harmony(PluginGUID);

        /// <summary>
        ///     Entry-point of your Mod
        /// </summary>
        /// <remarks>Awake</remarks>
        private void Awake()
        {
            AssetBundle brewBundle = Jotunn.Utils.AssetUtils.LoadAssetBundleFromResources("brew");

            // Without the bundle nothing is registered and no Harmony patches are applied, so the
            // mod stays inactive.
            if (brewBundle == null)
            {
                MonoBehaviour.print("Error loading assetbundle brew");
                return;
            }

            CreateConfigValues();
            AddStatusEffects();
            AddCustomItemConversions();
            AddItemsWithConfigs();

            // One failure skips the remaining registrations in this block, but the bundle is still
            // unloaded; Unload(false) keeps assets already loaded from it usable.
            try
            {
                AddItems(brewBundle);

                AddCreatures(brewBundle);

                AddPieces(brewBundle);
            }
            catch (Exception ex)
            {
                Logger.LogWarning($"Exception caught while adding custom creatures/items/pieces: {ex}");
            }
            finally
            {
                // Release the asset bundle for garbage collection
                brewBundle.Unload(false);
            }

            // Vanilla prefabs such as Troll and MeadTasty are not available during Awake, so these
            // edits wait for this event, and the handler reloads the bundle because it is unloaded
            // above.
            PrefabManager.OnVanillaPrefabsAvailable += AddClonedItems;

            AddRecipes();

            // Applies every Harmony patch class in this assembly under this plugin's id; OnDestroy
            // removes them again.
            harmony.PatchAll();
        }

        private void OnDestroy()
        {
            harmony.UnpatchSelf();
        }

        private void CreateConfigValues()
        {
            // Each change to a config entry is written to disk immediately.
            Config.SaveOnConfigSet = true;

            // Only logs the sync; nothing is read back from the configuration.
            SynchronizationManager.OnConfigurationSynchronized += (obj, attr) =>
            {
                if (attr.InitialSynchronization)
                {
                    Jotunn.Logger.LogMessage("Initial Config sync event received");
                }
                else
                {
                    
                        Jotunn.Logger.LogMessage("Config sync event received");
                }
            };
        }

        private void AddStatusEffects() {
        }

        private void AddCustomItemConversions()
        {
            // The target item is referenced by name only; item_carbon_beer itself is created later
            // in AddClonedItems.
            var beerBaseToCarbon = new FermenterConversionConfig
            {
                FromItem = "item_meadbasebeer",
                ToItem = "item_carbon_beer",
            };
            ItemManager.Instance.AddItemConversion(new CustomItemConversion(beerBaseToCarbon));

        }

        private void AddItemsWithConfigs()
        {
        }

        private void AddClonedItems()
        {
            AssetBundle brewAssetBundle = Jotunn.Utils.AssetUtils.LoadAssetBundleFromResources("brew");

            if (brewAssetBundle == null)
            {
                MonoBehaviour.print("Error loading assetbundle brew");
                return;
            }

            try
            {

                // Trolls drop one or two hops with a 50% chance; item_hops must already be
                // registered by AddItems.
                CharacterDrop trollDrop = PrefabManager.Instance.GetPrefab("Troll").GetComponent<CharacterDrop>();
                CharacterDrop.Drop hopsTroll = new CharacterDrop.Drop();
                hopsTroll.m_prefab = PrefabManager.Instance.GetPrefab("item_hops");
                hopsTroll.m_amountMin = 1;
                hopsTroll.m_amountMax = 2;
                hopsTroll.m_chance = 0.5f;
                trollDrop.m_drops.Add(hopsTroll);


                // Boars and lox accept hops as food.
                PrefabManager.Instance.GetPrefab("Boar").GetComponent<MonsterAI>().m_consumeItems.Add(PrefabManager.Instance.GetPrefab("item_hops").GetComponent<ItemDrop>());
                PrefabManager.Instance.GetPrefab("Lox").GetComponent<MonsterAI>().m_consumeItems.Add(PrefabManager.Instance.GetPrefab("item_hops").GetComponent<ItemDrop>());


                GameObject CarbonBeerItem = brewAssetBundle.LoadAsset<GameObject>("beertmp");
                

                // Clones the vanilla MeadTasty bottle under the new name, keeping its mesh and
                // components.
                var carbonBeerTasty = PrefabManager.Instance.CreateClonedPrefab("item_carbon_beer", "MeadTasty");
                var carbonBeerMaterials = carbonBeerTasty.GetComponentInChildren<MeshRenderer>().sharedMaterials;
                if (carbonBeerMaterials.Length > 0)
                {
                    // The first material is copied before its texture is replaced, so the material
                    // shared with vanilla MeadTasty stays unchanged; the texture comes from the
                    // bundle's beertmp model.
                    Material carbonBeerMaterial = new Material(carbonBeerMaterials[0]);
                    carbonBeerMaterial.name = "beer_material";
                    carbonBeerMaterial.mainTexture = CarbonBeerItem.GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture; 
                    carbonBeerMaterials[0] = carbonBeerMaterial;
                }
                // Unity hands out a copy of the materials array, so the edited array has to be
                // assigned back to take effect.
                carbonBeerTasty.GetComponentInChildren<MeshRenderer>().sharedMaterials = carbonBeerMaterials;
                var cloned = new CustomItem(carbonBeerTasty, true);

                cloned.ItemDrop.name = "item_carbon_beer";

                // Item data comes from beertmp, so only the model and material come from
                // MeadTasty.
                cloned.ItemDrop.m_itemData = CarbonBeerItem.GetComponent<ItemDrop>().m_itemData;
                ItemManager.Instance.AddItem(cloned);
                MonoBehaviour.print("carbonated beer item added");
            }
            catch (Exception ex)
            {
                Logger.LogWarning($"Exception caught in AddClonedItems: {ex}");
            }
            finally
            {
                brewAssetBundle.Unload(false);
            }

            // Don't run this again
            PrefabManager.OnVanillaPrefabsAvailable -= AddClonedItems;
        }


        private void AddItems(AssetBundle brewAssetBundle)
        {

            CustomItem hops = new CustomItem(brewAssetBundle.LoadAsset<GameObject>("hops"), true);
            hops.ItemDrop.name = "item_hops";

            ItemManager.Instance.AddItem(hops);
            MonoBehaviour.print("hops item added");

            CustomItem MeadBaseBeer = new CustomItem(brewAssetBundle.LoadAsset<GameObject>("MeadBaseBeer"), true);
            MeadBaseBeer.ItemDrop.name = "item_meadbasebeer";


                ItemManager.Instance.AddItem(MeadBaseBeer);

            MonoBehaviour.print("beer item added");

            RecipeConfig beerRecipe = new RecipeConfig();
            beerRecipe.Item = "item_meadbasebeer";
            beerRecipe.AddRequirement(new RequirementConfig("item_hops", 10));
            beerRecipe.AddRequirement(new RequirementConfig("Honey", 5));
            beerRecipe.AddRequirement(new RequirementConfig("Barley", 10));
            beerRecipe.CraftingStation = "piece_cauldron";

            ItemManager.Instance.AddRecipe(new CustomRecipe(beerRecipe));


        }

        private void AddCreatures(AssetBundle brewAssetBundle){ 
        }

        private void AddPieces(AssetBundle brewAssetBundle)
        {
            var hops_plant = brewAssetBundle.LoadAsset<GameObject>("hops_plant");
            // A newly placed plant starts picked, so hops cannot be harvested right after
            // planting.
            hops_plant.AddComponent<SpawnPicked>();
            // Removing the plant refunds the 3 wood but not the 5 hops.
            PieceManager.Instance.AddPiece(new CustomPiece(hops_plant, true, new PieceConfig
            {
                PieceTable = "Cultivator",
                Requirements = new RequirementConfig[]
                {
                    new RequirementConfig() { Item = "Wood", Recover = true, Amount = 3 },
                    new RequirementConfig() { Item = "item_hops", Recover = false, Amount = 5 }
                },
                CraftingStation = "piece_workbench"
            }));
        }

        private void AddRecipes()
        {
        }

        public static void debug(string text, Vector3 pos)
        {
        }

    }

}
