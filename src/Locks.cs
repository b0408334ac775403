using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public enum OS { iOS, Android }
public enum Store { GooglePlay, Amazon }
public enum LockType { Normal, Facebook, YouTube }
public enum Env { Day, Dusk, Wind, Fog, Night, Storm, Snow, Blizzard }

/// <summary>
/// The game state kept through every scene on the object "Locks": coins, unlocks saved in
/// PlayerPrefs, store purchases, scenery asset bundles and the house ad.
/// </summary>
[System.Serializable]
public class Locks : MonoBehaviour
{
	public static Locks instance;

	public static OS os = OS.Android;
	public static Store store = Store.GooglePlay;
	public static Env env = Env.Day;
	public static bool rated;
	public static int coins;

	public static string LevelToLoad = "MenuMapLoader";
	public static string passwordData;
	public static Texture2D ad;
	public static GameObject pokeWhenAdLoaded;
	public static int AdTempPlaneUnlocked = -1;
	public static int AdTempEnvUnlocked = -1;

	public static string[] languages = { "English", "Spanish" };

	// One entry a plane, environment or location; an item that costs 0 is free.
	public static int[] planeCoinCost = { 0, 500, 1000, 2000, 2000, 3000 };
	static LockType[] planeLockTypes = { LockType.Normal, LockType.Normal, LockType.Normal, LockType.Facebook, LockType.YouTube, LockType.Normal };
	public static int[] envCoinCost = { 0, 0, 250, 250, 500, 500, 750, 750 };
	public static int[] locCoinCost = { 0, 0, 1000, 1000, 1000 };
	public static string[] locationAssetBundles = { "islands", "ny", "london", "sanfrancisco", "paris" };

	public static string[] PlaneSKUs = { "plane0", "plane1", "plane2", "plane3", "plane4", "plane5" };
	public static string[] EnvironmentSKUs = { "env0", "env1", "env2", "env3", "env4", "env5", "env6", "env7" };
	public static string[] LocationSKUs = { "loc0", "loc1", "loc2", "loc3", "loc4" };
	public static string[] PackSKUs = { "pack0", "pack1" };
	static int[][] packPlanes = { new int[] { 1, 2 }, new int[] { 3, 4, 5 } };
	public static string FullgameSKU = "fullgame";

	// Where scenery bundles (bundleUrl + name) and the house ad's text (its image address, then its
	// tap address, a line each) are fetched.
	public string bundleUrl = "http://www.gamestudio.example/bundles/";
	public string adUrl = "http://www.gamestudio.example/ad.txt";

	// Gets the store's answers, as the messages AlertParent has for them.
	public GameObject notificationListener;

	public bool assetBundleFailed;
	public bool assetBundleCanceled;
	public bool assetBundlesDone;

	static string adData;
	Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
	string lastBundle;

