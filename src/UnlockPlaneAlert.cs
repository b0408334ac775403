using UnityEngine;
using I2.Loc;

/// <summary>
/// The unlock alert's text: the item's name and its coin cost.
/// </summary>
[System.Serializable]
public class UnlockPlaneAlert : MonoBehaviour
{
	public void SetupEnvironmentText(int environmentIndex, string environment)
	{
		SetupText(environment, Locks.envCoinCost[environmentIndex]);
	}

	public void SetupLocationText(int locationIndex, string location)
	{
		SetupText(location, Locks.locCoinCost[locationIndex]);
	}

	void SetupText(string item, int cost)
	{
		((UILabel) GetComponent(typeof(UILabel))).text =
			string.Format(LocalizationManager.GetTermTranslation("UnlockFor", false), item, cost);
	}
}
