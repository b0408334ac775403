using UnityEngine;

[System.Serializable]
public class InterstitialAd : MonoBehaviour {

	// Use this for initialization
	public void Start () {
		Time.timeScale = 1.0f;
		Application.LoadLevel(Locks.LevelToLoad);
	}
}
