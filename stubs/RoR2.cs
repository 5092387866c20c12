// Stand-in for the game: its body catalog, skins, models and language, and the content loading
// that fills the catalog, with only the members that the plugin and the game's part use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public enum BodyIndex
    {
        None = -1
    }

    public class ResourceAvailability
    {
        private bool available;
        private Action onAvailable;

        /// <summary>
        /// Runs the callback once the resource is available, or at once if it already is.
        /// </summary>
        public void CallWhenAvailable(Action callback)
        {
            if (available)
            {
                callback();
            }
            else
            {
                onAvailable += callback;
            }
        }

        internal void MakeAvailable()
        {
            available = true;
            Action callbacks = onAvailable;
            onAvailable = null;
            callbacks?.Invoke();
        }
    }

    public static class BodyCatalog
    {
        /// <summary>
        /// A new game sets a new one: the catalog is not available until its content is loaded.
        /// </summary>
        public static ResourceAvailability availability = new ResourceAvailability();

        /// <summary>
        /// The skins of each body, by body index: what the game offers in its skin picker.
        /// </summary>
        public static SkinDef[][] skins = Array.Empty<SkinDef[]>();

        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(bodyPrefab => bodyPrefab.name == bodyName);

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);

        internal static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
            skins = bodyPrefabs.Select(bodyPrefab => bodyPrefab.GetComponent<ModelLocator>()?.modelTransform.gameObject.GetComponent<ModelSkinController>()?.skins ?? Array.Empty<SkinDef>()).ToArray();
            availability.MakeAvailable();
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public RendererInfo[] baseRendererInfos;

        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class UnlockableDef : ScriptableObject { }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        /// <summary>
        /// The renderer infos of the base skins, then the skin's own, as Awake bakes them.
        /// </summary>
        internal CharacterModel.RendererInfo[] bakedRendererInfos;

        /// <summary>
        /// Bakes the skin, as the game does when a skin asset loads with its fields already set.
        /// On a SkinDef whose fields are not set yet it throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            bakedRendererInfos = baseSkins.SelectMany(baseSkin => baseSkin.rendererInfos).Concat(rendererInfos).ToArray();
        }

        public struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement { }

        public struct ProjectileGhostReplacement { }
    }

    public class Language
    {
        private readonly Dictionary<string, string> table;
        private Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        /// <summary>
        /// The table stands for the language's string files.
        /// </summary>
        public Language(Dictionary<string, string> table)
        {
            this.table = table;
        }

        /// <summary>
        /// (Re)loads the strings from the language's table, dropping any token set before.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings()
        {
            stringsByToken = new Dictionary<string, string>(table);
        }

        public void SetStringByToken(string token, string localizedString)
        {
            stringsByToken[token] = localizedString;
        }

        /// <summary>
        /// The text the game shows for a token; the token itself when the language lacks it.
        /// </summary>
        public string GetLocalizedStringByToken(string token) => stringsByToken.TryGetValue(token, out string text) ? text : token;
    }
}

namespace RoR2.ContentManagement
{
    public class ContentPack
    {
        public readonly List<GameObject> bodyPrefabs = new List<GameObject>();
    }

    public static class ContentManager
    {
        /// <summary>
        /// Loads the packs' content into the catalogs, which then become available.
        /// </summary>
        public static void SetContentPacks(params ContentPack[] contentPacks)
        {
            BodyCatalog.SetBodyPrefabs(contentPacks.SelectMany(contentPack => contentPack.bodyPrefabs).ToArray());
        }
    }
}
