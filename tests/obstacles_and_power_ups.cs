/*
 * Checks obstacle formations, enemy hits and power-ups during a run. Each test starts a run with
 * start_run_on, then either spawns formations straight from the shared pool or lets the climb
 * spawn them. The character is driven by setting its position and velocity, or by drawing a rope.
 * Only active children of the obstacles layer count as spawned formations, so a formation that
 * goes back to the pool drops out of that list. Developer keys give instant spawns, power-ups and
 * rope landings, and until runs frames while a test waits for an event, with a time limit.
 */
using System.Linq;
using System.Text.RegularExpressions;
using PathologicalGames;
using UnityEngine;
using Xunit;
using static game;

public class obstacles_and_power_ups {
	/// <summary>
	/// Prefabs in this pool are keyed by name without the (Clone) suffix, which is why the recycle
	/// check strips it.
	/// </summary>
	static SpawnPool pool => PoolManager.Pools["pool_objects"];
	static Transform[] spawned => Enumerable.Range(0, gameplay_script.obstacles_layer.childCount).Select(gameplay_script.obstacles_layer.GetChild).Where(t => t.gameObject.activeSelf).ToArray();

	static Transform spawn(string name, float x, float y) {
		// Reparenting the formation to the obstacles layer makes it count in spawned.
		var formation = pool.Spawn(pool.prefabs[name]);
		formation.position = new Vector3(x, y, 0);
		formation.parent = gameplay_script.obstacles_layer;
		return formation;
	}

	// Puts the character at (x, y) moving at the given speed, with gravity off.
	static void send_character(float x, float y, float vx, float vy) {
		gameplay_script.character.position = new Vector3(x, y, 0);
		body.velocity = new Vector3(vx, vy, 0);
	}

	[Fact]
	public void the_climb_brings_formations_from_the_pool_that_go_back_when_far() {
		start_run_on("easy");
		// A distance of 1 makes the first formation due almost at once. After that spawn, the
		// distance is reset to at most 20 plus the formation's height.
		gameplay_script.obstacles_instantiation_distance = 1;
		play("touch 140 80", "move 340 80", "lift 340 80");
		Assert.True(until(() => spawned.Length > 0, 4));
		var formation = spawned[0];
		var script = formation.GetComponent<enemy>();
		Assert.Matches("^side_ninja_(left|right)_easy\\(Clone\\)$", formation.name);
		Assert.InRange(gameplay_script.obstacles_instantiation_distance, 0, 20 + script.height);
		// The formation appears above y 10 and no higher than the enemy instantiation point.
		Assert.InRange(formation.position.y, 10, gameplay_script.enemy_instantiation_point.position.y);
		// Once the climb leaves it behind, the formation returns to the pool more than 20 plus its
		// width from the instantiation point. The next spawn of that prefab reuses the same
		// object.
		Assert.True(until(() => !formation.gameObject.activeSelf, 10));
		Assert.Same(gameplay_script.pool_manager, formation.parent);
		Assert.True(Vector3.Distance(formation.position, gameplay_script.enemy_instantiation_point.position) > 20 + script.width);
		Assert.Same(formation, pool.Spawn(pool.prefabs[formation.name.Replace("(Clone)", "")]));
	}

	[Fact]
	public void restart_and_home_clear_the_formations() {
		start_run_on("easy");
		// Each x key spawns one formation; the play button and the home button each clear them
		// all.
		play("key x", "key x");
		Assert.Equal(2, spawned.Length);
		play("press 3_GUI play_btn");
		Assert.Empty(spawned);
		play("key x", "press 3_GUI back_to_homescreen");
		Assert.Empty(spawned);
	}

	[Fact]
	public void units_move_sideways_within_the_walls_and_a_ufo_hums_only_with_sound_on() {
		start_run_on("easy");
		// With random movement on, the first unit's x is sampled 20 times over 10 seconds. It must
		// vary by more than 1 yet stay within -6 to 6.
		gameplay_script.enemy_random_movement = true;
		var unit = spawn("red_ninja_1_formation_1", 4, 5).GetChild(0);
		var xs = Enumerable.Range(0, 20).Select(_ => { play("wait 0.5"); return unit.position.x; }).ToArray();
		Assert.True(xs.Max() - xs.Min() > 1);
		Assert.All(xs, x => Assert.InRange(x, -6, 6));
		// A UFO formation's audio source is enabled only if sound is unmuted when it spawns.
		play("press 1_GamePlay_object mute_btn");
		Assert.False(spawn("ufo_1_formation_1", 0, 5).audio.enabled);
		play("press 1_GamePlay_object unmute_btn");
		Assert.True(spawn("ufo_2_formation_1", 0, 5).audio.enabled);
	}

