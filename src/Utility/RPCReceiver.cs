using System;
using UniRx;
using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// Photon の RPC を一つの口で受けて、(送り主の型名, 引数) として流す。
	/// 同じオブジェクトの NetworkAction が型名で自分宛てを選ぶ。
	/// </summary>
	public class RPCReceiver : MonoBehaviour
	{
		private Subject<Param2<string, object[]>> _Stream;

		[PunRPC]
		public void OnReceiveRPC(string typeName, object[] args)
		{
			_Stream?.OnNext(new Param2<string, object[]>(typeName, args));
		}

		public IObservable<Param2<string, object[]>> ReceiveRPCAsObservable()
		{
			return _Stream ?? (_Stream = new Subject<Param2<string, object[]>>());
		}
	}
}
