/*
 * Holds the game's audio sources and its mute state. Start collects the AudioSource of each child
 * of sounds_ into all_sounds. The mute and unmute buttons set muted, flip mute on every collected
 * source and swap which of btn_mute and btn_unmute is visible. Other scripts read muted; enemy
 * uses it to match a ufo's audio.
 */
using UnityEngine;

public class sounds : MonoBehaviour {
	private gameplay gameplay_script;
	public AudioSource btn;
	public AudioSource bg_homescreen;
	public AudioSource bg_homescreen_loop;
	public AudioSource spin;
	public AudioSource blast;
	public AudioSource gameover;
	public AudioSource jump;
	public AudioSource nature_sound;
	public AudioSource jump_1;
	public AudioSource jump_2;
	public AudioSource jump_3;
	public AudioSource jump_4;
	public AudioSource take_shock;
	public AudioSource ufo;
	public AudioSource character_colliding_with_enemy_bodies;
	public AudioSource die;

	public Transform sounds_;
	AudioSource[] all_sounds;
	
	public GameObject btn_mute;
	public GameObject btn_unmute;
	
	public GameObject btn_mute_;
	public GameObject btn_unmute_;

	public bool muted;
	
	void Start () {
		muted = false;
		// The array is sized once at Start, so children added to sounds_ later are not muted. Each
		// child needs an AudioSource, or the mute loops fail on a null entry.
		all_sounds = new AudioSource [sounds_.childCount];
		for (int i = 0; i<sounds_.childCount; i++) {
			all_sounds[i] = sounds_.GetChild(i).audio;
		}
		gameplay_script = GetComponent<gameplay>();
	}
	
	void Update () {
	
	}
	
	void mute_btn () {
		muted = true;
		// The click plays before the mute loop runs.
		btn.Play();
		for (int i = 0; i <sounds_.childCount; i++) {
			all_sounds[i].mute = true;
		}
		btn_mute.SetActive(false);
		btn_unmute.SetActive(true);
	}
	
	void unmute_btn () {
		muted = false;
		btn.Play();
		for (int i = 0; i <sounds_.childCount; i++) {
			all_sounds[i].mute = false;
		}
		btn_mute.SetActive(true);
		btn_unmute.SetActive(false);
	}
}
