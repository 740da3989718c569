// Stand-in for Unity's UnityEngine.Audio (the game imports the namespace; an AudioMixer asset holds no settings here).
namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
	}
}
