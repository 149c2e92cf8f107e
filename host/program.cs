/*
 * Drives the game from text commands: Main builds the scene, then reads standard input a line at a
 * time, echoes each line behind "> " and passes it to execute. The loop ends when input ends or
 * Engine.quit_requested is set, whether by quit or by the game. execute turns each command either
 * into queued input plus one engine frame, or into a run of frames for wait. show prints what is
 * on screen, finding objects by the names that scene gives them.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Loads the scene, then reads one command a line from standard input, echoes it and runs it: the
// player's touches, keys and button presses go in as the input of one frame.
public static class program {
	public static void Main() {
		scene.load();
		string line;
		while (!Engine.quit_requested && (line = Console.ReadLine()) != null) {
			Console.WriteLine("> " + line);
			execute(line);
		}
		if (Engine.quit_requested) Console.WriteLine("the game has quit");
	}

	/// <summary>
	/// An unparsable number throws FormatException, which nothing here catches; the invariant
	/// culture makes "0.5" read the same on every locale.
	/// </summary>
	static float number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	public static void execute(string line) {
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		switch (words[0]) {
			// Engine.run rounds the seconds to whole 1/60 s frames: wait 2 runs 120 frames, and
			// wait 0.005 runs none.
			case "wait" when words.Length == 2:
				Engine.run(number(words[1]));
				break;
			// The when clause covers all three words, so a touch with a missing coordinate falls
			// through to the usage line.
			case "touch" or "move" or "lift" when words.Length == 3:
				var phase = words[0] == "touch" ? TouchPhase.Began : words[0] == "move" ? TouchPhase.Moved : TouchPhase.Ended;
				Engine.touch(phase, number(words[1]), number(words[2]));
				// One frame lets Update see the queued touch; the frame clears input at its end,
				// so every touch lasts exactly one frame.
				Engine.frame();
				break;
			case "key" when words.Length == 2:
				Engine.key(words[1]);
				Engine.frame();
				break;
			case "press" when words.Length == 3:
				var target = GameObject.Find(words[1]);
				if (target == null) Console.WriteLine("no active object named " + words[1]);
				else target.SendMessage(words[2]);
				Engine.frame();
				break;
			case "show":
				show();
				break;
			case "quit":
				Engine.quit_requested = true;
				break;
			default:
				Console.WriteLine("commands: wait S, touch X Y, move X Y, lift X Y, key K, press OBJECT MESSAGE, show, quit");
				break;
		}
	}

	static void texts(Transform t) {
		if (!t.gameObject.activeInHierarchy) return;
		var mesh = t.GetComponent<tk2dTextMesh>();
		if (mesh != null && mesh.text != "") Console.WriteLine($"  text {t.name}: {mesh.text}");
		for (int i = 0; i < t.childCount; i++) texts(t.GetChild(i));
	}

	// What a player would see: screens, texts, the character, the score, the area, enemies and sounds.
	static void show() {
		var gui = GameObject.Find("3_GUI").transform;
		var screens = Enumerable.Range(0, gui.childCount).Select(gui.GetChild).Where(s => s.gameObject.activeSelf && s.GetComponent<tk2dTextMesh>() == null);
		Console.WriteLine("  screens: " + string.Join(", ", screens.Select(s => s.name)));
		texts(gui);
		var game = GameObject.Find("1_GamePlay_object");
		var gameplay = game.GetComponent<gameplay>();
		var character = GameObject.Find("7_character");
		Console.WriteLine($"  character at {character.transform.position}, speed {character.rigidbody.velocity}");
		Console.WriteLine($"  score {gameplay.score} M, area {gameplay.active_area}, time {Time.time:0.00} s");
		// The box of ±6 by ±10 is the main camera's view from the origin: half height 10 and half
		// width 10 × 480 / 800 = 6.
		var enemies = GameObject.FindGameObjectsWithTag("enemy").Where(e => Math.Abs(e.transform.position.x) <= 6 && Math.Abs(e.transform.position.y) <= 10);
		Console.WriteLine("  enemies: " + string.Join(", ", enemies.Select(e => $"{e.transform.parent.parent.name} at {e.transform.position}")));
		var sounds = game.GetComponent<sounds>();
		var playing = Enumerable.Range(0, sounds.sounds_.childCount).Select(sounds.sounds_.GetChild).Where(s => s.audio.isPlaying);
		Console.WriteLine("  sounds: " + string.Join(", ", playing.Select(s => s.name)) + (sounds.muted ? " (muted)" : ""));
	}
}
