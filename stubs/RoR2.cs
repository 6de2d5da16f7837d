// Stand-in for the game (RoR2) and its generated hook On.RoR2.SurvivorCatalog.Init. Bodies have no art.
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public enum SurvivorIndex
    {
        Commando,
        Huntress
    }

    public class SurvivorDef
    {
        public GameObject bodyPrefab;
    }

    public static class SurvivorCatalog
    {
        private static SurvivorDef[] survivorDefs;

        public static SurvivorDef GetSurvivorDef(SurvivorIndex index) {
            return survivorDefs[(int)index];
        }

        // The hooks run around the original, which builds the bodies.
        public static void Init() {
            On.RoR2.SurvivorCatalog.Run(BuildBodies);
        }

        private static void BuildBodies() {
            // Commando gets one renderer info and no ModelSkinController, so BodyCatalog gives it
            // no skins. In the game, Commando's model has skins.
            var commando = new GameObject("CommandoBody");
            AddChild(commando, "mdlCommando").AddComponent<CharacterModel>().baseRendererInfos = new[] {
                new CharacterModel.RendererInfo { defaultMaterial = new Material { name = "matCommando" } }
            };
            Resources.prefabs["Prefabs/CharacterBodies/CommandoBody"] = commando;

            var huntress = new GameObject("HuntressBody");
            var huntressModel = AddChild(huntress, "mdlHuntress");
            huntressModel.AddComponent<ModelSkinController>().skins = new[] { new SkinDef { name = "Default" } };
            // Huntress gets bare renderers and no CharacterModel here, while the game's Huntress
            // model carries a CharacterModel with its renderer infos and materials.
            for (var i = 0; i < 12; i++)
                AddChild(huntressModel, "Renderer " + i).AddComponent<Renderer>();

            BodyCatalog.SetBodyPrefabs(commando, huntress);
            survivorDefs = new[] { new SurvivorDef { bodyPrefab = commando }, new SurvivorDef { bodyPrefab = huntress } };
        }

        private static GameObject AddChild(GameObject parent, string name) {
            var child = new GameObject(name);
            parent.children.Add(child);
            return child;
        }
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs;
        // Each body's skins, as its ModelSkinController held them at registration.
        private static SkinDef[][] skins;

        internal static void SetBodyPrefabs(params GameObject[] prefabs) {
            bodyPrefabs = prefabs;
            skins = prefabs.Select(prefab => prefab.GetComponentInChildren<ModelSkinController>()?.skins ?? new SkinDef[0]).ToArray();
        }

        public static int FindBodyIndex(GameObject bodyPrefab) {
            return System.Array.IndexOf(bodyPrefabs, bodyPrefab);
        }

        public static SkinDef[] GetBodySkins(int bodyIndex) {
            return skins[bodyIndex];
        }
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
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public Renderer renderer;
        }
    }

    /// <summary>
    /// Only renderer infos and mesh replacements are held here. The game's SkinDef is a
    /// ScriptableObject that also holds the icon, base skins, activations and the other
    /// replacements.
    /// </summary>
    public class SkinDef : Object
    {
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
        public MeshReplacement[] meshReplacements = new MeshReplacement[0];

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Mesh mesh;
            public Renderer renderer;
        }

        public struct ProjectileGhostReplacement
        {
        }

        public struct MinionSkinReplacement
        {
        }
    }
}

namespace RoR2.Skills
{
    // Only so that the plugin's using line resolves.
    public class SkillDef
    {
    }
}

namespace On.RoR2
{
    // The generated hook of RoR2.SurvivorCatalog.Init.
    public static class SurvivorCatalog
    {
        public delegate void orig_Init();

        public delegate void hook_Init(orig_Init orig);

        public static event hook_Init Init;

        // Each handler gets the original, or the handler added before it, to call.
        internal static void Run(orig_Init original) {
            if (Init != null)
                foreach (hook_Init hook in Init.GetInvocationList()) {
                    var inner = original;
                    original = () => hook(inner);
                }
            original();
        }
    }
}
