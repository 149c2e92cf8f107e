using UnityEngine;
using System.Collections;

public class character_script : MonoBehaviour {
	
	// this script has alot of functionality, the jump, controling the character motion, playing character animations, and some parts of the collisions
	
	private gameplay gameplay_script;

	private sounds sounds_script;
	private controls controls_script;

	private int horizontal_force_direction = 1;
	public float horizontal_force_intensity = 1;
	private float vertical_force_intensity = 1;
	
	// a general purpose variable to store the direction
	private float direction = 1;
	
	// get the game manager object
	private GameObject gameplay_object;
	
	public GameObject character_helper;
	
	// store the tag of the object this script is currently attached to
	private string self_tag;
	
	public bool character_died;

	[HideInInspector]
	public Transform self_transform;

	[HideInInspector]
	public Transform tk2dcamera_game;
	
	// to avoid jumining off the rope again when character is on it
	public bool landed_on_rope;
	
	// to check for collisions for a short period after landing on the rope
	private bool check_for_collisions;
	
	[HideInInspector]
	public bool collision_with_Side_walls_occured;
	
	//game character colliders, switched off while jumping off the rope
	public GameObject box_1, box_2, box_3, box_4, box_5, box_6, box_7;
	
	// to store the name of the object which was collided with
	private string collided_object_tag;
	
	
	public Transform temp_cube, temp_cube_2;
	
	private bool speed_effect_running;
	
	void Start () {
		
		self_tag = tag;
		
		self_transform = transform;
		
		// get the game manager object first, and then the game physics script it has
		gameplay_object = GameObject.Find("1_GamePlay_object");
		gameplay_script = gameplay_object.GetComponent<gameplay>();
		sounds_script = gameplay_object.GetComponent<sounds>();
		controls_script = gameplay_object.GetComponent<controls>();
	}
	
	
	void Update () {
		
		// Nothing below runs once gameplay_script.game_is_active is false, so animations and the
		// landing push freeze with it.
		if(gameplay_script.game_is_active == true) {
			
			if(check_for_collisions == true) {
				// During the landing window the character is pinned down at -6 each frame so it
				// sinks into the rope instead of bouncing off; character_landed_on_rope clears the
				// flag after 0.48 s.
				GetComponent<Rigidbody>().velocity = new Vector3(0, -6, 0);
			}
			
			// Idle poses are picked only when no other clip is playing, so flip, land, jump and
			// spin always finish first.
			if(character_helper.GetComponent<Animation>().isPlaying == false) {
				
				// play idle
				if((GetComponent<Rigidbody>().velocity.y > 0) && (speed_effect_running == false)) {
					character_helper.GetComponent<Animation>().Play("idle_going_up");
				}
				
				// play free dive animation
				if((GetComponent<Rigidbody>().velocity.y < 0) && (landed_on_rope == false) && (character_died == false)) {
					character_helper.GetComponent<Animation>().Play("idle_coming_down");
					cancel_speed_effect();
					if(gameplay_script.long_jump_power_up_running == true) {
						gameplay_script.rocket.SetActive(false);
					}
				}
				
			}
			
		}
		
	}
	
	/// <summary>
	/// Expects the collided collider's parent to hold the enemy sprite animator as its first child.
	/// The hit pose lasts 0.4 s for "ninja" and 0.8 s for "alien"; any other name does nothing.
	/// </summary>
	public IEnumerator collided_with_enemy_body(string enemy_name, Transform collided_transform) {
		
		if(enemy_name == "ninja") {								
			collided_transform.parent.GetChild(0).GetComponent<tk2dSpriteAnimator>().Play("red_ninja_take_hit");
						
			yield return new WaitForSeconds(0.4f);
			
			collided_transform.parent.GetChild(0).GetComponent<tk2dSpriteAnimator>().Play("red_ninja_idle");
		}
		
		if(enemy_name == "alien") {								
			collided_transform.parent.GetChild(0).GetComponent<tk2dSpriteAnimator>().Play("red_alien_take_hit");
						
			yield return new WaitForSeconds(0.8f);
			
			collided_transform.parent.GetChild(0).GetComponent<tk2dSpriteAnimator>().Play("red_alien_idle");
		}
		
	}
	
