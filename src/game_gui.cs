/*
 * Drives the menus, dialogs, score display and round transitions, and links them to gameplay,
 * controls, sounds and the plugin scripts found on plugins_object. Start seeds PlayerPrefs flags,
 * caches text meshes and runs the timed splash sequence. Escape and pause freeze or resume play by
 * setting Time.timeScale together with controls.controls_active. One shared notification panel
 * serves the exit, quit and highscore prompts, and the *_notification_shown flags tell the OK
 * button which action to take. show_gameover_screen ends a round, and restart_coroutine puts the
 * character, score, rope and counters back to their start values.
 */
using UnityEngine;
using System.Collections;
using System;
using VservPlugin;

public class game_gui : MonoBehaviour {
	
	public GameObject tk2dcamera_gui;
	
	public GameObject notification;
	public GameObject notification_text;
	public GameObject best_text;
	tk2dTextMesh notification_text_textmesh_component;
	tk2dTextMesh best_text_textmesh_component;
	
	public GameObject notification_buttons;
	public GameObject hide_notification_button;
	
	public bool exit_game_notification_shown = false;
	public bool quit_game_notification_shown = false;
	public bool submit_highscore_notification_shown = false;
	public bool game_complete_notification_shown = false;
	
	public GameObject score_textmesh;
	public tk2dTextMesh score_textmesh_component;
	
	public GameObject difficulty_select_screen;
	
	public GameObject rate_us_screen;
	
	public GameObject gameover_screen;
	public GameObject please_wait_screen;
	public GameObject buy_moves_screen;
	public GameObject spare_moves_screen;
	
	public GameObject pause_screen;
	
	public GameObject homescreen;
	public GameObject pause_btn;
	public GameObject resume_btn;
	public GameObject tap_to_play;//a textmesh showing taptoplay text
	
	public GameObject pause_menu;//when game is pausded 
	
	public GameObject splash_screen;
	
	public GameObject main_menu;
	public GameObject options_screen;
	public GameObject how_to_play_screen;
	
	public GameObject plugins_object;
	
	public GameObject gameover_screen_btns;
	public GameObject highscore_btn;
	public GameObject facebook_btn;
	
	public GameObject text_game_name;
	public GameObject text_draw_a_line;
	
	public bool game_paused = false;
	
	public bool banner_created = false;
	
	public GameObject gameplay_object;
	public gameplay gameplay_script;
	public sounds sounds_script;
	custom_functions custom_functions_script;
	p31_chartboost p31_chartboost_script;
	p31_google_leaderboards p31_google_leaderboards_script;
	public p31_admob p31_admob_script;
	p31_IAB p31_IAB_script;
	
	public GameObject saved_highscore;
	tk2dTextMesh saved_highscore_textmesh_component;
	
	VservWP8Plugin vservPlugin = new VservWP8Plugin();
	
	public bool debug_mode;
	public GameObject debug_text;
	public tk2dTextMesh debug_text_textmesh_component;

	public GameObject level_name_text;
	public tk2dTextMesh level_name_textmesh_component;
	
