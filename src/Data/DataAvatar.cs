/*
 * Asset listing avatars. DeepCopy first makes a memberwise clone, then gives the copy its own
 * ReleaseData and a new list of cloned AvatarParameter entries. Edits to the copy's parameters or
 * release data therefore leave the original untouched. Sort maps each layering slot to a fixed
 * sort value by its ordinal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGame.App;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "ペンギン/Avatar")]
    public class DataAvatar : DataBase
    {
        public List<AvatarAsset> AvatarData;
    }

    [Serializable]
    public class AvatarAsset : ICloneable
    {
        public int No;
        public AvatarParts AvatarParts;
        public List<AvatarParameter> Parameters;
        public ReleaseData ReleaseData;
        public bool IsShow { get; set; }

        public AvatarAsset()
        {
            Parameters = new List<AvatarParameter>();
            ReleaseData = new ReleaseData();
        }

        public AvatarAsset DeepCopy()
        {
            // The shallow clone still shares ReleaseData and Parameters with the original until
            // the next lines replace them.
            var copy = this.Clone() as AvatarAsset;
            copy.ReleaseData = this.ReleaseData.Clone() as ReleaseData;
            copy.Parameters = new List<AvatarParameter>();
            this.Parameters.ForEach(x=> {
                copy.Parameters.Add((AvatarParameter)x.Clone());
            });
            return copy;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

	[Serializable]
	public class AvatarParameter : ICloneable
	{
		public ParameterType ParameterType;
		public JointType JointType;
		public DirectionType Direction;
		public Vector2 Offset;
		public Sort.Type SortingType;
		public AvatarParts AvatarParts;
		public int No;
		public AvatarKind AvatarKind;
        public float ValueF;
		public int Index;
        public DirectionType SourceDirection;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	public static class Sort
	{
		/// <summary>
		/// One entry per Sort.Type member before Max, in the same order. For example, Head (ordinal
		/// 7) reads 12100.
		/// </summary>
		public static readonly int[] Value =
		{
			10000,
			10500,
			10600,
			11000,
			11100,
			11200,
			12000,
			12100,
			12200,
			13000,
			13100,
			13200,
			14000,
			14100,
			14200,
			14300,
			15000,
			15100,
			15200,
            20000,
		};

        public enum Type
        {
            BackMost,
            BackHead,
            BackHeadFront,
            BodyB,
            Body,
            BodyF,
            HeadB,
            Head,
            HeadF,
            WeaponB,
            Weapon,
            WeaponF,
            HandB,
            HandR,
            HandL,
            HandF,
            LegB,
            Leg,
            LegF,
            FrontMost,
            Max,
        }

		public static int GetValue(Sort.Type type)
		{
			// Max has no entry, so passing it throws IndexOutOfRangeException.
			return Value[(int)type];
		}
	}
}