	/// <summary>
	/// Death sequence: colliders off and motion frozen, a short pose, then gravity back with the
	/// die clip, and the game-over screen 0.6 s later.
	/// </summary>
	public IEnumerator character_must_die(bool died_by_shock) {
				
		gameplay_script.character_feet_collider.SetActive(false);
		gameplay_script.character_body_collider.SetActive(false);
		
		GetComponent<Rigidbody>().useGravity = false;
				
		GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
		
		cancel_speed_effect();
		
		// stop the running animation only when not shocked, otherwise it stays on top of the shock pose
		if(died_by_shock == false) {
			character_helper.GetComponent<Animation>().Stop();
			
			// play sound
			sounds_script.die.Play();
			
			yield return new WaitForSeconds(0.3f);
		
			// Hides the blood splash that OnCollisionEnter turned on right after starting this
			// coroutine.
			gameplay_script.blood_splash.SetActive(false);
		}
				
		if(died_by_shock == true) {
			sounds_script.take_shock.Play();
			
			gameplay_script.character_take_shock_pose.gameObject.SetActive(true);
			
			character_helper.SetActive(false);
			
			// find out froward direction and then set the back poistion for action
			if(Mathf.Abs(character_helper.transform.localEulerAngles.y - 30) < 1) {
				gameplay_script.character_take_shock_pose.localEulerAngles = new Vector3(0, 180, 0);
			}
			
			if(Mathf.Abs(character_helper.transform.localEulerAngles.y - (360 - 30)) < 1) {
				gameplay_script.character_take_shock_pose.localEulerAngles = new Vector3(0, 0, 0);
			}
			
			yield return new WaitForSeconds(0.6f);
			
			sounds_script.take_shock.Stop();
			
			character_helper.SetActive(true);
			
			gameplay_script.character_take_shock_pose.gameObject.SetActive(false);
		}
		
		// Gravity comes back only here, so the die clip plays while the body drops.
		GetComponent<Rigidbody>().useGravity = true;

		character_helper.GetComponent<Animation>().Play("die");
		
		yield return new WaitForSeconds(0.6f);
		
		gameplay_script.game_gui_script.show_gameover_screen();
		
	}
	
	
	void OnCollisionStay(Collision collision_object) {
		
		string obj_tag = collision_object.collider.tag;
		
		// While pressed on a ninja body and moving down, the fall speed is set to -10 so the
		// character slides off instead of resting there.
		if(obj_tag == "red_ninja_body_collider") {
			if(GetComponent<Rigidbody>().velocity.y < 0) {
				GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, -10, 0);
			}
		}
		
	}
	
	void OnCollisionEnter(Collision collision_object) {
		
		// get the tag of the collided object
		collided_object_tag = collision_object.collider.tag;
		
		//--------------------------- character let's play------------------------
		
		if((collided_object_tag == "red_ninja_body_collider") || (collided_object_tag == "red_alien_body_collider") || (collided_object_tag == "side_ninja_body_collider")) {
			
			sounds_script.character_colliding_with_enemy_bodies.Play();
			
			controls_script.rope.gameObject.SetActive(false);
			
			controls_script.rope_start_point.gameObject.SetActive(false);
			
			controls_script.rope_end_point.gameObject.SetActive(false);
			
			cancel_speed_effect();
		}
		
		if(((collided_object_tag == "ufo_collider")) || (collided_object_tag == "red_alien_head_collider")) {
			// character_died makes the death sequence start once, even if several lethal colliders
			// are touched.
			if(character_died == false) {
				character_died = true;
				
				// play killed by shock animation
				StartCoroutine(character_must_die(true));
			}
		}
		
		if(((collided_object_tag == "shuriken_collider")) || (collided_object_tag == "red_ninja_head_collider")) {
			if(character_died == false) {
				character_died = true;
				
				// play died animation
				StartCoroutine(character_must_die(false));
							
				// The coroutine above runs up to its first wait before this line, and it turns the
				// splash off again 0.3 s later.
				gameplay_script.blood_splash.SetActive(true);
				
				// play the blood splash 
				gameplay_script.blood_splash.transform.GetChild(0).GetComponent<tk2dSpriteAnimator>().Stop();
				
				gameplay_script.blood_splash.transform.GetChild(0).GetComponent<tk2dSpriteAnimator>().Play("blood_splash");
				
				// transform to the collided position
				gameplay_script.blood_splash.transform.position = new Vector3(collision_object.contacts[0].point.x, collision_object.contacts[0].point.y, -2);
			}
		}
		
		if(collided_object_tag == "red_ninja_body_collider") {
			StartCoroutine(collided_with_enemy_body("ninja", collision_object.collider.transform));
		}
		
		if(collided_object_tag == "red_alien_body_collider") {
			StartCoroutine(collided_with_enemy_body("alien", collision_object.collider.transform));
		}
		
		//----------------------------- other objects please do welcome character --------------------
		
		if(collided_object_tag == "ground") {
			
			// close the the gui
			gameplay_script.game_gui_script.show_gameover_screen();

		}
		
		// landed_on_rope stays true until the bounce coroutine ends, so touching the rope again
		// mid-bounce never starts a second bounce.
		if((collided_object_tag == "rope") && (landed_on_rope == false)) {
			StartCoroutine(character_landed_on_rope(true));
		}
		
		// landed on the rope rounded corners
		if((collided_object_tag == "rope_ends") && (landed_on_rope == false)) {
			StartCoroutine(character_landed_on_rope(false));
		
			// move tge character to the center of the rounded corner
			self_transform.position = new Vector3(collision_object.collider.transform.position.x, self_transform.position.y, 0);
			// Snaps x onto the rounded corner's centre and lifts 0.5 units; passing false skips
			// the rope bend.
			self_transform.Translate(0, 0.5f, 0, Space.World);
		}
		
		
		//------------------------------collision function with side walls---------------
		if(collided_object_tag == "left_side_collider") {
			
			// A fast impact keeps its horizontal relative speed; a slow one is pushed at a fixed 4
			// away from the wall. Vertical speed is damped by 1.1, e.g. 11 becomes 10.
			if(Mathf.Abs(collision_object.relativeVelocity.x) > 4f) {
				GetComponent<Rigidbody>().velocity = new Vector3(collision_object.relativeVelocity.x, GetComponent<Rigidbody>().velocity.y/1.1f, 0);
			}
			else {
				GetComponent<Rigidbody>().velocity = new Vector3(4, GetComponent<Rigidbody>().velocity.y/1.1f, 0);
			}
			
			// -30 is the yaw used for rightward jumps in determining_horizontal_force_direction.
			character_helper.transform.localEulerAngles =  new Vector3(0, -30, 0);
			
			// play flip animation
			character_helper.GetComponent<Animation>().Play("flip");
			
			character_helper.GetComponent<Animation>()["flip"].speed = 2.5f;
			
			// Stays true until the next rope landing resets it.
			collision_with_Side_walls_occured = true;
			
			cancel_speed_effect();
		}
		
		if(collided_object_tag == "right_side_collider") {
						
			if(Mathf.Abs(collision_object.relativeVelocity.x) > 4f) {
				GetComponent<Rigidbody>().velocity = new Vector3(collision_object.relativeVelocity.x, GetComponent<Rigidbody>().velocity.y/1.1f, 0);
			}
			else {
				GetComponent<Rigidbody>().velocity = new Vector3(-4, GetComponent<Rigidbody>().velocity.y/1.1f, 0);
			}
			
			character_helper.transform.localEulerAngles =  new Vector3(0, 30, 0);
			
			// play flip animation
			character_helper.GetComponent<Animation>().Play("flip");
			
			character_helper.GetComponent<Animation>()["flip"].speed = 2.5f;
			
			collision_with_Side_walls_occured = true;
			
			cancel_speed_effect();
		}
		
	}
	
	
	/// <summary>
	/// Bounce timeline: 0.48 s pinned with x frozen, launch at y 30 with colliders off, real
	/// vertical speed 0.12 s later, and controls back after a further 0.5 s.
	/// </summary>
	public IEnumerator character_landed_on_rope(bool landed_on_rope_local) {		
									
		gameplay_script.character_body_collider.SetActive(false);
		
		// stop taking inputs
		controls_script.controls_active = false;
		
		// play the land on rope animation
		// temporarily freezing x and z position to avoid the bounceback
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
		
		landed_on_rope = true;
		
		check_for_collisions = true;
		
		collision_with_Side_walls_occured = false;
		
		// bend the rope
		if(landed_on_rope_local == true) {
			if(controls_script.rope.localScale.z > 0.3f) {
				// play rope beading animation
				controls_script.rope.GetChild(0).GetComponent<Animation>().Play("bend");
				controls_script.rope.GetChild(0).GetComponent<Animation>()["bend"].speed = 3.5f;
			}
		}
		// play waiting animation
		character_helper.GetComponent<Animation>().Play("land_on_rope");
		character_helper.GetComponent<Animation>()["land_on_rope"].speed = 3.5f;
		
		// find out the about horizontal forcee force direction
		determining_horizontal_force_direction();
		
		yield return new WaitForSeconds(0.03f);
		
		yield return new WaitForSeconds(0.45f);
		
		// remove the x position freeze
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;

		if(gameplay_script.long_jump_power_up_running == true) {
			gameplay_script.rocket.SetActive(true);
		}
		
		// remvoe the collision checking
		check_for_collisions = false;
		
		disable_box_colliders();
		
		
		// The int overload excludes the upper bound, so this is 1 or 2.
		int jump_sound = Random.Range(1, 3);
		
		if(jump_sound == 1) {
			sounds_script.jump_1.Play();
		}
		
		if(jump_sound == 2) {
			sounds_script.jump_4.Play();
		}
		
		// Shorter ropes jump higher: scale z 1 gives 150, z 0.3 gives 185, z 4 gives 0.
		vertical_force_intensity = (4 - controls_script.rope.localScale.z)*50;
		
		if(character_died == false) {
			// Horizontal speed is twice the intensity, so the cap of 25 gives at most 50.
			GetComponent<Rigidbody>().velocity = new Vector3(horizontal_force_intensity * horizontal_force_direction * 2, 30, 0);
		}
		
		// Negative speed plays the bend backwards, straightening the rope.
		controls_script.rope.GetChild(0).GetComponent<Animation>()["bend"].speed = -1f;
		
		controls_script.rope.GetChild(0).GetComponent<Animation>().Play("bend");
		
		if(character_died == false) {
			// play jump animation
			character_helper.GetComponent<Animation>().Play("jump_from_rope");
		}
		
		if(character_died == false) {
			// check for speed effect
			check_for_speed_effect(controls_script.rope.localScale.z, landed_on_rope_local);
		}
		
		yield return new WaitForSeconds(0.12f);
		
		if(character_died == false) {
			gameplay_script.character_body_collider.SetActive(true);
			
			// Sets y outright, so a boost added by check_for_speed_effect lasts only the preceding
			// 0.12 s.
			GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, vertical_force_intensity, 0);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		enable_box_colliders();
		
		if(character_died == false) {
			controls_script.controls_active = true;
		}
		
		landed_on_rope = false;
		
	}
	
	/// <summary>
	/// Maps rope pitch (0–90 or 270–360) and yaw (near 90 or 270) to a direction and strength;
	/// intensity = tilt/4 × (1 + scale z). For example, tilt 40 and z 1 give 20. When no case
	/// matches, such as pitch exactly 0, the previous values stay.
	/// </summary>
	public void determining_horizontal_force_direction() {
		
		// going right
		if(controls_script.rope.localEulerAngles.x > 0) {
			if(controls_script.rope.localEulerAngles.x < 90) {
				if(controls_script.rope.localEulerAngles.y > 80) {
					if(controls_script.rope.localEulerAngles.y < 100) {
						
						horizontal_force_direction = 1;
						
						horizontal_force_intensity = ((controls_script.rope.localEulerAngles.x)/4 * (1 + controls_script.rope.localScale.z));
						
						// rotate character
						character_helper.transform.localEulerAngles = new Vector3(0, -30, 0);
					}
				}
			}
		}
		
		if(controls_script.rope.localEulerAngles.x > (360 - 90)) {
			if(controls_script.rope.localEulerAngles.x < 360) {
				if(controls_script.rope.localEulerAngles.y > 260) {
					if(controls_script.rope.localEulerAngles.y < 280) {
						
						horizontal_force_direction = 1;
						
						horizontal_force_intensity = (((360 - controls_script.rope.localEulerAngles.x))/4 * (1 + controls_script.rope.localScale.z));
						
						// rotate character
						character_helper.transform.localEulerAngles = new Vector3(0, -30, 0);
					}
				}
			}
		}
		
		
		
		
		
		// going left
		if(controls_script.rope.localEulerAngles.x > (360 - 90)) {
			if(controls_script.rope.localEulerAngles.x < 360) {
				if(controls_script.rope.localEulerAngles.y > 80) {
					if(controls_script.rope.localEulerAngles.y < 100) {
						
						horizontal_force_direction = -1;
						
						horizontal_force_intensity = (((360 - controls_script.rope.localEulerAngles.x))/4 * (1 + controls_script.rope.localScale.z));
						
						// rotate character
						character_helper.transform.localEulerAngles = new Vector3(0, 30, 0);
					}
				}
			}
		}
		
		if(controls_script.rope.localEulerAngles.x > 0) {
			if(controls_script.rope.localEulerAngles.x < 90) {
				if(controls_script.rope.localEulerAngles.y > 260) {
					if(controls_script.rope.localEulerAngles.y < 280) {
						
						horizontal_force_direction = -1;
						
						horizontal_force_intensity = (((controls_script.rope.localEulerAngles.x))/4 * (1 + controls_script.rope.localScale.z));
						
						// rotate character
						character_helper.transform.localEulerAngles = new Vector3(0, 30, 0);
					}
				}
			}
		}
		
		// clamp so the character does not fly away to space
		if(horizontal_force_intensity > 25) {
			horizontal_force_intensity = 25;
		}
		
	}
	
		
	/// <summary>
	/// Length tiers: below 0.3 gets both effects and +50; 0.3–0.4 gets one effect, +20 and jump_2;
	/// 0.4–0.5 only spins with jump_3. Exactly 0.3, 0.4 or 0.5 and above get nothing.
	/// landed_on_rope_local is not read.
	/// </summary>
	public void check_for_speed_effect(float rope_length, bool landed_on_rope_local) {
		
		if(rope_length < 0.3) {
			// set the common speed effect
			if(gameplay_script.long_jump_power_up_running == false) {
				gameplay_script.speed_effect_1.SetActive(true);
			}
			
			gameplay_script.speed_effect_2.SetActive(true);
			
			// play spin animation
			character_helper.GetComponent<Animation>().Play("spin");
			
			speed_effect_running = true;
			
			// give a small boost like how it works in flappy bird
			GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, GetComponent<Rigidbody>().velocity.y + 50, 0);
		}
		
		if(rope_length < 0.4 && rope_length > 0.3) {
			
			// set the common speed effect
			if(gameplay_script.long_jump_power_up_running == false) {
				gameplay_script.speed_effect_1.SetActive(true);
			}
			
			// play spin animation
			character_helper.GetComponent<Animation>().Play("spin");
			
			speed_effect_running = true;
			
			// give a small boost like how it works in flappy bird
			GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, GetComponent<Rigidbody>().velocity.y + 20, 0);
			
			// Replaces the random jump sound with this tier's own sound.
			sounds_script.jump_1.Stop();
			sounds_script.jump_4.Stop();
			
			sounds_script.jump_2.Play();
		}
		
		if(rope_length < 0.5 && rope_length > 0.4) {
			
			// play spin animation
			character_helper.GetComponent<Animation>().Play("spin");
			
			speed_effect_running = true;
			
			sounds_script.jump_1.Stop();
			sounds_script.jump_4.Stop();
			
			sounds_script.jump_3.Play();
		}
		
	}
	
	public void cancel_speed_effect() {
		
		speed_effect_running = false;
		
		gameplay_script.speed_effect_1.SetActive(false);
		
		gameplay_script.speed_effect_2.SetActive(false);
		
		// The rocket is hidden here too, so every cancel also ends the power-up visual.
		gameplay_script.rocket.SetActive(false);
	}
	
	/// <summary>
	/// Turns off all seven box colliders for the launch; enable_box_colliders restores them. Every
	/// box field must be assigned.
	/// </summary>
	public void disable_box_colliders() {
		box_1.GetComponent<BoxCollider>().enabled = false;
		box_2.GetComponent<BoxCollider>().enabled = false;
		box_3.GetComponent<BoxCollider>().enabled = false;
		box_4.GetComponent<BoxCollider>().enabled = false;
		box_5.GetComponent<BoxCollider>().enabled = false;
		box_6.GetComponent<BoxCollider>().enabled = false;
		box_7.GetComponent<BoxCollider>().enabled = false;
	}
	
	public void enable_box_colliders() {
		box_1.GetComponent<BoxCollider>().enabled = true;
		box_2.GetComponent<BoxCollider>().enabled = true;
		box_3.GetComponent<BoxCollider>().enabled = true;
		box_4.GetComponent<BoxCollider>().enabled = true;
		box_5.GetComponent<BoxCollider>().enabled = true;
		box_6.GetComponent<BoxCollider>().enabled = true;
		box_7.GetComponent<BoxCollider>().enabled = true;
		
	}
}
