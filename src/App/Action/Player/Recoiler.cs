/*
 * Plays a weapon recoil and a muzzle flash whenever this object's shooter fires, filtered by
 * IsMine. Start spawns the flash under the transform. On the first frame where the avatar has both
 * weapon and body data, it builds four per-direction offsets. The provider's direction stream sets
 * the shared index, which the shot handler uses to choose the tilt, the effect and the offset.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityGame.Data;

namespace UnityGame.App.Action.Player
{
    public class Recoiler : NetworkAction
    {
        [SerializeField]
        private GameObject _EffectMuzzleFlash;
        [SerializeField]
        private Transform _Avatar;

        protected override bool _IsClientDisable => true;

        // Start is called before the first frame update
        private void Start()
        {
            Provider provider = GetComponent<Provider>();
            int index = 0;
            GameObject weapon = null;
            GameObject effect = GameObject.Instantiate(_EffectMuzzleFlash, transform);
            ParticleSystem side = effect.transform.Find("Side").GetComponentInChildren<ParticleSystem>();
            ParticleSystem.MainModule mainParticle = side.main;
            Vector3[] offsets = new Vector3[4];
            float adjust = _Avatar.localPosition.z;

            var effectF = effect.transform.Find("Front");
            var effectS = effect.transform.Find("Side");

            this.UpdateAsObservable().
                Where(_ => provider.Avatar.WeaponData != null && provider.Avatar.BodyData != null).
                First().
                Subscribe(_ =>
                {
                    // Only effect-type parameters count; if the weapon has none, the whole flash
                    // object is deactivated at the end of this block.
                    var effects = provider.Avatar.WeaponData.Parameters.Where(x => x.ParameterType == ParameterType.Effect).ToList();
                    offsets[0] = Vector2.zero;
                    offsets[1] = Vector2.zero;
                    // Index 2 takes the first side-direction effect offset, mapping its 2D x/y
                    // onto x/z, plus the body/weapon offset from AvatarUtil; with no side effect
                    // it starts from zero.
                    offsets[2] = effects.
                        Where(x => x.Direction == DirectionType.Side).
                        Select(x => new Vector3(x.Offset.x, 0, x.Offset.y)).
                        DefaultIfEmpty(Vector3.zero).
                        First();
                    offsets[2] += CalcOffset(provider.Avatar, DirectionType.Side);

                    // Index 3 mirrors index 2 by negating x in both the effect offset and the
                    // computed avatar offset, e.g. a side offset (0.3, 0.1) gives (0.3, 0, 0.1) at
                    // index 2 and (-0.3, 0, 0.1) at index 3.
                    offsets[3] = effects.
                        Where(x => x.Direction == DirectionType.Side).
                        Select(x => new Vector3(-x.Offset.x, 0, x.Offset.y)).
                        DefaultIfEmpty(Vector3.zero).
                        First();
                    var sideOffset = CalcOffset(provider.Avatar, DirectionType.Side);
                    sideOffset.x *= -1;
                    offsets[3] += sideOffset;

                    Enumerable.Range(0, offsets.Length).
                    ToList().
                    ForEach(i =>
                    {
                        offsets[i] *= provider.Avatar.Scaling;
                        offsets[i].z += adjust;
                    });
                    effect.SetActive(effects.Count > 0);
                });

            GetComponent<IShooter>().OnShot().
                Where(_ => IsMine).
                Subscribe(_ =>
                {
                    // The weapon is looked up on the first shot and then kept for later shots.
                    weapon = weapon ?? provider.Avatar?.Weapon;

                    float angle = Animator.WeaponSettings[index].Angle;
                    // The weapon jumps 4 degrees past its configured angle for the current
                    // direction, the other way for index 3, and tweens back over 0.2 seconds.
                    weapon.transform.localEulerAngles = new Vector3(0, 0, angle + (index != 3 ? 4 : -4));
                    LeanTween.rotateLocal(weapon, new Vector3(0, 0, angle), 0.2f);
                    mainParticle.startRotation = Mathf.Deg2Rad * (provider.Rotation.eulerAngles.y + 270.0f);

                    // Index 1 shows the front flash, indices 2 and 3 show the side flash moved to
                    // that direction's offset, and index 0 shows none.
                    if (index == 1)
                    {
                        effectF.gameObject.SetActive(true);
                    }
                    else if (index >= 2)
                    {
                        effectS.gameObject.SetActive(true);
                        effectS.localPosition = offsets[index];
                    }
                });

            provider.StreamAvatarDirection.Subscribe(x =>
            {
                // A direction change stops any running recoil tween on the weapon.
                index = x;
                if (weapon != null)
                {
                    LeanTween.cancel(weapon);
                }
            });
        }

        private Vector3 CalcOffset(App.Presenter.Avatar avatar, DirectionType dt)
        {
            Vector2 offset = App.Presenter.AvatarUtil.CalcOffset(avatar.BodyData, avatar.WeaponData, dt, AvatarKind.Default);
            return new Vector3(offset.x, 0, offset.y);
        }
    }
}
