/*
 * Asset of ability tuning: a powerup curve per item type (initial value, step, cap, count), plus
 * duration and speed for Star and Skull. Both Star and Skull use StarData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGame.App;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "ペンギン/Ability")]
	public class DataAbility : DataBase
	{
		public List<AbilityPowerupData> AbilityPowerup;
		public StarData Star;
		public StarData Skull;
	}

	[Serializable]
	public class AbilityPowerupData
	{
		public ItemType Type;
		public float Init;
		public float Add;
		public float Max;
		public int Num;
	}

	[Serializable]
	public class StarData
	{
		public float Sec;
        public float Speed;
	}

	[Serializable]
	public class SkullData
	{
		public float Sec;
		public float Speed;
	}
}