	public void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		coins = PlayerPrefs.GetInt("coins", 0);
		rated = PlayerPrefs.GetInt("rated", 0) == 1;
		LocalizationManager.CurrentLanguage = currentLanguage();
	}

	public static string currentLanguage()
	{
		return PlayerPrefs.GetString("optionlanguage", languages[0]);
	}

	public static void MoreGamesLink()
	{
		Application.OpenURL("http://www.gamestudio.example/");
	}

	public static LockType GetLockType(int plane)
	{
		return planeLockTypes[plane];
	}

	/// <summary>
	/// An environment opened by a watched ad stays open for this play.
	/// </summary>
	public static bool IsEnvLocked(int environment)
	{
		return environment != AdTempEnvUnlocked && IsLocked("env" + environment, envCoinCost[environment]);
	}

	public static bool IsLocLocked(int location)
	{
		return IsLocked("loc" + location, locCoinCost[location]);
	}

	static bool IsLocked(string key, int cost)
	{
		return cost > 0 && PlayerPrefs.GetInt(key, 0) == 0;
	}

	static void Unlock(string key)
	{
		PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.Save();
	}

	public void unlockPlane(int plane)
	{
		Unlock("plane" + plane);
	}

	public void unlockEnv(int environment)
	{
		Unlock("env" + environment);
	}

	public void unlockLoc(int location)
	{
		Unlock("loc" + location);
	}

	public static void UnlockAll()
	{
		for(int i=0;i<planeCoinCost.Length;i++) Unlock("plane" + i);
		for(int i=0;i<envCoinCost.Length;i++) Unlock("env" + i);
		for(int i=0;i<locCoinCost.Length;i++) Unlock("loc" + i);
	}

	public void SomethingBought()
	{
		PlayerPrefs.SetInt("purchases", PlayerPrefs.GetInt("purchases", 0) + 1);
		PlayerPrefs.Save();
	}

	public static void Reset()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		coins = 0;
		rated = false;
	}

	/// <summary>
	/// A product paid, or paid before, is unlocked before notificationListener hears of it.
	/// </summary>
	public static void ProcessPurchase(string sku)
	{
		string error;
		StoreKit.Answer answer = StoreKit.Purchase(sku, out error);

		if(answer == StoreKit.Answer.Paid || answer == StoreKit.Answer.PaidBefore) UnlockSku(sku);

		if(answer == StoreKit.Answer.Paid) Notify("PurchaseSuccessful", sku);
		else if(answer == StoreKit.Answer.PaidBefore) Notify("PurchasedAlready", sku);
		else if(answer == StoreKit.Answer.Cancelled) Notify("PurchaseCancelled", error);
		else if(answer == StoreKit.Answer.Failed) Notify("PurchaseFailed", error);
		else Notify("InAppPurchasesUnsupported", null);
	}

	public static void ProcessRestorePurchases()
	{
		string[] restored = StoreKit.Restore();

		if(restored == null)
		{
			Notify("RestoreFailed", null);
			return;
		}
		foreach(string sku in restored) UnlockSku(sku);
		Notify("RestoreFinished", null);
	}

	static void Notify(string message, string value)
	{
		instance.notificationListener.SendMessage(message, value);
	}

	static void UnlockSku(string sku)
	{
		int i = Array.IndexOf(PackSKUs, sku);
		if(i >= 0) foreach(int plane in packPlanes[i]) instance.unlockPlane(plane);
		if(sku == FullgameSKU) UnlockAll();
		if((i = Array.IndexOf(PlaneSKUs, sku)) >= 0) instance.unlockPlane(i);
		if((i = Array.IndexOf(EnvironmentSKUs, sku)) >= 0) instance.unlockEnv(i);
		if((i = Array.IndexOf(LocationSKUs, sku)) >= 0) instance.unlockLoc(i);
		instance.SomethingBought();
	}

	public bool IsAssetBundleDownloaded(string bundleName)
	{
		return bundles.ContainsKey(bundleName);
	}

	/// <summary>
	/// Unloads the bundle in use, unless it is the one named; an unloaded bundle is fetched again.
	/// </summary>
	public void UnloadLastBundle(string bundleName)
	{
		if(lastBundle == null || lastBundle == bundleName) return;
		bundles[lastBundle].Unload(false);
		bundles.Remove(lastBundle);
		lastBundle = null;
	}

	/// <summary>
	/// Fetches bundleUrl + bundleName unless it is kept already, moving progress, until it is done,
	/// fails (assetBundleFailed) or assetBundleCanceled is set; then places the prefab if asked.
	/// assetBundlesDone is set at the end, whatever happened.
	/// </summary>
	public IEnumerator LoadAssetBundle(string bundleName, string prefab, bool instantiate, UISlider progress)
	{
		assetBundlesDone = false;

		if(!IsAssetBundleDownloaded(bundleName))
		{
			WWW www = new WWW(bundleUrl + bundleName);

			while(!www.isDone && !assetBundleCanceled)
			{
				if(progress != null) progress.value = www.progress;
				yield return null;
			}
			if(progress != null) progress.value = www.progress;

			if(www.error != null) assetBundleFailed = true;
			else if(!assetBundleCanceled) bundles[bundleName] = www.assetBundle;

			www.Dispose();
		}

		if(IsAssetBundleDownloaded(bundleName))
		{
			lastBundle = bundleName;
			if(instantiate) Instantiate(bundles[bundleName].LoadAsset(prefab));
		}

		assetBundlesDone = true;
	}

	/// <summary>
	/// Loads the ad's image when adUrl's text changed or no ad is held; a failed fetch changes
	/// nothing.
	/// </summary>
	public IEnumerator DownloadAdIfUpdated()
	{
		WWW www = new WWW(adUrl);
		yield return www;

		if(www.error != null || (www.text.Equals(adData) && ad != null)) yield break;

		string[] lines = www.text.Split('\n');
		WWW image = new WWW(lines[0].Trim());
		yield return image;

		if(image.error != null) yield break;

		adData = www.text;
		ad = image.texture;
		PlayerPrefs.SetString("ad_tap_url", lines[1].Trim());
		PlayerPrefs.Save();

		if(pokeWhenAdLoaded != null) pokeWhenAdLoaded.SendMessage("AdLoaded");
	}
}
