// Stand-in for PoolManager (Path-o-logical Games' object pooling library). Not the real library:
// a small plain replacement with the members the game calls. Despawned instances are kept,
// inactive, under the pool's transform and handed out again by the next Spawn of their prefab.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();

        // The pool registered as "TilePool", or null while there is none.
        public static SpawnPool TilePool
        {
            get
            {
                SpawnPool pool;
                return Pools.TryGetValue("TilePool", out pool) && pool != null ? pool : null;
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        sealed class Pooled
        {
            internal Transform transform;
            internal Transform prefab;
            internal bool spawned;
        }

        public string poolName = "TilePool";
        public List<Transform> prefabs = new List<Transform>();

        readonly List<Pooled> instances = new List<Pooled>();

        void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(poolName, out registered) && ReferenceEquals(registered, this))
                PoolManager.Pools.Remove(poolName);
        }

        public Transform Spawn(string prefabName)
        {
            Transform prefab = prefabs.Find(p => p != null && p.name == prefabName);
            if (prefab == null)
            {
                Debug.LogError("SpawnPool " + poolName + ": no prefab named '" + prefabName + "'.");
                return null;
            }
            instances.RemoveAll(i => i.transform == null);
            Pooled instance = instances.Find(i => !i.spawned && ReferenceEquals(i.prefab, prefab));
            if (instance == null)
            {
                int count = instances.FindAll(i => ReferenceEquals(i.prefab, prefab)).Count;
                Transform clone = Instantiate(prefab, transform);
                clone.name = prefab.name + "(Clone)" + (count + 1).ToString("000");
                instance = new Pooled { transform = clone, prefab = prefab };
                instances.Add(instance);
            }
            instance.spawned = true;
            Transform t = instance.transform;
            t.position = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.gameObject.SetActive(true);
            Broadcast(t, "OnSpawned");
            return t;
        }

        public void Despawn(Transform instance)
        {
            Pooled entry = instances.Find(i => ReferenceEquals(i.transform, instance));
            if (entry == null || instance == null)
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " not found in SpawnPool.");
                return;
            }
            if (!entry.spawned)
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " has already been despawned.");
                return;
            }
            entry.spawned = false;
            Broadcast(instance, "OnDespawned");
            instance.gameObject.SetActive(false);
            instance.SetParent(transform, false);
        }

        // As BroadcastMessage: every script on the active objects of the instance, itself and below.
        // A script moved out of the instance by an earlier receiver is skipped.
        static void Broadcast(Transform root, string message)
        {
            foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>())
                if (script != null && script.transform.IsChildOf(root)) EngineHost.CallMessage(script, message);
        }
    }
}
