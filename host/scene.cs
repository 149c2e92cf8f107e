/*
 * Builds in code the object tree that the game's scripts expect. load resets the engine, makes the
 * camera and the gameplay object with its behaviours, calls the build_ helpers, and adds walls,
 * ground, rope parts and the drawing area. It then sets inspector values and wires fields. Every
 * object passes through make, which records it by name in named; wire then fills public
 * GameObject, Transform and AudioSource fields from the object whose name equals the field's, so
 * the two names must agree.
 */
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;

// The game's scene in its plainest form, built in code: the objects that the scripts find by name, the
// fields that they read, and the inspector's values that the game needs. Art is absent.
public static class scene {
	/// <summary>
	/// make keeps the first object of each name, so a repeated name resolves to the first one
	/// built: area_1 means layer_1_segment_1's area, and unit_1 means the first formation prefab's
	/// unit.
	/// </summary>
	static Dictionary<string, GameObject> named;

	/// <summary>
	/// The parent is set while the object is still at the origin, and localPosition is set
	/// afterwards, so x, y and z are always relative to the parent.
	/// </summary>
	static GameObject make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true, string tag = null) {
		var o = new GameObject(name);
		if (parent != null) o.transform.parent = parent;
		o.transform.localPosition = new Vector3(x, y, z);
		o.SetActive(active);
		if (tag != null) o.tag = tag;
		named.TryAdd(name, o);
		return o;
	}

	static BoxCollider box(GameObject o, float width, float height, float depth, bool trigger = false, int layer = 0) {
		var b = o.AddComponent<BoxCollider>();
		b.size = new Vector3(width, height, depth);
		b.isTrigger = trigger;
		o.layer = layer;
		return b;
	}

	static Animation clips(GameObject o, params string[] names) {
		var a = o.AddComponent<Animation>();
		foreach (var n in names) a.add_clip(n);
		return a;
	}

	static GameObject text(string name, Transform parent, bool active = true) {
		var o = make(name, parent, active: active);
		o.AddComponent<tk2dTextMesh>();
		return o;
	}

	static readonly string[] numbered = { "1", "2", "3", "4", "5", "6" };

	// Sets each empty public object field to the scene object of the same name.
	static void wire(params MonoBehaviour[] scripts) {
		foreach (var script in scripts)
			foreach (var field in script.GetType().GetFields().Where(f => f.GetValue(script) == null && named.ContainsKey(f.Name))) {
				var o = named[field.Name];
				if (field.FieldType == typeof(GameObject)) field.SetValue(script, o);
				else if (field.FieldType == typeof(Transform)) field.SetValue(script, o.transform);
				else if (field.FieldType == typeof(AudioSource)) field.SetValue(script, o.GetComponent<AudioSource>());
			}
	}

	public static void load() {
		Engine.load();
		// named must be recreated after Engine.load and before the first make, since make writes
		// into it.
		named = new Dictionary<string, GameObject>();
		// At z −10, looking along +z with orthographicSize 10, the camera sees x from −6 to 6 and
		// y from −10 to 10, which is the width of the 12-wide boxes below.
		var camera = make("Main Camera", z: -10, tag: "MainCamera").AddComponent<Camera>();
		camera.orthographicSize = 10;

		var game = make("1_GamePlay_object");
		var gameplay = game.AddComponent<gameplay>();
		var controls = game.AddComponent<controls>();
		var sounds = game.AddComponent<sounds>();
		game.AddComponent<custom_functions>();
		var sounds_ = make("sounds_", game.transform);
		// One child of sounds_ per AudioSource field of sounds, named after the field, so wire can
		// hand each field its own source and show can list which ones play.
		foreach (var field in typeof(sounds).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
			make(field.Name, sounds_.transform).AddComponent<AudioSource>();

		// build_plugins looks up 3_GUI and remove_ads_btn in named, so it must follow build_gui;
		// wire comes last so that every name is known.
		build_environment();
		build_character();
		build_gui();
		build_plugins();
		build_pool();

		make("enemy_instantiation_point", y: 12);
		// Two walls, each 2 wide, at x ±7 put their inner faces at ±6, the edges of the view.
		box(make("left_side_collider", x: -7, tag: "left_side_collider"), 2, 40, 4);
		box(make("right_side_collider", x: 7, tag: "right_side_collider"), 2, 40, 4);
		// The ground is met by the feet and body colliders alone: the seven boxes on layer 8 are for the rope.
		box(make("ground", y: -13, tag: "ground"), 20, 2, 4, layer: 10);
		Physics.IgnoreLayerCollision(8, 10, true);
		// The kinematic body never moves, but it makes the physics step treat this trigger as a
		// moving side, so overlaps with colliders that have no body are still reported to
		// main_collider; the 6-high box spans y −18 to −12, just under the view.
		var main = make("main_collider", y: -15);
		main.AddComponent<Rigidbody>().isKinematic = true;
		box(main, 40, 6, 200, trigger: true);
		main.AddComponent<main_collider>();
		make("growing_cube").AddComponent<temp>();

		var rope = make("rope", active: false, tag: "rope");
		// Centred at z 1.25, the 2.5-long box runs from the rope's origin along its local +z, with
		// rope_mid_point at its middle.
		box(rope, 0.3f, 0.3f, 2.5f).center = new Vector3(0, 0, 1.25f);
		clips(make("rope_bend", rope.transform), "bend");
		make("rope_mid_point", rope.transform, z: 1.25f);
		box(make("rope_start_point", active: false, tag: "rope_ends"), 0.5f, 0.5f, 1);
		box(make("rope_end_point", active: false, tag: "rope_ends"), 0.5f, 0.5f, 1);
		make("rope_helper_cube", active: false);
		var draw_area = make("create_rope_collider", y: -9, tag: "create_rope_collider");
		// Layer 12 sets the drawing area apart for a layer mask; the box covers x −6 to 6 and y
		// −13 to −5, the lower part of the view.
		box(draw_area, 12, 8, 1, layer: 12);

		gameplay.game_is_active = true;
		gameplay.gameplay_speed = 1;
		gameplay.long_jump_value = 1;
		gameplay.loop_count = 3;
		gameplay.power_up_instantiatiation_distance = 400;
		gameplay.pool_manager = named["pool_objects"].transform;
		named["3_GUI"].GetComponent<game_gui>().gameplay_object = game;
		controls.character = named["7_character"];
		wire(gameplay, controls, sounds, named["7_character"].GetComponent<character_script>(), named["3_GUI"].GetComponent<game_gui>());
	}

	// Under environment: the obstacles, then three scrolling layers of two segments each. A segment holds
	// its loop image (with the helper trigger at its top) and five areas, each a piece and a loopable image.
	static void build_environment() {
		// Three layers × two segments × five areas give 30 areas, all at their parents' origin;
		// only layer_1_segment_1 has papa_collider set.
		var environment = make("environment");
		make("obstacles_layer", environment.transform);
		for (int layer = 1; layer <= 3; layer++) {
			var l = make("layer_" + layer, environment.transform);
			for (int segment = 1; segment <= 2; segment++) {
				var s = make($"layer_{layer}_segment_{segment}", l.transform);
				var script = s.AddComponent<loopable_collider>();
				script.type = segment == 1 ? "primary" : "secondry";
				script.papa_collider = layer == 1 && segment == 1;
				var image = make("loop_image", s.transform);
				box(make("loopable_collider_helper", image.transform, y: 1, tag: "loopable_collider_helper"), 12, 0.02f, 1, trigger: true);
				for (int area = 1; area <= 5; area++) {
					var a = make($"area_{area}", s.transform);
					a.AddComponent<area>();
					box(make($"area_{area}_piece", a.transform), 12, 10, 1, trigger: true);
					box(make($"area_{area}_image", a.transform, tag: "env_loopable_image"), 12, 20, 1, trigger: true);
				}
			}
		}
	}

	static void build_character() {
		// Turned 180° about y, the character maps its local +z onto world −z: temp_cube at local z
		// 1 sits at world z −1, and temp_cube_2 at +1.
		var character = make("7_character", x: -1.19f, y: -5.41f, tag: "Player");
		character.transform.localEulerAngles = new Vector3(0, 180, 0);
		// The only Rigidbody is on the root, and Collider.body walks up to it, so every collider
		// below reports as 7_character and its collision messages go to the behaviours on that
		// object.
		var body = character.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		character.AddComponent<character_script>();
		var pivot = make("character_pivot", character.transform);
		clips(make("character_helper", pivot.transform), "menu_idle", "idle_going_up", "idle_coming_down", "flip", "land_on_rope", "jump_from_rope", "spin", "die", "coming_down", "blade_power_up");
		box(make("character_feet_collider", pivot.transform, y: -0.6f), 0.6f, 0.3f, 2);
		box(make("character_body_collider", pivot.transform), 0.8f, 1.2f, 2);
		// The seven boxes are on layer 8, which never meets the enemies' layer 9.
		for (int i = 1; i <= 7; i++) box(make("box_" + i, pivot.transform, y: (i - 4) * 0.15f), 0.6f, 0.3f, 2, layer: 8);
		make("temp_cube", character.transform, z: 1);
		make("temp_cube_2", character.transform, z: -1);
		foreach (var n in new[] { "character_take_shock_pose", "rocket", "speed_effect_1", "speed_effect_2", "blade" }) make(n, character.transform, active: false);
		var splash = make("blood_splash", active: false);
		make("blood_splash_sprite", splash.transform).AddComponent<tk2dSpriteAnimator>();
	}

	// The screens and buttons under 3_GUI, named after game_gui's fields, in the state the game starts in.
	static void build_gui() {
		// Objects enter named as they are made, so pause_screen can take its clips from named
		// after the loop that created it; the text objects carry tk2dTextMesh, which also keeps
		// them out of show's screen list.
		var gui = make("3_GUI");
		var t = gui.transform;
		var camera = make("tk2dcamera_gui", t);
		var score = text("score_textmesh", camera.transform, active: false);
		make("score_icon", score.transform);
		foreach (var n in new[] { "splash_screen", "homescreen", "main_menu", "difficulty_select_screen", "pause_btn", "pause_screen", "btn_mute" }) make(n, t);
		foreach (var n in new[] { "text_draw_a_line", "resume_btn", "btn_unmute", "btn_mute_", "btn_unmute_", "please_wait_screen", "buy_moves_screen", "spare_moves_screen", "options_screen", "how_to_play_screen", "tap_to_play", "pause_menu", "new_record", "remove_ads_btn" })
			make(n, t, active: false);
		clips(make("text_game_name", t), "title");
		clips(named["pause_screen"], "pause_btn", "resume_btn");
		clips(make("rate_us_screen", t, active: false), numbered);
		var gameover = make("gameover_screen", t, active: false);
		foreach (var n in new[] { "gameover_screen_btns", "highscore_btn", "facebook_btn" }) make(n, gameover.transform);
		var notification = make("notification", t, active: false);
		clips(notification, numbered);
		text("notification_text", notification.transform);
		make("notification_buttons", notification.transform);
		make("hide_notification_button", notification.transform);
		var mini = make("mini_notification", t, active: false);
		clips(mini, numbered);
		text("mini_notification_text", mini.transform);
		clips(text("level_name_text", t, active: false), numbered);
		text("best_text", t);
		text("saved_highscore", t, active: false);
		text("debug_text", t);
		gui.AddComponent<game_gui>();
	}

	static void build_plugins() {
		var plugins = make("plugins_object");
		var gui = named["3_GUI"];
		plugins.AddComponent<p31_IAB>().gui_object = gui;
		plugins.AddComponent<p31_admob>();
		plugins.AddComponent<p31_chartboost>();
		plugins.AddComponent<p31_google_leaderboards>().gui_object = gui;
		var social = plugins.AddComponent<p31_social_networking>();
		social.gui_object = gui;
		social.gameplay_object = named["1_GamePlay_object"];
		plugins.AddComponent<windows_vserv_ads>().remove_ads_btn = named["remove_ads_btn"];
		// These two managers deliver, from their Update, the billing and Play Games events that
		// the static calls queue, so those events arrive only while these components are in the
		// scene and active.
		plugins.AddComponent<GoogleIABManager>();
		plugins.AddComponent<GPGManager>();
	}

	// The pool and its prefabs, kept under an inactive holder: every name that generate_name returns, the
	// smoke and the trail.
	static void build_pool() {
		// The pool registers under the same name as its object, and prefabs are keyed by object
		// name: 3 kinds × 4 sizes × 5 formations = 60 formations, plus 4 side ninjas, smoke and
		// trail, 66 in all.
		var root = make("pool_objects");
		var pool = root.AddComponent<SpawnPool>();
		PoolManager.Pools["pool_objects"] = pool;
		// The holder is inactive, so the prefabs' behaviours never run; each prefab root stays
		// active itself, so a copy made outside the holder starts active.
		var holder = make("prefabs", active: false).transform;
		void add(Transform prefab) => pool.prefabs[prefab.name] = prefab;
		foreach (var (kind, type) in new[] { ("red_ninja", "ninja"), ("red_alien", "alien"), ("ufo", "ufo") })
			for (int units = 1; units <= 4; units++)
				for (int formation = 1; formation <= 5; formation++)
					add(formation_prefab($"{kind}_{units}_formation_{formation}", holder, kind, type, units, formation));
		foreach (var side in new[] { "left", "right" })
			foreach (var level in new[] { "easy", "hard" })
				add(formation_prefab($"side_ninja_{side}_{level}", holder, "side_ninja", "side_ninja", 1, side == "left" ? -1 : 1));
		var smoke = make("smoke", holder);
		smoke.AddComponent<tk2dSprite>();
		smoke.AddComponent<tk2dSpriteAnimator>();
		add(smoke.transform);
		var trail = make("trail", holder);
		clips(trail, "trail");
		add(trail.transform);
	}

	// Units in a row, every other one raised by the formation's number; a side ninja stands at its wall.
	static Transform formation_prefab(string name, Transform holder, string kind, string type, int units, int formation) {
		var root = make(name, holder);
		var e = root.AddComponent<enemy>();
		e.type = type;
		// For three units, width is (3 − 1) × 2.5 + 1.5 = 6.5; height for formation 5 is 1.5 + 4 ×
		// 0.6 = 3.9, while a single unit stays at 1.5.
		e.width = kind == "side_ninja" ? 12 : (units - 1) * 2.5f + 1.5f;
		e.height = 1.5f + (units > 1 ? (formation - 1) * 0.6f : 0);
		// Play marks the prefab's source as playing, and Instantiate copies component fields, so
		// every spawned ufo starts with isPlaying already true.
		if (kind == "ufo") root.AddComponent<AudioSource>().Play();
		for (int i = 0; i < units; i++) {
			// Units are spaced 2.5 apart around the centre, so four give −3.75, −1.25, 1.25 and
			// 3.75; a side ninja, whose formation argument is −1 for left and 1 for right, stands
			// at ±5.25, inside a wall's face at ±6.
			float x = kind == "side_ninja" ? formation * 5.25f : (i - (units - 1) / 2f) * 2.5f;
			// Odd-indexed units are raised: formation 3 lifts unit_2 and unit_4 by 1.2.
			var unit = make("unit_" + (i + 1), root.transform, x, i % 2 * (formation - 1) * 0.6f);
			if (kind != "side_ninja") {
				var movement = unit.AddComponent<random_movement>();
				movement.type = kind == "red_ninja" ? (units == 4 ? "red_ninja_4" : "red_ninja") : kind;
				movement.animated = true;
			}
			var body = make(kind, unit.transform, tag: "enemy");
			make(kind + "_sprite", body.transform).AddComponent<tk2dSpriteAnimator>().Play(kind + "_idle");
			if (kind == "ufo") box(make("ufo_collider", body.transform, tag: "ufo_collider"), 1.5f, 1, 2, layer: 9);
			else box(make(kind + "_body_collider", body.transform, y: -0.3f, tag: kind + "_body_collider"), 1.2f, 1, 2, layer: 9);
			if (kind == "red_ninja" || kind == "red_alien") box(make(kind + "_head_collider", body.transform, y: 0.5f, tag: kind + "_head_collider"), 0.8f, 0.5f, 2, layer: 9);
			// The shuriken sits 1.2 toward the middle from its ninja: the left one at −5.25 has it
			// at −4.05.
			if (kind == "side_ninja") box(make("shuriken", body.transform, -formation * 1.2f, tag: "shuriken_collider"), 0.5f, 0.5f, 2, layer: 9);
			if (units == 4 && kind == "red_ninja") for (int part = 1; part <= 3; part++) make("part_" + part, unit.transform);
		}
		return root.transform;
	}
}
