// Stand-in for the game's own classes, and the game's prefabs that the plugin builds on.
using UnityEngine;

public class ItemDrop : MonoBehaviour {
    public ItemData m_itemData = new();

    public class ItemData { }
}

public class CharacterDrop : MonoBehaviour {
    public List<Drop> m_drops = new();

    public class Drop {
        public GameObject m_prefab;
        public int m_amountMin, m_amountMax;
        public float m_chance;
    }
}

public class MonsterAI : MonoBehaviour {
    public List<ItemDrop> m_consumeItems = new();
}

public class ZDO {
    public Dictionary<string, long> m_longs = new();

    public long GetLong(string name) => m_longs.GetValueOrDefault(name);
}

public static class ZDOVars {
    public static readonly string s_pickedTime = "picked_time";
}

public class ZNetView : MonoBehaviour {
    // The world sets this before it instantiates a saved object, which takes that ZDO; a fresh spawn gets a new one.
    public static ZDO m_initZDO;
    private ZDO m_zdo;

    private void Awake() {
        m_zdo = m_initZDO ?? new ZDO();
        m_initZDO = null;
    }

    public ZDO GetZDO() => m_zdo;
}

public class Pickable : MonoBehaviour {
    public bool m_picked;

    public void SetPicked(bool picked) {
        m_picked = picked;
        if (picked) GetComponent<ZNetView>().GetZDO().m_longs[ZDOVars.s_pickedTime] = DateTime.Now.Ticks;
    }
}

public static class ZNetScene {
    public static AssetBundle s_prefabs = AssetBundle.Parse("Troll CharacterDrop\nBoar MonsterAI\nLox MonsterAI\nMeadTasty ItemDrop UnityEngine.MeshRenderer");
}
