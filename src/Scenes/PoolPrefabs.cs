/*
 * Builds pooled object templates once under a "Pool" holder below Views.PrefabRoot and records
 * them in a static list. Each Build call then creates a new ObjectRecycler, tagged
 * "ObjectRecycler", that gets its own copy of that list. Prefab registers a template named by its
 * pool key and gives it a Recyclable. Trigger, Item, Pickup and Group add colliders, powerup items
 * and particle children on top of it. The holder and the list are static and shared between calls,
 * and the holder's null check decides when Add runs again.
 */
using System.Collections.Generic;
using Lanretor.Recycler;
using Rowan.Powerups;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The ObjectRecycler's prefabs, each named by the key the code spawns it with: the coin, the pickups
    /// and their items, powerup icons and effects, splashes, trick and selection particles, Rivr rows.
    /// </summary>
    public static class PoolPrefabs
    {
        /// <summary>
        /// Unity objects compare equal to null once destroyed, so destroying the holder makes the
        /// next Build recreate all templates.
        /// </summary>
        static GameObject holder;
        static readonly List<GameObject> prefabs = new List<GameObject>();

        public static ObjectRecycler Build()
        {
            if (holder == null)
            {
                holder = new GameObject("Pool");
                holder.transform.SetParent(Views.PrefabRoot, false);
                // This clears the entries left from a destroyed holder before Add refills the
                // list.
                prefabs.Clear();
                Add();
            }
            GameObject go = new GameObject("ObjectRecycler") { tag = "ObjectRecycler" };
            ObjectRecycler recycler = go.AddComponent<ObjectRecycler>();
            // The recycler gets a copy, so changes to its list do not reach the shared static
            // list.
            recycler.prefabs = new List<GameObject>(prefabs);
            return recycler;
        }

        static void Add()
        {
            GameObject coin = Prefab("collectible_coin");
            // The coin's trigger is a 1 x 1 x 1 box.
            Trigger(coin, 1f);
            coin.AddComponent<PositionCopierToCoroutine>().copyTag = "";
            Collectable collectable = coin.AddComponent<Collectable>();
            collectable.coinValue = 1;
            collectable.collectKey = "particle_coin_collect";
            collectable.trailKey = "particle_coin_trail";

            // The items come from Item and not from Prefab, so they are not in the recycler's
            // list; each pickup reaches its item only through PowerupCollider.powerupPrefab. The
            // coin explosion item lasts 0.5 s and has a null icon key.
            Pickup("speedboost_powerup", Item<SpeedBoostApplier>(5f, "powerup_icon")).speedBoostValue = 200f;
            Pickup("coinmagnet_powerup", Item<CoinMagnetApplier>(5f, "powerup_icon")).magnetscale = 3f;
            Pickup("slomo_powerup", Item<SloMoApplier>(3f, "powerup_icon"));
            Pickup("coinexplosion_powerup", Item<CoinExplosionApplier>(0.5f, null)).explosionValue = 15;
            GameObject screenshot = Prefab("screenshot_item");
            Trigger(screenshot, 1.5f);
            screenshot.AddComponent<ScreenshotItem>();
            // "powerup_icon" is registered as its own pool entry, matching the icon key given to
            // three of the items.
            Prefab("powerup_icon");
            // The speed boost effect gets 4 particle children and the coin magnet effect gets 1.
            Group("SpeedBoostPowerupEffects", 4);
            Group("CoinMagnetPowerupEffects", 1);

            foreach (string key in new[] { "particle_coin_collect", "particle_coin_trail", "particle_trick_coinburst", "particle_trick_1", "particle_trick_2", "particle_trick_3",
                "particle_water_giant_splash", "particle_water_ripples_idle", "particle_water_exit_splash", "commonselect", "rareselect", "epicselect", "legendaryselect" })
            {
                GameObject particle = Prefab(key);
                particle.AddComponent<ParticleSystem>();
                // Each of these 13 particles gets a one-second lifetime.
                particle.AddComponent<TimedRecyclableParticle>().lifeTime = 1f;
            }
            // The river effects emitter plays, moves and returns these itself.
            foreach (string key in new[] { "ForestWaterSplashEffect", "ForestWaterBubblesEffect", "ForestWaterRipplesEffect", "PaddleSplashSmallEffect" })
            {
                // These get only a ParticleSystem with a one-second duration and no
                // TimedRecyclableParticle.
                Prefab(key).AddComponent<ParticleSystem>().main.duration = 1f;
            }

            // Bank trees: each slice's TreeSmartPlacer bakes "tree_spot" placements (a ground patch painted by
            // WeightedMaterialPlacer) whose placer puts a pooled "tree" on them, returned when the slice recycles.
            Prefab("tree");
            GameObject spot = Prefab("tree_spot");
            WeightedMaterialPlacer ground = spot.AddComponent<WeightedMaterialPlacer>();
            ground.meshRenderer = spot.AddComponent<MeshRenderer>();
            // Grass has weight 2 and mud weight 1, so grass carries twice mud's weight.
            ground.materials = new List<WeightedMaterialPlacer.WeightedMaterial>
            {
                new WeightedMaterialPlacer.WeightedMaterial { item = new Material(Shader.Find("Standard")) { name = "grass" }, weight = 2 },
                new WeightedMaterialPlacer.WeightedMaterial { item = new Material(Shader.Find("Standard")) { name = "mud" }, weight = 1 },
            };
            // The key "tree" matches the "tree" template registered above.
            spot.AddComponent<RecyclablePlacer>().key = "tree";
            foreach (string key in new[] { "rivremote", "rivrcomment" })
            {
                GameObject row = Prefab(key);
                // The RectTransform is added before RivrLayout is added and filled.
                row.AddComponent<RectTransform>();
                Views.Fill(row.AddComponent<RivrLayout>());
            }
        }

        /// <summary>An inactive-held template with a Recyclable, named by its pool key.</summary>
        static GameObject Prefab(string key)
        {
            // Prefab needs the holder to exist; it is only called from Add, after Build has
            // created it.
            GameObject go = new GameObject(key);
            go.transform.SetParent(holder.transform, false);
            go.AddComponent<Recyclable>();
            prefabs.Add(go);
            return go;
        }

        static void Trigger(GameObject go, float size)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = Vector3.one * size;
        }

        /// <summary>The item a pickup instantiates and applies to the boat.</summary>
        static T Item<T>(float duration, string iconKey) where T : PowerupItem
        {
            // The item is named after its type and is parented under the holder, but it is not
            // added to the pool list.
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.SetParent(holder.transform, false);
            T item = go.AddComponent<T>();
            item.duration = duration;
            item.iconKey = iconKey;
            return item;
        }

        static T Pickup<T>(string key, T item) where T : PowerupItem
        {
            GameObject go = Prefab(key);
            // The pickup trigger is 1.5 on each side, the same size as the screenshot item's.
            Trigger(go, 1.5f);
            go.AddComponent<PowerupCollider>().powerupPrefab = item.gameObject;
            return item;
        }

        static void Group(string key, int count)
        {
            GameObject go = Prefab(key);
            ParticleGroup group = go.AddComponent<ParticleGroup>();
            // The array gets one ParticleSystem for each child, named "particle0" up to "particle"
            // + (count - 1).
            group.particles = new ParticleSystem[count];
            for (int i = 0; i < count; i++)
            {
                GameObject child = new GameObject("particle" + i);
                child.transform.SetParent(go.transform, false);
                group.particles[i] = child.AddComponent<ParticleSystem>();
            }
        }
    }
}