	[Fact]
	public void an_enemy_body_hits_and_takes_the_rope_away() {
		start_run_on("easy");
		// The ninja body is the formation's grandchild, and the body's first child carries the
		// sprite animator.
		var ninja = spawn("red_ninja_1_formation_1", 0, -5).GetChild(0).GetChild(0);
		controls_script.rope.gameObject.SetActive(true);
		// Moving right at speed 3 from just left of the formation at y -5, the character runs into
		// the body. The hit sound plays, the rope goes, and the ninja plays its take-hit clip and
		// is idle again within 0.45 s, while the character survives.
		send_character(-1.5f, -5.6f, 3, 0);
		Assert.True(until(() => sounds_script.character_colliding_with_enemy_bodies.isPlaying, 1));
		Assert.False(controls_script.rope.gameObject.activeSelf);
		var sprite = ninja.GetChild(0).GetComponent<tk2dSpriteAnimator>();
		Assert.Equal("red_ninja_take_hit", sprite.clip);
		play("wait 0.45");
		Assert.Equal("red_ninja_idle", sprite.clip);
		Assert.False(characterScript.character_died);
	}

	[Theory]
	[InlineData("red_ninja_1_formation_1", 0, false)]
	[InlineData("side_ninja_left_easy", -4.05f, false)]
	[InlineData("ufo_1_formation_1", 0, true)]
	[InlineData("red_alien_1_formation_1", 0, true)]
	public void a_head_a_shuriken_or_a_ufo_kills(string formation, float x, bool by_shock) {
		start_run_on("easy");
		spawn(formation, 0, -5);
		send_character(x, -3, 0, -3);
		Assert.True(until(() => characterScript.character_died, 1));
		Assert.Equal(by_shock, gameplay_script.character_take_shock_pose.gameObject.activeSelf);
		Assert.Equal(!by_shock, gameplay_script.blood_splash.activeSelf);
		Assert.Equal(by_shock ? "take_shock" : "die", new[] { "take_shock", "die" }.Single(n => GameObject.Find(n).audio.isPlaying));
		Assert.True(until(() => gui.gameover_screen.activeSelf, 1.5f));
	}

	[Fact]
	public void a_run_ended_by_an_enemy_counts_one_game_over() {
		start_run_on("easy");
		spawn("red_ninja_1_formation_1", 0, -5);
		send_character(0, -3, 0, -3);
		// After a fall below -16, the interstitial count must be exactly 1, so the one game over
		// is not counted twice.
		Assert.True(until(() => gameplay_script.character.position.y < -16, 5));
		Assert.Equal(1, gameplay_script.show_interstitial_add_count);
	}

	[Fact]
	public void a_ninja_body_pushes_a_falling_character_down() {
		start_run_on("easy");
		spawn("red_ninja_1_formation_1", 0, -5);
		// The character rests one frame against the ninja body at y -5.6. A velocity of -1 is then
		// set, and one frame later it has become -10.
		send_character(-0.5f, -5.6f, 0, 0);
		play("wait 0.0167");
		body.velocity = new Vector3(0, -1, 0);
		play("wait 0.0167");
		Assert.Equal(-10, body.velocity.y, 3);
	}

	[Fact]
	public void the_blade_homes_on_the_nearest_enemies_and_a_hit_enemy_comes_back_whole() {
		start_run_on("easy");
		// The blade reaches the nearer formation at (-3, 3) first: that enemy is gone within 2 s
		// while the one at (3, 8) remains. A blast sound plays, and a red smoke at alpha 0.7
		// appears.
		var far = spawn("red_alien_1_formation_1", 3, 8);
		var near = spawn("red_ninja_1_formation_1", -3, 3);
		var enemies = new[] { near, far }.Select(f => f.GetChild(0).GetChild(0).gameObject).ToArray();
		play("key b");
		Assert.True(gameplay_script.blade_power_up_running);
		Assert.True(until(() => !enemies[0].activeSelf, 2));
		Assert.True(enemies[1].activeSelf);
		Assert.True(sounds_script.blast.isPlaying);
		Assert.Equal(new Color(1, 0, 0, 0.7f), GameObject.Find("smoke(Clone)").GetComponent<tk2dSprite>().color);
		Assert.True(until(() => !enemies[1].activeSelf, 3));
		Assert.NotNull(GameObject.Find("trail(Clone)"));
		// When the blade ends, the character is launched upward at 150 and the blade is hidden.
		Assert.True(until(() => !gameplay_script.blade_power_up_running, 5));
		Assert.Equal(150, body.velocity.y, 0);
		Assert.False(gameplay_script.blade.activeSelf);
		// Respawning the hit formation returns the same object with its enemy active again.
		pool.Despawn(near);
		Assert.Same(near, pool.Spawn(pool.prefabs["red_ninja_1_formation_1"]));
		Assert.True(enemies[0].activeSelf);
	}

