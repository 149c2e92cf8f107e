/*
 * Plays the core loop of a run on easy with obstacles off and checks it: the first line and the
 * jump, the climb with scrolling and score, the turn and the fall, wall bounces, game over with
 * the best score, the rating prompt and ads, and how a rope's angle and length shape the jump.
 * Every test starts a run through start_run, drives input as text commands given to play, lets
 * frames pass with until or a wait, and then reads state from the game's scripts and GUI objects.
 * The at and line helpers turn world points into touch positions, so each test is written in world
 * units.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static game;

public class core_loop {
	// Screen pixels of a world point (the camera shows x -6..6 and y -10..10 on 480 × 800 pixels).
	static string at(float x, float y) => $"{(x + 6) * 40} {(y + 10) * 40}";

	/// <summary>
	/// One straight stroke: touch at the first point, then move to and lift at the second point.
	/// For example, line(0, -7, 4, -5) touches at "240 120" and lifts at "400 200".
	/// </summary>
	static string[] line(float x1, float y1, float x2, float y2) => new[] { "touch " + at(x1, y1), "move " + at(x2, y2), "lift " + at(x2, y2) };

	// A run on easy with no obstacles or power-ups in the way.
	static void start_run(params string[] commands) {
		start_run_on("easy");
		// Obstacles are switched off before any command plays, so nothing gets in the way of the
		// drawn line or the climb.
		gameplay_script.obstacles_active = false;
		play(commands);
	}

	static Animation helper_animation => characterScript.character_helper.animation;

	[Fact]
	public void the_first_line_stops_growing_at_2_3_and_the_character_jumps_to_its_middle_and_bounces() {
		// The drag runs 5.5 units, from x -5.5 to 0, and the rope already stops at a length of
		// 2.2. Moving further, to x 5.5, leaves it at 2.2.
		start_run("touch " + at(-5.5f, -8), "move " + at(0, -8));
		Assert.Equal(2.2f, controls_script.rope.localScale.z, 3);
		play("move " + at(5.5f, -8), "lift " + at(5.5f, -8));
		Assert.Equal(2.2f, controls_script.rope.localScale.z, 3);
		Assert.True(gameplay_script.first_jump_animation_running);
		Assert.True(until(() => !gameplay_script.first_jump_animation_running, 2));
		Assert.InRange(Vector3.Distance(gameplay_script.rope_mid_point.position, gameplay_script.character.position), 0, 0.5f);
		Assert.True(characterScript.landed_on_rope);
		Assert.Equal(RigidbodyConstraints.FreezePositionX, body.constraints & RigidbodyConstraints.FreezePositionX);
		// The bounce speed is (4 - rope length) × 50, so the 2.2 rope gives 1.8 × 50 = 90. The
		// range allows 0.2 below that for frame timing.
		Assert.True(until(() => body.velocity.y > 31, 1));
		Assert.InRange(body.velocity.y, (4 - 2.2f) * 50 - 0.2f, (4 - 2.2f) * 50);
	}

	/// <summary>
	/// Each line starts at (0, -7) and goes by (dx, dy). Slopes of 2/4 (about 26.6°) up or down are
	/// accepted. A rise of 2/3 (about 33.7°) or a drop of 3/4 (about 36.9°) is rejected, which
	/// brings back the prompt to draw a line and the notice.
	/// </summary>
	[Theory]
	[InlineData(4, -2, true)]
	[InlineData(4, 1, true)]
	[InlineData(-4, 1, true)]
	[InlineData(4, 2, true)]
	[InlineData(3, 2, false)]
	[InlineData(4, -3, false)]
	public void the_first_line_must_lie_within_the_codes_angles(float dx, float dy, bool jumps) {
		start_run(line(0, -7, dx, -7 + dy));
		Assert.Equal(jumps, gameplay_script.first_jump_animation_running);
		Assert.Equal(jumps, controls_script.rope.gameObject.activeSelf);
		Assert.Equal(!jumps, gui.text_draw_a_line.activeSelf && gui.homescreen.activeSelf);
		Assert.Equal(!jumps, gui.mini_notification.activeSelf);
		if (!jumps) Assert.Equal("Please Draw A Straight Line", gui.mini_notification.transform.GetChild(0).GetComponent<tk2dTextMesh>().text);
	}

	[Fact]
	public void a_touch_outside_the_draw_area_starts_nothing() {
		// The touch is at y = 5, which is outside the area where a line can start, so no hold
		// begins and no rope appears.
		start_run("touch " + at(0, 5));
		Assert.False(controls_script.mouse_held_down);
		Assert.False(controls_script.rope.gameObject.activeSelf);
	}

	[Fact]
	public void landing_on_a_rope_end_snaps_onto_it() {
		start_run();
		controls_script.rope_end_point.gameObject.SetActive(true);
		controls_script.rope_end_point.position = new Vector3(2, -6, -0.5f);
		// The character falls from 0.4 units to the right of the rope end, and it should finish
		// with its x exactly on the end's x of 2.
		gameplay_script.character.position = new Vector3(2.4f, -4, 0);
		body.useGravity = true;
		Assert.True(until(() => characterScript.landed_on_rope, 2));
		Assert.Equal(2, gameplay_script.character.position.x, 3);
	}

	[Fact]
	public void the_climb_holds_the_character_scrolls_the_layers_and_counts_the_score() {
		start_run(line(-2.5f, -8, 2.5f, -8));
		// The best is set to 5 after the run starts, so the climb passes it and the new-record
		// badge shows.
		PlayerPrefs.SetInt("best", 5);
		Assert.True(until(() => gameplay_script.environment_should_move, 3));
		play("wait 0.3");
		var layers = new[] { gameplay_script.layer_1, gameplay_script.layer_2, gameplay_script.layer_3 };
		var start = layers.Select(l => l.position.y).ToArray();
		play("wait 0.5");
		var moved = layers.Select((l, i) => start[i] - l.position.y).ToArray();
		// The layers scroll at different speeds. Over the same 0.5 s, layer_2 moves 4.2/5 and
		// layer_3 moves 3.6/5 of layer_1's distance.
		Assert.Equal(4.2f / 5, moved[1] / moved[0], 3);
		Assert.Equal(3.6f / 5, moved[2] / moved[0], 3);
		// The character is held near local y -1.5. It may drift upward by at most one frame's
		// rise, taken as velocity.y / 60.
		Assert.InRange(gameplay_script.character.localPosition.y, -1.5f, -1.5f + body.velocity.y / 60 + 0.01f);
		Assert.Equal((int)Mathf.Ceil(gameplay_script.score_float), gameplay_script.score);
		Assert.Equal(gameplay_script.score + " M", gui.score_textmesh_component.text);
		Assert.True(gameplay_script.new_record.activeSelf);
		play("wait 2");
		// The badge hides after about 2 s, and the shown flag stays set so the badge does not come
		// back in this run.
		Assert.False(gameplay_script.new_record.activeSelf);
		Assert.True(gameplay_script.new_record_notification_shown);
	}

	[Fact]
	public void when_the_climb_turns_the_controls_return_and_a_line_below_catches_the_fall() {
		start_run(line(-2.5f, -8, 2.5f, -8));
		Assert.True(until(() => gameplay_script.environment_should_move, 3));
		// Controls are turned off and sideways speed is zeroed, so the climb goes straight up
		// until it turns.
		controls_script.controls_active = false;
		body.velocity = new Vector3(0, body.velocity.y, 0);
		Assert.True(until(() => !gameplay_script.environment_should_move, 15));
		Assert.True(controls_script.controls_active);
		Assert.True(helper_animation.IsPlaying("flip"));
		play("wait 0.55");
		Assert.True(helper_animation.IsPlaying("coming_down"));
		Assert.True(until(() => gameplay_script.character.position.y < -2.5f, 3));
		var x = gameplay_script.character.position.x;
		// A 4-unit line drawn at y -5, centred under the falling character, must catch it. Within
		// 0.7 s it is rising again.
		play(line(x - 2, -5, x + 2, -5));
		Assert.True(until(() => characterScript.landed_on_rope, 2));
		play("wait 0.7");
		Assert.True(body.velocity.y > 0);
	}

	[Fact]
	public void the_background_loops_each_segment_and_moves_through_the_areas() {
		start_run(line(-2.5f, -8, 2.5f, -8));
		play("wait 2");
		// A forced upward speed of 250 carries the character through every area before the climb
		// turns. Each frame, any change of area or loop count is recorded.
		body.velocity = new Vector3(0, 250, 0);
		var areas = new List<int> { gameplay_script.active_area };
		var loops = new List<int> { gameplay_script.loop_count };
		while (body.velocity.y > 0) {
			Engine.frame();
			if (areas.Last() != gameplay_script.active_area) areas.Add(gameplay_script.active_area);
			if (loops.Last() != gameplay_script.loop_count) loops.Add(gameplay_script.loop_count);
		}
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, areas);
		// Each of the first three loop runs counts 3, 2, 1, 0 before the area changes. After that
		// the count starts at 99999999 and keeps counting down.
		Assert.Equal(new[] { 3, 2, 1, 0, 3, 2, 1, 0, 3, 2, 1, 0, 99999999, 99999998 }, loops.Take(14));
		Assert.All(Enumerable.Range(0, 2).Select(gameplay_script.layer_1.GetChild), s => Assert.InRange(s.position.y, -40, 20));
	}

	[Theory]
	[InlineData(-8, 8)]
	[InlineData(-2, 4)]
	public void a_side_wall_sends_the_character_back(float speed, float back) {
		start_run();
		gameplay_script.character.position = new Vector3(-5, -5, 0);
		body.velocity = new Vector3(speed, 11, 0);
		Assert.True(until(() => characterScript.collision_with_Side_walls_occured, 2));
		Assert.Equal(back, body.velocity.x);
		Assert.Equal(10, body.velocity.y, 3);
		Assert.Equal(330, characterScript.character_helper.transform.localEulerAngles.y);
		Assert.True(helper_animation.IsPlaying("flip"));
	}

	[Fact]
	public void falling_to_the_ground_ends_the_run() {
		start_run();
		body.useGravity = true;
		gameplay_script.character.position = new Vector3(0, -10, 0);
		Assert.True(until(() => gui.gameover_screen.activeSelf, 2));
		Assert.False(gameplay_script.game_is_active);
		play("wait 3");
		// The interstitial counter is checked 3 s after the game-over screen appears.
		Assert.Equal(1, gameplay_script.show_interstitial_add_count);
	}

	[Fact]
	public void game_over_keeps_a_strictly_higher_best_and_play_starts_a_new_run() {
		start_run();
		PlayerPrefs.SetInt("best", 10);
		// A score equal to the best is not a new best, so the screen still shows 10 M and there is
		// no offer to submit.
		gameplay_script.score = 10;
		gui.show_gameover_screen();
		Assert.False(gui.submit_highscore_notification_shown);
		Assert.Equal("10 M", gui.best_text.GetComponent<tk2dTextMesh>().text);
		gameplay_script.score = 25;
		gameplay_script.long_jump_value = 2;
		gui.show_gameover_screen();
		Assert.Same(gui.gameover_screen.transform, gui.score_textmesh.transform.parent);
		Assert.Equal(25, PlayerPrefs.GetInt("best"));
		Assert.Equal("25 M", gui.best_text.GetComponent<tk2dTextMesh>().text);
		Assert.True(gui.submit_highscore_notification_shown);
		Assert.StartsWith("do you want to submit your score", notice);
		// The new best also lowers long_jump_value from 2 to 1.
		Assert.Equal(1, gameplay_script.long_jump_value);
		play("press 3_GUI notification_cancel_button", "press 3_GUI play_btn");
		Assert.Same(gui.tk2dcamera_gui.transform, gui.score_textmesh.transform.parent);
		Assert.True(gameplay_script.game_is_active);
		Assert.False(gui.gameover_screen.activeSelf);
	}

	[Fact]
	public void game_over_asks_for_a_rating_every_fifth_time_and_shows_an_interstitial_every_fourth() {
		start_run();
		var rate = new List<bool>();
		var ads = new List<bool>();
		// Ten game overs in a row. The rating screen is hidden before each one so that only a
		// fresh prompt counts. Setting rate_btn_pressed before the eighth stops the tenth from
		// asking. Ads are expected at the fourth and eighth.
		for (int i = 0; i < 10; i++) {
			gui.rate_us_screen.SetActive(false);
			if (i == 7) PlayerPrefs.SetInt("rate_btn_pressed", 1);
			ads.Add(output(gui.show_gameover_screen).Contains("[chartboost] interstitial shown"));
			rate.Add(gui.rate_us_screen.activeSelf);
			if (i == 3) play("wait 1");
		}
		Assert.Equal(new[] { false, false, false, false, true, false, false, false, false, false }, rate);
		Assert.Equal(new[] { false, false, false, true, false, false, false, true, false, false }, ads);
	}

	[Theory]
	[InlineData(20, 90, 1, 1, 10, 330)]
	[InlineData(340, 270, 1, 1, 10, 330)]
	[InlineData(340, 90, 0.5f, -1, 7.5f, 30)]
	[InlineData(20, 270, 1, -1, 10, 30)]
	[InlineData(80, 90, 1, 1, 25, 330)]
	[InlineData(0, 90, 1, 1, 5, 330)]
	public void the_ropes_angle_gives_the_horizontal_direction_and_strength(float pitch, float yaw, float length, int direction, float strength, float facing) {
		start_run();
		// A first call with a known rope sets the same prior state before each case is measured.
		controls_script.rope.localEulerAngles = new Vector3(10, 90, 0);
		controls_script.rope.localScale = new Vector3(1, 1, 1);
		characterScript.determining_horizontal_force_direction();
		controls_script.rope.localEulerAngles = new Vector3(pitch, yaw, 0);
		controls_script.rope.localScale = new Vector3(1, 1, length);
		characterScript.determining_horizontal_force_direction();
		Assert.Equal(direction, field<int>(characterScript, "horizontal_force_direction"));
		Assert.Equal(strength, characterScript.horizontal_force_intensity, 3);
		Assert.Equal(facing, characterScript.character_helper.transform.localEulerAngles.y);
	}

	[Theory]
	[InlineData(0.2f, true, true, 50, null)]
	[InlineData(0.35f, true, false, 20, "jump_2")]
	[InlineData(0.45f, false, false, 0, "jump_3")]
	[InlineData(0.5f, false, false, 0, null)]
	public void short_ropes_give_the_speed_effects(float length, bool effect_1, bool effect_2, float boost, string sound) {
		start_run();
		body.velocity = new Vector3(0, 10, 0);
		characterScript.check_for_speed_effect(length, true);
		Assert.Equal((effect_1, effect_2), (gameplay_script.speed_effect_1.activeSelf, gameplay_script.speed_effect_2.activeSelf));
		Assert.Equal(10 + boost, body.velocity.y);
		Assert.Equal(boost > 0 || sound != null, helper_animation.IsPlaying("spin"));
		// The expected sound name, or none, must match exactly the jump sounds that are playing.
		Assert.Equal(new[] { "jump_2", "jump_3" }.Where(n => n == sound), new[] { "jump_2", "jump_3" }.Where(n => GameObject.Find(n).audio.isPlaying));
	}
}
