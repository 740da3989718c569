// Stand-in for PhotonRx: Photon callbacks as observables, raised by a trigger component that receives the callback messages.
using System;
using System.Reactive.Subjects;
using Unit = UniRx.Unit;
using UnityEngine;

namespace PhotonRx
{
	/// <summary>
	/// Turns Photon callback messages into observables: each extension method fetches the
	/// component's ObservablePhotonTrigger, adding one to its GameObject on first use, and returns
	/// one of that trigger's subjects, which the matching message method feeds and OnDestroy
	/// completes.
	/// </summary>
	public static class PhotonRxObservableTriggerExtensions
	{
		static ObservablePhotonTrigger Trigger(Component component)
		{
			var trigger = component.GetComponent<ObservablePhotonTrigger>();
			return trigger != null ? trigger : component.gameObject.AddComponent<ObservablePhotonTrigger>();
		}

		public static IObservable<Unit> OnJoinedRoomAsObservable(this Component component)
		{
			return Trigger(component).JoinedRoom;
		}

		public static IObservable<Unit> OnJoinedLobbyAsObservable(this Component component)
		{
			return Trigger(component).JoinedLobby;
		}

		// The error code and message, as OnPhotonRandomJoinFailed gets them.
		public static IObservable<object[]> OnPhotonRandomJoinFailedAsObservable(this Component component)
		{
			return Trigger(component).RandomJoinFailed;
		}

		public static IObservable<Unit> OnDisconnectedFromPhotonAsObservable(this Component component)
		{
			return Trigger(component).DisconnectedFromPhoton;
		}

		public static IObservable<PhotonPlayer> OnPhotonPlayerConnectedAsObservable(this Component component)
		{
			return Trigger(component).PlayerConnected;
		}

		public static IObservable<PhotonPlayer> OnPhotonPlayerDisconnectedAsObservable(this Component component)
		{
			return Trigger(component).PlayerDisconnected;
		}

		public static IObservable<PhotonMessageInfo> OnPhotonInstantiateAsObservable(this Component component)
		{
			return Trigger(component).Instantiated;
		}
	}

	// Added on demand; its subjects complete when the object is destroyed.
	[DisallowMultipleComponent]
	public class ObservablePhotonTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> JoinedRoom = new Subject<Unit>();
		internal readonly Subject<Unit> JoinedLobby = new Subject<Unit>();
		internal readonly Subject<object[]> RandomJoinFailed = new Subject<object[]>();
		internal readonly Subject<Unit> DisconnectedFromPhoton = new Subject<Unit>();
		internal readonly Subject<PhotonPlayer> PlayerConnected = new Subject<PhotonPlayer>();
		internal readonly Subject<PhotonPlayer> PlayerDisconnected = new Subject<PhotonPlayer>();
		internal readonly Subject<PhotonMessageInfo> Instantiated = new Subject<PhotonMessageInfo>();

		void OnJoinedRoom() { JoinedRoom.OnNext(Unit.Default); }
		void OnJoinedLobby() { JoinedLobby.OnNext(Unit.Default); }
		void OnPhotonRandomJoinFailed(object[] codeAndMsg) { RandomJoinFailed.OnNext(codeAndMsg); }
		void OnDisconnectedFromPhoton() { DisconnectedFromPhoton.OnNext(Unit.Default); }
		void OnPhotonPlayerConnected(PhotonPlayer player) { PlayerConnected.OnNext(player); }
		void OnPhotonPlayerDisconnected(PhotonPlayer player) { PlayerDisconnected.OnNext(player); }
		void OnPhotonInstantiate(PhotonMessageInfo info) { Instantiated.OnNext(info); }

		void OnDestroy()
		{
			JoinedRoom.OnCompleted();
			JoinedLobby.OnCompleted();
			RandomJoinFailed.OnCompleted();
			DisconnectedFromPhoton.OnCompleted();
			PlayerConnected.OnCompleted();
			PlayerDisconnected.OnCompleted();
			Instantiated.OnCompleted();
		}
	}
}
