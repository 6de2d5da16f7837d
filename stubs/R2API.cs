// Stand-in for the modding library (R2API): what the plugin names and calls.
using System;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace R2API
{
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submodules) {
        }
    }

    public static class PrefabAPI
    {
    }

    public static class SurvivorAPI
    {
    }

    public static class ResourcesAPI
    {
    }

    // Only constructed: no job loads through it.
    public class AssetBundleResourcesProvider
    {
        public AssetBundleResourcesProvider(string prefix, AssetBundle bundle) {
        }
    }

    public static class LoadoutAPI
    {
        public class SkinDefInfo
        {
            public Sprite Icon;
            public string Name;
            public string NameToken;
            public GameObject RootObject;
            public SkinDef[] BaseSkins;
            public string UnlockableName;
            public SkinDef.GameObjectActivation[] GameObjectActivations;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
            public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
        }

        public static SkinDef CreateNewSkinDef(SkinDefInfo skin) {
            // Only the name, renderer infos and mesh replacements carry over here. R2API's version
            // also sets the icon, name token, root object, base skins and the other replacement
            // arrays.
            return new SkinDef { name = skin.Name, rendererInfos = skin.RendererInfos, meshReplacements = skin.MeshReplacements };
        }
    }
}

namespace R2API.Utils
{
    // A type's static fields, public or not.
    public static class Reflection
    {
        private const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T GetFieldValue<T>(this Type type, string name) {
            return (T)type.GetField(name, Static).GetValue(null);
        }

        public static void SetFieldValue(this Type type, string name, object value) {
            type.GetField(name, Static).SetValue(null, value);
        }
    }
}
