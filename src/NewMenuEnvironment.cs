using UnityEngine;

/// <summary>
/// The environment and map menus: their buttons, and the cancel button of a scenery download.
/// </summary>
[System.Serializable]
public class NewMenuEnvironment : MonoBehaviour
{
	public UIButton[] buttons;
	public UIButton cancelDownloadCancelButton;

	public void enableButtons(bool enable)
	{
		foreach(UIButton button in buttons) button.enabled = enable;
	}

	// The cancel button's tap.
	public void CancelDownload()
	{
		Locks.instance.assetBundleCanceled = true;
	}

	/// <summary>
	/// Each button hears of the close too, so it can hide a lock that is gone.
	/// </summary>
	public void OnAlertClose()
	{
		enableButtons(true);
		foreach(UIButton button in buttons) button.SendMessage("OnAlertClose");
	}
}
