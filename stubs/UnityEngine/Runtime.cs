// Stand-in for Unity: time, screen, input, application and device calls, as plain as the game's scripts allow.
using System;
using System.IO;

namespace UnityEngine {

	public class Time {
		public const float frame = 1f / 60;
		public static float deltaTime { get { return frame; } }
		public static float smoothDeltaTime { get { return frame; } }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public class Screen {
		/// <summary>
		/// Fixed at 1024 x 768, whereas Unity reports the real screen size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static float sleepTimeout { get; set; }
	}

	public class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public enum KeyCode {
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}

	public struct AccelerationEvent {
		public Vector3 acceleration;
		public float deltaTime;
	}

	public class Input {
		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return Engine.tapPosition.HasValue ? 1 : 0; } }
		public static Vector3 acceleration { get { return Engine.tilt; } }
		/// <summary>
		/// Always empty in this stub; Unity gives the readings taken since the last frame.
		/// </summary>
		public static AccelerationEvent[] accelerationEvents { get { return new AccelerationEvent[0]; } }

		public static bool GetMouseButtonDown (int button) {
			return button == 0 && Engine.tapPosition.HasValue;
		}

		public static bool GetKeyDown (KeyCode key) {
			return Engine.keyPressed == key;
		}
	}

	public enum RuntimePlatform {
		OSXEditor = 0,
		IPhonePlayer = 8
	}

	public class Application {
		public static RuntimePlatform platform = RuntimePlatform.IPhonePlayer;
		private static string dataPath;

		public static int loadedLevel { get { return Engine.level; } }

		// a folder under the user's home, made if missing; PERSISTENT_DATA_PATH points it elsewhere
		public static string persistentDataPath {
			get {
				if (dataPath == null) {
					dataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(dataPath)) {
						dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config/unity3d/HOTPOT-GAMES");
					}
					Directory.CreateDirectory(dataPath);
				}
				return dataPath;
			}
		}

		public static void LoadLevel (int index) {
			Engine.levelAsked = index;
		}

		public static void LoadLevel (string name) {
			LoadLevel(Array.IndexOf(Engine.levels, name));
		}

		public static void OpenURL (string url) {
			Engine.log.WriteLine("url " + url);
		}
	}

	public class Random {
		private static System.Random generator = new System.Random();

		public static int seed {
			set { generator = new System.Random(value); }
		}

		public static int Range (int min, int max) {
			return generator.Next(min, max);
		}
	}

	public class iPhoneUtils {
		public static void Vibrate () {
			Engine.log.WriteLine("vibrate");
		}
	}
}