	void Start () {
	    vservPlugin.SetRefreshRate(40);
		vservPlugin.SetRequestTimeOut(30);
		vservPlugin.SetTestMode(false);
		
		banner_created = false;
		
		// PlayerPrefs.GetInt returns 0 for a missing key, so 0 means first launch, and 2 is
		// written in its place.
		int value = PlayerPrefs.GetInt("game_purchased");
		if (value == 0) {
			PlayerPrefs.SetInt("game_purchased", 2);
		}
		
		// The value 2 means the player has not rated yet. show_gameover_screen counts plays toward
		// the rate prompt only while the value is 2.
		int rate_btn_pressed = PlayerPrefs.GetInt("rate_btn_pressed");
		if(rate_btn_pressed == 0)
		{
			PlayerPrefs.SetInt("rate_btn_pressed",2);
		}
		
		best_text_textmesh_component = best_text.GetComponent<tk2dTextMesh>();
		// Shows the stored best score, or 0 if none has been saved.
		best_text_textmesh_component.text = ""+PlayerPrefs.GetInt("best");
		
		score_textmesh_component = score_textmesh.GetComponent<tk2dTextMesh>();
		debug_text_textmesh_component = debug_text.GetComponent<tk2dTextMesh>();
		debug_text_textmesh_component.text = "";
		level_name_textmesh_component = level_name_text.GetComponent<tk2dTextMesh>();
		
		// gameplay_script is looked up by object name, while sounds_script comes from the
		// gameplay_object assigned in the inspector.
		gameplay_script = GameObject.Find("1_GamePlay_object").GetComponent<gameplay>();
		sounds_script = gameplay_object.GetComponent<sounds>();
		p31_google_leaderboards_script = plugins_object.GetComponent<p31_google_leaderboards>();
		p31_chartboost_script = plugins_object.GetComponent<p31_chartboost>();
		p31_admob_script = plugins_object.GetComponent<p31_admob>();
		p31_IAB_script = plugins_object.GetComponent<p31_IAB>();

		notification_text_textmesh_component = notification_text.GetComponent<tk2dTextMesh>();
		
		// The splash runs as a coroutine, so Start returns without waiting for it.
		StartCoroutine(hide_splash_screen());
		
		debug_text_textmesh_component.text = "Jordan Vale";
		// The debug text stays visible only when debug_mode is set in the inspector.
		if (debug_mode == false) {		
			debug_text.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// The waits use scaled time: 1 s, then 2 s, 2 s and 1.5 s, so the banner is created about 6.5
	/// s after Start. If Escape sets Time.timeScale to 0 during this, the waits stall until time
	/// resumes.
	/// </summary>
	public IEnumerator hide_splash_screen(){
		yield return new WaitForSeconds (1);
		p31_chartboost_script.cache_chartboost_interstitial();
		
		yield return new WaitForSeconds (2);
		sounds_script.nature_sound.Play();

		splash_screen.SetActive(false);
		yield return new WaitForSeconds (2);
		text_game_name.animation.Play();
		yield return new WaitForSeconds (1.5f);
		text_game_name.SetActive(false);
		p31_admob_script.create_banner();
	}
	/// <summary>
	/// Fills the references only while gameplay_script is null, so repeated calls do nothing.
	/// custom_functions_script is set only here.
	/// </summary>
	public void setting_variables () {
		if (gameplay_script == null) {
			gameplay_script = gameplay_object.GetComponent<gameplay>();
			sounds_script = gameplay_object.GetComponent<sounds>();
			custom_functions_script = gameplay_object.GetComponent<custom_functions>();
		}
	}
	
	void Update () {
		// Escape toggles the exit prompt. The first press freezes time and input and hides any
		// mini notification; the second press closes the panel and restores both.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			if (exit_game_notification_shown == false) {
				show_notification("Are you sure you want to exit the game",true, false, UnityEngine.Random.Range(1,1));
				exit_game_notification_shown = true;
				Time.timeScale = 0;
				gameplay_script.controls_script.controls_active = false;
				mini_notification.SetActive(false);
			} else {
				notification.SetActive(false);
				exit_game_notification_shown = false;
				Time.timeScale = 1;
				gameplay_script.controls_script.controls_active = true;
			}
		}
	}
	
