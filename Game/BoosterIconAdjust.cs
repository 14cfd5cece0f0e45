/*
 * Stores local position, rotation and scale presets for a booster icon, one per placement, and
 * lets them be captured from or written back to the object through inspector context menu
 * commands. Each Update method copies the object's current local transform into its preset and
 * marks it as an override; each Apply method writes that preset back. At play time the component
 * removes itself on its first Update.
 */
using UnityEngine;

public class BoosterIconAdjust : MonoBehaviour {

	public enum BoosterPlacement
	{
		SHOP,
		LOBBY_SELECTED_BOOSTER,
		LOBBY_SMALL_ICON,
		IN_GAME,
		REWARD,
		NONE,
		// One past the placements: the icon keeps the parent's layout (MenuPlankData level update).
		COUNT,
		// Other names the lobby and the shop use for the placements above.
		SHOP_ICON = SHOP,
		OnLobby = LOBBY_SELECTED_BOOSTER,
		LOBBY_SPREAD = LOBBY_SMALL_ICON
	}
	
	[System.Serializable]
    public class IconTransform
    {
        /// <summary>
        /// Set to true only by FetchTransform; ApplyTransform never checks it, so applying writes
        /// the preset even when it was never captured.
        /// </summary>
        public bool overrideTransform;
        public Vector3 position = Vector3.zero;
        public Vector3 rotation = Vector3.zero;
        /// <summary>
        /// Scale defaults to one, so applying an uncaptured preset resets position and rotation to
        /// zero without shrinking the icon to nothing.
        /// </summary>
        public Vector3 scale = Vector3.one;
        /// <summary>
        /// Writes local values, so the result is relative to whatever parent the icon sits under.
        /// </summary>
        public void ApplyTransform(Transform target)
        {
	        target.localPosition = position;
	        target.transform.localEulerAngles = rotation;
	        target.localScale = scale;
        }
        /// <summary>
        /// Unity returns localEulerAngles within 0 to 360, so a captured rotation of -90 is stored
        /// as 270, which gives the same orientation when reapplied.
        /// </summary>
        public void FetchTransform(Transform target)
        {
            overrideTransform = true;
            position = target.localPosition;
            rotation = target.transform.localEulerAngles;
            scale = target.localScale;
        }
    }

    /// <summary>
    /// Presets exist for five placements; NONE and COUNT have none here.
    /// </summary>
    public IconTransform shop;
    public IconTransform lobbySelectedBooster;
    public IconTransform lobbySmall;
    public IconTransform inGameBooster;
    public IconTransform reward;

	/// <summary>
	/// Destroy removes only this component, not the GameObject, and takes effect at the end of the
	/// frame.
	/// </summary>
	void Update () {
		//call update just once, and destroy self
		Destroy (this);
	}
	/// <summary>
	/// To set a preset, place the icon by hand in the editor, then run the matching Update entry
	/// from the component's context menu.
	/// </summary>
	[ContextMenu("Update Shop")]
	public void UpdateShop()
	{
	    this.shop.FetchTransform(this.transform);
	}

	[ContextMenu("Update Reward")]
	public void UpdateReward()
	{
		this.reward.FetchTransform(transform);
	}
	
	[ContextMenu("Update Lobby Selected")]
	public void UpdateLobbySelectedBooster()
	{
		this.lobbySelectedBooster.FetchTransform(transform);
	}

	[ContextMenu("Update Lobby Small")]
	public void UpdateLobbySmall()
	{
		this.lobbySmall.FetchTransform(transform);
	}

	[ContextMenu("Update In-Game")]
	public void UpdateInGame()
	{
		this.inGameBooster.FetchTransform(transform);
	}

	[ContextMenu("Apply Shop")]
	public void ApplyShop()
	{
	    this.shop.ApplyTransform(this.transform);
	}

	[ContextMenu("Apply Reward")]
	public void ApplyReward()
	{
		this.reward.ApplyTransform(transform);
	}

	[ContextMenu("Apply Lobby Selected")]
	public void ApplyLobbySelectedBooster()
	{
		this.lobbySelectedBooster.ApplyTransform(transform);
	}

	[ContextMenu("Apply Lobby Small")]
	public void ApplyLobbySmall()
	{
		this.lobbySmall.ApplyTransform(transform);
	}

	[ContextMenu("Apply In-Game")]
	public void ApplyInGame()
	{
		this.inGameBooster.ApplyTransform(transform);
	}
}
