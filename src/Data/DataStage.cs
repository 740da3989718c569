/*
 * Asset listing stages. Each stage bundles its size and prefab, spawn points, camera limits, sub
 * camera, item counts, release data, matching, floor and local battle settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGame.App;

namespace UnityGame.Data
{
	[CreateAssetMenu(menuName = "ペンギン/Stage")]
	public class DataStage : DataBase
	{
		public List<StageData> StageData;
	}

	[Serializable]
	public class StageData
	{
		public string Name;
		public int No;
		public StageBasicData StageBasic;
		public List<StartSetData> StartSet;
		public CameraRangeData CameraRange;
		public SubCameraData SubCamera;
		public List<ItemSetData> ItemSet;
		public ReleaseData ReleaseData;
        public StageMatchingData StageMatching;
        public FloorData Floor;
        public LocalBattleData LocalBattle;
    }

	[Serializable]
	public class StageBasicData
	{
		/// <summary>
		/// Grid size of the stage, read alongside its prefab.
		/// </summary>
		public int W;
		public int H;
		public GameObject Prefab;
	}

	[Serializable]
	public class StartSetData
	{
		public Vector3 Pos;
        public Vector3 Angle;

        /// <summary>
        /// Builds the rotation from Euler angles in degrees each time it is read, so edits to Angle
        /// take effect at once.
        /// </summary>
        public Quaternion Rot { get { return Quaternion.Euler(Angle); } }
	}

	[Serializable]
	public class CameraRangeData
	{
		public Vector3 Min;
		public Vector3 Max;
	}

	[Serializable]
	public class SubCameraData
	{
		public Vector3 Pos;
		public float Size;
	}

	[Serializable]
	public class ItemSetData
	{
		public ItemType Type;
		public int Num;
	}
}
