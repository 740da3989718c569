/*
 * Runs an in-game debug menu. A static table of DebugSetting rows, indexed by casting ContentId,
 * holds each option's value, cycle length and a Subject that announces changes. OnGUI draws the
 * rows while the menu is open and cycles a row's value on tap. Start calls SetSetting, which
 * subscribes handlers that act on those changes and installs custom labels for rows that are not
 * plain on/off. Update shows the frame rate and keeps the canvas camera set, and other code reads
 * options through IsOn and GetValue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.Data;
using Debug = UnityEngine.Debug;
using System.Linq;
using UnityGame.App;
using UnityGame.App.Manager;

namespace UnityGame.Develop
{
	public class DevelopSystem : Core.Singleton<DevelopSystem>
	{
		public enum ContentId
		{
			Fps,					// FPS表示
			ShowDebugInfo,			// デバッグ情報表示
			Ads,					// 広告表示
			Coin,					// コイン追加
			UnlockAll,				// 解放
			Matching,				// マッチング条件
			Stage,					// ステージ
			Design,					// デザイン
			NoItem,					// アイテムなし
			LoopGame,				// ゲームループ
			SuDdenDeathStart,		// サドンデス開始
			ShellLife,				// シェル距離
			ShellNum,				// シェル連射
			HideResultUI,			// リザルトUI非表示
			Max,
		}

		/// <summary>
		/// The default MaxValue of 2 makes a row a 0/1 toggle; GetText, when set, replaces the
		/// ON/OFF label.
		/// </summary>
		private class DebugSetting
		{
			public delegate string DelegateText();
			public int MaxValue { get; set; } = 2;
			public Subject<int> StreamChangeValue { get; } = new Subject<int>();
			public string Name { get; set; }
			public int Value { get; set; }
			public DelegateText GetText { get; set; }
		}

		private const float Interval = 0.5f;

		[SerializeField]
		private GameObject _UI = null;
		[SerializeField]
		private Text _TextFps = null;
		[SerializeField]
		private DataAvatar _DataAvatar = null;
		[SerializeField]
		private DataStamp _DataStamp = null;
		[SerializeField]
		private DataStage _DataStage = null;

		private float _OldTime;
		private int _Frame;
		private float _FrameRate;
		private Canvas _Canvas;

		public DataStage DataStage { get { return _DataStage; } }

		/// <summary>
		/// Entries must keep the same order and count as ContentId, excluding Max, because every
		/// lookup indexes this array with (int)id.
		/// </summary>
		private static readonly DebugSetting[] _DebugSetting = new DebugSetting[]
		{
			new DebugSetting{ Name = "FPS表示", Value = 1 },
			new DebugSetting{ Name = "デバッグ表示", Value = 0 },
			new DebugSetting{ Name = "広告表示", Value = 1 },
			new DebugSetting{ Name = "コイン+10000", Value = 0 },
			new DebugSetting{ Name = "UnlockAll", Value = 0 },
			new DebugSetting{ Name = "マッチング条件", Value = 0, MaxValue = 5 },
			new DebugSetting{ Name = "ステージ", Value = -1 },
			new DebugSetting{ Name = "デザイン", Value = -1 },
			new DebugSetting{ Name = "アイテムなし" },
			new DebugSetting{ Name = "ゲームループ" },
			new DebugSetting{ Name = "サドンデス開始" },
			new DebugSetting{ Name = "シェル距離", Value = -1, MaxValue = 7 },
			new DebugSetting{ Name = "シェル連射", Value = -1, MaxValue = 5 },
			new DebugSetting{ Name = "リザルトUI非表示" },
		};


		// デバッグ用の設定
		private void SetSetting()
		{
			// コイン+10000を取得
			GetEventChangeValue(ContentId.Coin).Where(x => x != 0).Subscribe(_ =>
			{
				// Resetting without onnext returns the row to OFF without firing this handler
				// again, so each tap grants another 10000.
				SetValue(ContentId.Coin, 0);
				SaveManager.Instance.Coin += 10000;
			});

			// UnlockAll
			GetEventChangeValue(ContentId.UnlockAll).Where(x => x != 0).Subscribe(_ =>
			{
				var save = SaveManager.Instance;
				// Rebuilds the unlock list from scratch, adding each avatar, stamp and stage whose
				// release type is not Free. A tap back to 0 is filtered out and undoes nothing.
				save.Game.ReleaseIds.Clear();

				_DataAvatar.AvatarData.Where(x => x.ReleaseData.Type != ReleaseData.ReleaseType.Free).ToList().ForEach(x =>
					{
						var cat = ReleaseId.GetCategory(x.AvatarParts);
						save.Game.ReleaseIds.Add(new ReleaseId() { Category = cat, Id = x.No });
					});
				_DataStamp.StampData.Where(x => x.ReleaseData.Type != ReleaseData.ReleaseType.Free).ToList().ForEach(x =>
					{
						save.Game.ReleaseIds.Add(new ReleaseId() { Category = ReleaseId.CategoryId.Stamp, Id = x.No });
					});
				_DataStage.StageData.Where(x => x.ReleaseData.Type != ReleaseData.ReleaseType.Free).ToList().ForEach(x =>
				{
					save.Game.ReleaseIds.Add(new ReleaseId() { Category = ReleaseId.CategoryId.Stage, Id = x.No });
				});
			});

			// マッチング条件
			_DebugSetting[(int)ContentId.Matching].GetText = () =>
		   {
			   var value = _DebugSetting[(int)ContentId.Matching].Value;
			   if (value == 0)
			   {
				   return "OFF";
			   }
			   else
			   {
				   // MaxValue 5 gives values 0..4, so the label shows OFF or MatchingClass 0
				   // through 3.
				   return ((MatchingClass)(value - 1)).ToString();
			   }
		   };

			// ステージ
			GetEventChangeValue(ContentId.Stage).Subscribe(x =>
			{
				// With three stages MaxValue is 4, so taps go -1, 0, 1, 2, then 3, which this
				// handler turns back into -1 (OFF). SetValue without onnext keeps the handler from
				// re-entering.
				x = x >= _DataStage.StageData.Count ? -1 : x;
				SetValue(ContentId.Stage, x);
			});
			_DebugSetting[(int)ContentId.Stage].MaxValue = _DataStage.StageData.Count + 1;

			// デザイン
			GetEventChangeValue(ContentId.Design).Subscribe(x =>
			{
				// Design cycles -1, 0, 1, 2 and back to -1 in the same way.
				x = x >= 3 ? -1 : x;
				SetValue(ContentId.Design, x);
			});
			_DebugSetting[(int)ContentId.Design].MaxValue = 4;

			// ステージ
			_DebugSetting[(int)ContentId.Stage].GetText = () =>
			{
				var value = _DebugSetting[(int)ContentId.Stage].Value;
				return value >= 0 ? _DataStage.StageData[value].Name : "OFF";
			};

			// デザイン
			_DebugSetting[(int)ContentId.Design].GetText = () =>
			{
				var value = _DebugSetting[(int)ContentId.Design].Value;
				return value >= 0 ? ((StageDesign)value).ToString() : "OFF";
			};

			// ShellLife has no change handler, so after the first tap from -1 it cycles 0 through
			// 6 and keeps showing a number.
			_DebugSetting[(int)ContentId.ShellLife].GetText = () =>
			{
				var value = _DebugSetting[(int)ContentId.ShellLife].Value;
				return value < 0 ? "OFF" : string.Format("{0}", value);
			};

			_DebugSetting[(int)ContentId.ShellNum].GetText = () =>
			{
				var value = _DebugSetting[(int)ContentId.ShellNum].Value;
				return value < 0 ? "OFF" : string.Format("{0}", value);
			};
		}

		public IObservable<int> GetEventChangeValue(ContentId id)
		{
			return _DebugSetting[(int)id].StreamChangeValue;
		}

		public void RemoveEventChangeValue(ContentId id)
		{
			// Disposes the row's Subject itself, which cuts off every subscriber of that row; the
			// Subject is not recreated.
			_DebugSetting[(int)id].StreamChangeValue.Dispose();
		}

		public void SetValue(ContentId id, int value, bool onnext = false)
		{
			_DebugSetting[(int)id].Value = value;
			if (onnext)
			{
				_DebugSetting[(int)id].StreamChangeValue.OnNext(value);
			}
		}

		public bool IsOn(ContentId id)
		{
			// Any non-zero value counts as on, including -1, which Stage and Design use for OFF;
			// read those rows with GetValue.
			return _DebugSetting[(int)id].Value != 0;
		}

		public int GetValue(ContentId id)
		{
			return _DebugSetting[(int)id].Value;
		}

		// 実行
		private void Awake()
		{
			// 自身を破棄する
			Destroy(gameObject);
		}

		private void Start()
		{
			_OldTime = Time.realtimeSinceStartup;
			_Canvas = GetComponentInChildren<Canvas>();

			SetSetting();
		}

		// フレームレート計算
		private void Update()
		{
			// 有効ならば
			if (IsOn(ContentId.Fps))
			{
				// フレームレートを計算
				_Frame++;
				// Uses real time, so the count keeps working while OnTapMenu holds timeScale at 0.
				// For example, 30 frames over 0.5 s shows FPS:60.00.
				var diff = Time.realtimeSinceStartup - _OldTime;
				if (diff >= Interval)
				{
					_FrameRate = _Frame / diff;
					_TextFps.text = string.Format("FPS:{0:f2}", _FrameRate);
					_OldTime = Time.realtimeSinceStartup;
					_Frame = 0;
				}
			}
			else
			{
				_TextFps.text = String.Empty;
			}

			// キャンバスのカメラ
			if (_Canvas.worldCamera == null)
			{
				// Checked every frame, so a destroyed camera, which compares equal to null in
				// Unity, is replaced by the current Camera.main.
				_Canvas.worldCamera = Camera.main;
			}
		}

		// メニュー押下
		public void OnTapMenu()
		{
			if (!_UI.activeSelf)
			{
				// Opening the menu freezes scaled time; closing it sets timeScale to 1, not to
				// whatever it was before.
				Time.timeScale = 0;
				_UI.SetActive(true);
			}
			else
			{
				Time.timeScale = 1;
				_UI.SetActive(false);
			}
		}

		// メニューGUI
		public void OnGUI()
		{
			if (!_UI.activeSelf)
			{
				return;
			}

			// scale to screen height width
			GUIUtility.ScaleAroundPivot(new Vector2(Screen.width / 640.0f, Screen.height / 1136.0f), Vector2.zero);

			// Coordinates here are in the 640×1136 reference layout set just above. GUI.matrix is
			// reset at the end so later GUI drawing is unscaled.
			var g = new GUIStyleState();
			var s = new GUIStyle();
			g.textColor = Color.white;
			s.fontSize = 30;
			s.normal = g;

			// Context位置
			var pos = new Vector2(60.0f, 150.0f);
			var size = new Vector2(500.0f, 40.0f);
			foreach (var it in _DebugSetting)
			{
				// A row with no name still takes up one line of vertical space.
				if (string.IsNullOrEmpty(it.Name))
				{
					pos.y += size.y;
					continue;
				}

				var textOnOff = it.GetText != null ? it.GetText() : it.Value == 0 ? "OFF" : "ON";

				// テキスト表示
				GUI.Label(new Rect(new Vector2(pos.x + 300, pos.y), size), textOnOff, s);

				// タップでOnOff切り替え
				if (GUI.Button(new Rect(pos, size), it.Name, s))
				{
					// Wraps at MaxValue, so a row starting at -1 goes to 0 on its first tap. The
					// change is published only when something has subscribed.
					it.Value = (it.Value + 1) % it.MaxValue;
					if (it.StreamChangeValue.HasObservers)
					{
						it.StreamChangeValue?.OnNext(it.Value);
					}
				}

				pos.y += size.y;
			}

			GUI.matrix = Matrix4x4.identity;
		}
	}
}
