// Stand-in for Unity's UnityEngine.AsyncOperation and ResourceRequest (done at the start of the next frame; see README).
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public bool allowSceneActivation { get; set; } = true;

		Action<AsyncOperation> _Completed;

		// Called once done, inside the step that completes it (a loaded scene: after its Awake, before its Start);
		// a handler added when already done is called at once.
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else _Completed += value; }
			remove { _Completed -= value; }
		}

		internal void Complete()
		{
			isDone = true;
			var completed = _Completed;
			_Completed = null;
			try { completed?.Invoke(this); }
			catch (Exception e) { Host.Report(e); }
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		readonly string _Path;
		readonly Type _Type;
		bool _Loaded;
		Object _Asset;

		internal ResourceRequest(string path, Type type) { _Path = path; _Type = type; }

		// Read before it is done, the asset loads at once (as in Unity).
		public Object asset
		{
			get
			{
				if (!_Loaded) { _Asset = Resources.Load(_Path, _Type); _Loaded = true; }
				return _Asset;
			}
		}
	}
}
