/*
 * Adds a "Daedric" skin to the Huntress survivor as a BepInEx plugin. Awake binds the scarf
 * setting, loads an asset bundle embedded in the assembly, and hooks SurvivorCatalog.Init. After
 * the game's own Init runs, AddDaedric clones a game material twice, fills the clones with
 * textures from the bundle, builds a skin definition from the materials and bundle meshes, and
 * appends it to Huntress's ModelSkinController. It then writes the enlarged skin array back into
 * BodyCatalog's private skins table so the catalog and the controller agree.
 */
using System;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Rendering;

namespace DaedricHuntress
{
    /// <summary>
    /// The plugin declares a hard dependency on R2API and requests the R2API submodules it uses,
    /// such as LoadoutAPI for building the skin.
    /// </summary>
    [BepInPlugin("com.Garterio.DaedricHuntress", "DaedricHuntress", "1.2.1")]
    [BepInDependency("com.bepis.r2api")]
    [R2APISubmoduleDependency(nameof(PrefabAPI), nameof(LoadoutAPI), nameof(SurvivorAPI), nameof(ResourcesAPI))]
    public class DaedricHuntress : BaseUnityPlugin
    {
        /// <summary>
        /// This is bound in Awake and read only inside AddDaedric.
        /// </summary>
        public static ConfigEntry<bool> Scarf;

        /// <summary>
        /// The bundle is static and null-checked in Awake, so it is loaded at most once per
        /// process.
        /// </summary>
        public static AssetBundle MainAssetBundle = null;
        public static AssetBundleResourcesProvider Provider;

        private void Awake() {
            Scarf = Config.Bind("Huntress Scarf", "Scarf", true, "Enables the scarf. True to enable, false to disable.");
            if (MainAssetBundle == null)
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DaedricHuntress.daedra")) {
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                    Provider = new AssetBundleResourcesProvider("@DaedricHuntress", MainAssetBundle);
                }
            // Calling orig() first lets the survivor catalog finish populating, so Huntress's
            // SurvivorDef and body prefab exist when AddDaedric reads them.
            On.RoR2.SurvivorCatalog.Init += delegate (On.RoR2.SurvivorCatalog.orig_Init orig) {
                orig();
                AddDaedric();
            };
        }

        private void AddDaedric() {
            var survivorDef = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Huntress);

            var go = survivorDef.bodyPrefab;
            // Passing true includes inactive children, which keeps the renderer indexes used below
            // (0, 1, 10, 11) stable even when some parts of the model are hidden.
            var renderers = go.GetComponentsInChildren<Renderer>(true);
            var skinController = go.GetComponentInChildren<ModelSkinController>();
            // The object holding the skin controller becomes the skin's RootObject.
            var root = skinController.gameObject;

            // Commando's first base material is cloned with Instantiate, so the skin uses the
            // game's own shader and editing the copy leaves Commando unchanged.
            Material daedricMat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

