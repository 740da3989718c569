// Stand-in for Unity's UnityEngine.ParticleSystem (no particles: the main module's values; see README).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float _StartRotation;
		Color _StartColor = Color.white;

		public MainModule main { get { return new MainModule(this); } }

		// As in Unity, a handle: setting a value on a copy sets it on the system.
		public struct MainModule
		{
			readonly ParticleSystem _System;

			internal MainModule(ParticleSystem system) { _System = system; }

			// Radians.
			public float startRotation
			{
				get { return _System._StartRotation; }
				set { _System._StartRotation = value; }
			}

			public Color startColor
			{
				get { return _System._StartColor; }
				set { _System._StartColor = value; }
			}
		}
	}
}
