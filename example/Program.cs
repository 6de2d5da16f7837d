// The start: does the loader's and the game's part, then prints Huntress's skins from BodyCatalog.
using System;
using RoR2;
using UnityEngine;

// Adds the plugin component before SurvivorCatalog.Init, so that anything it hooks from Awake is
// in place when the bodies are built. It then lists each Huntress skin with its renderer infos and
// mesh replacements.
new GameObject("DaedricHuntress").AddComponent<DaedricHuntress.DaedricHuntress>();
SurvivorCatalog.Init();

var huntress = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Huntress).bodyPrefab;
foreach (var skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(huntress))) {
    Console.WriteLine("Skin " + skin.name);
    foreach (var info in skin.rendererInfos)
        Console.WriteLine($"  renderer info: {info.renderer.gameObject.name}: material {info.defaultMaterial.name}, _MainTex {info.defaultMaterial.GetTexture("_MainTex")?.name ?? "none"}");
    foreach (var replacement in skin.meshReplacements)
        Console.WriteLine($"  mesh replacement: {replacement.renderer.gameObject.name}: mesh {replacement.mesh.name}");
}
