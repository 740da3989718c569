/*
 * Plays music and sound effects picked by index from clip lists, on AudioSources it adds to
 * itself: one looping BGM source and eight SE channels. Requests only set the wanted BGM id; each
 * Update fades the playing track down to zero, switches, fades the new one up, and frees SE
 * channels whose clip has ended.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Core
{
	/// <summary>
	/// BGM と SE の再生。クリップはインスペクタのリストから番号で選ぶ。
	/// AudioSource はこのオブジェクトに作る (BGM 1つ、SE はチャンネル数ぶん)。
	/// </summary>
	public class SoundSystem : Singleton<SoundSystem>
	{
		/// SEを同時に鳴らせる数
		private const int SeChannelNum = 8;

		[SerializeField]
		private List<AudioClip> _BgmList = new List<AudioClip>();
		[SerializeField]
		private List<AudioClip> _SeList = new List<AudioClip>();

		private AudioSource _BgmSource;
		private AudioSource[] _SeSources;
		/// チャンネルごとに鳴らしているSE (なければ -1)
		private int[] _SeIds;
		/// <summary>
		/// Channel to overwrite when none is free; it moves one past each channel used.
		/// </summary>
		private int _SeNext = 0;

		/// 鳴らしたいBGM と 実際に鳴っているBGM (なければ -1)
		private int _BgmId = -1;
		private int _BgmPlayingId = -1;
		private float _BgmFadeSec = 0f;

		private bool _IsSe = true;
		private bool _IsBgm = true;

		protected virtual void Awake()
		{
			_BgmSource = gameObject.AddComponent<AudioSource>();
			_BgmSource.loop = true;
			_SeSources = new AudioSource[SeChannelNum];
			_SeIds = new int[SeChannelNum];
			for (int i = 0; i < SeChannelNum; i++)
			{
				_SeSources[i] = gameObject.AddComponent<AudioSource>();
				_SeIds[i] = -1;
			}
		}

		private void Update()
		{
			UpdateBgm();
			UpdateSe();
		}

		/// <summary>
		/// BGMの切り替え: 鳴っている曲をフェードアウトしてから次の曲をフェードインする
		/// </summary>
		protected virtual void UpdateBgm()
		{
			// With BGM off the wanted track is none, so the current one fades out and stops.
			var wantId = _IsBgm ? _BgmId : -1;
			if (_BgmPlayingId != wantId)
			{
				// Fade-out step: with fadeSec 2 at 60 fps the volume drops by about 0.0083 a frame
				// and reaches 0 after about 2 s, then the switch happens.
				if (_BgmPlayingId >= 0 && _BgmFadeSec > 0f && _BgmSource.volume > 0f)
				{
					_BgmSource.volume = Mathf.Max(_BgmSource.volume - Time.deltaTime / _BgmFadeSec, 0f);
					return;
				}
				StartBgm(wantId);
			}
			else if (_BgmPlayingId >= 0 && _BgmSource.volume < 1f)
			{
				// Fade-in uses the same rate; a zero fade time jumps straight to full volume.
				_BgmSource.volume = _BgmFadeSec > 0f ? Mathf.Min(_BgmSource.volume + Time.deltaTime / _BgmFadeSec, 1f) : 1f;
			}
		}

		/// <summary>
		/// 鳴り終わったSEのチャンネルを空ける
		/// </summary>
		protected virtual void UpdateSe()
		{
			for (int i = 0; i < SeChannelNum; i++)
			{
				if (_SeIds[i] >= 0 && !_SeSources[i].isPlaying)
				{
					_SeIds[i] = -1;
				}
			}
		}

		/// <summary>
		/// BGMを再生。同じ曲が鳴っていればそのまま。fadeSec 秒で切り替える
		/// </summary>
		public void PlayBgm(int id, float fadeSec)
		{
			_BgmId = id;
			_BgmFadeSec = fadeSec;
			// 何も鳴っていなければすぐ始める
			if (_IsBgm && _BgmPlayingId < 0)
			{
				// When a track is playing, Update fades it out before switching; asking for the id
				// already playing leaves it as it is.
				StartBgm(id);
			}
		}

		/// <summary>
		/// BGMを停止 (その曲を鳴らしているときだけ)。fadeSec 秒でフェードアウト
		/// </summary>
		public void StopBgm(int id, float fadeSec)
		{
			if (_BgmId != id)
			{
				return;
			}
			_BgmId = -1;
			_BgmFadeSec = fadeSec;
			if (fadeSec <= 0f)
			{
				StartBgm(-1);
			}
		}

		/// <summary>
		/// SEを再生。鳴らしたチャンネルを返す (鳴らさなかったら -1)
		/// </summary>
		public int PlaySe(int id)
		{
			var clip = GetClip(_SeList, id);
			if (!_IsSe || clip == null)
			{
				return -1;
			}

			// 空いているチャンネル、なければ一番古いチャンネルを使う
			var index = System.Array.FindIndex(_SeIds, x => x < 0);
			// When every channel is busy, _SeNext picks the one after the last used, e.g. after
			// channel 7 it wraps to 0, cutting off whatever that channel plays.
			if (index < 0)
			{
				index = _SeNext;
			}
			_SeNext = (index + 1) % SeChannelNum;

			var source = _SeSources[index];
			source.Stop();
			source.clip = clip;
			source.Play();
			// The id is recorded so StopSe and IsPlayingSe act only while this channel still plays
			// this effect and not a later one.
			_SeIds[index] = id;
			return index;
		}

		/// <summary>
		/// SEを停止 (そのチャンネルでそのSEが鳴っているときだけ)
		/// </summary>
		public void StopSe(int id, int index)
		{
			if (IsPlayingSe(id, index))
			{
				_SeSources[index].Stop();
				_SeIds[index] = -1;
			}
		}

		/// <summary>
		/// SEが再生中かどうか
		/// </summary>
		public bool IsPlayingSe(int id, int index)
		{
			return index >= 0 && index < SeChannelNum && _SeIds[index] == id && _SeSources[index].isPlaying;
		}

		/// <summary>
		/// SE と BGM のオンオフ。オフにすると鳴っている音も止める
		/// </summary>
		public void SetSoundSetting(bool se, bool bgm)
		{
			_IsSe = se;
			_IsBgm = bgm;
			if (!se)
			{
				for (int i = 0; i < SeChannelNum; i++)
				{
					_SeSources[i].Stop();
					_SeIds[i] = -1;
				}
			}
			if (!bgm)
			{
				StartBgm(-1);
			}
			else if (_BgmPlayingId < 0)
			{
				// Turning BGM back on starts the wanted track at once when nothing is playing.
				StartBgm(_BgmId);
			}
		}

		/// <summary>
		/// 今のBGMを止めて id の曲を鳴らす (-1 なら止めるだけ)
		/// </summary>
		private void StartBgm(int id)
		{
			_BgmSource.Stop();
			_BgmPlayingId = -1;
			var clip = GetClip(_BgmList, id);
			if (clip == null)
			{
				return;
			}
			_BgmSource.clip = clip;
			// With a fade the track starts silent and Update raises it; without one it starts at
			// full volume.
			_BgmSource.volume = _BgmFadeSec > 0f ? 0f : 1f;
			_BgmSource.Play();
			_BgmPlayingId = id;
		}

		private static AudioClip GetClip(List<AudioClip> list, int id)
		{
			// Negative or out-of-range ids give null, which the callers treat as nothing to play.
			return id >= 0 && id < list.Count ? list[id] : null;
		}
	}
}
