/*
 * Passes trigger contacts with this object on to receivers. Objects with a PhotonView get OnHit
 * with HitParam(0, 9999, transform), using the same ownership filter as the bridge: inside a room
 * only the owning client sends it, and outside a room every client does. Anything with an
 * IBlockReceiver in its parents is notified whatever its ownership.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Action.Collision;
using System.Linq;

namespace UnityGame.App.Action.Object
{
    public class Cliff : MonoBehaviour
    {
        void Start()
        {
            // 当たり判定検知
            this.OnTriggerEnterAsObservable()
                .Where(x =>
                {
                    var pv = x.attachedRigidbody?.GetComponent<PhotonView>() ?? x.GetComponentInParent<PhotonView>();
                    if (pv == null) return false;
                    return !PhotonNetwork.inRoom || pv.isMine;  
                })
                .Select(x =>
                {
                    return x.attachedRigidbody?.GetComponents<ICollisionReceiver>() ?? x.GetComponentInParent<PhotonView>().GetComponents<ICollisionReceiver>();
                })
                .Where(x => x != null && x.Length > 0)
                .Subscribe(x =>
                {
                    x.ToList().ForEach(y => y.OnHit(new HitParam(0, 9999, transform)));
                });

            this.OnTriggerEnterAsObservable()
                .Select(x => x.GetComponentInParent<IBlockReceiver>())
                .Where(x => x != null)
                .Subscribe(x =>
                {
                    x.OnHit();
                });
        }
    }
}
