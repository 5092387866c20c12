using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using EnigmaticThunder.Util;
using MonoMod.RuntimeDetour.HookGen;
using R2API.Utils;
using RoR2;
using RoR2.ContentManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static RoR2.SkinDef;

namespace UltrakillV1BanditSkin
{
    /// <summary>
    /// BepInEx identifies the plugin by this GUID and names its config file after it; that file
    /// stores the V1Yeehaw switch.
    /// </summary>
    [BepInPlugin("com.nordevik.UltrakillV1BanditSkin", "Ultrakill V1 Bandit Skin", "1.0.1")]
    public class UltrakillV1BanditSkinPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Null until Start runs.
        /// </summary>
        internal static UltrakillV1BanditSkinPlugin Instance { get; private set; }
        /// <summary>
        /// Yields null instead of throwing while Instance is still unset.
        /// </summary>
        internal static ManualLogSource InstanceLogger => Instance?.Logger;
        /// <summary>
        /// Loaded once in Start and shared by the static helpers; it is null before that.
        /// </summary>
        private static AssetBundle assetBundle;
        /// <summary>
        /// Holds each material whose shader ReplaceShaders has swapped.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        /// <summary>
        /// Order: load the bundle, register the catalog callback, hook language loading, then swap
        /// shaders.
        /// </summary>
        private void Start()
        {
            // Set first, because the logger and the Config used by the Yeehaw skin are both
            // reached through Instance.
            Instance = this;

            // The name must match the embedded resource's manifest name exactly, or
            // GetManifestResourceStream returns null.
            using (Stream assetBundleStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("UltrakillV1BanditSkin.nordevikultrakillv1banditskin"))
            {
                assetBundle = AssetBundle.LoadFromStream(assetBundleStream);
            }

            // BodyCatalogInit relies on BodyCatalog.FindBodyPrefab and BodyCatalog.skins, so it
            // waits until the catalog reports itself available.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            // Hooks Language.LoadStrings so the three skin names are set every time a language's
            // strings load.
            HookEndpointManager.Add(typeof(Language).GetMethod(nameof(Language.LoadStrings)), (Action<Action<Language>, Language>)LanguageLoadStrings);

            // Must follow the bundle load, because it reads assetBundle.
            ReplaceShaders();
        }

        private static void ReplaceShaders()
        {
            // Every material path used by the three skins is listed here, and a material left out
            // keeps the shader saved in the bundle. Shader.Find returns null when no loaded shader
            // has this name.
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/V1Bandit/wingsMat.mat", "Hopoo Games/Deferred/Standard"));
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/V1Bandit/v1BodyMaterial.mat", "Hopoo Games/Deferred/Standard"));
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/V1Bandit/v1Soap.mat", "Hopoo Games/Deferred/Standard"));
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/V1Bandit/v1RevolverMat.mat", "Hopoo Games/Deferred/Standard"));
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/V1Bandit/v1ShotgunMat.mat", "Hopoo Games/Deferred/Standard"));

            // V2 materials. The V2 skin also reuses the soap, revolver and shotgun materials
            // above.
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/V1Bandit/v2skin/v2_wingsMat.mat", "Hopoo Games/Deferred/Standard"));
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/V1Bandit/v2skin/v2BodyMaterial.mat", "Hopoo Games/Deferred/Standard"));
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/V1Bandit/v2skin/v2ArmMat.mat", "Hopoo Games/Deferred/Standard"));
        }

