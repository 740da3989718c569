/*
 * Runs a player actor for the tutorial. Start loads the avatar through the presenter, passes it to
 * the sibling Provider, keeps the collider's rotation matched to the Provider's rotation stream,
 * fills vitality, and, when an info UI is set, moves that UI above the player every frame. Play
 * and stop requests are passed up to the parent object. Each hit lowers vitality. At zero it plays
 * the kill effect and sounds, then fades the object out and hides it. Otherwise it shows a hit
 * marker turned toward the attacker. After either case, the info meter is set to the vitality
 * ratio.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace UnityGame.App.Action.Player
{
    // チュートリアルプレイヤーの制御
    public class ActorTutorial 
        : Utility.ActionBase
        , IPlay
        , IStop
        , Collision.ICollisionReceiver
    {
        // 体力
        [SerializeField]
        private int _VitalityMax = 1;
        // アバターデータ
        [SerializeField]
        private Data.DataAvatar  _DataAvatar;  // アバターのデータベース
        /// <summary>
        /// Parent transform that the loaded avatar parts go under.
        /// </summary>
        [SerializeField]
        private Transform        _AvatarRoot;  // アバターを格納する場所
        /// <summary>
        /// Collider transform whose world rotation copies the avatar's rotation.
        /// </summary>
        [SerializeField]
        private Transform        _Coll;        // 当たり判定
        /// <summary>
        /// Data passed to the avatar's Load call.
        /// </summary>
        [SerializeField]
        private AvatarData        _AvatarData;  // アバターデータ
        // プレイヤー情報
        [SerializeField]
        private GameObject       _PlayerInfo;
        // --------------------------------------
        // 体力
        private int _Vitality;


        // ---------------------------------------


        // 開始
        void Start()
        {
            // アバターデータ読み込み
            var avatar = new App.Presenter.Avatar(_DataAvatar, _AvatarRoot, 0.3f);
            // キャラクターパーツが読み込まれ次第、アニメーターの参照を更新
            avatar.Load( _AvatarData )
                  .Where( x => x == Data.AvatarParts.Character )
                  .Subscribe
                       (
                           _ =>
                           {
                               // Waits one frame after the character part is reported. It then
                               // calls Rebind on every Animator under this object, so each one
                               // binds to the newly loaded parts.
                               Observable.ReturnUnit()
                                    .DelayFrame(1)
                                    .Subscribe
                                        (
                                            __ => GetComponentsInChildren<UnityEngine.Animator>()
                                                .ToList()
                                                .ForEach( y => { y.Rebind(); } )
                                        );
                           }
                      );
            // Stored on the Provider so that OnHit can later play the avatar's sound effect
            // through Provider.Avatar.
            GetComponent<Provider>().Avatar = avatar;

            // 当たり判定の回転をアバターの回転に合わせる
            var provider = GetComponent<Provider>();
            // Each rotation the stream emits is copied to the collider, so the hit area turns with
            // the avatar.
            provider.StreamRotation
                .Subscribe( x =>
                    {
                        // Sets the world rotation, not the local rotation, so the collider's
                        // parent rotation has no effect.
                        _Coll.rotation = x;
                    }
                );

            // 体力
            _Vitality = _VitalityMax;

            // プレイヤー情報
            if( _PlayerInfo )
            {
                // 親のCanvasのRectTransformを取得
                var canvasRect = _PlayerInfo.GetComponentInParent<Canvas>().GetComponent<RectTransform>();

                // プレイヤー情報制御
                this.UpdateAsObservable()
                    .Subscribe
                        (
                            _ =>
                            {
                                // プレイヤーのワールド座標をスクリーン座標に変換
                                var viewportPos = RectTransformUtility.WorldToScreenPoint(UnityEngine.Camera.main, transform.position );

                                // スクリーン座標をCanvasのローカル座標に変換
                                RectTransformUtility.ScreenPointToLocalPointInRectangle
                                                (
                                                    canvasRect,
                                                    viewportPos,
                                                    UnityEngine.Camera.main,
                                                    out viewportPos
                                                );
                                // プレイヤーの頭付近に表示
                                _PlayerInfo.transform.localPosition = viewportPos + new Vector2( 0f, 70 );
                            }
                        );
            }
        }




        // 開始制御
        IObservable<bool> IPlay.OnPlay()
        {
            // Passes the call to the first IPlay component on the parent, so the parent controls
            // when the tutorial player starts.
            return transform.parent.GetComponent<IPlay>().OnPlay();
        }


        // 停止制御
        IObservable<Unit> IStop.OnStop()
        {
            // Passes the call to the parent's IStop component, in the same way as OnPlay.
            return transform.parent.GetComponent<IStop>().OnStop();
        }


        // 当たり判定の通知を受け取る
        void Collision.ICollisionReceiver.OnHit( Collision.HitParam param )
        {
            // Hits are ignored once vitality is zero or below, so the kill sequence and meter
            // update run only once.
            if( _Vitality <= 0 ) return;
            // Damage is not clamped. For example, with max 1 and damage 1, vitality drops to 0 and
            // the kill branch runs.
            _Vitality -= param.Damage;
            if( _Vitality <= 0 )
            {
                // 爆発エフェクト
                App.Manager.EffectManager.Instance.Activate( Manager.EffectType.Kill, transform.position, Quaternion.identity );

                // Fades alpha to 0 over 0.3 seconds, then deactivates the object. This ends its
                // Update-driven UI placement.
                LeanTween.alpha( this.gameObject, 0.0f, 0.3f ).setOnComplete( () => this.gameObject.SetActive( false ) );

                // プレイヤー情報
                if( _PlayerInfo ) _PlayerInfo.SetActive( false );

                // 撃破SE再生
                Manager.SoundManager.Instance?.PlaySe( Manager.SoundManager.Se.Kill );

                // アバターのSE再生
                GetComponent<Provider>().Avatar?.PlaySe();
            }
            else
            {
                // ヒットマーカー
                var pos = param.Attacker.position + param.Attacker.rotation * new Vector3( 0f, 0f, -0.3f );
                // The marker is placed 0.3 units behind the attacker, along the attacker's local
                // negative z axis.
                var effect = App.Manager.EffectManager.Instance.Activate( Manager.EffectType.PlayerHit, pos, Quaternion.identity );
                var particle = effect.GetComponentInChildren<ParticleSystem>();
                var main = particle.main;
                // The particle rotation is in radians. For example, an attacker yaw of 90 degrees
                // gives 360 degrees, which is 2π radians.
                main.startRotation = Mathf.Deg2Rad * ( param.Attacker.rotation.eulerAngles.y + 270f );
            }

            // メータをセット
            if( _PlayerInfo ) _PlayerInfo.GetComponent<UnityGame.App.Action.Presenter.PlayerInfo>().SetValue( (float)_Vitality / (float)_VitalityMax );
        }
    }
}
