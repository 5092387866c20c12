/*
 * Each test starts a new game through the example with a fresh config file, then checks what the
 * plugin leaves behind: the Bandit skins in the catalog, their materials, meshes and hidden
 * objects, the language tokens, the config setting, SkinDef's Awake and the logging of skins that
 * cannot be built. Run deletes the config and can preset the yeehaw setting; it builds content,
 * lets a test change it and then starts the plugin. Describe turns renderer references into
 * indices in baseRendererInfos, so an expectation reads as "index:asset".
 */
using BepInEx;
using RoR2;
using RoR2.ContentManagement;
using UltrakillV1BanditSkin.Example;
using UnityEngine;
using Xunit;

namespace UltrakillV1BanditSkin.Tests
{
    /// <summary>
    /// Each test plays the game's part of the example: content, loader, language, catalog.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// The plugin's config file lives at this path, the program folder plus its GUID and
        /// ".cfg", so what Run writes here is what the plugin reads.
        /// </summary>
        private static readonly string configPath = Path.Combine(AppContext.BaseDirectory, "com.nordevik.UltrakillV1BanditSkin.cfg");

        private static BaseUnityPlugin Run(bool yeehawEnabled = false, Action<ContentPack> changeContent = null)
        {
            // The file is deleted so that a setting written in an earlier test doesn't carry over.
            File.Delete(configPath);
            if (yeehawEnabled)
            {
                // Because the key is present, Bind reads true and writes no default.
                File.WriteAllText(configPath, "[V1Yeehaw]\nEnabled = true\n");
            }
            ContentPack content = Game.LoadContent();
            // Runs before Start, so the plugin and the catalog see the changed content.
            changeContent?.Invoke(content);
            return Game.Start(content);
        }

        private static GameObject Model => BodyCatalog.FindBodyPrefab("Bandit2Body").GetComponent<ModelLocator>().modelTransform.gameObject;

