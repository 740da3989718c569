/*
 * Works out where each avatar part is placed and how it is rotated and scaled, and which body,
 * hand and leg sprites to show. Lookups filter a body asset's parameters by type, part, number,
 * direction and index. When no direct entry exists, they follow a Reference parameter on the
 * part's own asset and borrow another number's entries. CalcOffset, GetRotation and GetScale add
 * the part's own parameters to these values, and a missing entry counts as zero offset or
 * rotation, or unit scale. ApplyReferenceParameter can expand Reference entries beforehand by
 * appending copies of the referenced parameters.
 */
using System.Linq;
using UnityEngine;
using UnityGame.Data;

namespace UnityGame.App.Presenter
{
	public static class AvatarUtil
	{
		/// <summary>
		/// Matches the option's Joint entry at dataIndex to the body's Joint entry of the same
		/// JointType. For Forward or Backward, a Default-direction body entry also qualifies.
		/// </summary>
		public static AvatarParameter GetOptionJointParam(AvatarAsset body, AvatarAsset option, DirectionType dir, int dataIndex = 0)
		{
			var query = option.Parameters.Where(x => x.ParameterType == ParameterType.Joint).Where(x => x.Index == dataIndex);
			// No joint on the option means there is nothing to anchor to, so callers get null.
			if (query.FirstOrDefault() == null) return null;
			return body.Parameters.Where(x => x.ParameterType == ParameterType.Joint).Where(x => x.JointType == query.First().JointType)
			          .Where(x => (x.Direction == dir || (dir == DirectionType.Forward && x.Direction == DirectionType.Default) || (dir == DirectionType.Backward && x.Direction == DirectionType.Default)))
			          .FirstOrDefault();
		}

		/// <summary>
		/// First tries an entry numbered like selfData itself. Otherwise it uses the number carried
		/// by selfData's Reference entry at dataIndex.
		/// </summary>
		public static AvatarParameter GetAvatarParameter(AvatarAsset body, ParameterType type, AvatarParts parts, AvatarAsset selfData, int dataIndex = 0)
		{
			return body.Parameters.Where(x => x.ParameterType == type)
			           .Where(x => x.AvatarParts == parts)
			           .Where(x => x.No == selfData.No)
			           .Where(x => x.Index == dataIndex)
			           .FirstOrDefault()
			    ?? body.Parameters.Where(x => selfData.Parameters.Any(y => y.ParameterType == ParameterType.Reference && y.Index == dataIndex))
			           .Where(x => x.ParameterType == type)
			           .Where(x => x.AvatarParts == parts)
			           .Where(x => x.No == selfData.Parameters.Where(y => y.Index == dataIndex).Where(y => y.ParameterType == ParameterType.Reference).FirstOrDefault().No)
			           .FirstOrDefault();
		}

		/// <summary>
		/// Same lookup as above, but both branches also require the exact direction, with no
		/// Default fallback.
		/// </summary>
		public static AvatarParameter GetAvatarParameter(AvatarAsset body, ParameterType type, AvatarParts parts, AvatarAsset selfData, DirectionType dir, int dataIndex = 0)
		{
			return body.Parameters.Where(x => x.ParameterType == type)
			           .Where(x => x.AvatarParts == parts)
			           .Where(x => x.No == selfData.No)
			           .Where(x => x.Direction == dir)
			           .Where(x => x.Index == dataIndex)
			           .FirstOrDefault()
			    ?? body.Parameters.Where(x => selfData.Parameters.Any(y => y.ParameterType == ParameterType.Reference && y.Index == dataIndex))
			           .Where(x => x.ParameterType == type)
			           .Where(x => x.AvatarParts == parts)
			           .Where(x => x.No == selfData.Parameters.Where(y => y.Index == dataIndex).Where(y => y.ParameterType == ParameterType.Reference).FirstOrDefault().No)
			           .Where(x => x.Direction == dir)
			           .FirstOrDefault();
		}

		/// <summary>
		/// Prefers the body's own right-hand offset for this direction and falls back to the
		/// weapon. For example, handIndex 1 selects the AvatarKind one past HandR.
		/// </summary>
		public static AvatarParameter GetHandOffset(AvatarAsset body, AvatarAsset weapon, DirectionType dt, int handIndex)
		{
			var param = body.Parameters.Where(x => x.ParameterType == ParameterType.Offset)
			                .Where(x => x.Direction == dt)
			                .Where(x => x.AvatarParts == AvatarParts.Character)
			                .Where(x => x.AvatarKind == AvatarKind.HandR).FirstOrDefault();
			if (param == null)
			{
				// A null weapon or parameter list yields null rather than throwing.
				param = weapon?.Parameters?.Where(x => x.ParameterType == ParameterType.Offset).Where(x => x.Direction == dt).Where(x => x.AvatarKind == (AvatarKind.HandR + handIndex)).FirstOrDefault();
			}

			return param;
		}

