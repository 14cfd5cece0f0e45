/// <summary>
/// Routes presses on leaderboard buttons to the LeaderboardMgr passed to Init, choosing the handler
/// by the button's tag.
/// </summary>
[System.Serializable]
public class LeaderboardButtonMgr : ButtonExMgr
{
    private bool buttonPressEnabled;
    private LeaderboardMgr leaderboard;
    
    public LeaderboardButtonMgr()
    {
        buttonPressEnabled = true;
    }

    public virtual void Init( LeaderboardMgr _leaderboard )
    {
        leaderboard = _leaderboard;
    }

    public override void OnButtonPressed( ButtonEx button )
    {
        if ((button) && button.buttonEnabled && buttonPressEnabled)
        {
            // The press stops here if the shared ButtonExMgr check fails; tags other than Global
            // or Friends are ignored.
            if (!ButtonExMgr.OnPressedCommon(button)) return;

            if (button.buttonTag == "Global") leaderboard.OnGlobal(button);
            else if (button.buttonTag == "Friends") leaderboard.OnFriends(button);
        }
    }
}