        private static SkinDef[] CatalogSkins => BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(BodyCatalog.FindBodyPrefab("Bandit2Body"))];

        /// <summary>
        /// Each entry as "renderer index:asset name", the index into baseRendererInfos.
        /// </summary>
        private static string Describe<T>(IEnumerable<T> entries, Func<T, UnityEngine.Object> renderer, Func<T, object> asset)
        {
            Renderer[] renderers = Model.GetComponent<CharacterModel>().baseRendererInfos.Select(info => info.renderer).ToArray();
            // A renderer missing from the base list shows as index -1.
            return string.Join(",", entries.Select(entry => Array.IndexOf(renderers, renderer(entry)) + ":" + asset(entry)));
        }

        [Fact]
        public void Start_GivesTheBundlesEightMaterialsTheGameShader()
        {
            Run();
            // Skip(2) leaves the plugin's skins. V1 brings five materials and V2 adds v2_wingsMat,
            // v2BodyMaterial and v2ArmMat while sharing the rest, which come back as the same
            // loaded assets, so Distinct gives 5 + 3 = 8.
            Material[] materials = CatalogSkins.Skip(2).SelectMany(skin => skin.rendererInfos).Select(info => info.defaultMaterial).Distinct().ToArray();
            Assert.Equal(8, materials.Length);
            Assert.All(materials, material => Assert.Equal(Game.ShaderName, material.shader?.name));
        }

        [Fact]
        public void LanguageLoad_NamesTheSkinsEveryTime()
        {
            Run();
            // LoadStrings resets the strings to the game's table, so the skin names appear after
            // the reload only if they are set again.
            for (int load = 0; load < 2; load++)
            {
                Assert.Equal("V1", Game.English.GetLocalizedStringByToken("NORDEVIK_SKIN_V1BANDITSKIN_NAME"));
                Assert.Equal("V2", Game.English.GetLocalizedStringByToken("NORDEVIK_SKIN_V2BANDITSKIN_NAME"));
                Assert.Equal("YeeHaV1", Game.English.GetLocalizedStringByToken("NORDEVIK_SKIN_V1YEEHAW_NAME"));
                Game.English.LoadStrings();
            }
            // The game's own tokens must survive the reloads.
            Assert.Equal("Default", Game.English.GetLocalizedStringByToken("BANDIT2_SKIN_DEFAULT_NAME"));
        }

        [Fact]
        public void CatalogAvailable_AppendsV1AndV2OnTheSecondSkin()
        {
            Run();
            SkinDef[] skins = Model.GetComponent<ModelSkinController>().skins;
            // Same requires the controller and the catalog to share one array, not copies.
            Assert.Same(skins, CatalogSkins);
            Assert.Equal(["skinBandit2Default", "skinBandit2Alt", "V1BanditSkin", "V2BanditSkin"], skins.Select(skin => skin.name));
            // The alternate skin at index 1 is the base skin, so baking places its renderer infos
            // before the skin's own.
            Assert.All(skins.Skip(2), skin => Assert.Equal([skins[1]], skin.baseSkins));
            Assert.All(skins.Skip(2), skin => Assert.Same(Model, skin.rootObject));

            SkinDef v1 = skins[2], v2 = skins[3];
            Assert.Equal("NORDEVIK_SKIN_V1BANDITSKIN_NAME", v1.nameToken);
            // For example, "0:wingsMat" means renderer 0, BanditCoatMesh, gets wingsMat.
            Assert.Equal("0:wingsMat,2:v1BodyMaterial,5:v1Soap,7:v1RevolverMat,1:v1ShotgunMat", Describe(v1.rendererInfos, info => info.renderer, info => info.defaultMaterial.name));
            Assert.Equal("0:v1wings,2:v1mdl,5:soapthis,7:revolver,1:shotgunjanky", Describe(v1.meshReplacements, mesh => mesh.renderer, mesh => mesh.mesh.name));
            // Renderers 3, 6 and 4 are the arm, scarf and hat, which V1 hides.
            Assert.Equal("3:False,6:False,4:False", Describe(v1.gameObjectActivations, activation => activation.gameObject.GetComponent<Renderer>(), activation => activation.shouldActivate));

            Assert.Equal("NORDEVIK_SKIN_V2BANDITSKIN_NAME", v2.nameToken);
            // V2 keeps the arm, giving renderer 3 v2ArmMat, and hides only the scarf and the hat.
            Assert.Equal("0:v2_wingsMat,2:v2BodyMaterial,5:v1Soap,7:v1RevolverMat,4:v1ShotgunMat,3:v2ArmMat,1:v1ShotgunMat", Describe(v2.rendererInfos, info => info.renderer, info => info.defaultMaterial.name));
            Assert.Equal("0:v1wings,2:v2Body,5:soapthis,7:revolver,3:v2Arm,1:shotgunjanky", Describe(v2.meshReplacements, mesh => mesh.renderer, mesh => mesh.mesh.name));
            Assert.Equal("6:False,4:False", Describe(v2.gameObjectActivations, activation => activation.gameObject.GetComponent<Renderer>(), activation => activation.shouldActivate));
            Assert.NotNull(v1.icon);
            Assert.NotNull(v2.icon);
        }

        [Fact]
        public void Yeehaw_FollowsTheConfigFile()
        {
            Run();
            Assert.Equal(4, CatalogSkins.Length);
            // The default false was written to the file; ReplaceLineEndings is needed because
            // WriteAllLines uses the platform's newline.
            Assert.Contains("[V1Yeehaw]\nEnabled = false", File.ReadAllText(configPath).ReplaceLineEndings("\n"));

            // A second Run starts a new game with a new availability and catalog, this time with
            // the setting enabled.
            Run(yeehawEnabled: true);
            SkinDef yeehaw = CatalogSkins[4];
            Assert.Equal(["V1BanditSkin", "V2BanditSkin", "V1Yeehaw"], CatalogSkins.Skip(2).Select(skin => skin.name));
            Assert.Equal("NORDEVIK_SKIN_V1YEEHAW_NAME", yeehaw.nameToken);
            // Empty, not null: the yeehaw skin has no base skins.
            Assert.Empty(yeehaw.baseSkins);
            Assert.Equal("0:wingsMat,2:v1BodyMaterial,5:v1Soap,7:v1RevolverMat", Describe(yeehaw.rendererInfos, info => info.renderer, info => info.defaultMaterial.name));
            Assert.NotNull(yeehaw.icon);
        }

        [Fact]
        public void SkinDefAwake_IsOffOnlyWhileThePluginMakesItsSkins()
        {
            Run();
            Assert.Equal(4, CatalogSkins.Length);
            // CreateInstance runs Awake before any field is set, so Awake throws again once the
            // plugin has made its skins.
            Assert.ThrowsAny<Exception>(() => ScriptableObject.CreateInstance<SkinDef>());
        }

        [Fact]
        public void SkinThatCannotBeBuilt_IsLoggedAndSkipped()
        {
            // The log goes to Console, so it is captured here, and finally restores the console
            // even if Run throws.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                Run(yeehawEnabled: true, content =>
                {
                    CharacterModel characterModel = content.bodyPrefabs[0].GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<CharacterModel>();
                    // Only renderers 0 to 2 remain. V1 and V2 fail while V1Yeehaw is still
                    // expected to be added, so one skin's failure must not stop the next.
                    characterModel.baseRendererInfos = characterModel.baseRendererInfos.Take(3).ToArray();
                });
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Failed to add \"V1BanditSkin\" skin to \"Bandit2Body\"", log.ToString());
            Assert.Contains("Failed to add \"V2BanditSkin\" skin to \"Bandit2Body\"", log.ToString());
            // The failed skins are left out, and the remaining skins keep their order.
            Assert.Equal(["skinBandit2Default", "skinBandit2Alt", "V1Yeehaw"], CatalogSkins.Select(skin => skin.name));
        }
    }
}
