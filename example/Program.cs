/*
 * Builds a small game whose Bandit2Body carries two skins, starts the plugin assembly through
 * Game.Start, then prints each skin the catalog offers for Bandit: its localized name, base skins,
 * renderer materials, mesh replacements and shown or hidden objects, and finally the plugin's
 * config path. LoadContent has to run first, because it sets the fresh catalog availability and
 * the English language that Start then loads. Start's SetContentPacks is what fills
 * BodyCatalog.skins, so the loop reads the catalog as it stands after content loading.
 */
using System.Reflection;
using BepInEx;
using RoR2;
using RoR2.ContentManagement;
using UltrakillV1BanditSkin.Example;
using UnityEngine;

// The plugin component is created before the language loads and before the catalog fills, which is
// the order Start keeps.
BaseUnityPlugin plugin = Game.Start(Game.LoadContent());

// 5. What a player sees: Bandit's skins in the skin picker.
GameObject bandit = BodyCatalog.FindBodyPrefab("Bandit2Body");
// BodyCatalog.skins is built from the same prefab array that FindBodyIndex searches, so the index
// lines up; with one body in the pack it is 0.
SkinDef[] skins = BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bandit)];
for (int index = 0; index < skins.Length; index++)
{
    SkinDef skin = skins[index];
    // A token the language lacks prints as the token itself.
    Console.WriteLine($"Skin {index}: {skin.name} \"{Game.English.GetLocalizedStringByToken(skin.nameToken)}\"");
    // Fields a SkinDef leaves unset are null, hence the empty fallbacks; the two game skins set no
    // base skins and print an empty list.
    Console.WriteLine("  base skins: " + string.Join(", ", (skin.baseSkins ?? []).Select(baseSkin => baseSkin.name)));
    foreach (CharacterModel.RendererInfo info in skin.rendererInfos ?? [])
    {
        Console.WriteLine($"  renderer {info.renderer.name}: material {info.defaultMaterial?.name} on shader {info.defaultMaterial?.shader?.name}");
    }
    foreach (SkinDef.MeshReplacement replacement in skin.meshReplacements ?? [])
    {
        Console.WriteLine($"  mesh of {replacement.renderer.name}: {replacement.mesh?.name}");
    }
    foreach (SkinDef.GameObjectActivation activation in skin.gameObjectActivations ?? [])
    {
        // shouldActivate false means the skin hides that object.
        Console.WriteLine($"  {(activation.shouldActivate ? "shows" : "hides")} {activation.gameObject.name}");
    }
}
// The path is the program folder plus the plugin GUID and ".cfg"; the file is written when the
// plugin binds a setting the file lacks.
Console.WriteLine("Config file: " + plugin.Config.ConfigFilePath);

namespace UltrakillV1BanditSkin.Example
{
    /// <summary>
    /// The game's part, in the game's order: its content, the loader, the language, the catalog.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// Constructing a Shader with this name registers it, so Shader.Find by this name returns
        /// it once LoadContent has run.
        /// </summary>
        public const string ShaderName = "Hopoo Games/Deferred/Standard";

        /// <summary>
        /// The order fixes each renderer's index in baseRendererInfos, for example 0 for the coat,
        /// 3 for the arm and 7 for the pistol; the tests refer to renderers by these indices.
        /// </summary>
        private static readonly string[] rendererNames =
        {
            "BanditCoatMesh", "BanditShotgunMesh", "BanditBodyMesh", "BanditArmMesh",
            "BanditHatMesh", "BanditGrenadeMesh", "BanditScarfMesh", "BanditPistolMesh"
        };

        public static Language English { get; private set; }

        /// <summary>
        /// 1. A new game's content: Bandit2Body with its model, renderers and two skins, the game's
        /// shader and the English language.
        /// </summary>
        public static ContentPack LoadContent()
        {
            // A new availability drops callbacks queued by an earlier game and keeps the catalog
            // unavailable until this game's content loads.
            BodyCatalog.availability = new ResourceAvailability();
            Shader shader = new Shader(ShaderName);
            English = new Language(new Dictionary<string, string>
            {
                ["BANDIT2_SKIN_DEFAULT_NAME"] = "Default",
                ["BANDIT2_SKIN_ALT_NAME"] = "Alternate"
            });

            GameObject body = new GameObject("Bandit2Body");
            GameObject model = new GameObject("mdlBandit2");
            model.transform.SetParent(body.transform);
            // SetBodyPrefabs follows this modelTransform to the ModelSkinController whose skins
            // become the catalog's.
            body.AddComponent<ModelLocator>().modelTransform = model.transform;
            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            characterModel.baseRendererInfos = rendererNames.Select(rendererName =>
            {
                // Each renderer sits on its own child of the model, so GetComponentsInChildren on
                // the model finds all eight in this order.
                GameObject part = new GameObject(rendererName);
                part.transform.SetParent(model.transform);
                return new CharacterModel.RendererInfo { renderer = part.AddComponent<Renderer>(), defaultMaterial = new Material(shader) { name = "matBandit2" } };
            }).ToArray();
            // The catalog keeps a reference to this array rather than a copy.
            model.AddComponent<ModelSkinController>().skins =
            [
                Skin("skinBandit2Default", "BANDIT2_SKIN_DEFAULT_NAME", model, characterModel.baseRendererInfos),
                Skin("skinBandit2Alt", "BANDIT2_SKIN_ALT_NAME", model, characterModel.baseRendererInfos
                    .Select(info => new CharacterModel.RendererInfo { renderer = info.renderer, defaultMaterial = new Material(shader) { name = "matBandit2Alt" } }).ToArray())
            ];

            ContentPack content = new ContentPack();
            content.bodyPrefabs.Add(body);
            return content;
        }

        /// <summary>
        /// 2. The loader adds the plugin's [BepInPlugin] class as a component and the engine starts
        /// it; 3. the language loads its strings; 4. the content loads and the catalog becomes
        /// available.
        /// </summary>
        public static BaseUnityPlugin Start(ContentPack content)
        {
            // Single throws unless exactly one type in the assembly carries BepInPlugin.
            Assembly pluginAssembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "UltrakillV1BanditSkin.dll"));
            Type pluginType = pluginAssembly.GetTypes().Single(type => type.GetCustomAttribute<BepInPlugin>() != null);
            // AddComponent constructs the plugin, which builds its logger and config from the
            // attribute, and calls its Start at once.
            BaseUnityPlugin plugin = (BaseUnityPlugin)new GameObject(pluginType.Name).AddComponent(pluginType);
            English.LoadStrings();
            // Fills the catalog and makes it available, which runs the queued callbacks once;
            // later CallWhenAvailable calls run immediately.
            ContentManager.SetContentPacks(content);
            return plugin;
        }

        /// <summary>
        /// The game's own skins are assets, their fields set before they load.
        /// </summary>
        private static SkinDef Skin(string name, string nameToken, GameObject model, CharacterModel.RendererInfo[] rendererInfos) =>
            new SkinDef { name = name, nameToken = nameToken, rootObject = model, rendererInfos = rendererInfos };
    }
}
