// Stand-in for Unity's engine: input (keys, axes, buttons, touches), fed by the stand-in's own setters
// (not the real engine).
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space, Delete,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
		Mouse0, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static class Input {
		static HashSet<KeyCode> queued = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
		static List<Touch> queuedTouches = new List<Touch>();
		static Touch[] frameTouches = new Touch[0];

		public static bool GetKey(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static float GetAxis(string axisName) {
			float v;
			axes.TryGetValue(axisName, out v);
			return v;
		}
		public static bool GetButton(string buttonName) { return buttons.Contains(buttonName); }
		// Held this frame and not the one before.
		public static bool GetButtonDown(string buttonName) { return buttons.Contains(buttonName) && !lastButtons.Contains(buttonName); }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }

		// Stand-in only: the key is down (and held) during the next frame.
		public static void PressKey(KeyCode key) { queued.Add(key); }
		// Stand-in only: held until set again.
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetButton(string buttonName, bool down) { if (down) buttons.Add(buttonName); else buttons.Remove(buttonName); }
		// Stand-in only: in Input.touches during the next frame.
		public static void QueueTouch(Touch touch) { queuedTouches.Add(touch); }

		internal static void BeginFrame() {
			pressed = queued;
			queued = new HashSet<KeyCode>();
			frameTouches = queuedTouches.ToArray();
			queuedTouches.Clear();
		}
		internal static void EndFrame() {
			lastButtons = new HashSet<string>(buttons);
			pressed.Clear();
			frameTouches = new Touch[0];
		}
		internal static void Reset() {
			queued.Clear();
			axes.Clear();
			buttons.Clear();
			queuedTouches.Clear();
			EndFrame();
		}
	}
}
