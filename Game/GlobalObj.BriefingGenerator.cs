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
	/// The briefing planks and, where the level has one, the lobby come down over the current
	/// screen. When the lobby ends (at once without one), a back press (Lobby.OnBack sets
	/// backPushed, GlobalObj.OnBack has pointed currentLevel at the select screen) loads that screen
	/// the normal way once the lobby is gone; otherwise the level loads with the briefing flag
	/// (OnLoadNewLevelSB keeps the HUD on), so its SceneDefs.Start sees the boosters picked in the
	/// lobby. Once the level is loaded the loading sign clears, the planks go up (their hide brings
	/// back the in-game drop-down), the coroutine waits for the lobby to go and switches the HUD to
	/// the game.
	/// </summary>
	[Serializable]
	internal sealed class BriefingShowGenerator : GenericGenerator<object>
	{
		internal GlobalObj self;
		public BriefingShowGenerator(GlobalObj self_)
		{
			self = self_;
		}

		public override IEnumerator<object> GetEnumerator()
		{
			return new GlobalObj.BriefingShowGenerator.BriefingShowEnumerator(self);
		}
		[Serializable]
		internal sealed class BriefingShowEnumerator : GenericGeneratorEnumerator<object>, IEnumerator
		{
			internal GlobalObj self;
			public BriefingShowEnumerator(GlobalObj self_)
			{
				self = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
				default:
				{
					self.briefingShowing = true;
					self.backPushed = false;
					self.ShowBriefingPlanks();
					if (self.GetLobbyEnabled())
						self.InitLobby();
					return Yield(2, self.StartCoroutine(self.WaitForLobby()));
				}
				case 2:
				{
					// The lobby shrinks away first: the load turns the HUD off, which would stop it.
					if (self.backPushed)
						return Yield(5, self.StartCoroutine(self.WaitForLobbyDestroyed()));
					self.OnLoadNewLevelSB(null);
					return Yield(3, null);
				}
				case 3:
				{
					// A background load (RTT_Process) finishes in a later frame.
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
				case 5:
				{
					self.briefingShowing = false;
					LoadingScreen.instance.FadeIn(new Action<object>(self.OnLoadNewLevel));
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
