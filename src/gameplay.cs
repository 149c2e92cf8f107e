/*
 * Runs an upward run: once the character reaches a fixed height, its upward velocity is turned
 * into score and into downward scrolling of the obstacle layer and three parallax layers, instead
 * of moving the character further. The same scrolled distance counts down two timers. One spawns
 * pooled obstacles, whose prefab name is picked from score bands and difficulty mode. The other
 * starts power-up coroutines: a homing blade and a long jump that doubles score and scroll speed.
 * When upward velocity turns negative, scrolling stops and controls are re-enabled. Start must run
 * first, because it finds the character, GUI, controls and sound components the other methods use,
 * then lays out the looping environment tiles.
 */
using System;
using UnityEngine;

public class gameplay : MonoBehaviour
{
	public bool obstacles_active = true;

	/// <summary>
	/// Distance in scroll units left before the next obstacle spawns. Update subtracts the scrolled
	/// distance, and instantiate_obstacle resets it to 20 plus the new obstacle's height.
	/// </summary>
	public float obstacles_instantiation_distance = 30f;

	private GameObject gui_object;

	public Transform environment;

	public Transform character;

	public game_gui game_gui_script;

	public controls controls_script;

	public character_script characterScript;

	public bool variables_set;

	public bool game_is_active;

	/// <summary>
	/// Multiplies scoring, scrolling and both spawn countdowns; at 0 nothing scrolls or scores.
	/// </summary>
	public float gameplay_speed;

	public int loop_count = 30;

	private float recorded_gameplay_speed;

	public Transform pool_manager_object;

	public Transform pool_manager;

	public int score;

	public float score_float;

	public int current_level;

	public int total_levels_unlocked;

	public sounds sounds_script;

	public Transform obstacles_layer;

	public Transform layer_1;

	public Transform layer_2;

	public Transform layer_3;

	/// <summary>
	/// Per-frame scroll amount derived from upward velocity; a negative value means the character
	/// has started falling and ends the scroll phase.
	/// </summary>
	public float character_speed;

	/// <summary>
	/// True while the character is held at the height cap and the world scrolls beneath it instead.
	/// </summary>
	public bool environment_should_move;

	public Transform enemy_instantiation_point;

	public bool falling_proof;

	public bool apply_upward_force;

	public int rand_1;

	public int rand_2;

	public int rand_3;

	public string name;

	public string rand_string;

	/// <summary>
	/// Set by stop_blade_coroutine after 5 seconds; blade_coroutine checks it only between targets.
	/// </summary>
	public bool stop_blade_powerup;

	public int active_area;

	public bool area_changed;

	public bool blade_power_up_running;

	public GameObject character_feet_collider;

	public GameObject character_body_collider;

	public Transform rope_mid_point;

	private enemy enemy_script;

	public bool first_jump_animation_running;

	public bool character_jumping_first_time = true;

	public Transform create_rope_collider;

	public Transform character_take_shock_pose;

	public GameObject speed_effect_1;

	public GameObject speed_effect_2;

	public bool enemy_random_movement;

	public GameObject blade;

	/// <summary>
	/// Scroll distance until the next power-up; it counts down like the obstacle distance and
	/// restarts at 400.
	/// </summary>
	public float power_up_instantiatiation_distance;

	/// <summary>
	/// Multiplier on score and scroll speed: 2 during the long jump power-up and 1 after it; at 0
	/// neither moves.
	/// </summary>
	public int long_jump_value;

	public bool long_jump_power_up_running;

	public GameObject rocket;

	public GameObject blood_splash;

	public GameObject new_record;

	public bool new_record_notification_shown;

	public int no_of_times_game_has_been_played;

	public int show_interstitial_add_count;

	public string difficulty_mode;

