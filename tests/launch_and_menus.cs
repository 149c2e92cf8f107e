/*
 * Checks what the scene does at launch and through its menus, prompts, pause, sound and store
 * buttons. Each test reloads the scene through load or start_run_on, then drives it with host
 * commands such as waits, key presses, touches and button presses. Assertions read live objects by
 * name through the helper properties, so renaming a scene object breaks every test that reads it.
 * Several tests first force state onto a script or screen and then press a button, to show that
 * the button clears or resets that state. Tests run one at a time because they share one loaded
 * scene and global values such as the time scale and stored preferences.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static game;

public class launch_and_menus {
	[Fact]
	public void launch_hides_the_splash_and_title_and_sets_up_the_game() {
		// Seven seconds of waiting lets the launch sequence finish, by which time the splash and
		// title are hidden and the best score shows 0.
		load("wait 7");
		Assert.False(gui.splash_screen.activeSelf);
		Assert.False(gui.text_game_name.activeSelf);
		Assert.True(sounds_script.nature_sound.isPlaying);
		Assert.Equal("0", gui.best_text.GetComponent<tk2dTextMesh>().text);
		// Both flags hold 2 after launch; later tests compare against this once a purchase or a
		// rating sets them to 1.
		Assert.Equal(2, PlayerPrefs.GetInt("game_purchased"));
		Assert.Equal(2, PlayerPrefs.GetInt("rate_btn_pressed"));
		// In the second child of layer_2, only the first of children 1 to 5 is active after
		// launch; child 0 is not checked.
		var segment = gameplay_script.layer_2.GetChild(1);
		Assert.Equal(new[] { true, false, false, false, false }, Enumerable.Range(1, 5).Select(i => segment.GetChild(i).gameObject.activeSelf));
		Assert.Same(gameplay_script.layer_1, controls_script.rope.parent);
		Assert.Same(gameplay_script.layer_1, controls_script.rope_end_point.parent);
		// The private all_sounds array, read by reflection, must hold one non-null source for each
		// child of sounds_.
		Assert.Equal(sounds_script.sounds_.childCount, field<AudioSource[]>(sounds_script, "all_sounds").Count(s => s != null));
	}

	/// <summary>
	/// Easy spaces obstacles 80 apart and hard 40. Either way the difficulty screen closes and the
	/// draw-a-line hint appears.
	/// </summary>
	[Theory]
	[InlineData("btn_easy", "easy", 80)]
	[InlineData("btn_hard", "hard", 40)]
	public void difficulty_sets_the_mode_and_obstacle_spacing(string button, string mode, float distance) {
		load("wait 7", "press 3_GUI play_btn", "press 3_GUI " + button);
		Assert.Equal(mode, gameplay_script.difficulty_mode);
		Assert.Equal(distance, gameplay_script.obstacles_instantiation_distance);
		Assert.False(gui.difficulty_select_screen.activeSelf);
		Assert.True(gui.text_draw_a_line.activeSelf);
	}

	[Fact]
	public void play_restarts_the_run() {
		load("wait 7");
		// Position, score, loop count and rope are changed first, so the play button's reset shows
		// in each of them.
		gameplay_script.character.position = new Vector3(3, 2, 0);
		gameplay_script.score = 12;
		gameplay_script.loop_count = 0;
		controls_script.rope.gameObject.SetActive(true);
		play("press 3_GUI play_btn");
		Assert.Equal(new Vector3(-1.19f, -5.41f, 0), gameplay_script.character.localPosition);
		Assert.False(gameplay_script.character.rigidbody.useGravity);
		Assert.Equal("0 M", gui.score_textmesh_component.text);
		Assert.True(gui.difficulty_select_screen.activeSelf);
		Assert.False(controls_script.rope.gameObject.activeSelf);
		// One tuple comparison checks that score returns to 0, loop count to 3 and the power-up
		// distance to 400.
		Assert.Equal((0, 3, 400f), (gameplay_script.score, gameplay_script.loop_count, gameplay_script.power_up_instantiatiation_distance));
	}

	[Fact]
	public void home_hides_the_game_over_and_buy_screens() {
		// Pausing first sets game_paused, which the home button must clear along with the two
		// screens forced open below.
		load("wait 7", "press 3_GUI pause");
		gui.gameover_screen.SetActive(true);
		gui.buy_moves_screen.SetActive(true);
		play("press 3_GUI back_to_homescreen");
		Assert.False(gui.gameover_screen.activeSelf);
		Assert.False(gui.buy_moves_screen.activeSelf);
		Assert.False(gui.game_paused);
		Assert.True(sounds_script.bg_homescreen_loop.isPlaying);
	}

	[Fact]
	public void escape_freezes_the_game_behind_the_exit_prompt_until_pressed_again() {
		// Escape shows the exit prompt, sets the time scale to 0 and turns the controls off.
		load("wait 7", "key escape");
		Assert.Equal("Are you sure you want to exit the game", notice);
		Assert.Equal((0f, false), (Time.timeScale, controls_script.controls_active));
		// A second escape, after the wait, closes the prompt and restores time scale 1 and the
		// controls.
		play("wait 2", "key escape");
		Assert.False(gui.notification.activeSelf);
		Assert.Equal((1f, true), (Time.timeScale, controls_script.controls_active));
	}

	[Fact]
	public void prompts_close_and_a_prompt_asked_for_while_one_animates_is_dropped() {
		// The exit button's prompt text is lower case, unlike the escape prompt. A
		// show_notification call made while it is still appearing is dropped, so the text stays.
		load("wait 7", "press 3_GUI exit_btn");
		gui.show_notification("second", false, true, 1);
		Assert.Equal("are you sure you want to exit the game", notice);
		play("press 3_GUI notification_cancel_button");
		Assert.False(gui.notification.activeSelf);
		// After the 1.1 second wait the reopened prompt has settled, so the next show_notification
		// call is not dropped and brings up the hide button.
		play("wait 1", "press 3_GUI exit_btn", "wait 1.1");
		gui.show_notification("later", false, true, 2);
		Assert.True(gui.hide_notification_button.activeSelf);
		// Closing through the hide button requests no quit. Pressing the exit prompt's ok button
		// afterwards sets quit_requested.
		play("press 3_GUI hide_notification_ok_button");
		Assert.False(gui.notification.activeSelf);
		Assert.False(Engine.quit_requested);
		play("press 3_GUI notification_ok_button");
		Assert.True(Engine.quit_requested);
	}

	[Fact]
	public void pause_toggles_and_resume_resets() {
		// start_run_on pushes the power-up far away, so none appears during the pause checks.
		start_run_on("hard");
		// A line drawn from 160 to 340 at height 80 gives the character a rope. The run then plays
		// for 1.5 seconds before pausing.
		play("touch 160 80", "move 340 80", "lift 340 80", "wait 1.5", "press 3_GUI pause");
		var where = gameplay_script.character.position;
		// Three paused seconds must leave the character exactly where it was, because the time
		// scale is 0.
		play("wait 3");
		Assert.Equal((true, false, true), (gui.resume_btn.activeSelf, gui.pause_btn.activeSelf, gui.game_paused));
		Assert.Equal((0f, false, where), (Time.timeScale, controls_script.controls_active, gameplay_script.character.position));
		Assert.True(gui.pause_screen.animation.IsPlaying("pause_btn"));
		// Pause works as a toggle: pressed again, it restores time and controls.
		play("press 3_GUI pause");
		Assert.Equal((1f, true), (Time.timeScale, controls_script.controls_active));
		// Pause followed by resume gives the same result, hides the resume button and plays the
		// resume animation.
		play("press 3_GUI pause", "press 3_GUI resume");
		Assert.Equal((1f, true), (Time.timeScale, controls_script.controls_active));
		Assert.Equal((false, true, false), (gui.resume_btn.activeSelf, gui.pause_btn.activeSelf, gui.game_paused));
		Assert.True(gui.pause_screen.animation.IsPlaying("resume_btn"));
	}

	[Fact]
	public void options_and_how_to_play_screens_open_and_close() {
		// Options hides the main menu, and how-to-play then hides both options and the difficulty
		// screen. The two back buttons return to the main menu and show the draw-a-line hint.
		load("wait 7", "press 3_GUI options_btn");
		Assert.Equal((true, false), (gui.options_screen.activeSelf, gui.main_menu.activeSelf));
		play("press 3_GUI how_to_play_btn");
		Assert.Equal((true, false, false), (gui.how_to_play_screen.activeSelf, gui.options_screen.activeSelf, gui.difficulty_select_screen.activeSelf));
		play("press 3_GUI how_to_play_screen_back_btn", "press 3_GUI options_screen_back_btn");
		Assert.Equal((false, false, true), (gui.how_to_play_screen.activeSelf, gui.options_screen.activeSelf, gui.main_menu.activeSelf));
		Assert.True(gui.text_draw_a_line.activeSelf);
	}

	[Fact]
	public void mute_mutes_every_sound_and_unmute_undoes_it() {
		// The mute buttons are on the gameplay object, not the GUI. Every child of sounds_ must
		// follow them, and the two buttons swap visibility.
		load("wait 7", "press 1_GamePlay_object mute_btn");
		Assert.All(Enumerable.Range(0, sounds_script.sounds_.childCount), i => Assert.True(sounds_script.sounds_.GetChild(i).audio.mute));
		Assert.Equal((false, true), (sounds_script.btn_mute.activeSelf, sounds_script.btn_unmute.activeSelf));
		play("press 1_GamePlay_object unmute_btn");
		Assert.All(Enumerable.Range(0, sounds_script.sounds_.childCount), i => Assert.False(sounds_script.sounds_.GetChild(i).audio.mute));
		Assert.Equal((true, false), (sounds_script.btn_mute.activeSelf, sounds_script.btn_unmute.activeSelf));
	}

	[Fact]
	public void rate_us_and_more_apps_open_the_store() {
		load("wait 7");
		// The rate screen is forced open first. The store link is checked in the printed output,
		// and the rate flag becomes 1.
		gui.rate_us_screen.SetActive(true);
		Assert.Contains("open https://play.google.com/store/apps/details?id=", output("press 3_GUI rate_btn"));
		Assert.Equal(1, PlayerPrefs.GetInt("rate_btn_pressed"));
		Assert.False(gui.rate_us_screen.activeSelf);
		gui.rate_us_screen.SetActive(true);
		play("press 3_GUI rate_screen_cancel_btn");
		Assert.False(gui.rate_us_screen.activeSelf);
		Assert.Contains("open https://play.google.com/store/search?q=", output("press 3_GUI moreapps_btn"));
	}

	[Fact]
	public void level_name_and_mini_notification_drop_a_second_call_while_shown() {
		load("wait 7");
		// For both the level name and the mini notification, a second call made while the first is
		// shown is dropped. The first text stays and its animation keeps playing.
		gui.display_level_name("first", 1);
		gui.display_level_name("second", 2);
		Assert.Equal("first", gui.level_name_textmesh_component.text);
		Assert.True(gui.level_name_text.animation.IsPlaying("1"));
		gui.show_mini_notification(2, "one");
		gui.show_mini_notification(2, "two");
		var mini_text = gui.mini_notification.transform.GetChild(0).GetComponent<tk2dTextMesh>();
		Assert.Equal("one", mini_text.text);
		Assert.True(gui.mini_notification.animation.isPlaying);
		// The mini notification was shown with 2 as its first argument and has hidden itself 2.1
		// seconds later.
		play("wait 2.1");
		Assert.False(gui.mini_notification.activeSelf);
		// The home loop is started by hand so that stop_background_sounds has something to stop.
		sounds_script.bg_homescreen_loop.Play();
		gui.stop_background_sounds();
		Assert.False(sounds_script.bg_homescreen_loop.isPlaying);
	}

	[Fact]
	public void custom_animation_runs_on_real_time_while_time_is_frozen() {
		load("wait 7");
		var title = gui.text_game_name;
		title.SetActive(true);
		// With time frozen, the custom animation must still advance in real time: about 0.5 s in
		// after a 0.5 s wait, and no longer playing after 0.6 s more.
		Time.timeScale = 0;
		GameObject.Find("1_GamePlay_object").GetComponent<custom_functions>().initiate_custom_animation_system(title.transform, "title");
		play("wait 0.5");
		Assert.True(title.animation.IsPlaying("title"));
		Assert.InRange(title.animation["title"].time, 0.45f, 0.55f);
		play("wait 0.6");
		Assert.False(title.animation.isPlaying);
	}

	[Fact]
	public void the_temp_component_grows_each_frame() {
		load("wait 1");
		var cube = GameObject.Find("growing_cube").transform;
		// One second at 60 frames, with each frame adding 0.005, gives a scale of 1 + 60 × 0.005 =
		// 1.3, checked to three decimals.
		Assert.Equal(1 + 60 * 0.005f, cube.localScale.x, 3);
	}
}
