// Stand-in for the Unity engine: objects, materials, game objects, prefabs and asset bundles. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // A copy named as the engine names it; a material's copy gets properties of its own.
        public static T Instantiate<T>(T original) where T : Object {
            var copy = (T)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            if (copy is Material material)
                material.properties = new Dictionary<string, object>(material.properties);
            return copy;
        }
    }

    public struct Color
    {
        /// <summary>
        /// This is the all-zero default struct here, while Unity's Color.white is (1, 1, 1, 1).
        /// </summary>
        public static readonly Color white = new Color();
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    /// <summary>
    /// Built with no shader here. Unity's Material has no parameterless constructor and takes a
    /// shader, or a material to copy.
    /// </summary>
    public class Material : Object
    {
        internal Dictionary<string, object> properties = new Dictionary<string, object>();

        public void SetColor(string name, Color value) {
            properties[name] = value;
        }

        public void SetFloat(string name, float value) {
            properties[name] = value;
        }

        public void SetTexture(string name, Texture value) {
            properties[name] = value;
        }

        public Texture GetTexture(string name) {
            return properties.TryGetValue(name, out var value) ? value as Texture : null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class GameObject : Object
    {
        internal readonly List<GameObject> children = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Unity gives every new GameObject a Transform and parents children through it. Here there
        /// is no Transform, and children sit in a plain list.
        /// </summary>
        public GameObject(string name) {
            this.name = name;
        }

        // As the engine does, this calls the new component's Awake.
        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        // Depth first. No object here is inactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            return components.OfType<T>().Concat(children.SelectMany(child => child.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        public T GetComponentInChildren<T>() {
            return GetComponentsInChildren<T>(true).FirstOrDefault();
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object {
            return prefabs.TryGetValue(path, out var prefab) ? prefab as T : null;
        }
    }

    public class AssetBundle : Object
    {
        private readonly List<Object> assets = new List<Object>();

        // Reads the placeholder: a line an asset, "name Type slot=texture...", each a blank object.
        public static AssetBundle LoadFromStream(Stream stream) {
            var bundle = new AssetBundle();
            var reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null) {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2 || line.StartsWith("#"))
                    continue;
                var asset = (Object)Activator.CreateInstance(typeof(Object).Assembly.GetType("UnityEngine." + words[1]));
                asset.name = words[0];
                foreach (var slot in words.Skip(2)) {
                    var parts = slot.Split('=');
                    ((Material)asset).SetTexture(parts[0], new Texture { name = parts[1] });
                }
                bundle.assets.Add(asset);
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object {
            return assets.OfType<T>().FirstOrDefault(asset => asset.name == name);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On
    }
}
