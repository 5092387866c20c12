// Stand-in for the Unity engine: the objects, components, assets and asset bundles that the plugin
// and the game's part use, with only the members they call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Runs the new object's Awake at once, before the caller can set any of its fields; an
        /// exception thrown there reaches the caller.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            Engine.Call(instance, "Awake");
            return instance;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component { }

    public class Renderer : Component { }

    public class Transform : Component
    {
        private Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
        }

        public Transform transform { get; }

        /// <summary>
        /// The engine starts a component once it is added, calling its Start, private or not.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            Engine.Call(component, "Start");
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// This object's components, then its children's, depth first; no object is ever inactive
        /// here, so includeInactive changes nothing.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
    }

    public class Shader : Object
    {
        private static readonly List<Shader> loaded = new List<Shader>();

        /// <summary>
        /// Stands for the game loading a shader from its assets: Find knows it from then on.
        /// </summary>
        public Shader(string name)
        {
            this.name = name;
            loaded.Add(this);
        }

        public static Shader Find(string name) => loaded.FirstOrDefault(shader => shader.name == name);
    }

    public class Material : Object
    {
        private Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
    }

    public class Mesh : Object { }

    public class Sprite : Object { }

    /// <summary>
    /// A bundle here is a text file that lists its asset paths, one a line. Each asset is blank and
    /// is made, named after its file, the first time it is loaded; later loads return the same one.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                string line;
                while ((line = reader.ReadLine()?.Trim()) != null)
                {
                    if (line.Length > 0)
                    {
                        bundle.assets[line] = null;
                    }
                }
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name, out Object asset))
            {
                return null;
            }
            if (asset == null)
            {
                asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = Path.GetFileNameWithoutExtension(name.Replace('\\', '/'));
                assets[name] = asset;
            }
            return asset as T;
        }
    }

    internal static class Engine
    {
        /// <summary>
        /// Calls the engine message of that name on the object, if its class declares one.
        /// </summary>
        internal static void Call(object target, string message)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
