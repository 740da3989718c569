/*
 * Spawns a shell on touch-up or long-tap input while play is active, rate-limited by the Ability
 * shell interval, and reports each shot's direction to IShooter subscribers.
 */
using UnityEngine;
using UniRx;
using System;
using UnityGame.Touch;
using UnityGame.App.Action.Shell;

namespace UnityGame.App.Action.Player
{
    public class Shooter : NetworkAction, IShooter
    {
        private Subject<Vector3> _StreamTap;

        protected override bool _IsClientDisable => true;

        // Start is called before the first frame update
        private void Start()
        {
            // IPlay sets this and IStop clears it, so input before play or after stop fires
            // nothing.
            bool isPlaying = false;
            GetComponent<IPlay>().
                OnPlay().
                Subscribe(_ => isPlaying = true).
                AddTo(this);

            GetComponent<IStop>().
                OnStop().
                Subscribe(_ => isPlaying = false).
                AddTo(this);

            var ability = GetComponent<Ability>();
            var provider = GetComponent<Provider>();
            float time = 0;
            GetComponent<IObservableTouchUp>()?.
                OnTouchUp().
                Merge(GetComponent<IObservableLongTap>()?.OnLongTap()).
                Where(_ => isPlaying).
                Where(_ => Time.time - time >= ability.ShellInterval).
                Subscribe(_ =>
                {
                    // Storing the fire time makes the next shot wait ShellInterval seconds; since
                    // time starts at 0, the first shot needs Time.time to reach that interval.
                    time = Time.time;

                    Vector3 position = transform.position + new Vector3(0, 0.3f, 0.2f);
                    Instantiate("Shell", position, provider.Rotation, go =>
                    {
                        go.GetComponent<Shell.Shell>().SetParam(new Shell.Shell.Param() { Dir = provider.Direction, ID = ID, Life = ability.ShellLife, Damage = ability.Damage });
                    });

                    _StreamTap?.OnNext(provider.Direction);
                });
        }

        /// <summary>
        /// The subject is created on first request, so shots fired before anyone asks are not
        /// reported.
        /// </summary>
        IObservable<Vector3> IShooter.OnShot() => _StreamTap ?? (_StreamTap = new Subject<Vector3>());

    }
}
