// Stand-in for the Unity engine: objects, components, materials and the placeholder asset bundle's text form.
using System.Reflection;

namespace UnityEngine;

public class Object {
    public virtual string name { get; set; }

    public static GameObject Instantiate(GameObject original) => original.Copy(original.name + "(Clone)", true);

    /// <summary>
    /// Only sends OnDestroy to each component right away; unlike Unity, the object is not removed
    /// and stays usable.
    /// </summary>
    public static void Destroy(GameObject obj) => obj.components.ForEach(c => c.Send("OnDestroy"));
}

public class GameObject : Object {
    internal List<Component> components = new();
    // Awake runs on components added in the scene, never on a prefab loaded from a bundle or cloned.
    internal bool inScene = true;

    public GameObject(string name) => this.name = name;

    internal GameObject Copy(string copyName, bool scene) {
        GameObject copy = new GameObject(copyName) { inScene = scene };
        copy.components = components.Select(c => c.CopyTo(copy)).ToList();
        if (scene) copy.components.ForEach(c => c.Send("Awake"));
        return copy;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type) {
        Component component = (Component)Activator.CreateInstance(type, true);
        component.gameObject = this;
        components.Add(component);
        if (inScene) component.Send("Awake");
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// Searches only this object, unlike Unity, which also looks through its children.
    /// </summary>
    public T GetComponentInChildren<T>() => GetComponent<T>();
}

public class Component : Object {
    public GameObject gameObject;

    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component CopyTo(GameObject owner) {
        Component copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        return copy;
    }

    internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}

public class MonoBehaviour : Component {
    public static void print(object message) => Console.WriteLine(message);
}

public class Texture : Object { }

public class Material : Object {
    public Texture mainTexture;

    internal Material() { }

    public Material(Material source) {
        name = source.name;
        mainTexture = source.mainTexture;
    }
}

public class MeshRenderer : Component {
    internal Material[] materials = { };

    public Material sharedMaterial => materials.FirstOrDefault();

    // Handed out and taken as a copy, as the engine does.
    public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = (Material[])value.Clone(); }
}

public class AssetBundle : Object {
    internal Dictionary<string, GameObject> prefabs = new();

    public static AssetBundle LoadFromStream(Stream stream) => Parse(new StreamReader(stream).ReadToEnd());

    // A line per prefab: its name, then its components' type names; a renderer gets a blank texture named after its prefab.
    internal static AssetBundle Parse(string text) {
        AssetBundle bundle = new AssetBundle();
        foreach (string[] line in text.Split('\n').Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(l => l.Length > 0)) {
            GameObject prefab = bundle.prefabs[line[0]] = new GameObject(line[0]) { inScene = false };
            foreach (string type in line.Skip(1)) {
                if (prefab.AddComponent(typeof(AssetBundle).Assembly.GetType(type, true)) is MeshRenderer renderer) {
                    renderer.materials = new[] { new Material { mainTexture = new Texture { name = line[0] } } };
                }
            }
        }
        return bundle;
    }

    public T LoadAsset<T>(string name) where T : Object => prefabs.GetValueOrDefault(name) as T;

    /// <summary>
    /// Ignores its flag and only empties the bundle's map, unlike Unity, which with true also
    /// destroys objects loaded from the bundle.
    /// </summary>
    public void Unload(bool unloadAllLoadedObjects) => prefabs.Clear();
}

/// <summary>
/// Has no fields, unlike Unity's x, y and z.
/// </summary>
public struct Vector3 { }