		/// <summary>
		/// Sums three optional parts: joint offset plus the data's Body offset, the data's own
		/// Offset entry, and the body's per-part offset. For example, a joint (2,0), Body (0,1) and
		/// own (1,1) with no body entry give (3,2).
		/// </summary>
		public static Vector2 CalcOffset(AvatarAsset body, AvatarAsset data, DirectionType dt, AvatarKind ak = AvatarKind.Default, int dataIndex = 0)
		{
			var offset = Vector2.zero;
			var optionJoint = GetOptionJointParam(body, data, dt, dataIndex);
			if (optionJoint != null)
			{
				// The Body offset is added only when a joint was found.
				offset += optionJoint.Offset + (data.Parameters.FirstOrDefault(y => y.ParameterType == ParameterType.Body && y.Index == dataIndex)?.Offset ?? Vector2.zero);
			}

			offset += (data.Parameters.Where(x => x.ParameterType == ParameterType.Offset)
			               .Where(x => x.Direction == dt)
			               .Where(x => x.Index == dataIndex)
			               .Where(x => x.AvatarKind == ak).FirstOrDefault()?.Offset ?? Vector2.zero); //オフセット

			offset += (GetAvatarParameter(body, ParameterType.Offset, data.AvatarParts, data, dt, dataIndex)?.Offset ?? Vector2.zero);
			return offset;
		}

		/// <summary>
		/// Body-side rotation plus the data's own rotation for this direction and part. The own
		/// entry ignores dataIndex.
		/// </summary>
		public static float GetRotation(AvatarAsset body, AvatarAsset data, DirectionType dt, int dataIndex)
		{
			float rotOrigin = GetAvatarParameter(body, ParameterType.Rotation, data.AvatarParts, data, dt, dataIndex)?.ValueF ?? 0;
			return rotOrigin + (data.Parameters.Where(x => x.ParameterType == ParameterType.Rotation)
			                             .Where(x => x.Direction == dt)
			                             .Where(x => x.AvatarParts == data.AvatarParts).FirstOrDefault()?.ValueF ?? 0);
		}

		/// <summary>
		/// A null weapon gives 0.
		/// </summary>
		public static float GetRotation(AvatarAsset weapon, DirectionType dt, AvatarParts ap, AvatarKind ak)
		{
			return weapon?.Parameters.Where(x => x.ParameterType == ParameterType.Rotation)
			             .Where(x => x.Direction == dt)
			             .Where(x => x.AvatarParts == ap)
			             .Where(x => x.AvatarKind == ak).FirstOrDefault()?.ValueF ?? 0;
		}

		/// <summary>
		/// A uniform Scale ignores direction, then ScaleX and ScaleY multiply per axis, and z keeps
		/// the uniform value. For example, Scale 2 and ScaleX 0.5 give (1,2,2).
		/// </summary>
		public static Vector3 GetScale(AvatarAsset body, AvatarAsset data, DirectionType dt, int dataIndex = 0)
		{
			var scale = Vector3.one;
			scale *= GetAvatarParameter(body, ParameterType.Scale, data.AvatarParts, data, dataIndex)?.ValueF ?? 1;
			scale.x *= GetAvatarParameter(body, ParameterType.ScaleX, data.AvatarParts, data, dt, dataIndex)?.ValueF ?? 1f;
			scale.y *= GetAvatarParameter(body, ParameterType.ScaleY, data.AvatarParts, data, dt, dataIndex)?.ValueF ?? 1f;
			return scale;
		}

		/// <summary>
		/// Each Reference entry pulls in a deep copy of the parameters of the same-part, same-No
		/// asset in org. These copies are expanded recursively, then appended to data.
		/// </summary>
		public static void ApplyReferenceParameter(DataAvatar org, System.Collections.Generic.List<AvatarParameter> data, AvatarParts ap)
		{
			if (data == null) return;
			if (data.Any(x => x.ParameterType == ParameterType.Reference))
			{
				// ToList snapshots the references, because AddRange changes data during the loop.
				data.Where(x => x.ParameterType == ParameterType.Reference).ToList().ForEach(y =>
				{
					var selfdata = org.AvatarData.Where(x => x.AvatarParts == ap).Where(x => x.No == y.No).Select(x => x.DeepCopy().Parameters)
					                  .FirstOrDefault();
					if (y.Index > 0)
					{
						// An index above 0 retags the copied entries so index-based lookups find
						// them under the referencing slot.
						selfdata.ForEach(x => x.Index = y.Index);
					}

					ApplyReferenceParameter(org, selfdata, ap);
					data.AddRange(selfdata);
				});
			}
		}

		/// <summary>
		/// The option's sprite wins. The body's is used when op is null or returns no sprite.
		/// </summary>
		public static Sprite GetBodySprite(PrefabAvatar body, PrefabAvatar op, DirectionType dt)
		{
			return op?.OptionBody(dt) ?? body.CharacterBody(dt);
		}

		public static Sprite GetHandSprite(PrefabAvatar body, PrefabAvatar op, int index)
		{
			return op?.OptionHands(index) ?? body.CharacterHands(index);
		}

		public static Sprite GetLegSprite(PrefabAvatar body, PrefabAvatar op, int index)
		{
			return op?.OptionLegs(index) ?? body.CharacterLegs(index);
		}
	}
}
