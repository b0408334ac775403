/*
 * Handles the buttons on the unlock, purchase, rating, restore and ad alerts by acting on the
 * Locks component and its static state, then hides the alerts and tells whichever menus are
 * assigned to refresh. Coin unlocks take the cost from Locks.coins, store the new balance in
 * PlayerPrefs and unlock at once. Store purchases show the please-wait alert, make this GameObject
 * locks.notificationListener and pass a SKU to Locks.ProcessPurchase; methods such as
 * PurchaseSuccessful, PurchaseFailed and RestoreFinished then close the alerts. The index fields
 * pick the item, with -1 meaning none, and must be set before an alert's buttons are pressed.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AlertParent : MonoBehaviour {
	
	public Locks					locks;
	public int 						planeIndex = -1;				
	public int						environmentIndex = -1;
	public int						locationIndex = -1;
	public int						packIndex = -1;
	public MenuPlane  				menuPlane;
	public NewMenuEnvironment  		menuEnvironment;
	public MenuMission				menuMission;
	public NewMenuOptions			menuOptions;
	
	public GameObject				rateAlert;
	public GameObject[]				alerts;
	public GameObject				pleaseWait;
	public GameObject				purchasedAlready;
	public GameObject				iapError;
	
	
	private bool 					purchaseSinglePlane = false;
	
	// Use this for initialization
	public void Start () {
		
		// Needs a GameObject named Locks in the scene; every instance call through locks depends
		// on this lookup having run.
		locks = (Locks)GameObject.Find("Locks").GetComponent(typeof(Locks));

	}
	
	/// <summary>
	/// The rated flag is saved to disk at once, so it survives a restart even if the store page
	/// takes the app to the background.
	/// </summary>
	public void RateYesPressed() {
		Locks.rated = true;
		PlayerPrefs.SetInt("rated", 1);
		PlayerPrefs.Save();
		rateLink();
		rateAlert.SetActive(false);
		
		RateDone();
	}
	
	/// <summary>
	/// iOS is checked first whatever the store is; on other systems only the GooglePlay and Amazon
	/// stores open a page, and any other store opens nothing.
	/// </summary>
	public static void rateLink() {
		// Open app rating page
		if(Locks.os == OS.iOS) 
			Application.OpenURL ("itms-apps://itunes.apple.com/app/airplane!/idYOUR_APP_ID?ls=1&mt=8"); 
		else if (Locks.store == Store.GooglePlay) {
			Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID");
		}
		else if (Locks.store == Store.Amazon) {
			Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=YOUR_PACKAGE_ID");
		}
	}
	
	public void RateNoPressed() {
		rateAlert.SetActive(false);
		RateDone();
	}
	
	public void OkPressed() {
		CloseAll();
		StartCoroutine(AlertClosed(0));
	}
	
	public void CancelPressed() {
		CloseAll();
		StartCoroutine(AlertClosed(0));
	}
	
	/// <summary>
	/// Unlocks at once, then waits 0.05 s before hiding the alerts.
	/// </summary>
	public IEnumerator UnlockPlaneAfterWait(int planeIndex) {
		locks.unlockPlane(planeIndex);
		yield return new WaitForSeconds(0.05f);
		CloseAll();
	}
	
	/// <summary>
	/// For a Normal lock with 500 coins and a cost of 300, the balance becomes 200 and the plane
	/// unlocks; with 200 coins nothing is taken and the plane stays locked, but the menus are still
	/// refreshed.
	/// </summary>
	public void UnlockPlanePressed() {
		if(Locks.GetLockType(planeIndex) == LockType.Normal) {
			if(Locks.coins >= Locks.planeCoinCost[planeIndex]) {
				Locks.coins -= Locks.planeCoinCost[planeIndex];
				PlayerPrefs.SetInt("coins", Locks.coins);
				locks.unlockPlane(planeIndex);
			}
			StartCoroutine(AlertClosed(0));
		}
		else if(Locks.GetLockType(planeIndex) == LockType.Facebook) {
			Application.OpenURL("https://www.facebook.com/examplegames");
			StartCoroutine(UnlockPlaneAfterWait(planeIndex));
			// The 0.09 s refresh delay is longer than the 0.05 s unlock delay, so the plane is
			// already unlocked when the menus run OnAlertClose.
			StartCoroutine(AlertClosed(0.09f));
		}
		else if(Locks.GetLockType(planeIndex) == LockType.YouTube) {
			Application.OpenURL("https://www.youtube.com/channel/YOUR_CHANNEL_ID");
			StartCoroutine(UnlockPlaneAfterWait(planeIndex));
			StartCoroutine(AlertClosed(0.09f));
		}
		
		// Hides the alerts straight away on every branch; the coroutines started above keep
		// running.
		CloseAll();
		purchaseSinglePlane = false;
	}
	
	public void PurchasePlanePressed() {
		// With no plane chosen but a pack chosen, the button buys the pack instead.
		if(planeIndex == -1 && packIndex >= 0) 
			PurchasePackPressed();
		else {
			ShowPleaseWait();
			print("sending purchase plane message to locks for sku=" + Locks.PlaneSKUs[planeIndex]);
			purchaseSinglePlane = true;
			// Makes this object the listener, so the store result comes back to the methods below.
			locks.notificationListener = gameObject;
			Locks.ProcessPurchase(Locks.PlaneSKUs[planeIndex]);
		}
	}
	
	/// <summary>
	/// Turns off the mission and plane menu buttons while the restore runs.
	/// </summary>
	public void RestorePressed() {
		if(menuMission != null)
			menuMission.enableButtons(false);
		if(menuPlane != null)
			menuPlane.enableButtons(false);
		ShowPleaseWait();
		print("sending restore message to store kit plugin");
		locks.notificationListener = gameObject;
		Locks.ProcessRestorePurchases();
	}
	
	/// <summary>
	/// If coins fall short, nothing is taken and the environment stays locked, but the alerts still
	/// close.
	/// </summary>
	public void UnlockEnvironmentPressed() {
		if(Locks.coins >= Locks.envCoinCost[environmentIndex]) {
			Locks.coins -= Locks.envCoinCost[environmentIndex];
			PlayerPrefs.SetInt("coins", Locks.coins);
			locks.unlockEnv(environmentIndex);	
		}
		CloseAll();
		StartCoroutine(AlertClosed(0));
		purchaseSinglePlane = false;
	}
	
	/// <summary>
	/// Works like the environment unlock, but uses location costs and unlockLoc.
	/// </summary>
	public void UnlockLocationPressed() {
		if(Locks.coins >= Locks.locCoinCost[locationIndex]) {
			Locks.coins -= Locks.locCoinCost[locationIndex];
			PlayerPrefs.SetInt("coins", Locks.coins);
			locks.unlockLoc(locationIndex);
		}
		CloseAll();
		StartCoroutine(AlertClosed(0));
		purchaseSinglePlane = false;
	}
	
	public void PurchaseEnvironmentPressed() {
		ShowPleaseWait();
		print("sending purchase environment message to locks for sku=" + Locks.EnvironmentSKUs[environmentIndex]);
		locks.notificationListener = gameObject;
		Locks.ProcessPurchase(Locks.EnvironmentSKUs[environmentIndex]);
	}
	
	public void PurchaseLocationPressed() {
		ShowPleaseWait();
		print("sending purchase location message to locks for sku=" + Locks.LocationSKUs[locationIndex]);
		locks.notificationListener = gameObject;
		Locks.ProcessPurchase(Locks.LocationSKUs[locationIndex]);
	}
	
	public void PurchasePackPressed() {
		ShowPleaseWait();
		print("sending purchase pack message to locks for sku=" + Locks.PackSKUs[packIndex]);
		locks.notificationListener = gameObject;
		Locks.ProcessPurchase(Locks.PackSKUs[packIndex]);
	}
	
	public void PurchaseFullGamePressed() {
		ShowPleaseWait();
		print("sending purchase full game message to locks with sku=" + Locks.FullgameSKU);
		locks.notificationListener = gameObject;
		Locks.ProcessPurchase(Locks.FullgameSKU);
	}
	
	public void PurchaseEnvironmentsPackPressed() {
	}
	
	public void RemoveAdsPressed() {
	}

	/// <summary>
	/// Hides every entry in alerts first; pleaseWait is turned on after that, so it shows even if
	/// the array contains it.
	/// </summary>
	public void ShowPleaseWait() {
		CloseAll();
		
		pleaseWait.SetActive(true);
	}
	
	public void RestoreFinished() {
		// WaitForSeconds uses scaled time, so with a time scale of 0 the six-second wait below
		// would never end.
		Time.timeScale = 1.0f;
		StartCoroutine(WaitAndRestoreFinished());
	}
	
	public IEnumerator WaitAndRestoreFinished() {
		// sleep added because Store Kit may have orphan transactions to restore after restore all
		// is complete. This gives the Restore message dialog time to disappear in the background,
		// which then allows a new appropriate item to be updated.
		yield return new WaitForSeconds(6);
		CloseAll();
		StartCoroutine(AlertClosed(0));
	}
	
	public void RestoreFailed() {
		CloseAll();
		StartCoroutine(AlertClosed(0));
		// Closes the alerts, then shows the localized failure text in the error alert.
		ShowIAPError(I2.Loc.LocalizationManager.GetTermTranslation("RestorePurchasesFailed", false));
	}
	
	public void InAppPurchasesUnsupported() {
		purchaseSinglePlane = false;
		CloseAll();
		ShowIAPError(I2.Loc.LocalizationManager.GetTermTranslation("PurchasingUnsupported", false));
	}
	
	/// <summary>
	/// Continues to the plane menu's next step when menuPlane is assigned; otherwise it loads the
	/// MenuMapLoader scene.
	/// </summary>
	public void RateDone() {
		if(menuPlane) 
			menuPlane.nextLevel();
		else
			Application.LoadLevel("MenuMapLoader");
	}
	
	public void PurchaseSuccessful(string sku) {
		PurchaseSuccess(true);
	}
	
	public void PurchaseSuccess(bool progressToNextScene) {
		CloseAll();
		StartCoroutine(AlertClosed(0));
		purchaseSinglePlane = false;
	}
	
	public void PurchaseCancelled(string error) {
		CloseAll();
		StartCoroutine(AlertClosed(0));
		purchaseSinglePlane = false;
	}
	
	public void PurchasedAlready(string sku) {
		CloseAll();
		purchasedAlready.SetActive(true);
	}
	
	public void PurchaseFailed(string error) {
		purchaseSinglePlane = false;
		CloseAll();
		// The localized term is a format string, and string.Format puts the store's error text
		// into it.
		ShowIAPError(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("PurchasedFailed", false), error));
	}
	
	/// <summary>
	/// iapError must carry a UILabel; its text is replaced with the message.
	/// </summary>
	public void ShowIAPError(string error) {
		iapError.SetActive(true);
		((UILabel)iapError.GetComponent(typeof(UILabel))).text = error;
	}
	
	//calls OnAlertClose on all the menu types
	public IEnumerator UnlockSuccess(float waitTime) {
	
		// After the optional delay, unlocks whichever plane or environment is chosen and records
		// the purchase, then refreshes the menus. The mission menu is only refreshed when a plane
		// is chosen, and it also clears that plane's lock.
		if(waitTime > 0)
			yield return new WaitForSeconds(waitTime);
		
		if(planeIndex != -1) {
			locks.SomethingBought();
			locks.unlockPlane(planeIndex);
		}
		if(environmentIndex != -1) {
			locks.SomethingBought();
			locks.unlockEnv(environmentIndex);
		}
		
		if(menuPlane)
			menuPlane.OnAlertClose();
		if(menuEnvironment)
			menuEnvironment.OnAlertClose();
		if(menuMission) {
			if(planeIndex >= 0) {
				menuMission.OnAlertClose();
				menuMission.ClearLock(planeIndex);
			}
		}
		if(menuOptions)
			menuOptions.OnAlertClose();
	}
	
	public IEnumerator AlertClosed(float waitTime) {
	
		// With a wait of 0 nothing is yielded, so the menus refresh before StartCoroutine returns.
		if(waitTime > 0)
			yield return new WaitForSeconds(waitTime);
		
		if(menuPlane)
			menuPlane.OnAlertClose();
		if(menuEnvironment)
			menuEnvironment.OnAlertClose();
		if(menuMission) 
			menuMission.OnAlertClose();
		if(menuOptions)
			menuOptions.OnAlertClose();
	}
	
	public void CloseAll() {
		// A null entry in alerts throws here.
		foreach(GameObject alert in alerts)
			alert.SetActive(false);
	}
	
	public void AdShownEnvironment() {
		// Records the environment as unlocked for now, then moves on to plane selection.
		Locks.AdTempEnvUnlocked = environmentIndex;
		CloseAll();
		StartCoroutine(AlertClosed(0));
		Application.LoadLevel("MenuPlaneSelect");
	}
	
	public void AdShownMission() {
		// Needs menuMission to be assigned, because AdShown is called without a null check.
		Locks.AdTempPlaneUnlocked = planeIndex;
		CloseAll();
		StartCoroutine(AlertClosed(0));
		menuMission.AdShown();
	}
	
	/// <summary>
	/// Records the plane as unlocked for now, then goes on the same way RateDone does.
	/// </summary>
	public void AdShownPlaneSelect() {
		Locks.AdTempPlaneUnlocked = planeIndex;
		CloseAll();
		StartCoroutine(AlertClosed(0));
		if(menuPlane)
			menuPlane.nextLevel();
		else
			Application.LoadLevel("MenuMapLoader");
	}
	
	/// <summary>
	/// Skipped and failed ads only close the alerts and grant nothing.
	/// </summary>
	public void AdSkipped() {
		CloseAll();
		StartCoroutine(AlertClosed(0));
	}
	
	public void AdFailed() {
		CloseAll();
		StartCoroutine(AlertClosed(0));
	}		
}
