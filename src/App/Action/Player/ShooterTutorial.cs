/*
 * Fires shells like the regular shooter, but the tutorial scene's shot stream turns firing on and
 * off. Interval, shell life and damage are the Init values of the matching power-up entries in the
 * serialized ability data.
 */
using UnityEngine;
using UniRx;
using System;
using UnityGame.Touch;
using UnityGame.App.Action.Shell;
using UnityGame.Data;
using System.Linq;

namespace UnityGame.App.Action.Player
{
    public class ShooterTutorial : NetworkAction, IShooter
    {
        [SerializeField]
        private DataAbility _DataAbility;

        private Subject<Vector3> _StreamTap;

        protected override bool _IsClientDisable => true;

        // Start is called before the first frame update
        private void Start()
        {
            bool isPlaying = false;
            GetComponentInParent<Scene.Tutorial>().OnShot().
                Subscribe(x => isPlaying = x).
                AddTo(this);

            var provider = GetComponent<Provider>();
            float time = 0;
            // ShellNumUp's initial value serves as the minimum number of seconds between shots.
            float interval = _DataAbility.AbilityPowerup.
                FirstOrDefault(x => x.Type == ItemType.ShellNumUp).Init;
            float life = _DataAbility.AbilityPowerup.
                FirstOrDefault(x => x.Type == ItemType.ShellLifeUp).Init;
            // Damage is read as a float and truncated to int when passed to the shell, e.g. 2.9
            // becomes 2.
            float damage = _DataAbility.AbilityPowerup.
                FirstOrDefault(x => x.Type == ItemType.AttackUp).Init;
            GetComponent<IObservableTouchUp>()?.
                OnTouchUp().
                Merge(GetComponent<IObservableLongTap>()?.OnLongTap()).
                Where(_ => isPlaying).
                Where(_ => Time.time - time >= interval).
                Subscribe(_ =>
                {
                    time = Time.time;

                    // The spawn point is the weapon's position plus the 0.3 up, 0.2 forward offset
                    // rotated by the provider's rotation, so it follows the facing direction.
                    Vector3 position = provider.Avatar.Weapon.transform.position + provider.Rotation * new Vector3(0, 0.3f, 0.2f);

                    Instantiate("Shell", position, provider.Rotation, go =>
                    {
                        go.GetComponent<Shell.Shell>().SetParam(new Shell.Shell.Param() { Dir = provider.Direction, ID = ID, Life = life, Damage = (int)damage});
                    });

                    _StreamTap?.OnNext(provider.Direction);
                });
        }

        IObservable<Vector3> IShooter.OnShot() => _StreamTap ?? (_StreamTap = new Subject<Vector3>());
    }
}