            daedricMat.SetColor("_Color", Color.white);
            // Textures are taken from the bundle's "DaedricMat" under Unity-standard names
            // (_MainTex, _EmissionMap, _BumpMap) and placed into the game shader's slots
            // (_MainTex, _EmTex, _NormalTex).
            daedricMat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("DaedricMat").GetTexture("_MainTex"));
            daedricMat.SetColor("_EmColor", Color.white);
            daedricMat.SetFloat("_EmPower", 0);
            daedricMat.SetTexture("_EmTex", MainAssetBundle.LoadAsset<Material>("DaedricMat").GetTexture("_EmissionMap"));
            daedricMat.SetFloat("_NormalStrength", 1);
            daedricMat.SetTexture("_NormalTex", MainAssetBundle.LoadAsset<Material>("DaedricMat").GetTexture("_BumpMap"));

            // The bow material is built the same way, but it takes its textures from
            // "DaedricBowMat".
            Material daedricBowMat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

            daedricBowMat.SetColor("_Color", Color.white);
            daedricBowMat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("DaedricBowMat").GetTexture("_MainTex"));
            daedricBowMat.SetColor("_EmColor", Color.white);
            daedricBowMat.SetFloat("_EmPower", 0);
            daedricBowMat.SetTexture("_EmTex", MainAssetBundle.LoadAsset<Material>("DaedricBowMat").GetTexture("_EmissionMap"));
            daedricBowMat.SetFloat("_NormalStrength", 1);
            daedricBowMat.SetTexture("_NormalTex", MainAssetBundle.LoadAsset<Material>("DaedricBowMat").GetTexture("_BumpMap"));

            // BaseSkins points at the controller's default skin (skins[0]), so any renderer not
            // listed here keeps that skin's settings.
            LoadoutAPI.SkinDefInfo skindefinfo = new LoadoutAPI.SkinDefInfo {
                Icon = MainAssetBundle.LoadAsset<Sprite>("icon"),
                Name = "Daedric",
                NameToken = "Daedric",
                RootObject = root,
                BaseSkins = new SkinDef[] { skinController.skins[0] },
                UnlockableName = "",
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                RendererInfos = new CharacterModel.RendererInfo[] {
                    new CharacterModel.RendererInfo {
                        // Renderer 1 gets the bow material and renderer 10 gets the body material.
                        // Renderer 0 gets "InvMat" with ignoreOverlays set so overlays skip it.
                        defaultMaterial = daedricBowMat,
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = daedricMat,
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[10]
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = MainAssetBundle.LoadAsset<Material>("InvMat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = renderers[0]
                    }
                },
                MeshReplacements = new SkinDef.MeshReplacement[] {
                     new SkinDef.MeshReplacement {
                         // The mesh swaps target the same renderers 1 and 10 that received the new
                         // materials above.
                         mesh = MainAssetBundle.LoadAsset<Mesh>("DaedricBow"),
                         renderer = renderers[1]
                    },
                    new SkinDef.MeshReplacement {
                         mesh = MainAssetBundle.LoadAsset<Mesh>("DaedricMesh"),
                         renderer = renderers[10]
                    }
                },
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0]
            };

            // Only RendererInfos is taken from this struct. It repeats the three entries above and
            // adds a fourth that gives renderer 11 "InvMat" as well.
            LoadoutAPI.SkinDefInfo noScarfSkinDefInfo = new LoadoutAPI.SkinDefInfo {
                RendererInfos = new CharacterModel.RendererInfo[] {
                    new CharacterModel.RendererInfo {
                        defaultMaterial = daedricBowMat,
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = daedricMat,
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[10]
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = MainAssetBundle.LoadAsset<Material>("InvMat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo {
                        defaultMaterial = MainAssetBundle.LoadAsset<Material>("InvMat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = true,
                        renderer = renderers[11]
                    }
                }
            };
            // The scarf setting is read once, when the skin is built; changing it later has no
            // effect until the catalog initialises again. When off, the fourth entry also hides
            // renderers[11] behind the InvMat material.
            if (!Scarf.Value)
                skindefinfo.RendererInfos = noScarfSkinDefInfo.RendererInfos;
            // Array.Resize allocates a new array and reassigns the field, so skinController.skins
            // no longer shares an array with anything that held the old one.
            Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
            // The new skin takes the last slot; with Huntress's default skins, for example, a
            // length of 2 becomes 3 and the Daedric skin sits at index 2.
            skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skindefinfo);

            // BodyCatalog's private "skins" table is read by reflection and indexed by body index.
            // Its Huntress slot still points at the pre-resize array, so it is replaced with the
            // controller's new one.
            var skins = typeof(BodyCatalog).GetFieldValue<SkinDef[][]>("skins");
            skins[BodyCatalog.FindBodyIndex(go)] = skinController.skins;
            // The same table reference is stored back into the private field.
            typeof(BodyCatalog).SetFieldValue("skins", skins);
        }
    }
}