	[Fact]
	public void a_power_up_comes_after_each_400_of_climb() {
		start_run_on("easy");
		// Obstacles are switched off so that only a power-up can appear. With its distance at 1,
		// one starts within 4 s and the distance is reset to between 390 and 400.
		gameplay_script.obstacles_active = false;
		gameplay_script.power_up_instantiatiation_distance = 1;
		play("touch 140 80", "move 340 80", "lift 340 80");
		Assert.True(until(() => gameplay_script.blade_power_up_running || gameplay_script.long_jump_power_up_running, 4));
		Assert.InRange(gameplay_script.power_up_instantiatiation_distance, 390, 400);
	}

	[Fact]
	public void the_long_jump_doubles_the_score_rate_for_10_seconds_with_the_rocket() {
		start_run_on("easy");
		// Keys l and o start the long jump and land on the rope. The score multiplier is then 2
		// with the rocket shown, and 10.1 s in total later it is back to 1 with the rocket hidden.
		play("key l", "key o", "wait 0.5");
		Assert.Equal(2, gameplay_script.long_jump_value);
		Assert.True(gameplay_script.rocket.activeSelf);
		play("wait 9.6");
		Assert.Equal(1, gameplay_script.long_jump_value);
		Assert.False(gameplay_script.long_jump_power_up_running);
		Assert.False(gameplay_script.rocket.activeSelf);
	}

	[Fact]
	public void the_developer_keys() {
		start_run_on("easy");
		play("key z");
		// With key z, the upward speed is 10000 / 60, about 166.67, checked to two decimals.
		Assert.Equal(10000 / 60f, body.velocity.y, 2);
		play("key x");
		Assert.Single(spawned);
		play("key c");
		Assert.True(characterScript.character_helper.animation.IsPlaying("blade_power_up"));
		play("key v");
		Assert.True(characterScript.character_helper.animation.IsPlaying("idle_going_up"));
		Assert.Contains("print", output("key p"));
		play("key o");
		Assert.True(characterScript.landed_on_rope);
		play("key b");
		Assert.True(gameplay_script.blade_power_up_running);
	}

	/// <summary>
	/// Each row fixes which names generate_name may return for a difficulty and a height, set
	/// through score_float.
	/// </summary>
	[Theory]
	[InlineData("hard", 50, "^side_ninja_(left|right)_hard$")]
	[InlineData("easy", 150, "^side_ninja_(left|right)_easy$")]
	[InlineData("hard", 150, "^red_(ninja|alien)_(1_formation_1|2_formation_[1-3])$")]
	[InlineData("easy", 550, "^red_alien_3_formation_[1-3]$")]
	[InlineData("easy", 650, "^red_ninja_4_formation_[1-5]$")]
	[InlineData("easy", 850, "^ufo_1_formation_1$")]
	[InlineData("hard", 1200, "^red_(ninja|alien)_([23]_formation_[1-3]|4_formation_[1-5])$|^ufo_2_formation_[1-3]$")]
	public void generate_name_picks_formations_by_difficulty_and_height(string difficulty, float height, string names) {
		start_run_on(difficulty);
		gameplay_script.score_float = height;
		// All 60 draws must match the row's pattern and be keys of the pool.
		var picked = Enumerable.Range(0, 60).Select(_ => gameplay_script.generate_name()).ToList();
		Assert.All(picked, name => Assert.Matches(names, name));
		Assert.All(picked, name => Assert.True(pool.prefabs.ContainsKey(name)));
	}

	[Fact]
	public void a_formation_is_placed_inside_the_walls() {
		start_run_on("easy");
		// At height 650, 20 placements must all have x within -1.5 to 1.5, that is, the walls at
		// ±6 less 4.5. More than 10 distinct x values show that placement varies.
		gameplay_script.score_float = 650;
		for (int i = 0; i < 20; i++) gameplay_script.instantiate_obstacle();
		Assert.All(spawned, f => Assert.InRange(f.position.x, -6 + 4.5f, 6 - 4.5f));
		Assert.True(spawned.Select(f => f.position.x).Distinct().Count() > 10);
	}
}
