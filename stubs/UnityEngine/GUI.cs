// Stand-in for Unity: immediate-mode GUI, textures and Resources. Nothing is drawn: each frame
// remembers the buttons (style name and rect) and the textures that the scripts drew.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	/// <summary>
	/// Button returns true only in the frame whose tap lies inside the rect: the left and top edges
	/// count as inside, the right and bottom edges do not, so a tap at (x+width, y) misses.
	/// </summary>
	public class GUI {
		public static Color color = Color.white;

		public static bool Button (Rect position, string text, GUIStyle style) {
			Engine.buttonsDrawn.Add(new KeyValuePair<string, Rect>(style.name, position));
			Vector2? tap = Engine.tapPosition;
			return tap.HasValue && tap.Value.x >= position.x && tap.Value.x < position.x + position.width
				&& tap.Value.y >= position.y && tap.Value.y < position.y + position.height;
		}

		public static void DrawTexture (Rect position, Texture image) {
			Engine.texturesDrawn.Add(image);
		}
	}

	public class GUIStyleState {
		public Texture2D background;
	}

	public class GUIStyle {
		public string name;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
	}

	// OnGUI is called once a frame, for the repaint
	public enum EventType {
		Repaint
	}

	public class Event {
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
	}

	// the skins are scene assets: a style is blank the first time it is asked for
	public class GUISkin : Object {
		private Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle (string styleName) {
			if (!styles.ContainsKey(styleName)) {
				styles[styleName] = new GUIStyle { name = styleName };
			}
			return styles[styleName];
		}
	}

	public enum TextureFormat {
		RGBA32 = 4
	}

	public class Texture : Object {
		public int width;
		public int height;
	}

	public class Texture2D : Texture {
		private Color[] pixels;

		public Texture2D (int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public Color[] GetPixels (int x, int y, int blockWidth, int blockHeight) {
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height) {
				throw new ArgumentException("Texture rectangle is out of bounds");
			}
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++) {
				Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public void SetPixels (Color[] colors) {
			// Here any length other than width*height throws; Unity's check, as its message says,
			// rejects only arrays shorter than that.
			if (colors.Length != pixels.Length) {
				throw new ArgumentException("Array size must be at least width*height");
			}
			colors.CopyTo(pixels, 0);
		}

		/// <summary>
		/// Uploads nothing in this stub, unlike Unity, which sends the pixels to the GPU; here
		/// GetPixels already sees what SetPixels wrote.
		/// </summary>
		public void Apply () {
		}
	}

	public class Resources {
		private static string root;
		private static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// a texture (PNG, its size from the header, blank pixels) or a sound (WAV) from src/Assets/Resources
		public static Object Load (string path) {
			if (!loaded.ContainsKey(path)) {
				string file = Path.Combine(folder(), path);
				Object asset = null;
				if (File.Exists(file + ".png")) {
					byte[] header = new byte[24];
					using (FileStream png = File.OpenRead(file + ".png")) {
						png.ReadExactly(header, 0, 24);
					}
					asset = new Texture2D(bigEndian(header, 16), bigEndian(header, 20), TextureFormat.RGBA32, false);
				} else if (File.Exists(file + ".wav")) {
					asset = new AudioClip();
				}
				if (asset != null) {
					asset.name = path;
				}
				loaded[path] = asset;
			}
			return loaded[path];
		}

		private static int bigEndian (byte[] bytes, int at) {
			return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
		}

		private static string folder () {
			if (root == null) {
				DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
				while (!Directory.Exists(Path.Combine(dir.FullName, "src/Assets/Resources"))) {
					dir = dir.Parent;
				}
				root = Path.Combine(dir.FullName, "src/Assets/Resources");
			}
			return root;
		}
	}
}