	/// <summary>
	/// A call made while the level-name animation is playing is dropped, not queued. The clip is
	/// named by the number, so 2 plays clip "2".
	/// </summary>
	public void display_level_name(string notice, int which_animation_to_play)
	{
		if(level_name_text.animation.isPlaying == false)
		{
			level_name_text.SetActive(true);
			level_name_text.animation.Play(""+which_animation_to_play);
			level_name_textmesh_component.text = notice;
		}
	}
	public GameObject mini_notification;
	/// <summary>
	/// Ignored while a mini notification is already showing, so a message that overlaps another is
	/// lost.
	/// </summary>
	public void show_mini_notification(float notification_dissapear_time, string message){
		if (mini_notification.activeInHierarchy == false) {
		     StartCoroutine(show_mini_notification_coroutine(notification_dissapear_time, message));
		}
	}
	private IEnumerator show_mini_notification_coroutine(float notification_dissapear_time, string message) {
		mini_notification.SetActive(true);
		mini_notification.transform.GetChild(0).GetComponent<tk2dTextMesh>().text = message;
		// The int overload of Random.Range excludes its upper bound, so one of clips "1" to "6"
		// plays.
		mini_notification.animation.Play(""+UnityEngine.Random.Range(1,7));
		// Scaled time, so the notification stays up for longer while the game is paused.
		yield return new WaitForSeconds(notification_dissapear_time);
		mini_notification.SetActive(false);
	}
	
	
	/// <summary>
	/// Does nothing while the panel's own animation is playing. The buttons flag toggles
	/// notification_buttons and the third flag toggles hide_notification_button on their own, so
	/// both, either or neither can show.
	/// </summary>
	public void show_notification(string notice, bool buttons, bool hide_notification_ok_button, int which_animation_to_play) {
		if (notification.animation.isPlaying == false) {
			notification.SetActive(true);
			notification.animation.Play(""+which_animation_to_play);
			notification_text_textmesh_component.text = notice;
			if (buttons == true) {
				notification_buttons.SetActive(true);
			} else {
				notification_buttons.SetActive(false);
			}
			if (hide_notification_ok_button == true) {
				hide_notification_button.SetActive(true);
			} else {
				hide_notification_button.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Acts on every prompt flag that is set, then closes the panel and clears all three flags.
	/// game_complete_notification_shown is left as it is.
	/// </summary>
	void notification_ok_button(){
		sounds_script.btn.Play();
		if (exit_game_notification_shown == true) {
			Application.Quit();
		}
		if(quit_game_notification_shown == true)
		{
			back_to_homescreen();
		}
		if (submit_highscore_notification_shown == true) {
			p31_google_leaderboards_script.submit_score("YOUR_LEADERBOARD_ID", gameplay_script.score);
		}
		notification.SetActive(false);
		exit_game_notification_shown = false;
		submit_highscore_notification_shown = false;
		quit_game_notification_shown = false;
	}
	/// <summary>
	/// Time and input are restored only for the exit prompt, because the Escape path froze them
	/// before showing it.
	/// </summary>
	void notification_cancel_button(){
		sounds_script.btn.Play();
		
		if (exit_game_notification_shown == true) {
			Time.timeScale = 1;
			gameplay_script.controls_script.controls_active = true;
		}
		notification.SetActive(false);
		exit_game_notification_shown = false;
		submit_highscore_notification_shown = false;
		quit_game_notification_shown = false;
	}
	void hide_notification_ok_button() {
		sounds_script.btn.Play();
		notification.SetActive(false);
		
		game_complete_notification_shown = false;
	}
	
	/// <summary>
	/// Closes the wait, buy and gameover screens, then reactivates gameplay and input so the round
	/// carries on.
	/// </summary>
	public void moves_purchased (string package) {
		int package_number = 0;
		if (package == "buy_more_moves_1") {
			package_number = 5;
		}
		if (package == "buy_more_moves_2") {
			package_number = 15;
		}
		if (package == "buy_more_moves_3") {
			package_number = 30;
		}
		
		please_wait_screen.SetActive(false);
		buy_moves_screen.SetActive(false);
		gameover_screen.SetActive(false);
		
		gameplay_script.game_is_active = true;
		gameplay_script.controls_script.controls_active = true;
		
	}
	void buy_moves_window() {
		StartCoroutine(buy_moves_window_coroutine());
	}
	
	/// <summary>
	/// The short wait only ends the coroutine. The screen is already active before it.
	/// </summary>
	public IEnumerator buy_moves_window_coroutine() {
		sounds_script.btn.Play();
		buy_moves_screen.SetActive(true);
		yield return new WaitForSeconds(0.01f);
	}
	
	void buy_moves_window_close_btn () {
		buy_moves_screen.SetActive(false);
	}

	/// <summary>
	/// These product ids are the same three strings that moves_purchased recognises.
	/// </summary>
	void btn_buy_more_moves_1 () {
		p31_IAB_script.purchase_product("buy_more_moves_1");
	}
	
	void btn_buy_more_moves_2 () {
		p31_IAB_script.purchase_product("buy_more_moves_2");
	}
	
	void btn_buy_more_moves_3 () {
		p31_IAB_script.purchase_product("buy_more_moves_3");
	}
	
	/// <summary>
	/// Easy sets obstacles_instantiation_distance to 80, twice hard's 40. restart_coroutine resets
	/// it to 40 before the difficulty screen appears.
	/// </summary>
	void btn_easy(){
		gameplay_script.difficulty_mode = "easy";
		difficulty_select_screen.SetActive(false);
		text_draw_a_line.SetActive(true);
		gameplay_script.controls_script.controls_active = true;
		gameplay_script.obstacles_instantiation_distance = 80;
	}
	
	void btn_hard(){
		gameplay_script.difficulty_mode = "hard";
		difficulty_select_screen.SetActive(false);
		text_draw_a_line.SetActive(true);
		gameplay_script.controls_script.controls_active = true;
		gameplay_script.obstacles_instantiation_distance = 40;
	}

	/// <summary>
	/// Reached from the OK button on the quit prompt. resume() also puts timeScale back to 1 and
	/// input back on, in case the game was paused.
	/// </summary>
	void back_to_homescreen() {
		resume_btn.SetActive(false);
		pause_btn.SetActive(true);
		sounds_script.btn.Play();
		score_textmesh.SetActive(false);
		
		gameplay_script.game_is_active = true;
		gameplay_script.controls_script.controls_active = true;
		gameover_screen.SetActive(false);
		buy_moves_screen.SetActive(false);
		resume();
		gameplay_script.despawn_everything();
		
		sounds_script.bg_homescreen_loop.Play();
	}
	
	public void restart() {
		StartCoroutine(restart_coroutine());
	}

	
	/// <summary>
	/// Resets the round in place: stops the gameover sound, shows the home and difficulty screens,
	/// despawns pooled objects, moves the score text back under the GUI camera, and returns the
	/// character, rope collider and counters to their start values. controls_active is not touched
	/// here; the difficulty buttons set it true.
	/// </summary>
	public IEnumerator restart_coroutine() {
		sounds_script.gameover.Stop();
		gameplay_script.characterScript.cancel_speed_effect();
		
		homescreen.SetActive(true);
		sounds_script.nature_sound.Play();
		sounds_script.bg_homescreen_loop.Stop();
		
		gameplay_script.characterScript.character_died = false;
		gameplay_script.controls_script.mouse_held_down = false;
		gameplay_script.game_is_active = true;
		difficulty_select_screen.SetActive(true);
		pause_btn.SetActive(true);
		gameover_screen.SetActive(false);
		
		gameplay_script.despawn_everything();
		score_textmesh.SetActive(false);
		score_textmesh.transform.parent = tk2dcamera_gui.transform;
		// Zero velocity with gravity turned off keeps the character still in its menu pose until
		// the first jump.
		gameplay_script.character.rigidbody.velocity = new Vector3(0,0,0);
		gameplay_script.create_rope_collider.localPosition = new Vector3(0,-9,0);
		score_textmesh.transform.localPosition = new Vector3(-6f,7.7f,30);
		score_textmesh.GetComponent<tk2dTextMesh>().color = new Color(0,0,0);
		gameplay_script.character.localPosition = new Vector3(-1.19f,-5.41f,0);
		gameplay_script.character.localEulerAngles = new Vector3(0,180,0);
		gameplay_script.character.GetChild(0).localPosition = new Vector3(0,0,0);
		gameplay_script.character.GetChild(0).localEulerAngles = new Vector3(0,0,0);
		gameplay_script.characterScript.character_helper.transform.localEulerAngles = new Vector3(0,0,0);
		gameplay_script.characterScript.character_helper.animation.Play("menu_idle");
		
		gameplay_script.arrange_environment();	
		gameplay_script.character.rigidbody.useGravity = false;
		
		gameplay_script.new_record_notification_shown = false;

		gameplay_script.loop_count = 3;
		gameplay_script.obstacles_instantiation_distance = 40;
		gameplay_script.score_float = 0;
		gameplay_script.score = 0;
		gameplay_script.power_up_instantiatiation_distance = 400;
		score_textmesh_component.text = ""+gameplay_script.score+" M";
		gameplay_script.controls_script.rope.gameObject.SetActive(false);
		gameplay_script.controls_script.rope_end_point.gameObject.SetActive(false);
		gameplay_script.controls_script.rope_start_point.gameObject.SetActive(false);
		// Makes the next rope release go through the pitch check in controls.finger_lifted.
		gameplay_script.character_jumping_first_time = true;
		
		yield return new WaitForSeconds(0.01f);
	}
	
	public void show_gameover_screen () {
		// The play count rises only while the player has not rated. Every fifth gameover shows the
		// rate prompt and resets the count to 0.
		if (PlayerPrefs.GetInt("rate_btn_pressed") == 2) {
			gameplay_script.no_of_times_game_has_been_played ++;
			if (gameplay_script.no_of_times_game_has_been_played == 5) {
				rate_us_screen.SetActive(true);
				rate_us_screen.animation.Play(""+UnityEngine.Random.Range(1,7));
				gameplay_script.no_of_times_game_has_been_played = 0;
			}
		}
		gameplay_script.controls_script.controls_active = false;
		// The score text is reparented into the gameover screen, and restart_coroutine moves it
		// back.
		score_textmesh.transform.parent = gameover_screen.transform;
		score_textmesh.transform.localPosition = new Vector3(2f,1.45f,0);
		score_textmesh.transform.GetChild(0).gameObject.SetActive(false);
		sounds_script.gameover.Play();
		gameplay_script.game_is_active = false;
		gameover_screen.SetActive(true);
		gameplay_script.new_record.SetActive(false);
		gameplay_script.rocket.SetActive(false);
		gameplay_script.long_jump_power_up_running = false;
		gameplay_script.long_jump_value = 1;
		best_text_textmesh_component.text = ""+PlayerPrefs.GetInt("best")+" M";
		// Only a strictly higher score replaces the best. It raises the submit prompt and sets the
		// flag that makes OK submit the score.
		if (gameplay_script.score > PlayerPrefs.GetInt("best")) {
			best_text_textmesh_component.text = ""+gameplay_script.score+" M";
			PlayerPrefs.SetInt("best", gameplay_script.score);
			show_notification("do you want to submit your score to google leaderboards so others can see it", true, false, UnityEngine.Random.Range(1,7));
			submit_highscore_notification_shown = true;
		}
		
		// Every fourth gameover shows the interstitial and resets this count.
		gameplay_script.show_interstitial_add_count ++;
		if (gameplay_script.show_interstitial_add_count == 4) {
			p31_chartboost_script.show_chartboost_interstitial();
			gameplay_script.show_interstitial_add_count = 0;
		}
	}
	
	void rate_btn() {
		sounds_script.btn.Play();
		// Writing 1 stops all later rate prompts, since show_gameover_screen counts plays only
		// when the value is 2.
		PlayerPrefs.SetInt("rate_btn_pressed", 1);
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.zenrarix.jumping_ninja_jump");
		rate_us_screen.SetActive(false);
	}
	void rate_screen_cancel_btn() {
		rate_us_screen.SetActive(false);
	}
	
	void moreapps_btn () {
		sounds_script.btn.Play();
		Application.OpenURL ("https://play.google.com/store/search?q=zenrarix");
	}
	
	void play_btn () {
		sounds_script.btn.Play();
		homescreen.SetActive(false);
		restart();
	}
	void options_btn () {
		sounds_script.btn.Play();
		options_screen.SetActive(true);
		text_draw_a_line.SetActive(false);
		main_menu.SetActive(false);
	}
	void options_screen_back_btn () {
			// Restores whichever of the draw-line hint and the difficulty screen applies. If the
			// difficulty screen was not up, the hint returns; if the hint is still hidden after
			// that, the difficulty screen is shown.
			sounds_script.btn.Play();
			options_screen.SetActive(false);
			if (difficulty_select_screen.activeInHierarchy == false) {
				text_draw_a_line.SetActive(true);
			}
			main_menu.SetActive(true);
			
			if(text_draw_a_line.activeInHierarchy == false)
			{
				difficulty_select_screen.SetActive(true);
			}
	}
	void how_to_play_btn() {
		sounds_script.btn.Play();
		how_to_play_screen.SetActive(true);
		options_screen.SetActive(false);
		difficulty_select_screen.SetActive(false);
	}
	
	void how_to_play_screen_back_btn () {
		sounds_script.btn.Play();
		
		how_to_play_screen.SetActive(false);
		options_screen.SetActive(true);
	}
	
	void leaderboard_btn (){
		sounds_script.btn.Play();
		p31_google_leaderboards_script.show_leaderboard("YOUR_LEADERBOARD_ID");
	}
	/// <summary>
	/// Toggles between pause and resume.
	/// </summary>
	void pause () {
		// Time.timeScale and controls_active change together, so no touch input reaches controls
		// while the game is frozen.
		sounds_script.btn.Play();
		if (game_paused == false) {
			game_paused = true;
			Time.timeScale = 0;
			gameplay_script.controls_script.controls_active = false;
			resume_btn.SetActive(true);
			pause_btn.SetActive(false);
			pause_screen.animation.Play("pause_btn");
		} else {
			game_paused = false;
			Time.timeScale = 1;
			gameplay_script.controls_script.controls_active = true;
			resume_btn.SetActive(false);
			pause_btn.SetActive(true);
			pause_screen.animation.Play("resume_btn");
		}
	}
	
	/// <summary>
	/// Unlike pause, this always ends in the running state, whatever game_paused held before.
	/// </summary>
	public void resume () {
		sounds_script.btn.Play();
		game_paused = false;
		Time.timeScale = 1;
		gameplay_script.controls_script.controls_active = true;
		resume_btn.SetActive(false);
		pause_btn.SetActive(true);
		pause_screen.animation.Play("resume_btn");
	}
	
	
	void exit_btn () {
			// Raises the exit prompt without freezing time, unlike the Escape path.
			sounds_script.btn.Play();
			show_notification("are you sure you want to exit the game", true, false, UnityEngine.Random.Range(1,7));
			exit_game_notification_shown = true;
	}
	
	public void stop_background_sounds () {
		sounds_script.bg_homescreen_loop.Stop();
	}
}
