// Stand-in for Photon PUN classic: PhotonView, PhotonTransformView, PunRPC, PhotonTargets, PhotonMessageInfo, PhotonStream, Photon.MonoBehaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
}

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;

	public PhotonMessageInfo(PhotonPlayer player)
	{
		sender = player;
	}
}

public class PhotonStream
{
	readonly List<object> _Data;
	int _ReadIndex;

	public PhotonStream(bool write, object[] incomingData)
	{
		isWriting = write;
		_Data = incomingData == null ? new List<object>() : incomingData.ToList();
	}

	public bool isWriting { get; private set; }

	public void SendNext(object obj)
	{
		if (!isWriting) throw new InvalidOperationException("SendNext on a reading PhotonStream");
		_Data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (isWriting) throw new InvalidOperationException("ReceiveNext on a writing PhotonStream");
		return _ReadIndex < _Data.Count ? _Data[_ReadIndex++] : null;
	}
}

public class PhotonView : MonoBehaviour
{
	// Serialized, so clones made by Instantiate carry them (PhotonNetwork.Instantiate sets them on the prefab first).
	[SerializeField] int _ViewID;
	[SerializeField] int _OwnerID;
	public List<Component> ObservedComponents = new List<Component>();

	public int viewID { get { return _ViewID; } set { _ViewID = value; } }
	// 0 for a scene object: it belongs to the master client.
	public int ownerId { get { return _OwnerID; } set { _OwnerID = value; } }

	public PhotonPlayer owner
	{
		get { return PhotonNetwork.playerList.FirstOrDefault(x => x.ID == _OwnerID); }
	}

	public bool isMine
	{
		get
		{
			if (!PhotonNetwork.inRoom) return false;
			return _OwnerID == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient);
		}
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom) { Debug.LogError("RPC " + methodName + " outside a room"); return; }
		var local = target == PhotonTargets.MasterClient ? PhotonNetwork.isMasterClient
			: target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered;
		if (local) ExecuteRpc(methodName, parameters);
	}

	// Runs the [PunRPC] methods of that name on this object's components (one per component), as the local copy.
	void ExecuteRpc(string methodName, object[] parameters)
	{
		var info = new PhotonMessageInfo(PhotonNetwork.player);
		var found = false;
		foreach (var component in GetComponents<MonoBehaviour>())
		{
			if (component == null) continue;
			found |= PhotonMessages.Invoke(component, methodName, parameters ?? new object[0], info, true);
		}
		if (!found) Debug.LogError("PhotonView " + viewID + ": no [PunRPC] method " + methodName + " that takes these arguments");
	}

	// One writing stream per view, shared by its observed components in order.
	internal void Serialize()
	{
		var stream = new PhotonStream(true, null);
		var info = new PhotonMessageInfo(PhotonNetwork.player);
		foreach (var component in ObservedComponents)
		{
			if (component == null) continue;
			PhotonMessages.Invoke(component, "OnPhotonSerializeView", new object[] { stream }, info, false);
		}
	}
}

// Observed by a view to sync its transform; here there is no remote copy to move, so it keeps what it is given.
public class PhotonTransformView : MonoBehaviour
{
	Vector3 _Speed;
	float _TurnSpeed;

	public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
	{
		_Speed = speed;
		_TurnSpeed = turnSpeed;
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
	}
}

// Calls a method found by name (any visibility, base classes too) whose parameters take the arguments,
// with an optional PhotonMessageInfo last.
static class PhotonMessages
{
	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	internal static bool Invoke(object target, string name, object[] args, PhotonMessageInfo info, bool punRpcOnly)
	{
		for (var type = target.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
		{
			foreach (var method in type.GetMethods(Flags))
			{
				if (method.Name != name || (punRpcOnly && !method.IsDefined(typeof(PunRPC), true))) continue;
				var call = Arguments(method.GetParameters(), args, info);
				if (call == null) continue;
				// A throwing handler throws to the caller, as a direct call would.
				try { method.Invoke(target, call); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return true;
			}
		}
		return false;
	}

	static object[] Arguments(ParameterInfo[] parameters, object[] args, PhotonMessageInfo info)
	{
		var withInfo = parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo);
		if (parameters.Length != args.Length && !withInfo) return null;
		for (var i = 0; i < args.Length; i++)
		{
			var type = parameters[i].ParameterType;
			if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i])) return null;
		}
		return withInfo ? args.Concat(new object[] { info }).ToArray() : args;
	}
}
