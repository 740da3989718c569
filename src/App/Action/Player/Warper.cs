/*
 * Teleports this object, filtered by IsMine, when its trigger enters a Warp. It moves to the
 * paired warp's x and z plus 0.5 and emits that warp's valid direction to IChanger subscribers. It
 * then sends the position to the other clients by RPC and may play a sound. Received RPCs set the
 * position directly.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Core;

namespace UnityGame.App.Action.Player
{
    public class Warper : NetworkAction, IChanger
    {
        [SerializeField]
        private bool _IsSe = true;

        private Subject<Vector3> _StreamChange;

        // Start is called before the first frame update
        private void Start()
        {
            // Holds the destination pad: arriving inside it fires an enter for that pad, which the
            // != warp check ignores, and leaving it clears the field so the pad can be used again.
            var warp = default(Object.Warp);
            this.OnTriggerEnterAsObservable().Where(_ => IsMine).
                Where(x => x.attachedRigidbody).
                Select(x => x.attachedRigidbody.GetComponent<Object.Warp>()).
                Where(x => x).
                Where(x => x != warp).
                Subscribe(x =>
                {
                    warp = x.GetWarpTo();
                    if (warp)
                    {
                        // Only x and z are set, so the height is kept.
                        transform.SetPositionX(warp.transform.position.x + 0.5f);
                        transform.SetPositionZ(warp.transform.position.z + 0.5f);
                        Vector3? dir = warp.GetValidDir();
                        if (dir != null)
                        {
                            _StreamChange?.OnNext(dir.Value); 
                        }
                        // The RPC is sent after the move, so it carries the warped position.
                        RPC(PhotonTargets.Others, transform.position);
                        if (_IsSe)
                        {
                            SoundManager.Instance?.PlaySe(SoundManager.Se.Warp);
                        }
                    }
                });

            this.OnTriggerExitAsObservable().Where(_ => IsMine).
                Where(_ => warp).
                Where(x => x.attachedRigidbody).
                Select(x => x.attachedRigidbody.GetComponent<Object.Warp>()).
                Where(x => x == warp).
                Subscribe(_ =>
                {
                    warp = null;
                });

            // RPC
            ReceiveRPCAsObservable().
                Select(x => (Vector3)x[0]).
                Subscribe(x =>
                {
                    transform.position = x;
                });
        }

        IObservable<Vector3> IChanger.OnChanger() => _StreamChange ?? (_StreamChange = new Subject<Vector3>());
    }
}
