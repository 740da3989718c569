// Stand-in for Unity's UnityEngine.AudioClip and AudioSource (no sound: play state against Time.time; see README).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioSource : Behaviour
	{
		[System.NonSerialized] bool _Playing;
		[System.NonSerialized] float _StartTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		// Playing from Play until Stop, or for a clip that does not loop, until its length has passed.
		public bool isPlaying
		{
			get
			{
				if (_Playing && !loop && (clip == null || Time.time - _StartTime >= clip.length)) _Playing = false;
				return _Playing;
			}
		}

		public void Play()
		{
			_Playing = clip != null;
			_StartTime = Time.time;
		}
		public void Stop() { _Playing = false; }

		void Awake()
		{
			if (playOnAwake && clip != null) Play();
		}
	}
}
