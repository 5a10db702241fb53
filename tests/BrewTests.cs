/*
 * Loads the Brew plugin once, the way BepInEx attaches it, and raises the game's prefabs-ready
 * event. Each fact then checks one thing the plugin registered in the shared Jotunn managers or
 * changed on the game's prefabs. All facts share the static manager, the manager singletons and
 * the ZNetView hand-off field. So a test that destroys the plugin, redirects the console or raises
 * an event again leaves state the others can see.
 */
using System.Reflection;
using BepInEx;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Managers;
using UnityEngine;
using Xunit;

public class BrewTests {
    const string Id = "org.bepinex.plugins.bid.brew";
    static readonly GameObject manager = new GameObject("BepInEx_Manager");
    static readonly PrefabManager prefabs = PrefabManager.Instance;
    static readonly ItemManager items = ItemManager.Instance;

    // Loaded as BepInEx loads it, with the game's prefabs made available once.
    static BrewTests() {
        // Runs once per test process; First throws if the Brew assembly holds no type carrying
        // BepInPlugin.
        manager.AddComponent(Assembly.Load("Brew").GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null));
        PrefabManager.InvokeOnVanillaPrefabsAvailable();
    }

    static string Requirements(IEnumerable<RequirementConfig> requirements) =>
        string.Join(", ", requirements.Select(r => $"{r.Amount} {r.Item} {r.Recover}"));

    /// <summary>
    /// An empty public target, so GetMethod can find it; patching it with itself as postfix gives
    /// Harmony a patch under Id for the plugin to remove.
    /// </summary>
    public static void Patched() { }

    [Fact]
    public void StartSavesConfigOnSetAndDestroyUnpatches() {
        Assert.True(manager.GetComponent<BaseUnityPlugin>().Config.SaveOnConfigSet);
        MethodInfo patched = GetType().GetMethod("Patched");
        new Harmony(Id).Patch(patched, postfix: new HarmonyMethod(patched));
        // Destroy sends OnDestroy to the plugin, which must then unpatch everything under Id,
        // including this test's own patch.
        GameObject.Destroy(manager);
        Assert.False(Harmony.HasAnyPatches(Id));
    }

    [Fact]
    public void HopsAndBeerBaseAreItemsWithTheCauldronRecipe() {
        Assert.Equal("item_hops item_meadbasebeer", $"{items.Items[0].ItemDrop.name} {items.Items[1].ItemDrop.name}");
        RecipeConfig recipe = items.Recipes.Single().Recipe;
        Assert.Equal("item_meadbasebeer piece_cauldron", $"{recipe.Item} {recipe.CraftingStation}");
        // Each requirement prints as amount, item and the Recover flag, so "10 item_hops False"
        // means ten hops, not recovered.
        Assert.Equal("10 item_hops False, 5 Honey False, 10 Barley False", Requirements(recipe.Requirements));
    }

    [Fact]
    public void FermenterConvertsBeerBaseIntoRegisteredCarbonatedBeer() {
        FermenterConversionConfig conversion = items.ItemConversions.Single().Config;
        Assert.Equal("item_meadbasebeer item_carbon_beer", $"{conversion.FromItem} {conversion.ToItem}");
        Assert.Contains(items.Items, i => i.ItemDrop.name == conversion.ToItem);
    }

    [Fact]
    public void HopsPlantIsACultivatorPieceThatSpawnsPicked() {
        var piece = PieceManager.Instance.Pieces.Single();
        Assert.Equal("hops_plant Cultivator piece_workbench", $"{piece.PiecePrefab.name} {piece.Config.PieceTable} {piece.Config.CraftingStation}");
        Assert.Equal("3 Wood True, 5 item_hops False", Requirements(piece.Config.Requirements));
        // No ZDO is waiting in ZNetView.m_initZDO, so the copy gets a fresh one, as a newly
        // planted object would.
        Assert.True(GameObject.Instantiate(piece.PiecePrefab).GetComponent<Pickable>().m_picked);
    }

    [Fact]
    public void HopsPlantLoadedWithAPickTimeStaysUnpicked() {
        // The very next ZNetView to wake takes this ZDO and clears the field, so it must be set
        // right before this Instantiate and no other copy.
        ZNetView.m_initZDO = new ZDO { m_longs = { [ZDOVars.s_pickedTime] = 1 } };
        Assert.False(GameObject.Instantiate(prefabs.GetPrefab("hops_plant")).GetComponent<Pickable>().m_picked);
    }

    [Fact]
    public void TrollsDropHops() {
        var drop = prefabs.GetPrefab("Troll").GetComponent<CharacterDrop>().m_drops.Single();
        Assert.Equal("item_hops 1 2 0.5", $"{drop.m_prefab.name} {drop.m_amountMin} {drop.m_amountMax} {drop.m_chance}");
    }

    [Fact]
    public void BoarAndLoxEatHops() {
        foreach (string animal in new[] { "Boar", "Lox" }) {
            Assert.Equal("item_hops", prefabs.GetPrefab(animal).GetComponent<MonsterAI>().m_consumeItems.Single().name);
        }
    }

    [Fact]
    public void CarbonatedBeerClonesMeadTastyWithTheBundlesTextureAndDataOnce() {
        string Texture(GameObject prefab) => prefab.GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture.name;
        GameObject beer = prefabs.GetPrefab("item_carbon_beer"), mead = prefabs.GetPrefab("MeadTasty");
        Assert.Equal("beertmp MeadTasty", $"{Texture(beer)} {Texture(mead)}");
        // A plain component copy would share MeadTasty's ItemData by reference, so distinct
        // objects show that the plugin gave the clone its own.
        Assert.NotSame(mead.GetComponent<ItemDrop>().m_itemData, beer.GetComponent<ItemDrop>().m_itemData);
        // Raising the event a second time must not register the carbonated beer again.
        PrefabManager.InvokeOnVanillaPrefabsAvailable();
        Assert.Single(items.Items, i => i.ItemDrop.name == "item_carbon_beer");
    }

    [Fact]
    public void ConfigSyncLogsInitialThenLaterEvents() {
        StringWriter log = new StringWriter();
        // The console stays redirected after this test. Logger writes through Console, so its
        // lines land in log.
        Console.SetOut(log);
        SynchronizationManager.InvokeOnConfigurationSynchronized(true);
        SynchronizationManager.InvokeOnConfigurationSynchronized(false);
        Assert.Equal("[Message] Initial Config sync event received\n[Message] Config sync event received\n", log.ToString());
    }
}
