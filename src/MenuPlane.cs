using UnityEngine;

[System.Serializable]
public class MenuPlane : MonoBehaviour
{
	public UIButton[] buttons;

	public void enableButtons(bool enable)
	{
		foreach(UIButton button in buttons) button.enabled = enable;
	}

	public void OnAlertClose()
	{
		enableButtons(true);
	}

	/// <summary>
	/// The map loader follows the interstitial ad.
	/// </summary>
	public void nextLevel()
	{
		Locks.LevelToLoad = "MenuMapLoader";
		Application.LoadLevel("InterstitialAd");
	}
}
