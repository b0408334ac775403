/*
 * Runs the main menu. Start restores the FPS label, unloads unused assets, resets the time scale,
 * starts the ad download, enables landscape autorotation, shows the current language's button and
 * registers this object to be notified when an ad arrives. The button handlers load scenes, cycle
 * the language, change the coin count (kept in both PlayerPrefs and Locks.coins) and toggle the
 * debug FPS flag. Five picture taps fetch a text from passwordUrl, and any result other than
 * "PASSWORD" loads the UnlockAll scene.
 */
using System;
using System.Collections;
using UnityEngine;
using I2.Loc;

[System.Serializable]
public class MenuMain : MonoBehaviour
{
	public GameObject pleaseWait;
	
	bool loadingUnlockAll;
	bool done = false;
	
	public GameObject smallExit;
	
	public GameObject adButton;
	public UITexture ad;
	
	public Locks locks;
	public Points points;
	
	public UILabel debugPointsLabel;
	public int debugPointsDifference = 20000;
	
	public UILabel fpsLabel;
	
	public string passwordUrl = "http://www.gamestudio.example/unlockcheck.txt";
	public int passwordTrack = 0;
	
	public GameObject[] languageButtons;
	
	public void Start ()
	{
		if( (fpsLabel != null) && fpsLabel.gameObject.activeInHierarchy )
		{
			if(PlayerPrefs.GetInt("debug_fps", 0) == 0) fpsLabel.text = "FPS TEXT OFF";
			else fpsLabel.text = "FPS TEXT ON";
		}
	
		Resources.UnloadUnusedAssets();

		Time.timeScale = 1;
	
		try
		{
			DownloadAd();
		}
		catch(Exception e)
		{
		}
	
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;

		locks =
			(Locks) GameObject.Find("Locks").GetComponent(typeof(Locks));

		Game.lastPlaneLocation = false;

		if(smallExit != null)
		{
			smallExit.SetActive(true);
			points.gameObject.SetActive(false);
		}

		string curLanguage = Locks.currentLanguage();

		int curInt = 0;
		
		// curInt stays 0 when the current language is not listed, so the first button is shown.
		for(int i=0;i<Locks.languages.Length;i++)
		{
			if(curLanguage.Equals(Locks.languages[i]))
			{
				curInt = i;
				break;
			}
		}
		
		for(int i=0;i<languageButtons.Length;i++)
		{
			// Button i stands for Locks.languages[i], so at most one button is active.
			languageButtons[i].SetActive((curInt == i) );
		}

		Locks.pokeWhenAdLoaded = gameObject;
		// Called once now in case the ad has already arrived. Later deliveries come through
		// pokeWhenAdLoaded until OnDestroy clears it.
		AdLoaded();

		if((debugPointsLabel != null) && debugPointsLabel.gameObject.activeInHierarchy)
			debugPointsLabel.text = "Coins: " + PlayerPrefs.GetInt("coins", 0);
	
		GameObject abm = GameObject.Find("AssetBundleManager");

		if(abm != null)
			AssetBundles.AssetBundleManager.run = true;
	}

	//Download the update ad
	public void DownloadAd()
	{
		StartCoroutine( ((Locks) FindObjectOfType(typeof(Locks))).DownloadAdIfUpdated() );
	}


	public void ChangeLanguage()
	{
		string curLanguage = Locks.currentLanguage();

		int curInt = -1;

		for(int i=0;i<Locks.languages.Length;i++)
		{
			if(curLanguage.Equals(Locks.languages[i]))
			{
				// Steps to the next language and wraps around. For example, with three languages,
				// index 2 goes to 0. If the current language is not found, curInt stays -1, the
				// buttons are unchanged and the same language is saved again.
				i++;

				if(i >= Locks.languages.Length) i = 0;

				curInt = i;

				curLanguage = Locks.languages[i];

				break;
			}
		}

		if(curInt != -1)
		{
			for(int i=0;i<languageButtons.Length;i++)
			{
				languageButtons[i].SetActive((curInt == i) );
			}
		}
		
		print(curLanguage);
		PlayerPrefs.SetString("optionlanguage", curLanguage);
		PlayerPrefs.Save();

		LocalizationManager.CurrentLanguage = curLanguage;

		// Lets the points display refresh after the language change.
		points.poke();
	}