	private void Start()
	{
		Physics.IgnoreLayerCollision(8, 9, true);
		no_of_times_game_has_been_played = 0;
		show_interstitial_add_count = 0;
		character = GameObject.Find("7_character").transform;
		gui_object = GameObject.Find("3_GUI");
		game_gui_script = gui_object.GetComponent<game_gui>();
		controls_script = GetComponent<controls>();
		sounds_script = GetComponent<sounds>();
		characterScript = character.GetComponent<character_script>();
		// Parenting the rope and its end points to layer_1 makes them scroll with that layer.
		controls_script.rope.parent = layer_1;
		controls_script.rope_start_point.parent = layer_1;
		controls_script.rope_end_point.parent = layer_1;
		// Lays out all five areas once, leaving area 1 active.
		arrange_environment();
	}

	private void Update()
	{
		// The keyboard shortcuts below trigger forces, spawns, animations and power-ups directly,
		// and they run even when no game is active.
		if (Input.GetKeyUp("z"))
		{
			character.rigidbody.AddForce(0f, 10000f, 0f);
		}
		if (Input.GetKeyUp("x"))
		{
			instantiate_obstacle();
		}
		if (Input.GetKeyUp("c"))
		{
			characterScript.character_helper.animation.Play("blade_power_up");
		}
		if (Input.GetKeyUp("v"))
		{
			characterScript.character_helper.animation.Play("idle_going_up");
		}
		if (Input.GetKeyUp("b"))
		{
			StartCoroutine("blade_coroutine", 0);
			stop_blade_powerup = false;
		}
		if (Input.GetKeyUp("l"))
		{
			StartCoroutine("long_jump_power_up_coroutine", 0);
		}
		if (Input.GetKeyUp("o"))
		{
			characterScript.StartCoroutine(characterScript.character_landed_on_rope(true));
			print("character_landed_on_rope");
		}
		if (Input.GetKeyUp("p"))
		{
			temp();
		}
		if (!game_is_active)
		{
			return;
		}
		if (apply_upward_force)
		{
			character.rigidbody.velocity = character.transform.up * 4f;
		}
		// Spawning waits for the countdown to go negative, so at most one obstacle is spawned per
		// frame.
		if (obstacles_instantiation_distance < 0f && obstacles_active)
		{
			instantiate_obstacle();
		}
		if (power_up_instantiatiation_distance < 0f)
		{
			// The int overload of Range excludes 4, giving 1, 2 or 3: blade on 1 or 3 (two chances
			// in three), long jump on 2.
			int power_up = UnityEngine.Random.Range(1, 4);
			if (power_up == 1 || power_up == 3)
			{
				StartCoroutine(blade_coroutine());
			}
			if (power_up == 2)
			{
				StartCoroutine(long_jump_power_up_coroutine());
			}
			power_up_instantiatiation_distance = 400f;
		}
		// Turns the visual model toward its horizontal direction: -30 degrees when moving right,
		// 30 when moving left; at zero x velocity the last facing stays.
		if (character.rigidbody.velocity.x > 0f)
		{
			characterScript.character_helper.transform.localEulerAngles = new Vector3(0f, -30f, 0f);
		}
		if (character.rigidbody.velocity.x < 0f)
		{
			characterScript.character_helper.transform.localEulerAngles = new Vector3(0f, 30f, 0f);
		}
		// Once the first jump has finished, the character may not rise above local y -1.5;
		// reaching that height starts the scroll phase, and further rise is turned into world
		// movement.
		if (!first_jump_animation_running && character.localPosition.y > -1.5f)
		{
			environment_should_move = true;
			character.localPosition = new Vector3(character.localPosition.x, -1.5f, character.localPosition.z);
		}
		if (environment_should_move)
		{
			// Shows the record banner once per run, only when a nonzero best exists and the score
			// passes it.
			if (score > PlayerPrefs.GetInt("best") && !new_record_notification_shown && PlayerPrefs.GetInt("best") != 0)
			{
				StartCoroutine(show_new_record_notification());
				new_record_notification_shown = true;
			}
			// Example: y velocity 20, a 0.02 s frame, speed 1 and long jump 1 give character_speed
			// 0.05, add 0.2 to score_float and subtract 0.2 from both countdowns; the countdowns
			// ignore long_jump_value.
			character_speed = character.rigidbody.velocity.y / 8f * Time.deltaTime * gameplay_speed * long_jump_value;
			score_float += character.rigidbody.velocity.y / 2f * Time.deltaTime * gameplay_speed * long_jump_value;
			// Rounding up makes any positive progress show at least 1.
			score = (int)Mathf.Ceil(score_float);
			obstacles_instantiation_distance -= character.rigidbody.velocity.y / 2f * Time.deltaTime * gameplay_speed;
			power_up_instantiatiation_distance -= character.rigidbody.velocity.y / 2f * Time.deltaTime * gameplay_speed;
			game_gui_script.score_textmesh_component.text = "" + score + " M";
			move_environment();
		}
		// Falling ends the scroll phase: a normal fall plays a fast flip before the coming_down
		// pose, while a wall hit, death or rope landing skips the flip.
		if (character_speed < 0f && environment_should_move)
		{
			environment_should_move = false;
			controls_script.controls_active = true;
			if (!characterScript.collision_with_Side_walls_occured && !characterScript.character_died && !characterScript.landed_on_rope)
			{
				characterScript.character_helper.animation.Play("flip");
				characterScript.character_helper.animation["flip"].speed = 2.5f;
				StartCoroutine(play_character_coming_down_animation(true));
			}
			else
			{
				StartCoroutine(play_character_coming_down_animation(false));
			}
		}
		// Clamps the character to no lower than local y -9.5 while falling_proof is set.
		if (character.localPosition.y < -9.5f && falling_proof)
		{
			character.localPosition = new Vector3(character.localPosition.x, -9.5f, character.localPosition.z);
		}
	}

