/*
 * Spawns effects through the base EffectSystem and, inside a Photon room, broadcasts them to every
 * client by RPC. Each networked Activate overload pairs with an OnReceive method that checks the
 * target player, spawns the effect and applies a colour id. The float overload's receiver also
 * sets the particle start rotation.
 */
using UnityGame.Core;
using UnityEngine;
using UnityGame.Core.Effect;
using UnityGame.Utility;

namespace UnityGame.App.Manager
{
	public class EffectManager : EffectSystem
	{
		public static EffectManager Instance { get { return (EffectManager)Core.Singleton<Core.Effect.EffectSystem>.Instance; } }

		private PhotonView _PhotonView = null;

		private PhotonView PhotonView()
		{
			return _PhotonView ?? (_PhotonView = GetComponent<PhotonView>());
		}

		private int MyID()
		{
			// This player's number in the current room, read each time: it changes from match to match.
			return PhotonUtility.MyID;
		}

		public GameObject Activate(EffectType type, Vector3 wpos, Quaternion rot, Transform parent = null)
		{
			return base.Activate((int)type, wpos, rot, parent);
		}

		public void Activate(EffectType type, Vector3 wpos, Quaternion rot, int colorId, int targetId = 0)
		{
			if (PhotonNetwork.inRoom)
			{
				PhotonView().RPC("OnReceive", PhotonTargets.All, type, wpos, rot, colorId, targetId);
				// PhotonTargets.All also reaches this client, but a non-zero targetId makes the
				// receivers spawn only on that player, so the caller spawns its own copy with
				// target 0.
				if (targetId != 0)
				{
					OnReceive(type, wpos, rot, colorId, 0);
				}
			}
			else
			{
				OnReceive(type, wpos, rot, colorId, targetId);
			}
		}

		[PunRPC]
		public void OnReceive(EffectType type, Vector3 wpos, Quaternion rot, int colorId, int targetId)
		{
			if (targetId == 0 || targetId == MyID())
			{
				var effectPart = Activate(type, wpos, rot);
				effectPart.GetComponent<EffectParticle>().Set(colorId);
			}
		}

		public void Activate(EffectType type, Vector3 wpos, float rot, int colorId, int targetId = 0)
		{
			if (PhotonNetwork.inRoom)
			{
				PhotonView().RPC("OnReceive2", PhotonTargets.All, type, wpos, rot, colorId, targetId);
				if (targetId != 0)
				{
					OnReceive2(type, wpos, rot, colorId, 0);
				}
			}
			else
			{
				OnReceive2(type, wpos, rot, colorId, targetId);
			}
		}

		[PunRPC]
		public void OnReceive2(EffectType type, Vector3 wpos, float rot, int colorId, int targetId)
		{
			if (targetId == 0 || targetId == MyID())
			{
				var effectPart = Activate(type, wpos, Quaternion.identity);
				effectPart.GetComponent<EffectParticle>().Set(colorId);

				var main = effectPart.GetComponentInChildren<ParticleSystem>().main;
				// MainModule is a struct, yet Unity applies its setters to the live particle
				// system; startRotation is read in radians.
				main.startRotation = rot;
			}

		}
	}
}
