// Stand-in for Unity's UnityEngine.Input (the mouse as set by Host.SetMouse; Down/Up hold for one frame; see README).
namespace UnityEngine
{
	public static class Input
	{
		static bool _Pressed, _PendingDown, _PendingUp, _Down, _Up;

		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButton(int button) { return button == 0 && _Pressed; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && _Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && _Up; }

		internal static void Set(bool pressed, Vector3 position)
		{
			mousePosition = position;
			if (pressed && !_Pressed) _PendingDown = true;
			if (!pressed && _Pressed) _PendingUp = true;
			_Pressed = pressed;
		}

		// Start of a frame: presses and releases since the last frame show for this one.
		internal static void Latch()
		{
			_Down = _PendingDown;
			_Up = _PendingUp;
			_PendingDown = _PendingUp = false;
		}

		internal static void Reset()
		{
			_Pressed = _PendingDown = _PendingUp = _Down = _Up = false;
			mousePosition = Vector3.zero;
		}
	}
}
