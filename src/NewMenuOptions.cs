using UnityEngine;

[System.Serializable]
public class NewMenuOptions : MonoBehaviour
{
	public UIButton[] buttons;

	public void OnAlertClose()
	{
		// The buttons are enabled again when an alert closes.
		foreach(UIButton button in buttons) button.enabled = true;
	}
}
