using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the scene with the host's loader and plays it through the host's commands.
public static class game {
	public static void load(params string[] commands) {
		scene.load();
		play(commands);
	}

	// A run on the given difficulty, with the character standing still and no power-up due.
	public static void start_run_on(string difficulty) {
		load("wait 7", "press 3_GUI play_btn", "press 3_GUI btn_" + difficulty);
		gameplay_script.power_up_instantiatiation_distance = 1e6f;
	}

	public static void play(params string[] commands) {
		foreach (var command in commands) program.execute(command);
	}

	// Runs frames until the condition holds, for at most the given seconds.
	public static bool until(Func<bool> condition, float seconds) {
		for (int i = 0; i < seconds * 60; i++) {
			if (condition()) return true;
			Engine.frame();
		}
		return condition();
	}

	// What the commands, or the calls, print as the host would show it.
	public static string output(params string[] commands) => output(() => play(commands));

	public static string output(Action calls) {
		var before = Console.Out;
		var writer = new StringWriter();
		Console.SetOut(writer);
		try {
			calls();
		} finally {
			Console.SetOut(before);
		}
		return writer.ToString();
	}

	public static gameplay gameplay_script => GameObject.Find("1_GamePlay_object").GetComponent<gameplay>();
	public static sounds sounds_script => GameObject.Find("1_GamePlay_object").GetComponent<sounds>();
	public static game_gui gui => GameObject.Find("3_GUI").GetComponent<game_gui>();
	public static controls controls_script => GameObject.Find("1_GamePlay_object").GetComponent<controls>();
	public static character_script characterScript => GameObject.Find("7_character").GetComponent<character_script>();
	public static Rigidbody body => GameObject.Find("7_character").rigidbody;
	public static GameObject plugins => GameObject.Find("plugins_object");
	// The text of the notification prompt, null while it is hidden.
	public static string notice => GameObject.Find("notification_text")?.GetComponent<tk2dTextMesh>().text;

	public static T field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
}
