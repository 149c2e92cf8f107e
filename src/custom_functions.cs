using UnityEngine;
using System.Collections;

public class custom_functions : MonoBehaviour {
	
	public GameObject temp;

	// Use this for initialization
	void Start () {
		// Debug listing of temp's children; skipped when temp is unassigned.
		if(temp != null) {
			for(int i = 0; i < temp.transform.childCount; i++) {
				print(temp.transform.GetChild(i).name);	
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Plain-method entry point; the coroutine runs on this component and stops if it is disabled
	/// or destroyed.
	/// </summary>
	public void initiate_custom_animation_system(Transform object_to_play_animation_on, string animation_name) {
		StartCoroutine(initiate_custom_animation_system_coroutine(object_to_play_animation_on, animation_name));
	}
	
	public IEnumerator initiate_custom_animation_system_coroutine(Transform object_to_play_animation_on, string animation_name) {
		
		float animation_length = object_to_play_animation_on.GetComponent<Animation>()[animation_name].length;
		
		float recorded_time = Time.realtimeSinceStartup;
	
		bool animation_completed = false;
		
		while(animation_completed == false) {
			
			object_to_play_animation_on.GetComponent<Animation>().Play(animation_name);
			
			// With speed 0 the clip only advances through the time set below.
			object_to_play_animation_on.GetComponent<Animation>()[animation_name].speed = 0;
			
			// drive the animation time by realtimeSinceStartup so it plays independent of timeScale
			object_to_play_animation_on.GetComponent<Animation>()[animation_name].time = Time.realtimeSinceStartup - recorded_time;
			
			// Ends on the first step past the clip length, so the last time set slightly
			// overshoots its end.
			if(Time.realtimeSinceStartup - recorded_time > animation_length) {
				animation_completed = true;
			}
			
			// Resumes next frame; a WaitForSeconds would never end while timeScale is 0.
			yield return null;
		}
	}
}
