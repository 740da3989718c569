/*
 * Tests AvatarUtil on avatar assets built in code from parameter lists: where a face option lands
 * per direction, how a weapon's scale, rotation and hand offsets combine with the body's, and how
 * references pull in another part's parameters. Each expected value is a sum or product of the
 * given parameters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityGame.App;
using UnityGame.App.Presenter;
using UnityGame.Data;
using Xunit;
using static Tests.CustomizeScenes;
using T = UnityGame.Data.ParameterType;
using D = UnityGame.Data.DirectionType;

namespace Tests.Jobs
{
	public class AvatarUtilTest : GameTest
	{
		/// <summary>
		/// A face option sits on the body's face joint (Forward and Backward also take the Default joint, Side only its
		/// own) plus its own offset for the direction, plus the body's offset for that option, found by its number or
		/// the number it refers to.
		/// </summary>
		[Theory]
		[InlineData(D.Forward, 4, 0f, 1.1f)]
		[InlineData(D.Backward, 4, 0f, 1.05f)]
		[InlineData(D.Side, 4, 0.26f, 1.02f)]
		[InlineData(D.Side, 5, 0.21f, 1.02f)]
		[InlineData(D.Default, 5, 0f, 1.1f)]
		public void AnOptionIsPlacedByTheBodysJointAndOffsetsForTheDirection(D dir, int no, float x, float y)
		{
			// The Head joint and the offset for OptionBody 4 don't count for a face option:
			// Forward still uses the Default face joint (0, 1), and only OptionFace offsets apply.
			var body = Asset(AvatarParts.Character, 1,
				P(T.Joint, D.Side, 0.2f, 0.9f, joint: JointType.Face), P(T.Joint, D.Default, 0, 1, joint: JointType.Face),
				P(T.Joint, D.Forward, 9, 9, joint: JointType.Head),
				P(T.Offset, D.Side, 0.01f, 0.02f, AvatarParts.OptionFace, 4), P(T.Offset, D.Side, 5, 5, AvatarParts.OptionBody, 4));
			// For Side and option 4, x is joint 0.2 + own Side offset 0.05 + body offset 0.01 =
			// 0.26, and y is 0.9 + the Body entry's 0.1 + 0.02 = 1.02. Option 5 has no offset of
			// its own and gets the body's through its reference to 4.
			var face = no == 4
				? Asset(AvatarParts.OptionFace, 4, P(T.Joint, joint: JointType.Face), P(T.Body, y: 0.1f), P(T.Offset, D.Side, 0.05f), P(T.Offset, D.Backward, y: -0.05f))
				: Asset(AvatarParts.OptionFace, 5, P(T.Joint, joint: JointType.Face), P(T.Body, y: 0.1f), P(T.Reference, no: 4));

			var offset = AvatarUtil.CalcOffset(body, face, dir);
			Assert.Equal(x, offset.x, 4);
			Assert.Equal(y, offset.y, 4);
		}

		[Fact]
		public void AWeaponIsScaledTurnedAndHeldByDirection()
		{
			var weapon = Asset(AvatarParts.Weapon, 3, P(T.Rotation, D.Side, part: AvatarParts.Weapon, value: 15),
				P(T.Offset, D.Side, 0.3f, kind: AvatarKind.HandL), P(T.Offset, D.Side, 0.7f, kind: AvatarKind.HandR));
			var body = Asset(AvatarParts.Character, 1, P(T.Scale, part: AvatarParts.Weapon, no: 3, value: 2),
				P(T.ScaleX, D.Side, part: AvatarParts.Weapon, no: 3, value: 0.5f), P(T.Rotation, D.Side, part: AvatarParts.Weapon, no: 3, value: 30));

			// Scale 2 applies on every axis, then the Side-only ScaleX of 0.5 halves x to 1.
			Assert.Equal(new Vector3(1, 2, 2), AvatarUtil.GetScale(body, weapon, D.Side));
			Assert.Equal(new Vector3(2, 2, 2), AvatarUtil.GetScale(body, weapon, D.Forward));
			// Side adds the weapon's 15 to the body's 30; Forward has neither.
			Assert.Equal(45f, AvatarUtil.GetRotation(body, weapon, D.Side, 0));
			Assert.Equal(0f, AvatarUtil.GetRotation(body, weapon, D.Forward, 0));
			// The second hand takes the weapon's HandL offset, unless the body sets its own hand for the direction.
			Assert.Equal(0.3f, AvatarUtil.GetHandOffset(body, weapon, D.Side, 1).Offset.x);
			Assert.Null(AvatarUtil.GetHandOffset(body, weapon, D.Forward, 1));
			body.Parameters.Add(P(T.Offset, D.Side, -1, kind: AvatarKind.HandR));
			Assert.Equal(-1f, AvatarUtil.GetHandOffset(body, weapon, D.Side, 1).Offset.x);
		}

		[Fact]
		public void ReferencesTakeCopiesOfTheReferredPartsParametersOntoTheirSlot()
		{
			var data = ScriptableObject.CreateInstance<DataAvatar>();
			data.AvatarData = new List<AvatarAsset>
			{
				Asset(AvatarParts.OptionFace, 1, P(T.Offset, x: 1)),
				Asset(AvatarParts.OptionFace, 2, P(T.Reference, no: 1, index: 1)),
				Asset(AvatarParts.OptionBody, 2, P(T.Offset, x: 9)),
			};
			var parameters = new List<AvatarParameter> { P(T.Reference, no: 2) };

			AvatarUtil.ApplyReferenceParameter(data, parameters, AvatarParts.OptionFace);

			// The Reference copied from face 2 keeps its index 1, and the Offset it brings from
			// face 1 takes that slot rather than its own 0; OptionBody 2's offset is never pulled
			// in.
			Assert.Equal(new[] { (T.Reference, 0), (T.Reference, 1), (T.Offset, 1) }, parameters.Select(x => (x.ParameterType, x.Index)));
			Assert.Equal(1f, parameters[2].Offset.x);
			Assert.Equal(0, data.AvatarData[0].Parameters[0].Index);
			Assert.Single(data.AvatarData[1].Parameters);
		}
	}
}
