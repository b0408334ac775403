/*
 * Drives the purchase, unlock, rating and ad alerts through AlertParent on the plane, environment,
 * map and mission menus. Each test loads a level, sends input lines through Tap or calls
 * AlertParent methods directly, then checks saved PlayerPrefs, Locks state, which objects are
 * shown and what was printed. StoreKit decides how each store call ends: MarkPaid lets a SKU be
 * bought, playerCancels turns a purchase into a cancel, and supported false makes the store
 * unavailable. Coins start from the reset state GameTest gives every test, so the unlock tests set
 * Locks.coins before they expect success.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AlertTests : GameTest
{
	[Fact]
	public void RatingSavesOpensThePageAndMovesOn()
	{
		Load("MenuPlaneSelect");
		Get<AlertParent>("MenuPlaneSelect").rateAlert.SetActive(true);
		// Saying yes sets both Locks.rated and the saved "rated" flag, opens the store page, hides
		// the alert and then moves on to the InterstitialAd level, in that printed order.
		Tap("MenuPlaneSelect RateYesPressed");
		Assert.True(Locks.rated);
		Assert.Equal(1, PlayerPrefs.GetInt("rated"));
		Assert.Contains("URL opened: https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID\nRateAlert hidden\nlevel loaded: InterstitialAd", Output);
		Load("MenuOptions");
		// Declining from the options menu still moves on, to MenuMapLoader.
		Tap("MenuOptions RateNoPressed");
		Assert.Contains("level loaded: MenuOptions\nlevel loaded: MenuMapLoader", Output);
	}

	[Fact]
	public void UnlockPlaneTakesCoinsOrOpensTheSocialPage()
	{
		Load("MenuPlaneSelect");
		Locks.coins = 700;
		// Starting from 700 coins, plane 1 is bought and 200 are left, so it cost 500. That is too
		// few for plane 2, which stays 0 in PlayerPrefs.
		Tap("MenuPlaneSelect planeIndex 1", "MenuPlaneSelect UnlockPlanePressed", "MenuPlaneSelect planeIndex 2", "MenuPlaneSelect UnlockPlanePressed");
		Assert.Equal(200, Locks.coins);
		Assert.Equal(1, PlayerPrefs.GetInt("plane1"));
		Assert.Equal(0, PlayerPrefs.GetInt("plane2"));
		// Plane 3 takes no coins. Its unlock opens the social page, and 0.2 seconds later plane3
		// is saved as 1.
		Tap("MenuPlaneSelect planeIndex 3", "MenuPlaneSelect UnlockPlanePressed", "wait 0.2");
		Assert.Contains("URL opened: https://www.facebook.com/examplegames", Output);
		Assert.Equal(1, PlayerPrefs.GetInt("plane3"));
	}

	[Fact]
	public void UnlockEnvironmentAndLocationWithEnoughCoinsOnly()
	{
		Load("MenuEnvironment");
		// The wind alert shows its 250 coin price and stores environmentIndex 2, while day is
		// already open and only prints that it takes no tap.
		Tap("wind Pressed", "day Pressed");
		Assert.Equal("Unlock wind for 250 coins", Get<UILabel>("UnlockAlert").text);
		Assert.Equal(2, Get<AlertParent>("MenuEnvironment").environmentIndex);
		Assert.Contains("day takes no tap", Output);
		// With the coins the test started with, the unlock leaves windLock in place and still
		// closes the alert.
		Tap("MenuEnvironment UnlockEnvironmentPressed");
		Assert.True(Shown("windLock"));
		Assert.False(Shown("UnlockAlert"));
		// 300 coins minus the 250 price leaves the 50 checked below.
		Locks.coins = 300;
		Tap("wind Pressed", "MenuEnvironment UnlockEnvironmentPressed");
		Assert.False(Shown("windLock"));
		Assert.Equal(50, Locks.coins);

		Load("MenuMapSelect");
		Tap("paris Pressed", "MenuMapSelect UnlockLocationPressed");
		Assert.True(Shown("parisLock"));
		Locks.coins = 1000;
		Tap("paris Pressed", "MenuMapSelect UnlockLocationPressed");
		// Paris is location 4, and 1000 coins are enough to clear both its lock object and
		// Locks.IsLocLocked(4).
		Assert.False(Shown("parisLock") || Locks.IsLocLocked(4));
	}

	[Fact]
	public void UnpaidPurchaseFailsOrIsCancelledAndUnsupportedStoreSaysSo()
	{
		Load("MenuPlaneSelect");
		AlertParent alerts = Get<AlertParent>("MenuPlaneSelect");
		alerts.planeIndex = 1;
		alerts.PurchasePlanePressed();
		// The printed order shows the wait overlay is hidden before the error alert appears, and
		// the message names the SKU that failed.
		Assert.Contains("PleaseWait shown\nsending purchase plane message to locks for sku=plane1\nPleaseWait hidden\nIAPError shown\n" +
			"IAPError: The purchase failed: no payment was made for plane1", Output);
		Assert.Equal(0, PlayerPrefs.GetInt("plane1"));
		// A cancelled full game purchase shows neither alert and unlocks nothing, not even
		// environment 1.
		StoreKit.playerCancels = true;
		Tap("MenuPlaneSelect PurchaseFullGamePressed");
		Assert.False(Shown("IAPError") || Shown("PleaseWait") || Locks.IsEnvLocked(1));
		StoreKit.supported = false;
		Tap("MenuPlaneSelect environmentIndex 2", "MenuPlaneSelect PurchaseEnvironmentPressed");
		Assert.Equal("Purchases are not available", Get<UILabel>("IAPError").text);
	}

	[Fact]
	public void PaidPurchasesUnlockTheirItems()
	{
		Load("MenuPlaneSelect");
		// planeIndex -1 before the pack purchase keeps it from buying a plane, so the expected
		// prefs {0,1,1,1,1} for planes 1 to 5 come from plane2 plus pack1, with plane 1 still
		// locked.
		foreach(string sku in new[] { "plane2", "pack1", "env4", "loc3", "fullgame" }) StoreKit.MarkPaid(sku);
		Tap("MenuPlaneSelect planeIndex 2", "MenuPlaneSelect PurchasePlanePressed", "MenuPlaneSelect planeIndex -1",
			"MenuPlaneSelect packIndex 1", "MenuPlaneSelect PurchasePlanePressed", "MenuPlaneSelect environmentIndex 4",
			"MenuPlaneSelect PurchaseEnvironmentPressed", "MenuPlaneSelect locationIndex 3", "MenuPlaneSelect PurchaseLocationPressed");
		Assert.Equal(new[] { 0, 1, 1, 1, 1 }, new[] { 1, 2, 3, 4, 5 }.Select(i => PlayerPrefs.GetInt("plane" + i)));
		Assert.False(Locks.IsEnvLocked(4) || Locks.IsLocLocked(3) || Shown("PleaseWait"));
		// loc3 is already owned, so a second purchase shows PurchasedAlready.
		Tap("MenuPlaneSelect PurchaseLocationPressed");
		Assert.True(Shown("PurchasedAlready"));
		Tap("MenuPlaneSelect PurchaseFullGamePressed");
		Assert.False(Locks.IsEnvLocked(7) || PlayerPrefs.GetInt("plane1") == 0);
	}

	[Fact]
	public void RestoreUnlocksWhatWasPaidAndClosesAfterSixSeconds()
	{
		StoreKit.MarkPaid("env5");
		Load("MenuMapLoader");
		// After 5 seconds the restore has unlocked env5, but Fly stays disabled and PleaseWait
		// stays up. Only after 1.1 more seconds, 6.1 in all, are both released.
		Tap("MenuMission RestorePressed", "wait 5");
		Assert.False(Get<UIButton>("Fly").enabled || Locks.IsEnvLocked(5));
		Assert.True(Shown("PleaseWait"));
		Tap("wait 1.1");
		Assert.False(Shown("PleaseWait"));
		Assert.True(Get<UIButton>("Fly").enabled);
		StoreKit.supported = false;
		Tap("MenuMission RestorePressed");
		Assert.Equal("Restoring purchases failed", Get<UILabel>("IAPError").text);
	}

	[Fact]
	public void WatchedAdsOpenTheirItemsAndOtherAnswersCloseTheAlerts()
	{
		Load("MenuEnvironment");
		Tap("MenuEnvironment environmentIndex 6", "MenuEnvironment AdShownEnvironment");
		Assert.False(Locks.IsEnvLocked(6));
		// A plane ad unlocks only for now: AdTempPlaneUnlocked becomes 4, and the menu goes on
		// through InterstitialAd to MenuMapLoader.
		Tap("MenuPlaneSelect planeIndex 4", "MenuPlaneSelect AdShownPlaneSelect", "wait 0.1");
		Assert.Equal(4, Locks.AdTempPlaneUnlocked);
		Assert.Contains("level loaded: MenuPlaneSelect\nlevel loaded: InterstitialAd\nlevel loaded: MenuMapLoader", Output);
		Tap("MenuMission planeIndex 5", "MenuMission AdShownMission");
		Assert.False(Shown("PlaneLock5"));
		// Fly is disabled and the overlay shown by hand, so the check below proves that AdSkipped
		// undoes both.
		Get<UIButton>("Fly").enabled = false;
		Get<AlertParent>("MenuMission").pleaseWait.SetActive(true);
		Tap("MenuMission AdSkipped");
		Assert.True(Get<UIButton>("Fly").enabled);
		Assert.False(Shown("PleaseWait"));
	}

	[Fact]
	public void UnlockSuccessUnlocksAndClearsTheMissionLock()
	{
		Load("MenuMapLoader");
		// A single UnlockSuccess with code 0 opens both the chosen plane and the chosen
		// environment, and the saved "purchases" count is expected to be 2.
		Tap("MenuMission planeIndex 2", "MenuMission environmentIndex 3", "MenuMission UnlockSuccess 0");
		Assert.False(Shown("PlaneLock2") || Locks.IsEnvLocked(3));
		Assert.Equal(1, PlayerPrefs.GetInt("plane2"));
		Assert.Equal(2, PlayerPrefs.GetInt("purchases"));
	}
}
