/*
 * Tracks this player's power-up state: touching an Item triggers a pickup request, and the
 * confirmed ItemType either toggles the timed Star/Skull modes or raises that type's pickup count
 * and recomputes its stat value. The per-type stat values live in _ItemValue, which Apply derives
 * from the DataAbility table and the counts in _ItemData. The public stat properties read those
 * values, with Star and Skull overriding some of them. IsStar and IsSkull expose the modes to
 * other components, and GetHudData reports counts for display.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.Data;
using UnityGame.Utility;
using UnityGame.App.Action.Object;
using UnityGame.App.Manager;

namespace UnityGame.App.Action.Player {
	public class Ability : NetworkAction {
		/// <summary>
		/// One entry per collected ItemType, added on its first pickup; Num counts how many of that
		/// type were picked up.
		/// </summary>
		private class ItemData {
			public ItemType Type { get; set; }
			public int Num { get; set; }
		}

		[SerializeField]
		private DataAbility _DataAbility;

		private List<ItemData> _ItemData = new List<ItemData>();

		/// <summary>
		/// Current stat value per ItemType, indexed by the enum cast to int. Apply fills it,
		/// starting with the seven initial calls in Start.
		/// </summary>
		private float[] _ItemValue = new float[7];

		private ReactiveProperty<bool> _IsStar = new ReactiveProperty<bool>();

		private ReactiveProperty<bool> _IsSkull = new ReactiveProperty<bool>();

		protected override bool _IsClientDisable { get { return true; } }


		public float MoveSpeed {
			get {
				// Star takes precedence over Skull. The pickup handler also clears one mode when
				// it sets the other, so at most one is normally true.
				if (_IsStar.Value) {
					return _DataAbility.Star.Speed;
				}
				else if (_IsSkull.Value) {
					return _DataAbility.Skull.Speed;
				}
				return _ItemValue[(int)ItemType.MoveUp];
			}
		}

		public float SpeedRate {
			get {
				// Ratio of the current speed to the MoveUp base value. For example, Init 2 with a
				// current MoveSpeed of 3 gives 1.5.
				return MoveSpeed / _DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type == ItemType.MoveUp).Init;
			}
		}

		public float ShellLife {
			get {
				if (_IsStar.Value) {
					return _DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type == ItemType.ShellLifeUp).Max;
				}
				return _ItemValue[(int)ItemType.ShellLifeUp];
			}
		}

		public float ShellInterval {
			get {
				if (_IsStar.Value) {
					// The interval is taken from the ShellNumUp entry and slot.
					return _DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type == ItemType.ShellNumUp).Max;
				}
				return _ItemValue[(int)ItemType.ShellNumUp];
			}
		}

		public int Damage {
			get {
				if (_IsStar.Value) {
					// The stored float is truncated to int.
					return (int)_DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type == ItemType.AttackUp).Max;
				}
				return (int)_ItemValue[(int)ItemType.AttackUp];
			}
		}

		public IObservable<bool> IsStar {
			get { return _IsStar; }
		}

		public IObservable<bool> IsSkull {
			get { return _IsSkull; }
		}


		private void Start ()
		{
			IDisposable disposableStar = null;
			IDisposable disposableSkull = null;
			// Ignores colliders with no Item in their parents and items whose IsRequest is already
			// set. The stat change happens only when Pickup emits the confirmed ItemType.
			this.OnTriggerEnterAsObservable()
				.Select(x => x.GetComponentInParent<UnityGame.App.Action.Object.Item>())
				.Where(x => x != null)
				.Where(x => !x.IsRequest)
				.Subscribe(x => {
					x.Pickup(ID)
						.Subscribe(y => {
							switch (y) {
							case ItemType.Star:
								// Re-picking Star disposes the previous timer, so the mode lasts
								// Star.Sec from the latest pickup. The Skull case below does the
								// same.
								_IsSkull.Value = false;
								_IsStar.Value = true;
								if (disposableStar != null) {
									disposableStar.Dispose();
									disposableStar = null;
								}
								disposableStar = Observable.Timer(TimeSpan.FromSeconds(_DataAbility.Star.Sec))
									.Subscribe(_ => {
										_IsStar.Value = false;
									})
									.AddTo(this);
								SoundManager.Instance?.PlaySe(SoundManager.Se.Star);
								break;
							case ItemType.Skull:
								_IsStar.Value = false;
								_IsSkull.Value = true;
								if (disposableSkull != null) {
									disposableSkull.Dispose();
									disposableSkull = null;
								}
								disposableSkull = Observable.Timer(TimeSpan.FromSeconds(_DataAbility.Skull.Sec))
									.Subscribe(_ => {
										_IsSkull.Value = false;
									})
									.AddTo(this);
								SoundManager.Instance?.PlaySe(SoundManager.Se.Skull);
								break;
							default:
								// Any other type is counted before Apply runs, because Apply reads
								// the count to compute the new value.
								var data = _ItemData.FirstOrDefault(zz => zz.Type == y);
								if (data != null) {
									data.Num++;
								}
								else {
									_ItemData.Add(new ItemData {Type = y, Num = 1});
								}
								Apply(y);
								SoundManager.Instance?.PlaySe(SoundManager.Se.Item);
								break;
							}
						});
				});
			// Seeds every slot with its Init value, since no ItemData exists yet.
			Enumerable.Range(0, 7).ToList().ForEach(x => Apply((ItemType)x));
		}

		private void Apply (ItemType itemType)
		{
			var data = _DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type == itemType);
			// A type with no row in AbilityPowerup keeps its current slot value.
			if (data == null) {
				return;
			}
			var collected = _ItemData.FirstOrDefault(x => x.Type == itemType);
			if (collected == null) {
				_ItemValue[(int)itemType] = data.Init;
			}
			else {
				// Max acts as a cap when Add is positive and as a floor when Add is negative. For
				// example, Init 1, Add 0.5 and Num 3 gives 2.5, capped to 2 when Max is 2.
				_ItemValue[(int)itemType] = data.Add > 0 ? Mathf.Min(data.Init + (data.Add * collected.Num), data.Max) : Mathf.Max(data.Init + (data.Add * collected.Num), data.Max);
				if (itemType == ItemType.VitalUp) {
					// Each VitalUp pickup also passes Add and Max to the IVitality component.
					GetComponent<IVitality>().Add((int)data.Add, (int)data.Max);
				}
			}
		}

		/// <summary>
		/// Returns the pickup count so far (0 if never collected) and the Num configured for that
		/// type in AbilityPowerup.
		/// </summary>
		public Param2<int, int> GetHudData (ItemType itemType)
		{
			var num = 0;
			var collected = _ItemData.FirstOrDefault(x => x.Type == itemType);
			if (collected != null) {
				num = collected.Num;
			}
			return new Param2<int, int>(
				num,
				_DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type == itemType).Num
			);
		}
	}
}
