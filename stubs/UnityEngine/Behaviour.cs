// Stand-in for Unity's UnityEngine.Behaviour (a component that can be enabled; see README).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool _Enabled = true;

		public bool enabled
		{
			get { return _Enabled; }
			set
			{
				if (_Enabled == value) return;
				_Enabled = value;
				Host.Refresh(this);
			}
		}
		public bool isActiveAndEnabled { get { return _Enabled && !ReferenceEquals(_GameObject, null) && _GameObject.IsLive; } }
	}
}
