/*
 * Quits the app or loads the named scene when its button is pressed.
 */
using UnityEngine;

[System.Serializable]
public class BackButton2 : MonoBehaviour {
	public 	string levelToLoad;
	public 	bool   exitButton = false;
	
	public void Pressed() {
		
		if(exitButton)
			Application.Quit();
		else
			Application.LoadLevel(levelToLoad);
	}
}
