/*
 * Test actor standing in for a player: it exposes speed and shot streams through the mover and
 * shooter interfaces and shows an avatar driven by the parent AvatarTest. Awake puts the Avatar
 * presenter on the sibling Provider, which Start then uses. Each published avatar loads part by
 * part; after every part the speed is re-sent, a weapon part moves the Effect child to the muzzle
 * offset for the chosen direction, and a character part rebinds animators a frame later.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.Develop
{
    public class AvatarTestActor : MonoBehaviour, App.Action.Player.IMover, App.Action.Player.IShooter
    {
        [SerializeField]
        Data.DataAvatar _DataAvatar;
        [SerializeField]
        int _DirIndex;
        [SerializeField]
        Vector3 _Dir = Vector3.zero;
        [SerializeField]
        float _Scaling = 1.0f;
        ReactiveProperty<Vector3> _StreamSpeed = new ReactiveProperty<Vector3>();

        void Awake()
        {
            var provider = GetComponent<App.Provider>();
            provider.Avatar = new App.Presenter.Avatar(_DataAvatar, transform, _Scaling);
        }
        void Start()
        {
            var provider = GetComponent<App.Provider>();
            var eft = transform.Find("Effect")?.gameObject;
            var avatarTest = GetComponentInParent<AvatarTest>();
            // Starts as Default; the switch below replaces it, and the lambdas capture the
            // variable, so callbacks running after that switch use the chosen direction.
            var dt = Data.DirectionType.Default;
            avatarTest.OnAvatarStream()
                .Where(x => x != null)
                .Subscribe(x =>
                {
                    provider.Avatar.Load(x).Subscribe(y =>
                    {
                        // Sending the negated direction first makes the value change twice, so
                        // speed listeners are notified even if _Dir is unchanged; a zero _Dir
                        // publishes nothing.
                        _StreamSpeed.Value = _Dir * (-1);
                        _StreamSpeed.Value = _Dir;

                        if (y == Data.AvatarParts.Weapon)
                        {
                            if (eft != null && provider.Avatar.WeaponData != null)
                            {
                                var baseOffset = App.Presenter.AvatarUtil.CalcOffset(provider.Avatar.BodyData, provider.Avatar.WeaponData, dt, App.AvatarKind.Default);
                                // Only Effect parameters place the flash; with none, the sprite is
                                // hidden and the position is left as is.
                                var targetList = provider.Avatar.WeaponData.Parameters.Where(z => z.ParameterType == Data.ParameterType.Effect).ToList();
                                var posList = new Vector3[4];
                                int adjust = 0;
                                eft.GetSpriteRenderer().enabled = 0 < targetList.Count;
                                if (targetList.Count == 0)
                                {
                                    return;
                                }
                                // Entries follow _DirIndex: 0 forward at the origin, 1 backward at
                                // a fixed offset, 2 side from the first Side effect offset plus
                                // the side weapon offset, 3 the same mirrored in x. Example:
                                // offset (0.2, 0.1) and side offset (0.05, 0) give (0.25, 0.1) and
                                // (-0.25, 0.1).
                                posList[0] = Vector2.zero;
                                posList[1] = new Vector2(-0.33f,  0.27f);
                                posList[2] = targetList.Where(z => z.Direction == Data.DirectionType.Side).Select(z => new Vector3(z.Offset.x, z.Offset.y + adjust)).DefaultIfEmpty().First();
                                posList[2] += (Vector3)App.Presenter.AvatarUtil.CalcOffset(provider.Avatar.BodyData, provider.Avatar.WeaponData, Data.DirectionType.Side, App.AvatarKind.Default);
                                posList[3] = targetList.Where(z => z.Direction == Data.DirectionType.Side).Select(z => new Vector3(-z.Offset.x, z.Offset.y + adjust)).DefaultIfEmpty().First();
                                var sideOffset = App.Presenter.AvatarUtil.CalcOffset(provider.Avatar.BodyData, provider.Avatar.WeaponData, Data.DirectionType.Side, App.AvatarKind.Default);
                                sideOffset.x *= -1;
                                posList[3] += (Vector3)sideOffset;
                                // _DirIndex must be 0 to 3; the result is scaled like the avatar.
                                eft.transform.localPosition = (posList[_DirIndex] * _Scaling);
                            }
                        }
                        if (y == Data.AvatarParts.Character)
                        {
                            // Each Animator is rebound one frame later and speed is reset to zero
                            // then _Dir so the animators receive it again.
                            Observable.ReturnUnit().DelayFrame(1).Subscribe(a =>
                            {
                                GetComponentsInChildren<Animator>().ToList().ForEach(z =>
                                {
                                    z.Rebind();
                                    _StreamSpeed.Value = Vector3.zero;
                                    _StreamSpeed.Value = _Dir;
                                });
                            });
                        }
                    });
                });
            // Shows or hides the whole Effect object; skipped when there is no Effect child.
            avatarTest.OnShowMuzzleFlashStream()
                .Where(x => eft != null)
                .Subscribe(x => eft.SetActive(x));
            switch (_DirIndex)
            {
                case 0: dt = Data.DirectionType.Forward; break;
                case 1: dt = Data.DirectionType.Backward; break;
                case 2: dt = Data.DirectionType.Side; break;
                case 3: dt = Data.DirectionType.Side; break;
            }
        }
        System.IObservable<Vector3> App.Action.Player.IMover.OnSpeed()
        {
            return _StreamSpeed;
        }
        System.IObservable<Vector3> App.Action.Player.IShooter.OnShot()
        {
            return _StreamTap ?? (_StreamTap = new Subject<Vector3>());
        }

        Subject<Vector3> _StreamTap;

    }
}
