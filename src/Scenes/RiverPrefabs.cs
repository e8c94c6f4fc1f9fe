/*
 * Builds the river's map slice templates and pattern list from River.json, and returns a
 * MapSliceManager wired to them. Build parses the file on every call. The slice holder and the
 * PatternList are made only on the first call, or again once the holder has been destroyed, and
 * every later manager shares them. Patterns turns each JSON slice into a template through Slice,
 * which lays out banks, rocks, placers, a chaser path and bank placers under it. It then links
 * areas to slices and patterns to areas by key, so every key an area or pattern names must be
 * declared in the file.
 */
using System.Collections.Generic;
using System.Linq;
using Lanretor.Recycler;
using Newtonsoft.Json.Linq;
using Rowan.MapGeneration;
using UnityEngine;
using VacuumShaders.CurvedWorld;

namespace Scenes
{
    /// <summary>
    /// The river of src/Resources/River.json: map slice prefabs (banks as Land obstacles, rocks, coin and
    /// pickup placers), the areas and patterns, and the MapSliceManager that spawns them.
    /// </summary>
    public static class RiverPrefabs
    {
        /// <summary>
        /// Static so the templates outlive each Build call; the holder sits under Views.PrefabRoot,
        /// which is inactive, so slice templates stay asleep.
        /// </summary>
        static GameObject holder;
        static PatternList patterns;

        public static MapSliceManager Build()
        {
            JObject river = JObject.Parse(Data.Read("River.json"));
            // holder must exist before Patterns runs, because Slice parents every template under
            // holder.transform.
            if (holder == null)
            {
                holder = new GameObject("RiverSlices");
                holder.transform.SetParent(Views.PrefabRoot, false);
                patterns = Patterns(river);
            }
            GameObject go = new GameObject("MapSliceManager");
            MapCurveAnimator curve = go.AddComponent<MapCurveAnimator>();
            MainScene.Set(curve, "controller", go.AddComponent<CurvedWorld_Controller>());
            MainScene.Set(curve, "xRange", new Vector2(-0.002f, 0.002f));
            MainScene.Set(curve, "yRange", new Vector2(-0.002f, 0f));
            MapSliceManager manager = go.AddComponent<MapSliceManager>();
            // _masterList is the shared pattern list, while the default key and the two distances
            // are read fresh from this call's parse.
            MainScene.Set(manager, "_masterList", patterns);
            MainScene.Set(manager, "_defaultPatternKey", (string)river["defaultPattern"]);
            MainScene.Set(manager, "_spawnAheadDistance", (float)river["spawnAheadDistance"]);
            MainScene.Set(manager, "_rearCullDelta", (float)river["rearCullDelta"]);
            MainScene.Set(manager, "_animator", curve);
            return manager;
        }

        static PatternList Patterns(JObject river)
        {
            float halfWidth = (float)river["riverHalfWidth"];
            // ToDictionary throws on two slices with the same key, and every slice is built here
            // before any area looks one up.
            Dictionary<string, GameObject> slices = river["slices"].ToDictionary(s => (string)s["key"], s => Slice((JObject)s, halfWidth));
            Dictionary<string, AreaData> areas = new Dictionary<string, AreaData>();
            foreach (JToken a in river["areas"])
            {
                AreaData area = ScriptableObject.CreateInstance<AreaData>();
                area.name = (string)a["name"];
                area.sliceCount = (int)a["sliceCount"];
                // A missing flag reads as null and falls back to true.
                area.useTransitionSliceAfter = (bool?)a["useTransitionSliceAfter"] ?? true;
                // Each slice entry is an array of key, weight, then excluded previous keys:
                // ["narrow", 3, "wide"] gives weight 3 and impossiblePrevious ["wide"]. An
                // undeclared key throws KeyNotFoundException.
                area.availableSlices = a["slices"].Select(s => new AreaSlice(slices[(string)s[0]])
                {
                    spawnWeight = (int)s[1],
                    impossiblePrevious = s.Skip(2).Select(k => (string)k).ToList(),
                }).ToList();
                if (a["lastTile"] != null)
                {
                    area.lastTile = new AreaSlice(slices[(string)a["lastTile"]]) { impossiblePrevious = new List<string>() };
                }
                // Stored through the indexer, so a later area with the same name replaces the
                // earlier one.
                areas[area.name] = area;
            }
            PatternList list = ScriptableObject.CreateInstance<PatternList>();
            list.patterns = river["patterns"].Select(p =>
            {
                AreaPattern pattern = ScriptableObject.CreateInstance<AreaPattern>();
                pattern.name = pattern.key = (string)p["key"];
                // Patterns refer to areas by their name field; an unknown name throws.
                pattern.transition = areas[(string)p["transition"]];
                pattern.fixedData = p["fixedData"].Select(k => areas[(string)k]).ToList();
                pattern.randomData = p["randomData"].Select(k => areas[(string)k]).ToList();
                return pattern;
            }).ToList();
            return list;
        }

