/*
 * Decides the battle result on the MasterClient. It keeps one _RankList slot per player, where 0
 * means alive and any other value is the finishing rank. Dead requests and disconnects fill it,
 * Lose, Kill and Win RPCs are broadcast, and the array is synced through the view stream. Players
 * are numbered 1..N by ascending Photon ID at Start. Each client passes RPCs addressed to its ID
 * into StreamEvent, StreamRank and StreamExit. DeadReq sends a death request and waits for the
 * matching Lose.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityGame.App.Action;
using UnityGame.Core;
using UnityGame.Utility;
using PhotonRx;
using UniRx;

namespace UnityGame.App.Network
{
	/// 決着する判定
	public class Judge : NetworkAction
    {
        //==============================
        // 変数
        //==============================
        // ストリーム変数
        private Subject<Event> _StreamEvent = new Subject<Event>();
        /// <summary>
        /// Starts at 0, gives new subscribers the current value, and in UniRx does not re-emit when
        /// set to an equal value.
        /// </summary>
        private ReactiveProperty<int> _StreamRank { get; } = new ReactiveProperty<int>();
        private Subject<Unit> _StreamExit = new Subject<Unit>();
		// 順位と生存状態
		private int[] _RankList;

		//==============================
		// 定数
		//==============================
		/// 通知ID
		public enum Event {
			/// <summary>
			/// Sent as element 0 of every RPC payload.
			/// </summary>
			Dead,	// 死亡リクエスト
			Lose,	// 敗北
			Win,	// 決着
			Kill,	// キル
		}

		//========================================
		// ライフサイクルメソッド
		//========================================
		protected override bool _IsClientDisable { get { return true; } }
        
		/// 初期化
		private void Start() {

			// 順位配列の作成
			_RankList = new int[PhotonNetwork.inRoom ? PhotonNetwork.room.PlayerCount : 1];

			// IDリスト作成( インデックスからプレイヤーを取得するのに使用 )
			var playerList = PhotonNetwork.playerList.OrderBy( x => x.ID ).Select( x => x.ID ).ToArray();

			// 切断で死亡扱いにするストリーム( MasterClient限定 )
			IObservable<Param2<int,int>> StreamDeadOnGame = PhotonRxObservableTriggerExtensions.OnPhotonPlayerDisconnectedAsObservable( this )
				.Where( _ => IsMaster ).Select( x => new Param2<int,int>( Array.IndexOf( playerList, x.ID ) + 1, 0 ) )
				.Where( x => _RankList[x.Param0-1] == 0 );	// ロスト済みは除く

			//==============================
			// ストリームの購読開始
			//==============================

			// 死亡時のストリーム( MasterClient限定 )
			ReceiveRPCAsObservable().Where( _ => IsMaster ).Where( x => (Event)x[0] == Event.Dead ).Where( x => x.Length > 2 && IsPlayerNo( x[1] ) && _RankList[(int)x[1]-1] == 0 ).Where( x => (x[2] is int && (int)x[2] == 0) || (IsPlayerNo( x[2] ) && _RankList[(int)x[2]-1] == 0) ).Select( x => new Param2<int,int>( (int)x[1], (int)x[2] ) )
				.Merge( StreamDeadOnGame ).Subscribe( x => {
					// Rank is the count of living players before this one is marked. With 4
					// players the first death gets rank 4 and the next gets 3. Disconnects arrive
					// with attacker 0 and count only if the player was still alive.
					int rank = _RankList.Count( xx => xx == 0 );
					_RankList[x.Param0-1] = rank;
					// Payload is [Lose, player number, rank].
					RPC( PhotonTargets.All, Event.Lose, x.Param0, rank );

					// キルプラスがあれば通知
					if (x.Param1 > 0) {
						// Kill is addressed to the attacker's player number.
						RPC( PhotonTargets.All, Event.Kill, x.Param1 );
					}

					// 最後の1名になったら決着通知する( 残機が0人での決着は無い )
					if (_RankList.Count( xx => xx == 0 ) == 1) {
						// With one slot still 0, IndexOf+1 gives the survivor's number, sent with
						// rank 1.
						RPC( PhotonTargets.All, Event.Win, Array.IndexOf( _RankList, 0 ) + 1, 1 );
					}
			} );
			
			// 各端末の受信ストリームを用意し、イベントを通知する
			ReceiveRPCAsObservable().Where( x => (int)x[1] == ID ).Select( x => (Event)x[0] ).Where( x => x != Event.Dead ).Subscribe( x => {
				// Only events whose element 1 equals this object's ID pass. Dead is excluded
				// because it is a request for the MasterClient.
				_StreamEvent.OnNext( x );
			} );

			// 決着時のストリーム分岐( 順位をストリーム通知して終了 )
			ReceiveRPCAsObservable().Where( x => (int)x[1] == ID ).Where( x => (Event)x[0] == Event.Win ).Subscribe( x => {
				// Win carries rank 1 in element 2.
				_StreamRank.Value = (int)x[2];
			} );

			// 通信停止を通知するストリーム( MasterClientが最後まで通知を行えない可能性をかんがえて MasterClient にも通知する )
			ReceiveRPCAsObservable().Where( x => (Event)x[0] == Event.Win ).Subscribe( x => {

				// 通信停止イベントを通知
				_StreamExit.OnNext( Unit.Default );
			} );

			// キルの通知
			ReceiveRPCAsObservable().Where( x => (Event)x[0] == Event.Kill ).Where( x => (int)x[1] == ID ).Subscribe( x => {
				// Counts only on the client whose ID matches the Kill target.
				BattleLog.Kill += 1;
			} );

			// 順位リストをViewストリームで送信する
			SerializeViewWrite()
				.Subscribe( x => {
					// Writes every slot in order. The reader below reads the same count, so both
					// sides must size _RankList alike.
					_RankList.ToList().ForEach( xx => x.SendNext( xx ) );
				} );
			
			// Viewストリームで送信された情報を書き込む
			SerializeViewRead()
				.Subscribe( x => {
					for (int i = 0; i < _RankList.Length; i++) {
						// Overwrites the local array with the sender's ranks, slot by slot.
						_RankList[i] = (int)x.ReceiveNext();
					}
				} );

			// ログにプレイ人数を指定
			BattleLog.PlayerNum = PlayerCount;
		}

		//==============================
		// パブリック
		//==============================
		/// ストリーム通知
		public IObservable<Event> StreamEvent => _StreamEvent;
		/// 順位ストリーム
		public IObservable<int> StreamRank => _StreamRank;
		/// 通信停止を通知するストリーム
		public IObservable<Unit> StreamExit => _StreamExit;
		/// 死亡リクエストを行ない、死亡認知したら通知する
		public IObservable<object[]> DeadReq(int myId, int attackId) {

			// 新しいストリームを作る( 死亡認知で通知処理が発行するストリームを分担するのに使用する )
			return Observable.Create<object[]>( observer => {

				// 自分の敗北通知を受け取ったら順位を反映して流す
                var disposable = ReceiveRPCAsObservable().Where( x => (Event)x[0] == Event.Lose ).Where( x => (int)x[1] == ID ).First().Do( x => {
					// First() completes after the first matching Lose. The rank is stored before
					// the observer receives the payload.
					_StreamRank.Value = (int)x[2];
				} ).Subscribe( observer );
                
				// 死亡判定リクエストをマスタークライアントへ通知
				RPC( PhotonTargets.MasterClient, Event.Dead, myId, attackId );

                // The subscription is made before the RPC is sent, so a fast reply is not missed.
                // Disposing stops the wait.
                return disposable;
			} );
		}
		/// IDが生存状態かどうか
		public bool IsValidID(int id) { return _RankList[id-1] == 0;}

		/// 順位配列の範囲内のプレイヤー番号かどうか
		private bool IsPlayerNo(object value) {
			// Accepts only ints from 1 to the array length, so the callers' index value-1 stays in
			// range.
			return value is int && (int)value >= 1 && (int)value <= _RankList.Length;
		}
	}
}
