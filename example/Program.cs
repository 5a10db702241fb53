// The start: does the loader's part (loads the plugin) and the game's part, then prints what the game holds.
using System.Reflection;
using BepInEx;
using Jotunn.Configs;
using Jotunn.Managers;
using UnityEngine;

GameObject manager = new GameObject("BepInEx_Manager");
// Adds the first type in the Brew assembly that carries BepInPlugin as a component. The manager is
// a scene object, so the plugin's Awake runs inside this call. First throws if no such type
// exists.
manager.AddComponent(Assembly.Load("Brew").GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null));
// Raised only after the plugin is attached, so any handler it subscribed while waking is called
// now.
PrefabManager.InvokeOnVanillaPrefabsAvailable();
PrefabManager prefabs = PrefabManager.Instance;
GameObject planted = GameObject.Instantiate(prefabs.GetPrefab("hops_plant"));
// The next ZNetView to wake takes this ZDO, with a pick time of 1, and clears the field. It is set
// after the first copy, so only the second copy counts as loaded from a save.
ZNetView.m_initZDO = new ZDO { m_longs = { [ZDOVars.s_pickedTime] = 1 } };
GameObject loaded = GameObject.Instantiate(prefabs.GetPrefab("hops_plant"));
SynchronizationManager.InvokeOnConfigurationSynchronized(true);
SynchronizationManager.InvokeOnConfigurationSynchronized(false);
GameObject.Destroy(manager);

// Joins each requirement as amount and item, adding "recovered" where Recover is set, e.g. "3 Wood
// recovered, 5 item_hops".
string Needs(IEnumerable<RequirementConfig> needs) => string.Join(", ", needs.Select(r => $"{r.Amount} {r.Item}" + (r.Recover ? " recovered" : "")));
// Reads the texture of the first material on the prefab's own renderer; throws if the name
// resolves to nothing or the prefab has no renderer.
string Texture(string name) => prefabs.GetPrefab(name).GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture.name;
ItemManager items = ItemManager.Instance;
items.Items.ForEach(i => Console.WriteLine($"Item: {i.ItemDrop.name}"));
items.Recipes.ForEach(r => Console.WriteLine($"Recipe: {r.Recipe.Item} at {r.Recipe.CraftingStation} from {Needs(r.Recipe.Requirements)}"));
items.ItemConversions.ForEach(c => Console.WriteLine($"Fermenter: {c.Config.FromItem} to {c.Config.ToItem}, both resolve: {prefabs.GetPrefab(c.Config.FromItem) != null && prefabs.GetPrefab(c.Config.ToItem) != null}"));
PieceManager.Instance.Pieces.ForEach(p => Console.WriteLine($"Piece: {p.PiecePrefab.name} on {p.Config.PieceTable} near {p.Config.CraftingStation} from {Needs(p.Config.Requirements)}"));
prefabs.GetPrefab("Troll").GetComponent<CharacterDrop>().m_drops.ForEach(d => Console.WriteLine($"Troll drops {d.m_amountMin} to {d.m_amountMax} {d.m_prefab.name} at {d.m_chance}"));
foreach (string animal in new[] { "Boar", "Lox" }) {
    Console.WriteLine($"{animal} eats: {string.Join(", ", prefabs.GetPrefab(animal).GetComponent<MonsterAI>().m_consumeItems.Select(i => i.name))}");
}
Console.WriteLine($"Texture of item_carbon_beer: {Texture("item_carbon_beer")}, of MeadTasty: {Texture("MeadTasty")}");
Console.WriteLine($"Hops plant picked when planted: {planted.GetComponent<Pickable>().m_picked}, when loaded: {loaded.GetComponent<Pickable>().m_picked}");