	public void Play ()
	{
		Application.LoadLevel("MenuMapSelect");
	}

	public void Options ()
	{
		Application.LoadLevel("MenuOptions");
	}
	
	public void Tutorial()
	{
		Application.LoadLevel("Tutorial");
	}

	public void Website()
	{
		Locks.MoreGamesLink();
	}

	public void RateLink()
	{
		AlertParent.rateLink();
	}
	
	public void Ad ()
	{
		string url = PlayerPrefs.GetString("ad_tap_url");

		// A blank or whitespace-only URL opens nothing.
		if(url != null && !url.Trim().Equals( string.Empty) )
		{
			Application.OpenURL(url);
		}
	}
	
	public void Quit ()
	{
		Application.Quit();
	}

	public void Reset ()
	{
		Locks.Reset();
		int coins = 0;
		debugPointsLabel.text = "Coins: " + coins;
		PlayerPrefs.SetInt("coins", coins);
		fpsLabel.text = "FPS TEXT OFF";
		PlayerPrefs.Save();
	}

	public void UnlockAll ()
	{
		Locks.UnlockAll();
	}

	public void LessPoints ()
	{
		int coins = PlayerPrefs.GetInt("coins", 0);

		coins -= debugPointsDifference;

		// Coins never go below zero. For example, 15000 minus 20000 gives 0.
		if(coins < 0) coins = 0;
		debugPointsLabel.text = "Coins: " + coins;
		PlayerPrefs.SetInt("coins", coins);
		PlayerPrefs.Save();

		Locks.coins = coins;
	}

	public void MorePoints ()
	{
		int coins = PlayerPrefs.GetInt("coins", 0);
		coins += debugPointsDifference;
		debugPointsLabel.text = "Coins: " + coins;
		PlayerPrefs.SetInt("coins", coins);
		PlayerPrefs.Save();

		Locks.coins = coins;
	}
	
	public void ToggleFPS ()
	{
		int fpsOn = PlayerPrefs.GetInt("debug_fps", 0);
		if(fpsOn == 0)
		{
			PlayerPrefs.SetInt("debug_fps", 1);
			fpsLabel.text = "FPS TEXT ON";
		}	
		else 
		{
			PlayerPrefs.SetInt("debug_fps", 0);
			fpsLabel.text = "FPS TEXT OFF";
		}
	}

	public void AdLoaded()
	{
		// done is set in OnDestroy, so a late notification does nothing.
		if(done || adButton == null) return;
		
		if(Locks.ad != null)
		{
			try
			{
				ad.mainTexture = Locks.ad;
				adButton.SetActive(true);
			}
			catch(System.Exception exc)
			{
			}
		}
		else
		{
			adButton.SetActive(false);
		}
	}

	public void OnDestroy()
	{
		Locks.pokeWhenAdLoaded = null;
		done = true;
	}

	public IEnumerator LoadUnlockAll()
	{
		loadingUnlockAll = true;
		
		print(passwordUrl);
	
		WWW www = new WWW(passwordUrl);
	
		yield return www;
	
		print(www.text);
	
		Locks.passwordData = www.text.ToString();
	
		if(Locks.passwordData != null)
		{
			// Surrounding whitespace is removed before the text is compared with "PASSWORD".
			Locks.passwordData = Locks.passwordData.Trim();
			
			if(!Locks.passwordData.Equals("PASSWORD")) 
			{ 
				Application.LoadLevel("UnlockAll");
			}
		}
	
		loadingUnlockAll = false;
	}

	public void PictureTapped()
	{
		// While a request is running, taps are ignored. The counter resets after each fifth tap.
		if(loadingUnlockAll) return;

		passwordTrack++;
		
		if(passwordTrack == 5)
		{
			StartCoroutine( LoadUnlockAll() );
			passwordTrack = 0;
		}
	}
}
