/*
 * Holds the game's save data and plugs it into the base SaveSystem. LoadJson replaces the whole
 * SaveData object, and CompletedLoad then fills a missing Guid, repairs an invalid avatar and
 * republishes the coin count. Coin writes go both to the battle log and to a reactive stream that
 * other code can observe. The nested classes define the serialized shape of the save.
 */
using System;
using LitJson;
using UnityGame.Core;
using UniRx;

namespace UnityGame.App.Manager
{
	public class SaveManager : SaveSystem
	{
		private SaveData _SaveData = new SaveData();
		private ReactiveProperty<int> _StreamCoin = new ReactiveProperty<int>();

		protected override string AesIV { get { return "YOUR_AES_IV_16CH"; } }
		protected override string AesKey { get { return "YOUR_AES_KEY_16C"; } }
		public static SaveManager Instance { get { return (SaveManager)Core.Singleton<Core.SaveSystem>.Instance; } }
		protected override SaveDataBase _AppData { get { return _SaveData; } }

		/// <summary>
		/// Config and Game read through _SaveData on every access, so they follow the new object
		/// that LoadJson assigns.
		/// </summary>
		public ConfigData Config { get { return _SaveData.Config; } }
		public GameData Game { get { return _SaveData.Game; } }

		public IObservable<int> StreamCoin { get { return _StreamCoin; } }
		public int Coin
		{
			get { return Game.BattleLog.Coin; }
			set
			{
				Game.BattleLog.Coin = value;
				// Reads back through the getter so the stream gets the stored value;
				// ReactiveProperty does not republish a value equal to its current one.
				_StreamCoin.Value = Game.BattleLog.Coin;
			}
		}

		/// <summary>
		/// Load.
		/// </summary>
		/// <param name="json">Serialized Json String.</param>
		protected override void LoadJson(string json)
		{
			_SaveData = JsonMapper.ToObject<SaveData>(json);
		}

		protected override void CompletedLoad()
		{
			// A new Guid is made only when none was loaded, so an existing id survives later
			// loads.
			if (string.IsNullOrEmpty(Game.Guid))
			{
				Game.Guid = Guid.NewGuid().ToString();
			}

			//エラー対応
			if (Game.Avatar == null || Game.Avatar.Ids[(int)Data.AvatarParts.Character] == 0)
			{
				// When the avatar is missing or has character id 0, it is replaced entirely rather
				// than patched; the weapon and body slots get 1 and the face slot 0.
				Game.Avatar = new AvatarData();
				Game.Avatar.Ids[(int)Data.AvatarParts.Character] = 1;
				Game.Avatar.Ids[(int)Data.AvatarParts.Weapon] = 1;
				Game.Avatar.Ids[(int)Data.AvatarParts.OptionFace] = 0;
				Game.Avatar.Ids[(int)Data.AvatarParts.OptionBody] = 1;
			}

			//ローカル更新
			Coin = Game.BattleLog.Coin;
		}

		protected override void CompletedSave()
		{
		}

		[Serializable]
		public class SaveData : SaveDataBase
		{
			public ConfigData Config = new ConfigData();
			public GameData Game = new GameData();
		}

		// アプリ設定
		[Serializable]
		public class ConfigData
		{
			public bool IsSe = true;
			public bool IsBgm = true;
			public bool IsShowName = true;
			public bool IsShowMap = true;
			public bool IsReview = false;
			public int ReviewCount = 0;
			public bool IsTutorial = false;
		}

		// ゲーム設定
		[Serializable]
		public class GameData
		{
			public string PlayerName;
			public AvatarData Avatar;
			public string Guid = string.Empty;
			public System.Collections.Generic.List<ReleaseId> ReleaseIds = new System.Collections.Generic.List<ReleaseId>();
			public System.Collections.Generic.List<VideoCountData> VideoCount = new System.Collections.Generic.List<VideoCountData>();
			public BattleLogData BattleLog = new BattleLogData();
			public LocalBattleData LocalBattle = new LocalBattleData();
			public AdData Ad { get; set; } = new AdData();
		}

		// 広告
		[Serializable]
		public class AdData
		{
			public int PopupCount;
			public int InterstitialCount;
		}

		// 対戦記録
		[Serializable]
		public class BattleLogData
		{
			public int Count;
			public int Win;
			public int Lose;
			public int Kill;
			public int Ranking;
			public int[] RankCount = new int[4];
			private int _Coin;
			private int _CoinTotal;
			private int _Exp;

			private Protector _Protector = new Protector();

			public BattleLogData()
			{
				// Assigns through the properties, not the fields, so the backing fields start as
				// _Protector.Mask(0), the same form the setters store, rather than a raw 0.
				Coin = 0;
				CoinTotal = 0;
				Exp = 0;
			}

			/// <summary>
			/// Each of the three counters stores _Protector.Mask of the value and returns
			/// _Protector.Mask of the stored field; the private fields are touched nowhere else.
			/// </summary>
			public int Coin
			{
				get { return _Protector.Mask(_Coin); }
				set { _Coin = _Protector.Mask(value); }
			}
			public int CoinTotal
			{
				get { return _Protector.Mask(_CoinTotal); }
				set { _CoinTotal = _Protector.Mask(value); }
			}
			public int Exp
			{
				get { return _Protector.Mask(_Exp); }
				set { _Exp = _Protector.Mask(value); }
			}
		}

		[Serializable]
		public class LocalBattleData
		{
			public int Count = 0;
			public int StageId;
			public string Password;
			public int Kill = 0;
			public int[] RankCount = new int[4];
		}
	}
}
