using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: plays the engine's and the player's part. Reads one command a line from standard
/// input (press AXIS VALUE, wait SECONDS, send OBJECT METHOD, walk SPEED) and prints the state
/// after each wait.
/// </summary>
public static class Program {
	static Scene scene;

	public static void Main() {
		// Invariant culture makes float.TryParse accept a dot as the decimal mark and makes
		// printed numbers use one, whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		scene = new Scene();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
			// RemoveEmptyEntries lets repeated spaces through; a blank line gives no words and is
			// skipped without an error.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string error = run(words);
			if (error != null) Console.WriteLine($"cannot read \"{line}\": {error}");
		}
	}

	static string run(string[] words) {
		float number = 0f;
		// The number is always the last word; when it does not parse, hasNumber is false and every
		// case that needs a number falls through to the usage message.
		bool hasNumber = words.Length > 1 && float.TryParse(words[^1], out number);
		switch (words[0]) {
			case "press" when hasNumber && words.Length > 2:
				// Every word between the command and the value forms the axis name, so "press Move
				// Vertical 1" sets axis "Move Vertical" to 1; the value stays until another press
				// changes it.
				scene.input.axes[string.Join(' ', words[1..^1])] = number;
				return null;
			case "wait" when hasNumber && words.Length == 2 && number >= 0f:
				// Engine.run rounds to whole 0.02 s frames, so "wait 1" runs 50 frames, and a wait
				// under 0.01 s runs none but still prints.
				Engine.run(number);
				print();
				return null;
			case "walk" when hasNumber && words.Length == 2:
				scene.controller.velocity = new Vector3(0f, 0f, number);
				return null;
			case "send" when words.Length == 3:
				// When names repeat, the first object with that exact name wins.
				GameObject target = Engine.objects.Find(o => o.name == words[1]);
				if (target == null) return $"no object {words[1]}";
				// Every behaviour on the object that has a parameterless method of that name is
				// called; a method none of them has is silently ignored.
				target.SendMessage(words[2]);
				return null;
		}
		// Reached for an unknown command, and for a known one with the wrong word count or an
		// unreadable or negative number.
		return "use press AXIS VALUE, wait SECONDS, send OBJECT METHOD or walk SPEED";
	}

	static void print() {
		Scene s = scene;
		Vector3 aim = s.flashlight.transform.rotation.eulerAngles;
		Vector3 lean = s.camParent.localPosition;
		Console.WriteLine($"t={Engine.unscaledTime:0.00}s  black={s.blackScreen.color.a:0.00} credits={s.creditsScreen.color.a:0.00} "
			+ $"creditsCanvas={on(s.creditsCanvas.enabled)} menu={s.menuBG.color.a:0.00} menuCanvas={on(s.menuCanvas.enabled)} "
			+ $"eventSystem={on(s.eventSystem.activeSelf)} timeScale={Time.timeScale} quit={Application.quitRequested}");
		Console.WriteLine($"  cursor={Cursor.lockState}{(Cursor.visible ? " shown" : " hidden")}  mixer grabbed={s.grabbedSnapshot.weight} "
			+ $"play={s.playSnapshot.weight} pause={s.pauseSnapshot.weight}  sensitivity={s.fpsControl.m_MouseLook.XSensitivity:0.00} "
			+ $"volume={AudioListener.volume:0.00}  control={on(s.fpsControl.enabled && s.extraBehavior.enabled && s.extraBehavior.canControl)} "
			+ $"mouseLook={on(s.fpsControl.canMouseLook)}");
		// An Animator that was never told to play has a null state, printed as "-".
		Console.WriteLine($"  fov={s.cam.fieldOfView:0.0} spotlight={on(s.spotlight.enabled)} intensity={s.spotlight.intensity} "
			+ $"aim=({aim.x:0.0},{aim.y:0.0}) lean=({lean.x:0.00},{lean.y:0.00}) roll={s.camParent.localEulerAngles.z:0.0} "
			+ $"focus={s.dof.focalLength:0.00} aperture={s.dof.aperture:0.00} animator={s.cam.GetComponent<Animator>().state ?? "-"}");
		Console.WriteLine($"  droning volume={s.droning.volume:0.00} pitch={s.droning.pitch:0.00}  door collider={on(s.doorCollider.enabled)} "
			+ $"swings={s.door.GetComponent<Animation>().timesPlayed}  lamp={s.lamp.intensity:0.00} emission={s.emission.GetColor("_EmissionColor").r:0.00} "
			+ $"pad=({s.pad.leftMotor},{s.pad.rightMotor})");
		AudioSource[] sources = { s.droning, s.cueSound, s.creakSound, s.pauseSound, s.doorSound };
		Console.WriteLine($"  clips: {string.Join(" ", sources.Select(a => $"{a.name}={a.clip?.name ?? "-"}"))}  played: "
			+ string.Join(" ", sources.SelectMany(a => a.played.Select(c => $"{a.name}:{c.name}"))));
		foreach (AudioSource a in sources) a.played.Clear();
	}

	static string on(bool value) => value ? "on" : "off";
}
