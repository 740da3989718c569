/*
 * Builds a layered 2D character under a given parent from up to four parts indexed by AvatarParts.
 * Each part is loaded asynchronously from Resources as a prefab whose PrefabAvatar supplies
 * sprites, an optional sound and an optional effect. Load compares the requested ids with the ones
 * already held and reloads only the changed parts, or all four when forced. It returns a Subject
 * that emits a part when that part finishes loading; handlers attached inside Load place the part,
 * rebuild the head, hands and legs, and refresh the face, emitting again on the same Subject. Each
 * object gets an Image with its own Canvas when the parent sits under a RectTransform, and a
 * SpriteRenderer otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Utility;
using UnityGame.App.Manager;
using Image = UnityEngine.UI.Image;

namespace UnityGame.App.Presenter
{
	public class Avatar
	{
		/// <summary>
		/// Per-part state: the created objects (the loaded sprite first, then any extra face
		/// object), the asset data, the pending load subscription, and the effect instance with its
		/// kind.
		/// </summary>
		private class AvatarPartsData
		{
			public List<GameObject> Objects { get; set; } = new List<GameObject>();
			public AvatarAsset Data { get; set; }
			public IDisposable Disposable { get; set; }
			public PrefabAvatar PrefabAvatar { get; set; }
			public PrefabAvatar.EffectType EffectType { get; set; }
			public GameObject Effect { get; set; }

			/// <summary>
			/// Destroys the objects and the effect but leaves Data and EffectType as they were;
			/// cancelling a pending load is the separate Dispose.
			/// </summary>
			public void Destroy()
			{
				this.Objects.ForEach(x => UnityEngine.Object.Destroy(x));
				this.Objects.Clear();
				UnityEngine.Object.Destroy(this.Effect);
				this.Effect = null;
				this.PrefabAvatar = null;
			}

			public void Dispose()
			{
				this.Disposable?.Dispose();
				this.Disposable = null;
			}
		}

		/// <summary>
		/// Turns world-unit offsets into anchoredPosition units for UI objects: OffsetHead 1.08 at
		/// scaling 1 puts the head at y = 108.
		/// </summary>
		const float ScaleWorldToScreen = 100;

		public const float OffsetHead = 1.08f;
		/// <summary>
		/// Base offsets in world units before scaling; index 0 pairs with Sort.Type.HandR and
		/// AvatarKind.Hand1, index 1 with the next value of each.
		/// </summary>
		readonly Vector2[] HandsOffset = new Vector2[] { new Vector2(-0.68f, -0.2f), new Vector2(0.83f, -0.27f) };
		readonly Vector2[] LegsOffset = new Vector2[] { new Vector2(-0.66f, -1.12f), new Vector2(0.66f, -1.12f) };

		AvatarData _Avatar;
		UnityEngine.Transform _Parent;
		float _Scaling;
		string _Sorting;
		DataAvatar _DataAvatar;
		/// <summary>
		/// One slot per AvatarParts value, indexed by its int value.
		/// </summary>
		AvatarPartsData[] _AvatarPartsData = new AvatarPartsData[4];
		GameObject _Head;
		/// <summary>
		/// Filled by the Character rebuild; a slot stays null when no sprite is found for it.
		/// </summary>
		GameObject[] _Hands = new GameObject[2];
		GameObject[] _Legs = new GameObject[2];

		/// <summary>
		/// When sorting is non-empty it becomes the sorting layer of every SpriteRenderer passed
		/// through SetupSprite; scaling multiplies every local scale and offset.
		/// </summary>
		public Avatar(DataAvatar data, UnityEngine.Transform parent, float scaling, string sorting = null)
		{
			this._Avatar = new AvatarData();
			this._DataAvatar = data;
			this._Parent = parent;
			this._Scaling = scaling;
			this._Sorting = sorting;
		}

		public GameObject Body => this.GetObject(AvatarParts.OptionBody);
		public GameObject Head => this._Head;
		/// <summary>
		/// Returns a copy of the slots, which may hold null entries.
		/// </summary>
		public List<GameObject> Hands => this._Hands.ToList();
		public List<GameObject> Legs => this._Legs.ToList();
		public GameObject OptionFace => this.GetObject(AvatarParts.OptionFace);
		/// <summary>
		/// The second OptionFace object exists only after the handler for OptionFace has added it.
		/// </summary>
		public GameObject OptionFace2 => this.GetObject(AvatarParts.OptionFace, 1);
		public GameObject Weapon => this.GetObject(AvatarParts.Weapon);
		public PrefabAvatar BodySprites => this._AvatarPartsData[(int)AvatarParts.Character]?.PrefabAvatar;
		public PrefabAvatar WeaponSprites => this._AvatarPartsData[(int)AvatarParts.Weapon]?.PrefabAvatar;
		public PrefabAvatar OptionFaceSprites => this._AvatarPartsData[(int)AvatarParts.OptionFace]?.PrefabAvatar;
		public PrefabAvatar OptionBodySprites => this._AvatarPartsData[(int)AvatarParts.OptionBody]?.PrefabAvatar;
		public AvatarAsset BodyData => this._AvatarPartsData[(int)AvatarParts.Character]?.Data;
		public AvatarAsset WeaponData => this._AvatarPartsData[(int)AvatarParts.Weapon]?.Data;
		public AvatarAsset OptionFaceData => this._AvatarPartsData[(int)AvatarParts.OptionFace]?.Data;
		public float Scaling => this._Scaling;

		/// <summary>
		/// Count is a nullable int, so for a slot that was never created the comparison is false
		/// and null is returned, as it is for an index past the end.
		/// </summary>
		GameObject GetObject(AvatarParts ap, int index = 0)
		{
			var apd = this._AvatarPartsData[(int)ap];
			var count = apd?.Objects.Count;

			return count > index ? this._AvatarPartsData[(int)ap]?.Objects[index] : null;
		}

		/// <summary>
		/// All handlers are subscribed before the loop at the end starts any load, so none of them
		/// can miss an emission.
		/// </summary>
		public IObservable<AvatarParts> Load(AvatarData req, bool forceupdate = false)
		{
			// Makes one sprite object under the parent, with zero position and rotation and a
			// scale equal to the scaling.
			var create = new Func<Sprite, Sort.Type, GameObject>((s, sort) =>
			{
				var go = new GameObject();

				go.transform.SetParent(this._Parent);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one * this._Scaling;
				go.transform.localRotation = Quaternion.identity;

				if (this._Parent.GetComponentInParent<RectTransform>())
				{
					var im = go.AddComponent<Image>();
					var co = go.AddComponent<Canvas>();

					im.sprite = s;
					im.SetNativeSize();

					// Sorting is applied on the object's first Update and takes the root canvas's
					// sorting layer, so the part draws in the layer of the canvas that holds it.
					go.UpdateAsObservable()
						.Take(1)
						.Subscribe(_ =>
						{
							co.overrideSorting = true;
							co.sortingLayerID = co.rootCanvas.sortingLayerID;
							co.sortingOrder = Sort.GetValue(sort);
						});
				}
				else
				{
					var sr = go.AddComponent<SpriteRenderer>();
					sr.sprite = s;
					sr.sortingOrder = Sort.GetValue(sort);
				}

				this.SetupSprite(go);

				return go;
			});

			var loadStream = new Subject<AvatarParts>();

			var load = new UnityEngine.Events.UnityAction<AvatarAsset, AvatarParts>((data, parts) =>
			{
				var ap = (int)parts;
				// The slot is created on first use and then kept across reloads.
				var apd = this._AvatarPartsData[ap] = this._AvatarPartsData[ap] ?? new AvatarPartsData();

				// The old objects are cleared, and a load still pending dropped, before the null
				// check, so loading null data removes the part.
				apd.Destroy();
				apd.Dispose();

				if (data == null) { return; }

				// Resource path of the form part/number; for example a Weapon entry with No 3
				// loads "Weapon/3".
				var name = $"{data.AvatarParts}/{data.No}";

				// Default order for the slot; any other part value keeps BackMost.
				var sortType = UnityGame.Data.Sort.Type.BackMost;

				switch (parts)
				{
					case AvatarParts.Character: sortType = UnityGame.Data.Sort.Type.Body; break;
					case AvatarParts.Weapon: sortType = UnityGame.Data.Sort.Type.Weapon; break;
					case AvatarParts.OptionFace: sortType = UnityGame.Data.Sort.Type.HeadF; break;
					case AvatarParts.OptionBody: sortType = UnityGame.Data.Sort.Type.BodyF; break;
				}

				// Stored so that a later load of the same slot, or Destroy, can cancel this load
				// before it completes.
				apd.Disposable = Resources.LoadAsync(name)
					.AsAsyncOperationObservable()
					.Where(x => x.isDone)
					.Select(x => x.asset as GameObject)
					.FirstOrDefault()
					.Subscribe(x =>
					{
						var pa = x.GetComponent<PrefabAvatar>();

						apd.PrefabAvatar = pa;
						// Clears the finished subscription; Data is set only here, so it reflects
						// the most recent completed load.
						apd.Dispose();
						apd.Data = data;

						// A SortingOrder parameter for the Default direction replaces the slot's
						// order, and the first match wins.
						sortType = data.Parameters
							.Where(y => y.ParameterType == ParameterType.SortingOrder)
							.Where(y => y.Direction == DirectionType.Default)
							.FirstOrDefault()?.SortingType ?? sortType;

						var go = create(pa.Data, sortType);
						go.name = name;

						apd.Objects.Add(go);

						if (pa.Se != null)
						{
							// The sound goes on the part's first object, which is where PlaySe
							// looks for it on the Character part.
							var audio = apd.Objects[0].AddComponent<AudioSource>();

							audio.playOnAwake = false;
							audio.clip = pa.Se;
						}

						// Destroy above cleared any earlier effect, so if the prefab has one a
						// new, shown Default effect is created here.
						CreateEffect(PrefabAvatar.EffectType.Default, data.AvatarParts);

						loadStream.OnNext(data.AvatarParts);
					});
			});

			// Head, hands and legs are rebuilt on every Character emission once the character has
			// loaded. Weapon and OptionBody loads re-emit Character, because hand sprites, offsets
			// and rotations depend on them.
			// The rebuild ends by emitting OptionFace so the face is placed again against the new
			// body.
			loadStream
				.Where(x => x == AvatarParts.Character)
				.Subscribe(_ =>
				{
					// If the character prefab has no head sprite, the handler returns and the
					// existing head and limbs are left in place.
					var sprite = this._AvatarPartsData[(int)AvatarParts.Character].PrefabAvatar?.CharacterHead(DirectionType.Default);

					if (sprite == null) { return; }

					if (this._Head != null)
					{
						UnityEngine.Object.Destroy(this._Head);
						this._Head = null;
					}

					this._Head = create(sprite, UnityGame.Data.Sort.Type.Head);
					this._Head.name = sprite.name;

					var offset = new Vector2(0.0f, OffsetHead);

					if (this._Head.transform is RectTransform)
					{
						// At scaling 0.5 the head sits at UI y = 1.08 × 100 × 0.5 = 54, or at
						// world y = 0.54.
						this._Head.GetRectTransform().anchoredPosition = offset * ScaleWorldToScreen * this._Scaling;
					}
					else
					{
						this._Head.transform.localPosition = offset * this._Scaling;
					}

					// Hands
					Enumerable.Range(0, this._Hands.Length).ToList().ForEach(idx =>
					{
						// The sprite comes from the character and option body prefabs; when none
						// is found, the old hand object is kept rather than removed.
						var sprite = AvatarUtil.GetHandSprite(this._AvatarPartsData[(int)AvatarParts.Character].PrefabAvatar, this._AvatarPartsData[(int)AvatarParts.OptionBody].PrefabAvatar, idx);

						if (sprite == null) { return; }

						if (this._Hands[idx] != null)
						{
							UnityEngine.Object.Destroy(this._Hands[idx]);
							this._Hands[idx] = null;
						}

						this._Hands[idx] = create(sprite, UnityGame.Data.Sort.Type.HandR + idx);
						this._Hands[idx].name = ((AvatarKind)((int)AvatarKind.Hand1 + idx)).ToString();

						var offset = this.HandsOffset[idx];

						// Adds the adjustment for the body and weapon, or zero when there is none.
						// For example, base (-0.68, -0.2) plus (0.1, 0) at scaling 1 gives UI
						// position (-58, -20).
						offset += AvatarUtil.GetHandOffset(this.BodyData, this.WeaponData, DirectionType.Default, idx)?.Offset  ?? Vector2.zero;

						if (this._Hands[idx].transform is RectTransform)
						{
							this._Hands[idx].GetRectTransform().anchoredPosition = offset * ScaleWorldToScreen * this._Scaling;
						}
						else
						{
							this._Hands[idx].transform.localPosition = offset * this._Scaling;
						}

						// Hand1 and Hand2 are consecutive AvatarKind values, hence Hand1 + idx.
						var rotation = AvatarUtil.GetRotation(this.WeaponData, DirectionType.Default, AvatarParts.Character, (AvatarKind)((int)AvatarKind.Hand1 + idx)); // Hand1_(1) Hand2_(2)
						// Rotation in degrees about z.
						this._Hands[idx].transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rotation);
					});

					// Legs
					Enumerable.Range(0, this._Legs.Length).ToList().ForEach(idx =>
					{
						var sprite = AvatarUtil.GetLegSprite(this._AvatarPartsData[(int)AvatarParts.Character].PrefabAvatar, this._AvatarPartsData[(int)AvatarParts.OptionBody].PrefabAvatar, idx);

						if (sprite == null) { return; }

						if (this._Legs[idx] != null)
						{
							UnityEngine.Object.Destroy(this._Legs[idx]);
							this._Legs[idx] = null;
						}

						// Both legs share Sort.Type.Leg.
						this._Legs[idx] = create(sprite, UnityGame.Data.Sort.Type.Leg);
						this._Legs[idx].name = ((AvatarKind)((int)AvatarKind.Leg1 + idx)).ToString();

						var offset = this.LegsOffset[idx];

						if (this._Legs[idx].transform is RectTransform)
						{
							this._Legs[idx].GetRectTransform().anchoredPosition = offset * ScaleWorldToScreen * this._Scaling;
						}
						else
						{
							this._Legs[idx].transform.localPosition = offset * this._Scaling;
						}
					});

					loadStream.OnNext(AvatarParts.OptionFace);
				});

			// Places each object of a part other than Character against the body with offset,
			// scale and rotation taken per object index. Slots whose load has not finished are
			// skipped. This handler is subscribed before the OptionFace one, so an object added
			// there is placed only on a later OptionFace emission.
			loadStream
				.Where(x => x != AvatarParts.Character)
				.Where(x => this._AvatarPartsData[(int)x] != null)
				.Select(x => new Param2<AvatarParts, AvatarPartsData>(x, this._AvatarPartsData[(int)x]))
				.Where(x => x.Param1.Data != null && x.Param1.Objects.Count > 0)
				.Subscribe(x =>
				{
					Enumerable.Range(0, x.Param1.Objects.Count).ToList().ForEach(i =>
					{
						var offset = AvatarUtil.CalcOffset(this.BodyData, x.Param1.Data, DirectionType.Default, AvatarKind.Default, i);

						if (x.Param1.Objects[i].transform is RectTransform)
						{
							x.Param1.Objects[i].GetRectTransform().anchoredPosition = new Vector2(offset.x, offset.y) * ScaleWorldToScreen * this._Scaling;
						}
						else
						{
							x.Param1.Objects[i].transform.localPosition = new Vector3(offset.x, offset.y, 0) * this._Scaling;
						}

						x.Param1.Objects[i].transform.localScale = AvatarUtil.GetScale(this.BodyData, x.Param1.Data, DirectionType.Default, i) * this._Scaling;

						var rotation = AvatarUtil.GetRotation(this.BodyData, x.Param1.Data, DirectionType.Default, i);
						x.Param1.Objects[i].transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rotation);
					});
				});

			loadStream
				.Where(x => x == AvatarParts.Weapon)
				.Subscribe(_ => loadStream.OnNext(AvatarParts.Character));

			loadStream
				.Where(x => x == AvatarParts.OptionBody)
				.Subscribe(_ => loadStream.OnNext(AvatarParts.Character));

			loadStream
				.Where(x => x == AvatarParts.OptionFace)
				.Subscribe(_ => 
				{
					if (this.OptionFace != null)
					{
						// Replaces the sprite that create set with the prefab's OptionFace sprite
						// for the Default direction.
						var sprite = this.OptionFaceSprites.OptionFace(DirectionType.Default);

						if (this.OptionFace.GetComponentInParent<RectTransform>())
						{
							this.OptionFace.GetImage().sprite = sprite;
							this.OptionFace.GetImage().SetNativeSize();
						}
						else
						{
							this.OptionFace.GetSpriteRenderer().sprite = sprite;
						}

						var addPartsCount = this.OptionFaceData.Parameters
							.Count(x => x.ParameterType == ParameterType.AddParts);

						if(addPartsCount > 0)
						{
							// Adds one hidden object per emission while the count differs from
							// addPartsCount + 1. With two AddParts parameters, the count goes 1 →
							// 2 → 3 over two emissions.
							if(this._AvatarPartsData[(int)AvatarParts.OptionFace].Objects.Count != addPartsCount + 1)
							{
								var go = create(null, UnityGame.Data.Sort.Type.BackMost);
								go.name = "AddedOptionFace";
								go.SetActive(false);

								this._AvatarPartsData[(int)AvatarParts.OptionFace].Objects.Add(go);
							}
						}
					}
				});

			// Four slots, matching _AvatarPartsData and the Ids arrays. The id is stored before
			// loading starts, so a repeated request for the same id is skipped even while its load
			// is pending.
			Enumerable.Range(0, 4).ToList()
				.ForEach(i =>
				{
					if (this._Avatar.Ids[i] != req.Ids[i] || forceupdate)
					{
						this._Avatar.Ids[i] = req.Ids[i];

						var data = this._DataAvatar.AvatarData
							.Where(x => (int)x.AvatarParts == i)
							.Where(x => x.No == this._Avatar.Ids[i])
							.FirstOrDefault()?
							.DeepCopy();

						AvatarUtil.ApplyReferenceParameter(this._DataAvatar, data?.Parameters, (AvatarParts)i);
						// When no entry matches, data is null, and load then removes the part
						// without emitting.
						load(data, (AvatarParts)i);
					}
				});

			return loadStream;
		}

		/// <summary>
		/// GetComponentsInChildren includes the object itself; with a null or empty sorting value
		/// nothing changes.
		/// </summary>
		void SetupSprite(GameObject go)
		{
			go
				.GetComponentsInChildren<SpriteRenderer>()
				.ToList()
				.ForEach(x =>
				{
					if (!string.IsNullOrEmpty(this._Sorting))
					{
						x.sortingLayerName = this._Sorting;
					}
				});
		}

		/// <summary>
		/// Pending loads are cancelled. Slots and stored ids are kept, so a later Load with the
		/// same ids does nothing unless forceupdate is set.
		/// </summary>
		public void Destroy()
		{
			this._AvatarPartsData.ToList().ForEach(x =>
			{
				x?.Destroy();
				x?.Dispose();
			});

			// The Unity bool conversion skips slots that are null or already destroyed.
			this._Hands.Where(x => x).ToList().ForEach(x => UnityEngine.Object.Destroy(x));
			this._Legs.Where(x => x).ToList().ForEach(x => UnityEngine.Object.Destroy(x));

			UnityEngine.Object.Destroy(this._Head);
		}

		public void PlaySe()
		{
			// Plays only when sound effects are enabled in the saved config, and does nothing when
			// the Character part has no object or its prefab had no sound.
			if (SaveManager.Instance == null || !SaveManager.Instance.Config.IsSe) { return; }

			var go = this.GetObject(AvatarParts.Character);
			if (go == null) return;

			var audio = go.GetComponent<AudioSource>();
			if (audio == null) return;

			audio.Play();
		}

		/// <summary>
		/// Makes the part's effect from its PrefabAvatar's prefab, once per kind: Default sits on
		/// the part's object, Battle on the avatar's root (the battle poses turn and flip the part
		/// objects). A new kind replaces the old effect and keeps its shown or hidden state.
		/// </summary>
		public void CreateEffect(PrefabAvatar.EffectType et, AvatarParts ap)
		{
			var apd = this._AvatarPartsData[(int)ap];
			var prefab = apd?.PrefabAvatar?.Prefab;
			if (prefab == null) return;
			if (apd.Effect != null && apd.EffectType == et) return;

			var active = apd.Effect == null || apd.Effect.activeSelf;
			UnityEngine.Object.Destroy(apd.Effect);

			// Even for a Default effect, the root is used when the part has no object.
			var parent = et == PrefabAvatar.EffectType.Default && apd.Objects.Count > 0 ? apd.Objects[0].transform : this._Parent;
			apd.Effect = UnityEngine.Object.Instantiate(prefab, parent);
			apd.Effect.SetActive(active);
			apd.EffectType = et;
			this.SetupSprite(apd.Effect);
		}

		/// <summary>
		/// Shows or hides each existing effect. An effect recreated by a later reload starts shown
		/// again, because load clears the effect before CreateEffect runs.
		/// </summary>
		public void SetActiveEffect(bool active)
		{
			if (this._AvatarPartsData == null) return;

			this._AvatarPartsData.ToList().ForEach(x =>
			{
				if (x == null) return;

				var effect = x.Effect;
				if (effect == null) return;

				effect.SetActive(active);
			});
		}
	}
}
