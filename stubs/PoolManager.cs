// Stand-in for PathologicalGames' PoolManager: named pools of prefabs whose despawned copies are reused.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames {

public static class PoolManager {
	public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
}

// Sits on the pool's root object; its copies live under that root.
public class SpawnPool : MonoBehaviour {
	public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
	readonly List<(Transform prefab, Transform copy)> copies = new List<(Transform, Transform)>();

	public Transform Spawn(Transform prefab) {
		foreach (var (p, copy) in copies)
			if (p == prefab && !copy.gameObject.activeSelf) {
				copy.parent = transform;
				copy.gameObject.SetActive(true);
				return copy;
			}
		var made = Object.Instantiate(prefab);
		made.parent = transform;
		copies.Add((prefab, made));
		return made;
	}

	public void Despawn(Transform instance) => instance.gameObject.SetActive(false);
}
}
