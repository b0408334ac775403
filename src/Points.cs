using UnityEngine;
using I2.Loc;

/// <summary>
/// Shows the coins, with the word for them in the current language.
/// </summary>
[System.Serializable]
public class Points : MonoBehaviour
{
	public void Start()
	{
		poke();
	}

	public void poke()
	{
		((UILabel) GetComponent(typeof(UILabel))).text =
			Locks.coins + " " + LocalizationManager.GetTermTranslation("Coins", false);
	}
}
