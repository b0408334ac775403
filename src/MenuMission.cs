using UnityEngine;

[System.Serializable]
public class MenuMission : MonoBehaviour
{
	public UIButton[] buttons;
	public GameObject[] planeLocks;

	public void enableButtons(bool enable)
	{
		foreach(UIButton button in buttons) button.enabled = enable;
	}

	public void OnAlertClose()
	{
		enableButtons(true);
	}

	public void ClearLock(int plane)
	{
		planeLocks[plane].SetActive(false);
	}

	/// <summary>
	/// The plane opened by a watched ad loses its lock.
	/// </summary>
	public void AdShown()
	{
		ClearLock(Locks.AdTempPlaneUnlocked);
	}
}
