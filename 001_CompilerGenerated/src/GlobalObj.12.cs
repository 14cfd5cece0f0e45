using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

public partial class GlobalObj : MonoBehaviour
{
	/// <summary>
	/// Counts kept for the menu's data sync (SyncOnShopClose).
	/// </summary>
	[Serializable]
	public class SyncStats
	{
		// Levels the player has lost since the game started.
		public int playerDeathCount;
	}

	[NonSerialized]
	public SyncStats stats = new SyncStats();

	/// <summary>
	/// The briefing coroutine (BriefingShowAsync, started by LoadLevel when a briefing is shown).
	/// The loading screen covers the view, then the level starts loading with the briefing flag
	/// (OnLoadNewLevelSB keeps the HUD on); the briefing planks and, where the level has one, the
	/// lobby come down. When the player starts the level from the lobby (or at once without one),
	/// the coroutine waits for a background load to finish, clears the loading sign, hides the
	/// planks (their hide brings back the in-game drop-down), waits for the lobby to go and
	/// switches the HUD to the game.
	/// </summary>
	[Serializable]
	internal sealed class ci : GenericGenerator<object>
	{
		internal GlobalObj self;
		public ci(GlobalObj self_)
		{
			self = self_;
		}

		public override IEnumerator<object> GetEnumerator()
		{
			return new GlobalObj.ci.cj(self);
		}
		[Serializable]
		internal sealed class cj : GenericGeneratorEnumerator<object>, IEnumerator
		{
			internal bool loadStarted;
			internal GlobalObj self;
			public cj(GlobalObj self_)
			{
				self = self_;
			}

			// Runs when the loading screen has covered the view.
			private void OnCovered(object obj)
			{
				loadStarted = true;
				self.OnLoadNewLevelSB(obj);
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
				default:
				{
					self.briefingShowing = true;
					loadStarted = false;
					LoadingScreen.instance.FadeIn(new Action<object>(OnCovered));
					return Yield(2, null);
				}
				case 2:
				{
					if (!loadStarted)
						return Yield(2, null);
					self.ShowBriefingPlanks();
					if (self.GetLobbyEnabled())
						self.InitLobby();
					return Yield(3, self.StartCoroutine(self.WaitForLobby()));
				}
				case 3:
				{
					// A background load (RTT_Process) may still be running after the player started.
					if (self.asyncLoad != null && !self.asyncLoad.isDone)
						return Yield(3, null);
					self.FadeoutLoading();
					self.StartPausedDropDownHide(false, OnPlanksHidden.WAIT_FOR_PAUSE);
					return Yield(4, self.StartCoroutine(self.WaitForLobbyDestroyed()));
				}
				case 4:
				{
					self.briefingShowing = false;
					self.InitHUD();
					self.OnLoadCompleteCB(null);
					YieldDefault(1);
					return false;
				}
				case 1:
				{
					return false;
				}
				}
			}
		}
	}
}
