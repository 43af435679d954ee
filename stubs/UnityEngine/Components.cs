// Stand-in for Unity: the components that the game's scripts touch. Nothing is drawn or heard:
// sound prints one line of what a player would hear.
using System;

namespace UnityEngine {

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		// a box on x and z, times the object's localScale
		public Vector3 size = new Vector3(1, 1, 1);
	}

	// marks an object that physics moves: a collider without one is static
	public class Rigidbody : Component {
	}

	public class Collision {
		public GameObject gameObject;

		internal Collision (GameObject other) {
			gameObject = other;
		}
	}

	public class Shader : Object {
		public static Shader Find (string name) {
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object {
		public Color color = Color.white;

		public Material (Shader shader) {
		}

		public Material (Material source) {
			color = source.color;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		private Material[] shared = new Material[0];
		private bool own;

		// the first read gives this renderer its own copies, as in Unity
		public Material[] materials {
			get {
				if (!own) {
					shared = Array.ConvertAll(shared, m => new Material(m));
					own = true;
				}
				return (Material[])shared.Clone();
			}
			set {
				shared = (Material[])value.Clone();
				own = false;
			}
		}

		public Material material { get { return materials[0]; } }

		internal override Component copy () {
			Renderer copy = (Renderer)base.copy();
			copy.own = false;
			return copy;
		}
	}

	public class ParticleEmitter : Component {
		public float maxEmission;
		public float minSize;
		public float maxSize;
		public float maxEnergy;
		public Vector3 rndVelocity;
		public bool emit = true;
	}

	public class ParticleAnimator : Component {
		private Color[] colors = new Color[0];

		public Color[] colorAnimation {
			get { return (Color[])colors.Clone(); }
			set { colors = (Color[])value.Clone(); }
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool mute;
		public float volume = 1f;
		private bool playing;

		public void Play () {
			if (clip != null && !mute) {
				Engine.log.WriteLine("play " + clip.name);
				playing = true;
			}
		}

		public void Stop () {
			if (playing) {
				Engine.log.WriteLine("stop");
				playing = false;
			}
		}

		public void PlayOneShot (AudioClip clip) {
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot (AudioClip clip, float volumeScale) {
			if (clip != null && !mute) {
				Engine.log.WriteLine("oneshot " + clip.name);
			}
		}
	}
}
