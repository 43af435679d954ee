// Stand-in for Unity: the player. It loads the scenes by name or index, builds the objects each scene
// holds with the inspector fields of its behaviour, runs the frame loop and takes a player's taps and
// tilts, one command a line: wait SECONDS, tap [STYLE], tilt X Y Z, key LEFT|RIGHT|UP|DOWN, background, screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public class Player {
	/// <summary>
	/// Index order is the build order: Engine.levels is this same array, so Application.LoadLevel
	/// with a scene name turns into the index that build receives.
	/// </summary>
	public static readonly string[] levels = {"OpeningScene", "MainMenu", "GameP", "GameC", "GameE"};
	/// <summary>
	/// Runs parallel to levels: build adds controllers[i] to the root object of scene i.
	/// </summary>
	private static readonly Type[] controllers = {typeof(OpeningScene), typeof(MainMenuController), typeof(GamePController), typeof(GameCController), typeof(GameEController)};
	private static readonly Color grey = new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// Set by --keyboard: it chooses the platform and the value given to a controller's
	/// disableAccelerometer field.
	/// </summary>
	private static bool keyboard;
	/// <summary>
	/// Holds the last button list written to the log. start resets it to an empty list, so the
	/// first frame writes a list only if a button is actually shown.
	/// </summary>
	private static string shownButtons;

	public static void Main (string[] args) {
		run(args, Console.In, Console.Out);
	}

	/// <summary>
	/// start has loaded the first scene before any command runs. Commands then run in input order
	/// until the input ends.
	/// </summary>
	public static void run (string[] args, TextReader input, TextWriter output) {
		start(args, output);
		string line;
		while ((line = input.ReadLine()) != null) {
			command(line);
		}
	}

	// arguments: [SCENE] [--seed N] [--keyboard]
	public static void start (string[] args, TextWriter output) {
		// Defaults to scene 0. When several scene names are given, the last one wins.
		int start = 0;
		keyboard = false;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--seed") {
				// Replaces the generator, so the same N gives the same Random.Range sequence on
				// every run.
				UnityEngine.Random.seed = int.Parse(args[++i]);
			} else if (args[i] == "--keyboard") {
				keyboard = true;
			} else {
				start = Array.IndexOf(levels, args[i]);
			}
		}
		// Engine is wired before loadLevel, because loadLevel calls buildLevel and build writes to
		// log.
		Engine.log = output;
		Engine.levels = levels;
		Engine.buildLevel = build;
		Engine.tilt = Vector3.zero;
		// A keyboard run reports the editor platform; otherwise it reports the phone platform.
		Application.platform = keyboard ? RuntimePlatform.OSXEditor : RuntimePlatform.IPhonePlayer;
		shownButtons = "buttons:";
		// This builds the scene and sends Awake only. Start first runs on the first frame, which
		// comes from wait, tap or key.
		Engine.loadLevel(start);
	}

	public static void command (string line) {
		// Split on single spaces. An empty line or an unknown word matches no case and does
		// nothing.
		string[] words = line.Trim().Split(' ');
		switch (words[0]) {
		case "wait":
			// Rounds seconds to whole 1/60 s frames: "wait 0.5" gives 30 frames, and zero or less
			// gives none.
			for (int frames = (int)Math.Round(float.Parse(words[1]) * 60); frames > 0; frames--) {
				frame();
			}
			break;
		case "tap":
			// With no style the tap lands at the screen centre, (512, 384).
			Engine.tapPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
			if (words.Length > 1) {
				// Searches the buttons from the last frame's OnGUI. If several share the name, the
				// last one wins. A rect of (100, 200, 80, 40) is tapped at (140, 220).
				Engine.tapPosition = null;
				foreach (KeyValuePair<string, Rect> button in Engine.buttons) {
					if (button.Key == words[1]) {
						Engine.tapPosition = new Vector2(button.Value.x + button.Value.width / 2, button.Value.y + button.Value.height / 2);
					}
				}
				// An unknown button is logged and no frame runs.
				if (Engine.tapPosition == null) {
					Engine.log.WriteLine("no button " + words[1]);
					break;
				}
			}
			// The tap lasts this one frame, because Engine.frame clears tapPosition.
			frame();
			break;
		case "tilt":
			// Stays in force for every later frame until the next tilt. It runs no frame itself.
			Engine.tilt = new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
			break;
		case "key":
			// LEFT becomes "L" + "eft" + "Arrow" = LeftArrow. The first letter is kept as typed,
			// so it must be a capital.
			Engine.keyPressed = (KeyCode)Enum.Parse(typeof(KeyCode), words[1].Substring(0, 1) + words[1].Substring(1).ToLower() + "Arrow");
			frame();
			break;
		case "background":
			// Sends OnApplicationPause(true) without running a frame.
			Engine.pause();
			break;
		case "screen":
			// Lists the textures from the last frame's OnGUI. An unnamed texture is shown by its
			// size.
			Engine.log.WriteLine("screen: " + string.Join(", ", Engine.textures.ConvertAll(t => t.name ?? t.width + " x " + t.height)));
			break;
		}
	}

	private static void frame () {
		Engine.frame();
		string shown = "buttons:" + string.Concat(Engine.buttons.ConvertAll(b => " " + b.Key));
		// Writes the list only when its names or their order change.
		if (shown != shownButtons) {
			shownButtons = shown;
			Engine.log.WriteLine(shown);
		}
	}

	// build settings: 0 OpeningScene, 1 MainMenu, 2 GameP, 3 GameC, 4 GameE
	private static void build (int index) {
		Engine.log.WriteLine("scene " + index + " " + levels[index]);
		GameObject main = add(new GameObject(levels[index]));
		Component controller = main.AddComponent(controllers[index]);
		// The opening scene gets only its controller: no camera, walls or fields.
		if (index == 0) {
			return;
		}

		GameObject camera = add(new GameObject("Main Camera"));
		camera.tag = "MainCamera";
		camera.AddComponent<AudioSource>();
		add(new GameObject("Plane")).AddComponent<Renderer>().materials = new Material[] {material(Color.white)};
		// Four static walls, each 20 thick and centred 10 beyond an edge, so the inner face lies
		// on that edge. If field.x were 400, the right wall would span x from 200 to 220.
		Vector2 field = Tools.monitorSize();
		wall("LandX", field.x / 2 + 10, 0, 20, field.y + 200);
		wall("LandX", -field.x / 2 - 10, 0, 20, field.y + 200);
		wall("LandZ", 0, field.y / 2 + 10, field.x + 200, 20);
		wall("LandZ", 0, -field.y / 2 - 10, field.x + 200, 20);

		// Public controller fields are filled by type; any other field keeps its default.
		foreach (FieldInfo f in controller.GetType().GetFields()) {
			if (f.FieldType == typeof(GUISkin)) {
				f.SetValue(controller, new GUISkin());
			} else if (f.FieldType == typeof(GameObject[])) {
				// The text from the field name's fifth character on must be an integer, which sets
				// the corner count. The prefab is never added to the scene, so it only comes alive
				// through Instantiate.
				f.SetValue(controller, new GameObject[] {coner(int.Parse(f.Name.Substring(4)))});
			} else if (f.Name == "disableAccelerometer") {
				f.SetValue(controller, keyboard);
			}
		}

		if (index == 1) {
			GameObject icon = add(new GameObject("sMainMenu_icon"));
			part("icon", icon);
			part("icon", icon);
		}
	}

	private static GameObject add (GameObject root) {
		Engine.add(root);
		return root;
	}

	private static Material material (Color color) {
		Material m = new Material(Shader.Find("Diffuse"));
		m.color = color;
		return m;
	}

	private static void wall (string tag, float x, float z, float width, float depth) {
		GameObject wall = add(new GameObject(tag));
		wall.tag = tag;
		// Physics compares only x and z, so the height does not affect collisions.
		wall.transform.position = new Vector3(x, Tools.size / 2, z);
		wall.AddComponent<Collider>().size = new Vector3(width, 1, depth);
	}

	// a shape prefab: a 40-unit collider, particles, its core and a light for each corner
	private static GameObject coner (int corners) {
		GameObject shape = new GameObject("coner " + corners);
		// Collider, scale and child parts are copied to each instance by Instantiate.
		shape.transform.localScale = new Vector3(10, 10, 10);
		shape.AddComponent<CollisionHit>();
		// Having a Rigidbody makes the shape the moving side, so a wall pushes it out.
		shape.AddComponent<Rigidbody>();
		shape.AddComponent<Collider>().size = new Vector3(4, 4, 4);
		ParticleEmitter particles = shape.AddComponent<ParticleEmitter>();
		particles.maxEmission = 50;
		particles.minSize = 1f;
		particles.maxSize = 1.5f;
		particles.maxEnergy = 1f;
		particles.rndVelocity = new Vector3(10, 0, 10);
		shape.AddComponent<ParticleAnimator>().colorAnimation = new Color[] {Color.white, grey, grey, Color.white};
		part("core", shape);
		// Adds parts light1 to lightN; a count of 0 adds none.
		for (int i = 1; i <= corners; i++) {
			part("light" + i, shape);
		}
		return shape;
	}

	/// <summary>
	/// Parts are reached only as children through the parent's transform and are never added to the
	/// scene themselves.
	/// </summary>
	private static void part (string name, GameObject parent) {
		GameObject part = new GameObject(name);
		part.AddComponent<Renderer>().materials = new Material[] {material(grey), material(Color.white)};
		part.transform.parent = parent.transform;
	}
}