        /// <summary>A slice from z = 0 to its length: banks, rocks, coin placers and pickup placers.</summary>
        static GameObject Slice(JObject s, float halfWidth)
        {
            GameObject go = new GameObject((string)s["key"]);
            go.transform.SetParent(holder.transform, false);
            MapSlice slice = go.AddComponent<MapSlice>();
            slice.sliceLength = (float)s["length"];
            // Each bank is a box 1 wide, centred 0.5 beyond halfWidth, so its inner face lies on
            // ±halfWidth and it runs the full length. With halfWidth 3 and length 20, the left
            // bank sits at x = -3.5, z = 10 and spans x -4 to -3 and z 0 to 20.
            Obstacle(go, "BankLeft", ObstacleType.Land, -halfWidth - 0.5f, slice.sliceLength / 2, 1, slice.sliceLength);
            Obstacle(go, "BankRight", ObstacleType.Land, halfWidth + 0.5f, slice.sliceLength / 2, 1, slice.sliceLength);
            // Rock entries are x, z, width, length; an absent rocks, coins or pickups array means
            // none.
            foreach (JToken r in s["rocks"] ?? new JArray())
            {
                Obstacle(go, "Rock", ObstacleType.Stationary, (float)r[0], (float)r[1], (float)r[2], (float)r[3]);
            }
            foreach (JToken c in s["coins"] ?? new JArray())
            {
                Place<RecyclablePlacer>(go, "collectible_coin", (float)c[0], (float)c[1]);
            }
            foreach (JToken p in s["pickups"] ?? new JArray())
            {
                string key = (string)p[0];
                if (key == "powerup")
                {
                    PowerupRecycler placer = Place<PowerupRecycler>(go, key, (float)p[1], (float)p[2]);
                    // Speed and magnet get twice the weight of coin and slow motion.
                    placer.canCoin = Pair(1);
                    placer.canSpeed = Pair(2);
                    placer.canSloMo = Pair(1);
                    placer.canMagnet = Pair(2);
                }
                else if (key == "screenshot")
                {
                    // The screenshot pickup is placed under the key screenshot_item instead of its
                    // JSON key.
                    Place<ScreenshotPlacer>(go, "screenshot_item", (float)p[1], (float)p[2]);
                }
                else
                {
                    Place<RecyclablePlacer>(go, key, (float)p[1], (float)p[2]);
                }
            }
            // The chaser path runs straight along the centre line x = 0, from the slice's start to
            // its end.
            slice.chaserPath = go.AddComponent<ChaserPath>();
            slice.chaserPath.points.Add(Point(go, 0));
            slice.chaserPath.points.Add(Point(go, slice.sliceLength));
            // bankX is one unit past the bank's outer face at halfWidth + 1; halfWidth 3 gives
            // 4.5.
            BankPlacers(slice, halfWidth + 1.5f);
            return go;
        }

        /// <summary>
        /// The bank placers as the editor leaves them in the prefab: holding the slice's length (MapSlice.OnValidate)
        /// and refreshed once (while active, as in the editor), the trees baking pool "tree_spot" placements on
        /// both banks every 8 units.
        /// </summary>
        static void BankPlacers(MapSlice slice, float bankX)
        {
            TreeSmartPlacer trees = new GameObject("BankTrees").AddComponent<TreeSmartPlacer>();
            trees.treeKeys = new List<TreeSmartPlacer.TreeItem> { new TreeSmartPlacer.TreeItem { item = "tree_spot" } };
            trees.xRange = new Vector2(-bankX, bankX);
            // An x step of twice bankX goes from -bankX straight to +bankX, so each row lands once
            // per bank: bankX 4.5 gives a step of 9.
            trees.spacing = new Vector3(2 * bankX, 0, 8);
            LengthSmartPlacer pieces = new GameObject("BankPieces").AddComponent<LengthSmartPlacer>();
            pieces.placers = new List<LengthPlacer> { new LengthPlacer { prefabKey = "tree_spot", length = 4 } };
            foreach (SmartPlacer placer in new SmartPlacer[] { trees, pieces })
            {
                placer.length = slice.sliceLength;
                // UpdateLength runs before SetParent while the placer is still a top-level active
                // object; once moved, it sits inside the inactive prefab holder.
                placer.UpdateLength();
                placer.transform.SetParent(slice.transform, false);
            }
        }

        static PowerupRecycler.PowerupPair Pair(int weight)
        {
            return new PowerupRecycler.PowerupPair { enabled = true, weight = weight };
        }

        static T Place<T>(GameObject slice, string key, float x, float z) where T : RecyclablePlacer
        {
            GameObject go = new GameObject("placer_" + key);
            go.transform.SetParent(slice.transform, false);
            // Placers share the local height 0.5 with the obstacles.
            go.transform.localPosition = new Vector3(x, 0.5f, z);
            T placer = go.AddComponent<T>();
            placer.key = key;
            return placer;
        }

        static Transform Point(GameObject slice, float z)
        {
            Transform t = new GameObject("path").transform;
            t.SetParent(slice.transform, false);
            t.localPosition = new Vector3(0, 0, z);
            return t;
        }

        static void Obstacle(GameObject slice, string name, ObstacleType type, float x, float z, float width, float length)
        {
            GameObject go = new GameObject(name) { layer = MainScene.Obstacles };
            go.transform.SetParent(slice.transform, false);
            go.transform.localPosition = new Vector3(x, 0.5f, z);
            // The box is 2 high, centred at y 0.5, and spans width across x and length along z.
            go.AddComponent<BoxCollider>().size = new Vector3(width, 2, length);
            go.AddComponent<Obstacle>().type = type;
        }
    }
}
