/*
 * Tests the Standby step at the start of a match. The player is placed first. The master then
 * waits for every load report and fixes one start time four seconds ahead, and a member takes the
 * master's first start time. The countdown image steps from Count3 to Count0 until play begins.
 * Game() loads the scene and subscribes _Start to the start time that Standby streams and _Playing
 * to the countdown's play flag; the tests then poll both fields.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action;
using UnityGame.App.Action.Presenter;
using UnityGame.App.Network;
using UnityGame.Utility;
using Xunit;

namespace Tests.Jobs
{
	public class MatchStartTest : LobbyScenes
	{
		/// <summary>
		/// -1 means no start time has been streamed yet.
		/// </summary>
		float _Start = -1f;
		bool _Playing;

		Standby Game(out Image image)
		{
			var standby = LoadGame(out var countdown);
			((IObservableEx<float>)standby).OnStream().Subscribe(x => _Start = x);
			((IPlay)countdown).OnPlay().Subscribe(x => _Playing = x);
			image = (Image)Get(countdown, "_Image");
			return standby;
		}

		[Fact]
		public void StandbyPlacesThePlayerWaitsForEveryLoadReportAndCountsDownToOneStartTime()
		{
			InRoom(1);
			var standby = Game(out var image);
			var loading = true;
			((ILoading)standby).OnStreamLoading().Subscribe(x => loading = x);
			var player = Object.FindObjectOfType<Provider>();
			Assert.Equal(new Vector3(1.5f, 0, 1.5f), player.transform.position);
			Assert.Equal(90f, player.Rotation.eulerAngles.y, 1);

			Frames(90);
			Assert.True(loading, "the rival has not reported yet");
			Assert.False(image.enabled);
			// The RPC with 0 and 2 is the rival's report; loading ends after it.
			Rpc<Standby>(standby, 0, 2);
			Frames(1);
			// The start time is fixed 4 seconds after the last report arrives.
			Assert.Equal(Time.time + 4f, _Start, 3);
			Assert.False(loading);

			var shown = new List<string>();
			// Adds each sprite name only when it changes, so the list holds the countdown's steps
			// in order.
			Until(() => {
				if (shown.LastOrDefault() != image.sprite.name) { shown.Add(image.sprite.name); }
				return _Playing;
			}, 300);
			Assert.Equal(new[] { "Count3", "Count2", "Count1", "Count0" }, shown);
			// Play begins within 0.02 seconds of the start time.
			Assert.InRange(Time.time - _Start, 0f, 0.02f);
			NoErrors();
		}

		/// <summary>
		/// ahead is how far the master's time lies from now. At 9 seconds Count3 shows first, at
		/// 2.5 Count2, and a time already past shows Count0.
		/// </summary>
		[Theory]
		[InlineData(9f, "Count3")]
		[InlineData(2.5f, "Count2")]
		[InlineData(-1f, "Count0")]
		public void AMemberCountsDownFromTheMastersFirstStartTime(float ahead, string first)
		{
			InRoom(0, true);
			var standby = Game(out var image);
			Assert.Equal(new Vector3(5.5f, 0, 3.5f), Object.FindObjectOfType<Provider>().transform.position);
			Frames(90);
			var sent = Time.time;
			var at = sent + ahead;
			Rpc<Standby>(standby, 1, at);
			// A second, later time must be ignored: only the first one is kept.
			Rpc<Standby>(standby, 1, at + 5f);
			Frames(1);
			Assert.Equal(at, _Start);
			Assert.Equal(first, image.sprite.name);
			Until(() => _Playing, 700);
			// Play begins at the start time, or just after the RPC when that time is already past.
			Assert.InRange(Time.time, at, Mathf.Max(at, sent) + 0.05f);
			NoErrors();
		}

		/// <summary>
		/// A master whose rival leaves fixes the start 4.5 seconds after loading. A member whose
		/// master sends nothing fixes its own start 14 seconds after loading.
		/// </summary>
		[Theory]
		[InlineData(false, 4.5f)]
		[InlineData(true, 14f)]
		public void NeitherAPlayerWhoLeftNorASilentMasterHoldsTheStartBack(bool member, float after)
		{
			var rivals = InRoom(1, member);
			var loaded = Time.time;
			Game(out _);
			if (!member) { PhotonNetwork.RemoveRemotePlayer(rivals[0]); }
			Until(() => _Start >= 0, 1000);
			Assert.InRange(_Start - loaded, after, after + 0.1f);
			NoErrors();
		}
	}
}
