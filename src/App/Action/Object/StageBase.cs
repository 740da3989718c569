/*
 * Base for stage objects that shows a shell-hit effect where an attacker strikes them.
 */
using UnityEngine;
using UnityGame.App.Action.Collision;
using UnityGame.App.Manager;

namespace UnityGame.App.Action.Object
{
    public class StageBase : MonoBehaviour, ICollisionReceiver
    {
        void ICollisionReceiver.OnHit(HitParam param)
        {
            var pos = param.Attacker.position;
            // A yaw of exactly 0 puts the effect 0.3 ahead of the attacker, and any other yaw puts
            // it 0.1 behind. The angle is yaw + 270 degrees in radians, so a yaw of 90 gives 2π.
            if (param.Attacker.rotation.eulerAngles.y == 0)
            {
                pos += param.Attacker.rotation * new Vector3(0, 0, 0.3f);
            }
            else
            {
                pos += param.Attacker.rotation * new Vector3(0, 0, -0.1f);
            }
            EffectManager.Instance.Activate(EffectType.ShellHit, pos, (param.Attacker.rotation.eulerAngles.y + 270) * Mathf.PI / 180, param.ID, 0);
        }
    }
}
