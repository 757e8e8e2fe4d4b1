/*
 * Builds the whole test scene in code: a player with camera, flashlight and sounds, a director
 * with its screens, menu and sliders, a wall, a door and a flickering lamp. It wires each
 * behaviour's fields to the objects it needs. Every component is added before any frame runs, so
 * Awake and Start, which the engine calls on the first frame, see those fields already set. The
 * public fields expose the same objects to the host and the tests, which read their state after
 * running frames.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The game's scene, built in code with its fields set as the scene would set them before Awake.
/// Building it clears the engine's scene and the input first.
/// </summary>
public class Scene {
	/// <summary>
	/// GetPlayer hands back one Player shared by every Scene, so its axes and pads carry over from
	/// the previous scene unless the constructor clears them.
	/// </summary>
	public readonly Player input = ReInput.players.GetPlayer(0);
	/// <summary>
	/// These fields hold plain objects, not GameObjects, so Engine.clear does not drop them; field
	/// initializers run before the constructor body and so before that clear.
	/// </summary>
	public readonly Joystick pad = new Joystick { supportsVibration = true, isConnected = true };
	public readonly AudioMixer mixer = new AudioMixer { name = "mixer" };
	public readonly AudioMixerSnapshot grabbedSnapshot = new AudioMixerSnapshot { name = "grabbed" };
	public readonly AudioMixerSnapshot playSnapshot = new AudioMixerSnapshot { name = "play" };
	public readonly AudioMixerSnapshot pauseSnapshot = new AudioMixerSnapshot { name = "pause" };
	public readonly Material blackScreen = new Material { name = "black" };
	public readonly Material creditsScreen = new Material { name = "credits" };
	public readonly Material menuBG = new Material { name = "menuBG" };
	public readonly Material menuFont = new Material { name = "menuFont" };
	public readonly Material emission = new Material { name = "emission" };
	public readonly GameObject player, eventSystem, door;
	public readonly Transform camParent;
	public readonly CharacterController controller;
	public readonly FirstPersonController fpsControl;
	public readonly ExtraPlayerBehavior extraBehavior;
	public readonly Camera cam;
	public readonly DepthOfField dof;
	public readonly Light spotlight, lamp;
	public readonly Flashlight flashlight;
	public readonly AudioSource droning, cueSound, creakSound, pauseSound, doorSound;
	public readonly Canvas menuCanvas, creditsCanvas;
	public readonly Slider mouseSlider, volumeSlider;
	public readonly Director director;
	public readonly DoorBang doorBang;
	public readonly Collider doorCollider, wall;
	public readonly LightFlicker flicker;

	/// <summary>
	/// Passing false sets director.startFromBeginning, which the tests use to skip the opening.
	/// </summary>
	public Scene(bool startFromBeginning = true) {
		// Clearing first resets the static engine state an earlier Scene left behind: objects,
		// frames, time scale, cursor, volume and the quit flag. The GameObjects built below then
		// register in the emptied list.
		Engine.clear();
		input.axes.Clear();
		input.controllers.Joysticks.Clear();
		input.controllers.Joysticks.Add(pad);

		player = new GameObject("Player");
		// With the player at y 1 and camParent 0.6 above it, the camera sits at world (0, 1.6, 0),
		// looking along +z.
		player.transform.localPosition = new Vector3(0f, 1f, 0f);
		controller = player.AddComponent<CharacterController>();
		fpsControl = player.AddComponent<FirstPersonController>();
		camParent = child("camParent", player.transform, new Vector3(0f, 0.6f, 0f)).transform;
		GameObject camera = child("Camera", camParent, Vector3.zero);
		camera.tag = "MainCamera";
		cam = camera.AddComponent<Camera>();
		dof = camera.AddComponent<DepthOfField>();
		camera.AddComponent<Animator>();
		GameObject light = new GameObject("Flashlight");
		spotlight = light.AddComponent<Light>();
		// The spotlight starts switched off.
		spotlight.enabled = false;
		flashlight = light.AddComponent<Flashlight>();
		// followPoint hangs off camParent, so it moves and turns with the camera rig.
		flashlight.followPoint = child("followPoint", camParent, new Vector3(0.3f, -0.3f, 0.3f)).transform;
		flashlight.followStrength = 0.2f;
		droning = child("Droning", player.transform, Vector3.zero).AddComponent<AudioSource>();
		droning.clip = new AudioClip("droning");
		droning.volume = 0.2f;
		cueSound = child("bgSound", player.transform, Vector3.zero).AddComponent<AudioSource>();
		GameObject creaks = child("Creaks", player.transform, Vector3.zero);
		// creakSound shares the Creaks object with the SoundArray added below, which plays through
		// the AudioSource on its own GameObject.
		creakSound = creaks.AddComponent<AudioSource>();

		extraBehavior = player.AddComponent<ExtraPlayerBehavior>();
		extraBehavior.camParent = camParent;
		extraBehavior.cam = cam;
		extraBehavior.spotlight = spotlight;
		extraBehavior.flashlight = flashlight;
		extraBehavior.motionBlur = camera.AddComponent<MotionBlur>();
		extraBehavior.bgDroning = droning;
		extraBehavior.bgSound = cueSound;
		extraBehavior.bgReverbBass = new AudioClip("reverbBass");
		extraBehavior.lisaKill = new AudioClip("kill");
		extraBehavior.playerFall = new AudioClip("fall");
		extraBehavior.creaks = creaks.AddComponent<SoundArray>();
		extraBehavior.creaks.clips = new[] { new AudioClip("creak1"), new AudioClip("creak2"), new AudioClip("creak3") };
		extraBehavior.zoomFOV = 30f;
		extraBehavior.zoomInSpeed = 100f;
		extraBehavior.zoomOutSpeed = 80f;
		extraBehavior.tiltRotate = 15f;
		extraBehavior.tiltPos = new Vector3(0.4f, 0.55f, 0f);
		extraBehavior.tiltTime = 0.4f;
		extraBehavior.dofYRotCeiling = 90f;
		extraBehavior.dofXRotCeiling = 90f;
		extraBehavior.dofChangeCloseSpeed = 8f;
		extraBehavior.dofChangeFarSpeed = 4f;
		extraBehavior.dofMinDistance = 1f;
		extraBehavior.dofMaxDistance = 11f;
		extraBehavior.minAperture = 0.2f;
		extraBehavior.maxAperture = 0.8f;
		extraBehavior.mixer = mixer;
		extraBehavior.snapshots = new[] { playSnapshot, grabbedSnapshot };

		wall = new GameObject("Wall").AddComponent<Collider>();
		// The wall spans 20 wide and 10 high across the camera's view at z 6. Being 0.2 thick, its
		// near face is at z 5.9, so a ray straight ahead from the camera hits it at distance 5.9,
		// inside the 1 to 11 depth-of-field range.
		wall.transform.localPosition = new Vector3(0f, 1.6f, 6f);
		wall.size = new Vector3(20f, 10f, 0.2f);

		GameObject directorObject = new GameObject("Director");
		director = directorObject.AddComponent<Director>();
		director.startFromBeginning = startFromBeginning;
		director.blackScreenFadeOutTime = 2f;
		director.blackScreenFadeInTime = 2f;
		director.creditsFadeInTime = 3f;
		director.menuFadeTime = 0.5f;
		director.blackScreen = blackScreen;
		director.creditsScreen = creditsScreen;
		director.menuBG = menuBG;
		director.menuFont = menuFont;
		director.fpsControl = fpsControl;
		director.extraBehavior = extraBehavior;
		director.bgDroning = droning;
		director.mixer = mixer;
		// The player behaviour and the director each get their own array, and the two list the
		// snapshots in different orders.
		director.snapshots = new[] { grabbedSnapshot, playSnapshot, pauseSnapshot };
		menuCanvas = new GameObject("MenuCanvas").AddComponent<Canvas>();
		creditsCanvas = new GameObject("CreditsCanvas").AddComponent<Canvas>();
		director.canvas_menu = menuCanvas;
		director.canvas_credits = creditsCanvas;
		eventSystem = new GameObject("EventSystem");
		director.eventSystem = eventSystem;
		// Both sliders sit on the menu canvas object. The range is set before the value because
		// Slider clamps on assignment: under the default maximum of 1, setting 2 first would store
		// 1.
		mouseSlider = menuCanvas.gameObject.AddComponent<Slider>();
		mouseSlider.minValue = 0.5f;
		mouseSlider.maxValue = 5f;
		mouseSlider.value = 2f;
		volumeSlider = menuCanvas.gameObject.AddComponent<Slider>();
		// volumeSlider keeps the default 0 to 1 range, so 1 is stored as given.
		volumeSlider.value = 1f;
		director.mouseSlider = mouseSlider;
		director.volumeSlider = volumeSlider;
		// The pause sound plays from the director's own object.
		pauseSound = directorObject.AddComponent<AudioSource>();
		director.bgPause = pauseSound;
		director.clipPause = new AudioClip("pause");
		director.clipUnPause = new AudioClip("unpause");

		door = new GameObject("Door");
		door.transform.localPosition = new Vector3(8f, 1f, 2f);
		door.AddComponent<Animation>();
		doorSound = door.AddComponent<AudioSource>();
		// The door's bang clips play through doorSound, the AudioSource on the same object.
		door.AddComponent<SoundArray>().clips = new[] { new AudioClip("bang1"), new AudioClip("bang2") };
		doorBang = door.AddComponent<DoorBang>();
		// The door collider is a 1-unit box at (8, 1, 2), off the camera's straight-ahead ray.
		doorCollider = door.AddComponent<Collider>();
		doorBang.doorCollide = doorCollider;
		doorBang.collide = new AudioClip("collide");
		doorBang.numberOfBangs = 3;
		doorBang.timeBetweenBangs = 0.5f;

		GameObject lampObject = new GameObject("Lamp");
		lamp = lampObject.AddComponent<Light>();
		lamp.intensity = 2f;
		flicker = lampObject.AddComponent<LightFlicker>();
		flicker.highFloorPercent = 0.8f;
		flicker.highCeilingPercent = 1f;
		flicker.lowFloorPercent = 0.1f;
		flicker.lowCeilingPercent = 0.3f;
		flicker.flickerDeltaFloor = 0.05f;
		flicker.flickerDeltaCeiling = 0.2f;
		flicker.flicker = true;
		flicker.emitter = child("Bulb", lampObject.transform, Vector3.zero).transform;
		// The bulb's renderer carries the emission material, whose _EmissionColor the host prints;
		// until it is set, it reads as white.
		flicker.emitter.gameObject.AddComponent<Renderer>().material = emission;
	}

	/// <summary>
	/// The parent is set before the local position because the parent setter keeps the world
	/// position. Setting the offset afterwards makes it relative to the parent: camParent gets
	/// local (0, 0.6, 0) under the player at (0, 1, 0).
	/// </summary>
	static GameObject child(string name, Transform parent, Vector3 localPosition) {
		GameObject o = new GameObject(name);
		o.transform.parent = parent;
		o.transform.localPosition = localPosition;
		return o;
	}
}
