/*
 * A pooled enemy. On its first enable it finds the spawn point and the gameplay object. When a
 * blade despawned it, it turns its children's first sub-objects back on. A "ufo" enemy matches its
 * AudioSource to the mute state. It returns itself to the "pool_objects" pool once it is more than
 * 20 plus width units from the spawn point.
 */
using UnityEngine;

public class enemy : MonoBehaviour {
	
	public float width;
	public float height;
	public bool despawned_by_blade = false;
	
	Transform enemy_instantiation_point;
	
	GameObject gameplay_object;
	gameplay gameplay_script;
	
	public string type;
	
	void OnEnable () {
		// The lookups run only on the first enable. Later enables from the pool reuse the cached
		// references.
		if (gameplay_object == null) {
			enemy_instantiation_point = GameObject.Find("enemy_instantiation_point").transform;
			gameplay_object = GameObject.Find("1_GamePlay_object");
			gameplay_script = gameplay_object.GetComponent<gameplay>();
		}
		
		
		
		if (despawned_by_blade == true) {
			for (int i = 0; i<transform.childCount; i++) {
				// Each direct child must have at least one child of its own, or GetChild(0)
				// throws.
				transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
			}
			despawned_by_blade = false;
		}
		
		if (type == "ufo") {
			if (gameplay_script.sounds_script != null) {
				if (gameplay_script.sounds_script.muted == true) {
					gameObject.GetComponent<AudioSource>().enabled = false;
				} else {
					gameObject.GetComponent<AudioSource>().enabled = true;
				}
			}
		}
	}
	
	void Update () {
		// The threshold grows with width. For width 4, the enemy despawns once it is more than 24
		// units from the spawn point.
		if (Vector3.Distance (transform.position, enemy_instantiation_point.position) > (20 + width) && gameObject.activeInHierarchy == true) {
			transform.parent = gameplay_script.pool_manager;
			PathologicalGames.PoolManager.Pools["pool_objects"].Despawn(transform);
		}
	}
}
