/*
 * xUnit tests that start the plugin as the loader would, run SurvivorCatalog.Init, and check the
 * Daedric Huntress skin that BodyCatalog returns. Before each start, the config file is either
 * deleted, so the default Scarf value gets written, or prewritten with Scarf set to false. The
 * catalogs, Resources.prefabs and the Init hook event are static, so state carries over between
 * the tests in a run.
 */
using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

public class DaedricHuntressTests
{
    /// <summary>
    /// This must match the path BaseUnityPlugin builds from the plugin's GUID.
    /// </summary>
    private const string ConfigPath = "BepInEx/config/com.Garterio.DaedricHuntress.cfg";

    public DaedricHuntressTests() {
        // File.Delete and File.WriteAllText throw DirectoryNotFoundException if this folder is
        // missing.
        Directory.CreateDirectory("BepInEx/config");
    }

    // Starts the plugin as the loader does, runs Init and returns the Daedric skin from BodyCatalog.
    private static SkinDef StartAndGetDaedric() {
        new GameObject("plugin").AddComponent<DaedricHuntress.DaedricHuntress>();
        SurvivorCatalog.Init();
        var huntress = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Huntress).bodyPrefab;
        // Index 0 is the stub's "Default" skin, so the Daedric skin is expected right after it.
        var skin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(huntress))[1];
        Assert.Equal("Daedric", skin.name);
        return skin;
    }

    private static (string, string, string) Describe(CharacterModel.RendererInfo info) {
        return (info.renderer.gameObject.name, info.defaultMaterial.name, info.defaultMaterial.GetTexture("_MainTex")?.name);
    }

    [Fact]
    public void DaedricSkinReachesBodyCatalogAndDefaultScarfIsWritten() {
        File.Delete(ConfigPath);
        var skin = StartAndGetDaedric();
        Assert.Equal(new[] {
            ("Renderer 1", "matCommando(Clone)", "DaedricBowTex"),
            ("Renderer 10", "matCommando(Clone)", "DaedricTex"),
            ("Renderer 0", "InvMat", null)
        }, skin.rendererInfos.Select(Describe));
        Assert.Equal(new[] { ("Renderer 1", "DaedricBow"), ("Renderer 10", "DaedricMesh") }, skin.meshReplacements.Select(replacement => (replacement.renderer.gameObject.name, replacement.mesh.name)));
        // Bind writes a bool default through ToString, which gives "True".
        Assert.Contains("Scarf = True", File.ReadAllLines(ConfigPath));
    }

    [Fact]
    public void ScarfFalseHidesRenderer11() {
        // Convert.ChangeType parses "false" case-insensitively, so the entry reads as false. With
        // that value, the fourth renderer info is expected on Renderer 11 with InvMat and no
        // _MainTex.
        File.WriteAllText(ConfigPath, "[Huntress Scarf]\nScarf = false\n");
        Assert.Equal(("Renderer 11", "InvMat", (string)null), Describe(StartAndGetDaedric().rendererInfos[3]));
    }
}
