// Stand-in for Unity's engine: Debug, audio, Animator, textures, GUITexture, TextMesh, renderers, attributes and
// small enums (not the real engine). Nothing is heard or drawn; each keeps the state the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	// Writes to standard error, and only when UNITY_LOG is set.
	public static class Debug {
		static readonly bool on = Environment.GetEnvironmentVariable("UNITY_LOG") != null;
		static void Write(string kind, object message) { if (on) Console.Error.WriteLine(kind + message); }
		public static void Log(object message) { Write("", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1;
		bool playing;
		public bool isPlaying { get { return playing && enabled; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		internal override void Awoken() { if (playOnAwake && clip != null && enabled) playing = true; }
	}

	// Keeps its parameters; no animation runs, so no state is ever current.
	public class Animator : Behaviour {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		T Get<T>(string name) {
			object v;
			return parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T);
		}
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	public struct AnimatorStateInfo {
		public bool IsName(string name) { return false; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { }
	}

	// Laid out from its transform: position x,y is the centre in 0..1 of the screen, localScale x,y the size as a
	// fraction of it, plus pixelInset in pixels; screen points count from the bottom left.
	public class GUITexture : Behaviour {
		public Rect pixelInset;
		public bool HitTest(Vector3 screenPosition) {
			Vector3 p = transform.position, s = transform.localScale;
			float w = Screen.width, h = Screen.height;
			float x = p.x * w - s.x * w / 2 + pixelInset.x, y = p.y * h - s.y * h / 2 + pixelInset.y;
			return screenPosition.x >= x && screenPosition.x <= x + s.x * w + pixelInset.width
				&& screenPosition.y >= y && screenPosition.y <= y + s.y * h + pixelInset.height;
		}
		public bool HitTest(Vector2 screenPosition) { return HitTest(new Vector3(screenPosition.x, screenPosition.y, 0)); }
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public RequireComponent(Type requiredComponent) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