        /// <summary>
        /// Changes the shader on the bundle's own material asset, so the skin builders that later
        /// load the same path get it with the game shader. A path missing from the bundle makes
        /// LoadAsset return null, and the shader assignment then throws.
        /// </summary>
        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            Material material = assetBundle.LoadAsset<Material>(materialPath);
            material.shader = Shader.Find(shaderName);
            return material;
        }

        /// <summary>
        /// orig runs first so the loaded table is in place, and the tokens set afterwards are not
        /// overwritten by that load. Each token must match the nameToken of its SkinDef.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            orig.Invoke(self);

            self.SetStringByToken("NORDEVIK_SKIN_V1BANDITSKIN_NAME", "V1");
            self.SetStringByToken("NORDEVIK_SKIN_V2BANDITSKIN_NAME", "V2");
            self.SetStringByToken("NORDEVIK_SKIN_V1YEEHAW_NAME", "YeeHaV1");
        }

        /// <summary>
        /// Replacement body for SkinDef.Awake while the hook is active. orig is not invoked, so
        /// none of the original Awake runs.
        /// </summary>
        private static void Nothing(Action<RoR2.SkinDef> orig, RoR2.SkinDef self)
        {

        }

        private static void BodyCatalogInit()
        {
            // Awake is a private instance method, so NonPublic and Instance are both required.
            // GetMethod returns null if no such method exists.
            MethodInfo method_SkinDefAwake = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
            // ScriptableObject.CreateInstance runs Awake immediately, before any field is set.
            // While this hook is on, Awake does nothing for every SkinDef created, because Nothing
            // never calls orig.
            HookEndpointManager.Add(method_SkinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);

            // Each call appends one skin to the end of the body's skins array, so this order fixes
            // their indices. For example, with 3 skins already present, V1 lands at 3, V2 at 4,
            // and YeehaV1 at 5 when enabled.
            AddBandit2BodyV1BanditSkinSkin();
            AddBandit2BodyV2BanditSkinSkin();
            AddBandit2BodyV1YeehawSkin();

            // This must come after all three Add calls so their SkinDefs are created under the
            // hook. SkinDefs created after this line get the normal Awake. A new delegate built
            // from the same static method compares equal to the one that was added.
            HookEndpointManager.Remove(method_SkinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);

        }

        /// <summary>
        /// Builds the V1 skin on top of the body's second existing skin and appends it.
        /// </summary>
        private static void AddBandit2BodyV1BanditSkinSkin()
        {
            // Setting up variables
            string BodyName = "Bandit2Body";
            // Used only for the SkinDef name and the failure message.
            string SkinName = "V1BanditSkin";

            // This needs the body to have at least two skins, since skins[1] is the base, and at
            // least eight base renderer infos, since indices up to 7 are used. Any exception, such
            // as a missing prefab or component, is logged below, and only this skin is skipped.
            try
            {
                // Get the body prefab
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);


                // Get the ModelLocator component for our body
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                // Find the model from our model location 
                GameObject model = modelLocator.modelTransform.gameObject;

                // Get the model skin controller for managing our array of skindefs
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();

                // Get the CharacterModel for our model prefab
                // This is where we find renderer information
                CharacterModel characterModel = model.GetComponent<CharacterModel>();

                // Find renderers here, sorted by what you see in the inspector rendererInfos array
                // This array is the CharacterModel.RendererInfo[] element of characterModel.baseRendererInfos
                Renderer[] renderers = characterModel.baseRendererInfos.Select(info => info.renderer).ToArray();

                // Create the new skindef
                SkinDef newSkinDef = ScriptableObject.CreateInstance<SkinDef>();

                // Give it an icon (optional)
                newSkinDef.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UltrakillV1BanditSkin\\Icons\\V1BanditSkinIcon.png");

                // Set the skindef name, used primarily for debugging purposes.
                newSkinDef.name = SkinName;

                // Set the skindef nameToken, used for your selection pop-up
                newSkinDef.nameToken = "NORDEVIK_SKIN_V1BANDITSKIN_NAME";

                // Set the rootObject, which is the object the ModelSkinController treats as the skeleton root object
                // It has to be the gameObject variable, not the modelTransform.
                newSkinDef.rootObject = model;

                // Add a base skin for the skinning process.
                newSkinDef.baseSkins = new SkinDef[]
                {
                    skinController.skins[1]
                };

                // No unlockable required
                newSkinDef.unlockableDef = null;

                // Disable default body pieces that this skin does not use
                newSkinDef.gameObjectActivations = new GameObjectActivation[]
                {
                    new GameObjectActivation
                    {
                        // Indices are positions in baseRendererInfos. V1 hides 3, 4 and 6 and
                        // gives 0, 1, 2, 5 and 7 new meshes and materials, so each of slots 0 to 7
                        // is either hidden or replaced.
                        gameObject = renderers[3].gameObject,
                        shouldActivate = false
                    },
                    new GameObjectActivation
                    {
                        gameObject = renderers[6].gameObject,
                        shouldActivate = false
                    },
                     new GameObjectActivation
                    {
                        gameObject = renderers[4].gameObject,
                        shouldActivate = false
                    }
                };

                // Add the renderInfos array. Add information here to match the arrays orders as seen as the rendererInfos array
                newSkinDef.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // Same material paths as in ReplaceShaders, so these arrive with the game
                        // shader. Each renderer listed here also gets a mesh replacement below.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/wingsMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0],
                    },
                    new CharacterModel.RendererInfo
                    {
                         defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1BodyMaterial.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2],
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1Soap.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[5],
                    },
                    new CharacterModel.RendererInfo
                    {
                       defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1RevolverMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[7],
                    },
                     new CharacterModel.RendererInfo
                    {
                       defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1ShotgunMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1],
                    },
                };

                // Add the meshReplacements array. Add information here to match the arrays orders as seen as the meshReplacements array
                newSkinDef.meshReplacements = new MeshReplacement[]
                {
                    new MeshReplacement
                                    {

                        // Same renderers in the same order as rendererInfos: 0, 2, 5, 7 and 1.
                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/v1wings.mesh"),
                        renderer = renderers[0],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/v1mdl.mesh"),
                        renderer = renderers[2],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/soapthis.mesh"),
                        renderer = renderers[5],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/revolver.mesh"),
                        renderer = renderers[7],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/shotgunjanky.mesh"),
                        renderer = renderers[1],
                    },
                };

                // Add the minionSkinReplacements array. Ignore this if your skin is not going to ever be used for a minion.
                newSkinDef.minionSkinReplacements = new MinionSkinReplacement[0];

                // Add the projectileGhostReplacements array. Ignore this if your skin is not meant to replace projectiles with new ones
                newSkinDef.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0];

                // Add the new SkinDef to the body prefab's SkinController skins array
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Array.Resize allocates a new array and writes it back to the field, leaving the
                // new last slot null until this line fills it. For example, 3 skins become 4 and
                // the new skin sits at index 3. The catalog entry below is then pointed at this
                // new array.
                skinController.skins[skinController.skins.Length - 1] = newSkinDef;

                // Set this new skin array to the bodycatalog's skins array for this body, so the game can see it
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                // Instance is assigned before the catalog callback is registered, so the logger is
                // present here.
                InstanceLogger.LogWarning("Failed to add \"" + SkinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
        /// <summary>
        /// Differs from V1: it keeps renderer 3 visible with an arm mesh and material, and hides
        /// only 4 and 6.
        /// </summary>
        private static void AddBandit2BodyV2BanditSkinSkin()
        {
            // Setting up variables
            string BodyName = "Bandit2Body";
            // Used only for the SkinDef name and the failure message.
            string SkinName = "V2BanditSkin";

            try
            {
                // Get the body prefab
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);


                // Get the ModelLocator component for our body
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                // Find the model from our model location 
                GameObject model = modelLocator.modelTransform.gameObject;

                // Get the model skin controller for managing our array of skindefs
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();

                // Get the CharacterModel for our model prefab
                // This is where we find renderer information
                CharacterModel characterModel = model.GetComponent<CharacterModel>();

                // Find renderers here, sorted by what you see in the inspector rendererInfos array
                // This array is the CharacterModel.RendererInfo[] element of characterModel.baseRendererInfos
                Renderer[] renderers = characterModel.baseRendererInfos.Select(info => info.renderer).ToArray();

                // Create the new skindef
                SkinDef newSkinDef = ScriptableObject.CreateInstance<SkinDef>();

                // Give it an icon (optional)
                newSkinDef.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UltrakillV1BanditSkin\\Icons\\V2BanditSkinIcon.png");

                // Set the skindef name, used primarily for debugging purposes.
                newSkinDef.name = SkinName;

                // Set the skindef nameToken, used for your selection pop-up
                newSkinDef.nameToken = "NORDEVIK_SKIN_V2BANDITSKIN_NAME";

                // Set the rootObject, which is the object the ModelSkinController treats as the skeleton root object
                // It has to be the gameObject variable, not the modelTransform.
                newSkinDef.rootObject = model;

                // Add a base skin for the skinning process.
                newSkinDef.baseSkins = new SkinDef[]
                {
                    skinController.skins[1]
                };

                // No unlockable required
                newSkinDef.unlockableDef = null;

                // Disable default body pieces that this skin does not use
                newSkinDef.gameObjectActivations = new GameObjectActivation[]
                {
                    new GameObjectActivation
                    {
                        // Renderer 3 is not hidden here, unlike in V1, because this skin puts the
                        // arm mesh on it.
                        gameObject = renderers[6].gameObject,
                        shouldActivate = false
                    },
                     new GameObjectActivation
                    {
                        gameObject = renderers[4].gameObject,
                        shouldActivate = false
                    }
                };

                // Add the renderInfos array. Add information here to match the arrays orders as seen as the rendererInfos array
                newSkinDef.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // Seven entries. The soap, revolver and shotgun materials are shared with
                        // V1, and renderer 1 gets the shotgun material as it does in V1.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v2skin/v2_wingsMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0],
                    },
                    new CharacterModel.RendererInfo
                    {
                         defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v2skin/v2BodyMaterial.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2],
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1Soap.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[5],
                    },
                    new CharacterModel.RendererInfo
                    {
                       defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1RevolverMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[7],
                    },
                     new CharacterModel.RendererInfo
                    {
                       defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1ShotgunMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[4],
                    },
                     new CharacterModel.RendererInfo
                    {
                       defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v2skin/v2ArmMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3],
                    },
                      new CharacterModel.RendererInfo
                    {
                       defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1ShotgunMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1],
                    },
                };

                // Add the meshReplacements array. Add information here to match the arrays orders as seen as the meshReplacements array
                newSkinDef.meshReplacements = new MeshReplacement[]
                {
                    new MeshReplacement
                                    {

                        // Six replacements, the same as V1 apart from the V2 body on renderer 2
                        // and the arm on renderer 3.
                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/v1wings.mesh"),
                        renderer = renderers[0],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/v2skin/v2Body.mesh"),
                        renderer = renderers[2],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/soapthis.mesh"),
                        renderer = renderers[5],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/revolver.mesh"),
                        renderer = renderers[7],
                    },
                         new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/v2skin/v2Arm.mesh"),
                        renderer = renderers[3],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/shotgunjanky.mesh"),
                        renderer = renderers[1],
                    },
                };

                // Add the minionSkinReplacements array. Ignore this if your skin is not going to ever be used for a minion.
                newSkinDef.minionSkinReplacements = new MinionSkinReplacement[0];

                // Add the projectileGhostReplacements array. Ignore this if your skin is not meant to replace projectiles with new ones
                newSkinDef.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0];

                // Add the new SkinDef to the body prefab's SkinController skins array
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Same append as V1. When V1 succeeded, this skin lands one index past it.
                skinController.skins[skinController.skins.Length - 1] = newSkinDef;

                // Set this new skin array to the bodycatalog's skins array for this body, so the game can see it
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                // On failure only this skin is skipped; the Yeehaw step still runs.
                InstanceLogger.LogWarning("Failed to add \"" + SkinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Unlike the other two, this skin has no base skin and no object activations, and it takes
        /// its renderers from the model hierarchy.
        /// </summary>
        private static void AddBandit2BodyV1YeehawSkin()
        {
            // Setting up variables
            string BodyName = "Bandit2Body";
            string SkinName = "V1Yeehaw";

            //If this is disabled, don't add the skin
            var enabled = Instance.Config.Bind<bool>("V1Yeehaw", "Enabled", false);
            // Bind creates the V1Yeehaw/Enabled entry with a default of false when it is absent.
            // The value is read only here, while the skins are being added.
            if (!enabled.Value)
            {
                // Returning before the try leaves the skins array untouched. Since this skin is
                // added last, the V1 and V2 indices are the same either way.
                return;
            }

            // Same failure handling as the other two skins: log and skip.
            try
            {
                // Get the body prefab
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);


                // Get the ModelLocator component for our body
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                // Find the model from our model location 
                GameObject model = modelLocator.modelTransform.gameObject;

                // Get the model skin controller for managing our array of skindefs
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();

                // Find renderers here, including inactive children of the model
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                // Create the new skindef
                SkinDef newSkinDef = ScriptableObject.CreateInstance<SkinDef>();

                // Give it an icon (optional)
                newSkinDef.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UltrakillV1BanditSkin\\Icons\\V1YeehawIcon.png");

                // Set the skindef name, used primarily for debugging purposes.
                newSkinDef.name = SkinName;

                // Set the skindef nameToken, used for your selection pop-up
                newSkinDef.nameToken = "NORDEVIK_SKIN_V1YEEHAW_NAME";

                // Set the rootObject, which is the object the ModelSkinController treats as the skeleton root object
                // It has to be the gameObject variable, not the modelTransform.
                newSkinDef.rootObject = model;

                //empty array
                newSkinDef.baseSkins = Array.Empty<SkinDef>();

                // No unlockable required
                newSkinDef.unlockableDef = null;

                // No object activations for this skin
                newSkinDef.gameObjectActivations = Array.Empty<GameObjectActivation>();

                // Add the renderInfos array. Add information here to match the arrays orders as seen as the rendererInfos array
                newSkinDef.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // Here the indices are positions in GetComponentsInChildren order,
                        // including inactive children. That order need not match the
                        // baseRendererInfos order used by the other two skins, and it needs at
                        // least eight renderers.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/wingsMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0],
                    },
                    new CharacterModel.RendererInfo
                    {
                         defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1BodyMaterial.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2],
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1Soap.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[5],
                    },
                    new CharacterModel.RendererInfo
                    {
                       defaultMaterial = assetBundle.LoadAsset<Material>("Assets/V1Bandit/v1RevolverMat.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[7],
                    },
                };

                // Add the meshReplacements array. Add information here to match the arrays orders as seen as the meshReplacements array
                newSkinDef.meshReplacements = new MeshReplacement[]
                {
                    new MeshReplacement
                                    {

                        // Only renderers 0, 2, 5 and 7 get new meshes; this skin changes no other
                        // renderer's mesh.
                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/v1wings.mesh"),
                        renderer = renderers[0],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/v1mdl.mesh"),
                        renderer = renderers[2],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/soapthis.mesh"),
                        renderer = renderers[5],
                    },
                    new MeshReplacement
                                    {

                        mesh = assetBundle.LoadAsset<Mesh>("Assets/V1Bandit/revolver.mesh"),
                        renderer = renderers[7],
                    },
                };

                // Add the minionSkinReplacements array. Ignore this if your skin is not going to ever be used for a minion.
                newSkinDef.minionSkinReplacements = new MinionSkinReplacement[0];

                // Add the projectileGhostReplacements array. Ignore this if your skin is not meant to replace projectiles with new ones
                newSkinDef.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0];

                // Add the new SkinDef to the body prefab's SkinController skins array
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Same append as above; with both earlier skins added, this lands two indices past
                // V1.
                skinController.skins[skinController.skins.Length - 1] = newSkinDef;

                // Set this new skin array to the bodycatalog's skins array for this body, so the game can see it
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                // A failure here leaves the V1 and V2 skins already added in place.
                InstanceLogger.LogWarning("Failed to add \"" + SkinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }

    }
}