	/// <summary>
	/// Waits five half-second steps, 2.5 s in total, with no other effect.
	/// </summary>
	public System.Collections.IEnumerator temp_coroutine()
	{
		for (int i = 0; i < 5; i++)
		{
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void temp()
	{
		StartCoroutine(temp_coroutine());
		print("print");
	}

	public System.Collections.IEnumerator show_new_record_notification()
	{
		new_record.SetActive(true);
		yield return new WaitForSeconds(2f);
		new_record.SetActive(false);
	}

	/// <summary>
	/// With wait, it delays by half the flip's play time (length 1 s at speed 2.5 gives 0.2 s),
	/// then rechecks state, so a rope landing or death during the delay keeps its own animation.
	/// </summary>
	public System.Collections.IEnumerator play_character_coming_down_animation(bool wait)
	{
		if (wait)
		{
			yield return new WaitForSeconds(characterScript.character_helper.animation["flip"].length / characterScript.character_helper.animation["flip"].speed / 2f);
		}
		if (!characterScript.landed_on_rope && !characterScript.character_died)
		{
			characterScript.character_helper.animation.Play("coming_down");
		}
	}

	public void despawn_everything()
	{
		// Tagged enemy objects sit two levels below the pooled instance, so the grandparent is
		// what goes back to the pool; inactive ones are skipped.
		foreach (GameObject enemy_object in GameObject.FindGameObjectsWithTag("enemy"))
		{
			if (enemy_object.activeInHierarchy)
			{
				PathologicalGames.PoolManager.Pools["pool_objects"].Despawn(enemy_object.transform.parent.parent);
			}
		}
	}

	public void instantiate_obstacle()
	{
		Transform obstacle_prefab = PathologicalGames.PoolManager.Pools["pool_objects"].prefabs[generate_name()];
		Transform obstacle_instance = PathologicalGames.PoolManager.Pools["pool_objects"].Spawn(obstacle_prefab);
		obstacle_instance.position = enemy_instantiation_point.position;
		enemy_script = obstacle_instance.GetComponent<enemy>();
		// The random x offset keeps the obstacle's full width within -6..6 of the spawn point; for
		// example, width 4 gives an offset in -4..4.
		obstacle_instance.Translate(UnityEngine.Random.Range(-6f + enemy_script.width / 2f, 6f - enemy_script.width / 2f), 0f, 0f, Space.World);
		obstacle_instance.parent = obstacles_layer;
		// Taller obstacles push the next spawn further away.
		obstacles_instantiation_distance = 20f + enemy_script.height;
	}

	/// <summary>
	/// Builds the prefab key from rand_string, rand_2 and rand_3 according to score_float bands.
	/// The rand fields persist between calls, so a score exactly on a band edge such as 300 matches
	/// no band and reuses the previous values.
	/// </summary>
	public string generate_name()
	{
		// Fallback key, replaced below in every path.
		string prefab_name = "red_ninja_4_formation_5";
		if (difficulty_mode == "hard" && score_float > 100f && score_float < 300f)
		{
			rand_1 = UnityEngine.Random.Range(1, 3);
			rand_2 = UnityEngine.Random.Range(1, 3);
			rand_3 = UnityEngine.Random.Range(1, 4);
			enemy_random_movement = true;
		}
		if (difficulty_mode == "easy" && score_float > 200f && score_float < 300f)
		{
			rand_1 = UnityEngine.Random.Range(1, 3);
			rand_2 = UnityEngine.Random.Range(1, 3);
			rand_3 = UnityEngine.Random.Range(1, 4);
			enemy_random_movement = true;
		}
		// Range(1, 4) followed by folding 3 into 2 makes rand_2 equal 2 twice as often as 1.
		if (score_float > 300f && score_float < 500f)
		{
			rand_1 = UnityEngine.Random.Range(1, 3);
			rand_2 = UnityEngine.Random.Range(1, 4);
			if (rand_2 == 3)
			{
				rand_2 = 2;
			}
			rand_3 = UnityEngine.Random.Range(1, 4);
			enemy_random_movement = true;
		}
		if (score_float > 500f && score_float < 600f)
		{
			rand_1 = 2;
			rand_2 = 3;
			rand_3 = UnityEngine.Random.Range(1, 4);
			enemy_random_movement = true;
		}
		if (score_float > 600f && score_float < 700f)
		{
			// Example at score 650: red_ninja with count 4 and variant 1 to 5, giving a name such
			// as red_ninja_4_formation_3.
			rand_1 = 1;
			rand_2 = 4;
			rand_3 = UnityEngine.Random.Range(1, 6);
			enemy_random_movement = true;
		}
		if (score_float > 700f && score_float < 800f)
		{
			rand_1 = 2;
			rand_2 = 4;
			rand_3 = UnityEngine.Random.Range(1, 6);
			enemy_random_movement = true;
		}
		if (score_float > 800f && score_float < 900f)
		{
			rand_1 = 3;
			rand_2 = 1;
			rand_3 = 1;
			enemy_random_movement = false;
		}
		if (score_float > 900f && score_float < 1000f)
		{
			rand_1 = 3;
			rand_2 = 2;
			rand_3 = UnityEngine.Random.Range(1, 4);
			enemy_random_movement = false;
		}
		if (score_float > 1000f && score_float < 1100f)
		{
			rand_1 = 3;
			rand_2 = 2;
			rand_3 = UnityEngine.Random.Range(1, 4);
			enemy_random_movement = true;
		}
		// Beyond 1100 the enemy kind is random. A ufo forces count 2; a ninja or alien with count
		// 2 or 3 draws variants 1 to 3, and with count 4 draws variants 1 to 5.
		if (score_float > 1100f)
		{
			rand_1 = UnityEngine.Random.Range(1, 4);
			rand_2 = UnityEngine.Random.Range(2, 5);
			if (rand_1 == 1 || rand_1 == 2)
			{
				if (rand_2 == 2 || rand_2 == 3)
				{
					rand_3 = UnityEngine.Random.Range(1, 4);
				}
			}
			if (rand_1 == 1 || rand_1 == 2)
			{
				if (rand_2 == 4)
				{
					rand_3 = UnityEngine.Random.Range(1, 6);
				}
			}
			if (rand_1 == 3)
			{
				rand_2 = 2;
				rand_3 = UnityEngine.Random.Range(1, 4);
			}
			enemy_random_movement = true;
		}
		// Count 1 formations only use variant 1.
		if (rand_2 == 1)
		{
			rand_3 = 1;
		}
		if (rand_1 == 1)
		{
			rand_string = "red_ninja";
		}
		if (rand_1 == 2)
		{
			rand_string = "red_alien";
		}
		if (rand_1 == 3)
		{
			rand_string = "ufo";
		}
		prefab_name = rand_string + "_" + rand_2 + "_formation_" + rand_3;
		// Early in a run the side ninja prefabs override the formation name: below 100 in hard
		// mode and below 200 in easy mode.
		if (difficulty_mode == "hard" && score_float < 100f)
		{
			rand_1 = UnityEngine.Random.Range(1, 3);
			if (rand_1 == 1)
			{
				prefab_name = "side_ninja_right_hard";
			}
			if (rand_1 == 2)
			{
				prefab_name = "side_ninja_left_hard";
			}
			enemy_random_movement = false;
		}
		if (difficulty_mode == "easy" && score_float < 200f)
		{
			rand_1 = UnityEngine.Random.Range(1, 3);
			if (rand_1 == 1)
			{
				prefab_name = "side_ninja_right_easy";
			}
			if (rand_1 == 2)
			{
				prefab_name = "side_ninja_left_easy";
			}
			enemy_random_movement = false;
		}
		return prefab_name;
	}

	public void move_environment()
	{
		// Layers scroll at factors 5, 4.2 and 3.6 for parallax, and obstacles move with layer_1.
		// For example, character_speed 0.05 at speed 1 moves layer_1 down 0.25 and layer_3 down
		// 0.18.
		obstacles_layer.Translate(0f, -5f * gameplay_speed * character_speed, 0f);
		layer_1.Translate(0f, -5f * gameplay_speed * character_speed, 0f);
		layer_2.Translate(0f, -4.2f * gameplay_speed * character_speed, 0f);
		layer_3.Translate(0f, -3.6f * gameplay_speed * character_speed, 0f);
	}

	public void character_first_jump()
	{
		StartCoroutine(character_first_jump_coroutine());
	}

	/// <summary>
	/// Carries the character from its start pose to the rope. Colliders and gravity are off and
	/// controls are disabled until it reaches rope_mid_point, and first_jump_animation_running
	/// keeps Update's height cap from acting meanwhile.
	/// </summary>
	public System.Collections.IEnumerator character_first_jump_coroutine()
	{
		game_gui_script.rate_us_screen.SetActive(false);
		sounds_script.nature_sound.Stop();
		sounds_script.bg_homescreen_loop.Play();
		first_jump_animation_running = true;
		float target_distance = 100f;
		character_feet_collider.SetActive(false);
		character_body_collider.SetActive(false);
		character.rigidbody.useGravity = false;
		character_jumping_first_time = false;
		controls_script.controls_active = false;
		characterScript.character_helper.animation.Play("land_on_rope");
		characterScript.character_helper.animation["land_on_rope"].speed = 1f;
		yield return new WaitForSeconds(characterScript.character_helper.animation["land_on_rope"].length);
		characterScript.character_helper.animation.Play("jump_from_rope");
		if (rope_mid_point.position.x - character.position.x > 0f)
		{
			characterScript.character_helper.transform.localEulerAngles = new Vector3(0f, -30f, 0f);
		}
		else
		{
			characterScript.character_helper.transform.localEulerAngles = new Vector3(0f, 30f, 0f);
		}
		// Steers toward the rope's midpoint at 15 units per second until within 0.5; a horizontal
		// gap above 0.9 adds a world-up lift proportional to the gap.
		while (target_distance > 0.5f)
		{
			target_distance = Vector3.Distance(rope_mid_point.position, character.position);
			character.LookAt(rope_mid_point);
			character.GetChild(0).LookAt(characterScript.temp_cube_2);
			if (rope_mid_point.position.x - character.position.x < -0.9f || rope_mid_point.position.x - character.position.x > 0.9f)
			{
				character.Translate(0f, Mathf.Abs(rope_mid_point.position.x - character.position.x) * Time.deltaTime * 4f, 0f, Space.World);
			}
			character.Translate(0f, 0f, 15f * Time.deltaTime, Space.Self);
			yield return new WaitForSeconds(0.001f);
		}
		// Velocity is cleared before the rotation is reset, then a small downward speed is set
		// before gravity returns.
		character.rigidbody.velocity = new Vector3(0f, 0f, 0f);
		reset_character();
		character.rigidbody.velocity = new Vector3(0f, -2f, 0f);
		character.rigidbody.useGravity = true;
		character_feet_collider.SetActive(true);
		character_body_collider.SetActive(true);
		first_jump_animation_running = false;
		create_rope_collider.localPosition = new Vector3(0f, -2.5f, 0f);
	}

	public void reset_character()
	{
		character.localEulerAngles = new Vector3(0f, 180f, 0f);
		character.GetChild(0).localEulerAngles = new Vector3(0f, 0f, 0f);
	}

	/// <summary>
	/// Doubles score and scroll gain through long_jump_value for 10 seconds, then hides the rocket
	/// and restores the multiplier to 1.
	/// </summary>
	public System.Collections.IEnumerator long_jump_power_up_coroutine()
	{
		long_jump_power_up_running = true;
		long_jump_value = 2;
		yield return new WaitForSeconds(10f);
		rocket.SetActive(false);
		long_jump_power_up_running = false;
		long_jump_value = 1;
	}

	public System.Collections.IEnumerator stop_blade_coroutine()
	{
		yield return new WaitForSeconds(5f);
		stop_blade_powerup = true;
	}

	/// <summary>
	/// Blade power-up: with gravity and colliders off, it repeatedly homes on the nearest enemy at
	/// 90 units per second and removes it with a tinted smoke puff. It pauses 0.2 s before the next
	/// target, until stop_blade_coroutine sets the flag after 5 seconds.
	/// </summary>
	public System.Collections.IEnumerator blade_coroutine()
	{
		characterScript.cancel_speed_effect();
		speed_effect_2.SetActive(true);
		blade_power_up_running = true;
		sounds_script.spin.Play();
		stop_blade_powerup = false;
		character.rigidbody.useGravity = false;
		characterScript.character_helper.animation.Play("blade_power_up");
		character_feet_collider.SetActive(false);
		character_body_collider.SetActive(false);
		// Started by name so that StopCoroutine("trail") below can end the endless trail loop.
		StartCoroutine("trail", 0);
		StartCoroutine("stop_blade_coroutine", 0);
		blade.SetActive(true);
		while (!stop_blade_powerup)
		{
			if (!characterScript.character_helper.animation.IsPlaying("blade_power_up"))
			{
				characterScript.character_helper.animation.Play("blade_power_up");
			}
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
			// With no enemies present, the character just rises at 100 units per second.
			character.rigidbody.velocity = new Vector3(0f, 100f, 0f);
			if (enemies.Length > 0)
			{
				// A linear scan finds the enemy nearest the character.
				Transform closest_enemy = enemies[0].transform;
				if (enemies.Length > 1)
				{
					int j = 0;
					while (j < enemies.Length - 1)
					{
						if (Vector3.Distance(character.position, enemies[j + 1].transform.position) < Vector3.Distance(character.position, closest_enemy.position))
						{
							closest_enemy = enemies[j + 1].transform;
						}
						j++;
					}
				}
				float target_distance = 100f;
				character.LookAt(enemies[0].transform);
				// The stop flag is not checked here, so a homing run in progress completes before
				// the power-up ends.
				while (target_distance > 4f)
				{
					target_distance = Vector3.Distance(closest_enemy.position, character.position);
					character.LookAt(closest_enemy);
					character.GetChild(0).LookAt(characterScript.temp_cube_2);
					character.rigidbody.velocity = character.transform.forward * 90f;
					yield return new WaitForSeconds(0.01f);
				}
				// Keeps a fifth of the vertical speed after the hit.
				character.rigidbody.velocity = new Vector3(0f, character.rigidbody.velocity.y / 5f, 0f);
				// Marks the hit on the enemy component two levels up before hiding the hit child.
				enemy_script = closest_enemy.parent.parent.GetComponent<enemy>();
				enemy_script.despawned_by_blade = true;
				closest_enemy.gameObject.SetActive(false);
				Transform smoke_prefab = PathologicalGames.PoolManager.Pools["pool_objects"].prefabs["smoke"];
				Transform smoke_instance = PathologicalGames.PoolManager.Pools["pool_objects"].Spawn(smoke_prefab);
				sounds_script.blast.Play();
				// Smoke colour follows enemy type: red for ninjas, magenta for aliens and orange
				// for ufos.
				if (enemy_script.type == "ninja" || enemy_script.type == "side_ninja")
				{
					smoke_instance.GetComponent<tk2dSprite>().color = new Color(1f, 0f, 0f, 0.7f);
				}
				if (enemy_script.type == "alien")
				{
					smoke_instance.GetComponent<tk2dSprite>().color = new Color(1f, 0f, 0.9f, 0.7f);
				}
				if (enemy_script.type == "ufo")
				{
					smoke_instance.GetComponent<tk2dSprite>().color = new Color(1f, 0.5f, 0f, 0.85f);
				}
				smoke_instance.position = closest_enemy.position;
				smoke_instance.GetComponent<tk2dSpriteAnimator>().Stop();
				smoke_instance.GetComponent<tk2dSpriteAnimator>().Play("smoke");
				StartCoroutine(despawn(smoke_instance, 0.4f));
			}
			yield return new WaitForSeconds(0.2f);
		}
		speed_effect_2.SetActive(false);
		reset_character();
		character.rigidbody.useGravity = true;
		character_feet_collider.SetActive(true);
		character_body_collider.SetActive(true);
		StopCoroutine("trail");
		blade_power_up_running = false;
		sounds_script.spin.Stop();
		blade.SetActive(false);
		characterScript.character_helper.animation.Play("idle_going_up");
		// Ends with a strong upward launch at 150.
		character.rigidbody.velocity = new Vector3(0f, 150f, 0f);
	}

	/// <summary>
	/// Drops a pooled trail sprite at the character every 0.1 s, each despawned after 1 s; the loop
	/// ends only through StopCoroutine.
	/// </summary>
	public System.Collections.IEnumerator trail()
	{
		while (true)
		{
			Transform trail_prefab = PathologicalGames.PoolManager.Pools["pool_objects"].prefabs["trail"];
			Transform trail_instance = PathologicalGames.PoolManager.Pools["pool_objects"].Spawn(trail_prefab);
			trail_instance.position = character.position;
			trail_instance.Translate(0f, 1f, 0f, Space.World);
			// Parenting to layer_3 makes the trail scroll with the far layer.
			trail_instance.parent = layer_3;
			// localEulerAngles reports -30 as 330, so only the 30 degree, leftward facing mirrors
			// the trail.
			if (Mathf.Abs(characterScript.character_helper.transform.localEulerAngles.y - 30f) < 1f)
			{
				trail_instance.localEulerAngles = new Vector3(0f, 180f, 0f);
			}
			else
			{
				trail_instance.localEulerAngles = new Vector3(0f, 0f, 0f);
			}
			trail_instance.animation.Stop();
			trail_instance.animation.Play("trail");
			StartCoroutine(despawn(trail_instance, 1f));
			yield return new WaitForSeconds(0.1f);
		}
	}

	public System.Collections.IEnumerator despawn(Transform object_to_despawn, float time)
	{
		yield return new WaitForSeconds(time);
		// Reparents to the pool root first so the object does not stay under a scrolling layer;
		// objects that are already inactive are not despawned again.
		object_to_despawn.parent = pool_manager;
		if (object_to_despawn.gameObject.activeInHierarchy)
		{
			PathologicalGames.PoolManager.Pools["pool_objects"].Despawn(object_to_despawn);
		}
	}

	/// <summary>
	/// Environment children from index 1 each hold two tiles that point to each other as partners.
	/// Each tile's child 0 is sized from a loopable image piece, and children 1 and up are areas.
	/// All areas are hidden, then only for_which_area is shown and its pieces are stacked.
	/// </summary>
	public void arrange_loopable_objects(int for_which_area)
	{
		active_area = for_which_area;
		for (int i = 1; i < environment.childCount; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				for (int k = 1; k < environment.GetChild(i).GetChild(j).childCount; k++)
				{
					// k starts at 1, so child 0 stays visible.
					environment.GetChild(i).GetChild(j).GetChild(k).gameObject.SetActive(false);
				}
			}
		}
		for (int i = 1; i < environment.childCount; i++)
		{
			float stacked_height = 0f;
			for (int j = 0; j < 2; j++)
			{
				// stacked_height carries tile 0's total into tile 1's position, so tile 1 sits
				// directly on top: pieces of height 10 and 20 put tile 1 at y 30.
				environment.GetChild(i).GetChild(j).localPosition = new Vector3(0f, stacked_height, 0f);
				environment.GetChild(i).GetChild(j).GetComponent<loopable_collider>().active_area = for_which_area;
				if (j == 0)
				{
					environment.GetChild(i).GetChild(j).GetComponent<loopable_collider>().partner_loopable_object = environment.GetChild(i).GetChild(j + 1);
				}
				if (j == 1)
				{
					environment.GetChild(i).GetChild(j).GetComponent<loopable_collider>().partner_loopable_object = environment.GetChild(i).GetChild(j - 1);
				}
				// Reset so the pieces inside each area stack from 0.
				stacked_height = 0f;
				environment.GetChild(i).GetChild(j).GetChild(for_which_area).gameObject.SetActive(true);
				for (int k = 0; k < environment.GetChild(i).GetChild(j).GetChild(for_which_area).childCount; k++)
				{
					environment.GetChild(i).GetChild(j).GetChild(for_which_area).GetChild(k).gameObject.SetActive(true);
					environment.GetChild(i).GetChild(j).GetChild(for_which_area).GetChild(k).localPosition = new Vector3(0f, stacked_height, 0f);
					stacked_height += environment.GetChild(i).GetChild(j).GetChild(for_which_area).GetChild(k).GetComponent<BoxCollider>()
						.bounds.size.y;
					// A piece tagged env_loopable_image moves child 0 to its position and scales
					// it to its height, and that height becomes the area's loopable length.
					if (environment.GetChild(i).GetChild(j).GetChild(for_which_area).GetChild(k)
						.tag == "env_loopable_image")
					{
						environment.GetChild(i).GetChild(j).GetChild(0).localPosition = environment.GetChild(i).GetChild(j).GetChild(for_which_area)
							.GetChild(k).localPosition;
						environment.GetChild(i).GetChild(j).GetChild(0).localScale = new Vector3(1f, environment.GetChild(i).GetChild(j).GetChild(for_which_area)
							.GetChild(k).GetComponent<BoxCollider>()
							.bounds.size.y, 1f);
						environment.GetChild(i).GetChild(j).GetChild(for_which_area).GetComponent<area>().loopable_area_length = environment.GetChild(i).GetChild(j).GetChild(for_which_area)
							.GetChild(k).GetComponent<BoxCollider>()
							.bounds.size.y;
					}
				}
				// total_area_length is the sum of all piece heights in the area.
				environment.GetChild(i).GetChild(j).GetChild(for_which_area).GetComponent<area>().total_area_length = stacked_height;
			}
		}
	}

	public void arrange_environment()
	{
		layer_1.localPosition = new Vector3(0f, 0f, 10f);
		layer_2.localPosition = new Vector3(0f, 0f, 30f);
		layer_3.localPosition = new Vector3(0f, 0f, 50f);
		// Descending order measures every area and ends with area 1 as the shown, active one.
		for (int area_number = 5; area_number > 0; area_number--)
		{
			arrange_loopable_objects(area_number);
		}
	}
}
