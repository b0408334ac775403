/*
 * Shows the lock icon for one environment and, when pressed, sets Locks.env. It then either loads
 * plane selection or, if the environment is locked, sets up the unlock alert and gives AlertParent
 * this environment's index so its unlock and purchase methods act on it.
 */
using UnityEngine;

[System.Serializable]
public class EnvironmentButton : MonoBehaviour {
	
	public string       environment;
	public int          environmentIndex;
	
	public GameObject   lockGameObject;
	
	public GameObject   unlockAlert;
	public NewMenuEnvironment  menuEnvironment;
	public AlertParent  alertParent;

	// Use this for initialization
	public void Start () {
		if(Locks.IsEnvLocked(environmentIndex))
			lockGameObject.SetActive(true);
		else
			lockGameObject.SetActive(false);
	}
	
	public void Pressed() {
		
		// The comparisons are case-sensitive, and any name not listed sets Day.
		if(environment.Equals("dusk")) {
			Locks.env = Env.Dusk;
		}
		else if(environment.Equals("wind")) {
			Locks.env = Env.Wind;
		}
		else if(environment.Equals("fog")) {
			Locks.env = Env.Fog;
		}
		else if(environment.Equals("night")) {
			Locks.env = Env.Night;
		}
		else if(environment.Equals("storm")) {
			Locks.env = Env.Storm;
		}
		else if(environment.Equals("snow")) {
			Locks.env = Env.Snow;
		}
		else if(environment.Equals("blizzard")) {
			Locks.env = Env.Blizzard;
		}
		else {
			Locks.env = Env.Day;
		}
		
		
		// Locks.env is set even when the environment is locked.
		if(!Locks.IsEnvLocked(environmentIndex)) {
			PlayerPrefs.SetString("optionenvironment", environment);
			Application.LoadLevel("MenuPlaneSelect");
		}
		else {
			// Locked: the choice is still saved, the menu buttons are turned off while the alert
			// is open, and the index is passed to alertParent.
			SendMessage("UnHighlight");
			PlayerPrefs.SetString("optionenvironment", environment);
			menuEnvironment.enableButtons(false);
			alertParent.environmentIndex = environmentIndex;
			((UnlockPlaneAlert)unlockAlert.GetComponent(typeof(UnlockPlaneAlert))).SetupEnvironmentText(environmentIndex, environment);
			unlockAlert.SetActive(true);
		}
	}
	
	/// <summary>
	/// Only hides the icon once the environment is unlocked; it never shows it again.
	/// </summary>
	public void OnAlertClose() {
		if(!Locks.IsEnvLocked(environmentIndex)) 
			lockGameObject.SetActive(false);
	}
}
