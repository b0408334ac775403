/*
 * Shows the lock icon for one location and, when pressed, either loads that location or opens the
 * unlock alert with its index passed to AlertParent. Loading unloads the last asset bundle and
 * downloads this location's bundle if it isn't present, with a please-wait alert and progress
 * slider. It then shows a failure alert, stays on the menu after a cancel, or loads the
 * MenuEnvironment scene.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LocationButton : MonoBehaviour {
	
	[System.NonSerialized]
	public static  bool    debug = false;
	
	public string  		location;
	public int     		locationIndex;
	
	public GameObject   lockGameObject;
	
	public GameObject   unlockAlert;
	public NewMenuEnvironment  menuEnvironment;
	public AlertParent  alertParent; 
	
	public GameObject	loadingLocationPleaseWait;
	public GameObject	downloadFailedAlert;
	public UISlider    	progress;
	
	// Use this for initialization
	public void Start () {
		if(Locks.IsLocLocked(locationIndex))
			lockGameObject.SetActive(true);
		else
			lockGameObject.SetActive(false);
	}
	
	public void Pressed() {
		if(!Locks.IsLocLocked(locationIndex)) {
			PlayerPrefs.SetString("optionmap", location);
			StartCoroutine(LoadScenery());
		}
		else {
			SendMessage("UnHighlight");
			PlayerPrefs.SetString("optionmap", location);
			menuEnvironment.enableButtons(false);
			alertParent.locationIndex = locationIndex;
			((UnlockPlaneAlert)unlockAlert.GetComponent(typeof(UnlockPlaneAlert))).SetupLocationText(locationIndex, location);
			unlockAlert.SetActive(true);
		}
	}
	
	public IEnumerator LoadScenery() {
		// Clears last time's results so an earlier failure or cancel doesn't change this load.
		Locks.instance.assetBundleFailed 	= false;
		Locks.instance.assetBundleCanceled 	= false;
		
		if(locationIndex > 1) { // indexes 0, 1 are models in scenes and are not loaded from bundles
			if(!debug) {
				// Unloads the previously loaded bundle before this location's bundle is used.
				Locks.instance.UnloadLastBundle(Locks.locationAssetBundles[locationIndex]);
			
				// A bundle that is already downloaded skips the wait alert and goes straight to
				// the result check.
				if(!Locks.instance.IsAssetBundleDownloaded(Locks.locationAssetBundles[locationIndex])) {
					menuEnvironment.enableButtons(false);
					loadingLocationPleaseWait.SetActive(true);
					menuEnvironment.cancelDownloadCancelButton.enabled = true;
					yield return StartCoroutine(Locks.instance.LoadAssetBundle(Locks.locationAssetBundles[locationIndex],Locks.locationAssetBundles[locationIndex]+"MasterPrefab", false, progress));
					loadingLocationPleaseWait.SetActive(false);
					// Buttons come back on even after a failure; the check below turns them off
					// again to show the failure alert.
					menuEnvironment.enableButtons(true);
				}	
			}
		}
		else 
			Locks.instance.UnloadLastBundle(null);
		
		// Failure shows the alert, a cancel stays on this menu, and any other result loads
		// MenuEnvironment.
		if(Locks.instance.assetBundleFailed) {
			menuEnvironment.enableButtons(false);
			downloadFailedAlert.SetActive(true);
		}
		else if(!Locks.instance.assetBundleCanceled)
			Application.LoadLevel("MenuEnvironment");
	}
	
	public void OnAlertClose() {
		// Only hides the icon once the location is unlocked.
		if(!Locks.IsLocLocked(locationIndex)) 
			lockGameObject.SetActive(false);
	}
}
