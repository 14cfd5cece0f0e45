// Interface for common plugins across platforms
// Put here for sharing features across different platforms
public class IUtilPlugin
{
	/// <summary>
	/// Default for platforms without a plugin: reports no music and no Traditional Chinese.
	/// </summary>
	public virtual bool IsMusicPlaying () {
		return false;
	}

	public virtual bool IsTraditionalChinese () {
		return false;
	}
}
