/*
 * Covers the main menu. Opening it shows saved coins, the FPS flag and the current language
 * button. Buttons load levels or quit, and the language steps through the list and wraps. Links
 * open per OS and store. A house ad is fetched from ad.txt, whose first line is the image URL and
 * second the tap link. The tests also cover the debug coin, unlock and reset buttons, and a
 * password check fetched after repeated picture taps.
 */
using I2.Loc;
using UnityEngine;
using Xunit;

public class MenuMainTests : GameTest
{
	[Fact]
	public void PlayOpensTheMapMenu()
	{
		Tap("MenuMain Play");
		Assert.Contains("level loaded: MenuMapSelect", Output);
		Assert.True(Shown("london"));
	}

	[Fact]
	public void OpeningShowsSavedStateAndTheCurrentLanguageButtonOnly()
	{
		PlayerPrefs.SetInt("debug_fps", 1);
		PlayerPrefs.SetInt("coins", 30);
		PlayerPrefs.SetString("optionlanguage", "Spanish");
		Load("MenuMain");
		Assert.Equal("FPS TEXT ON", Get<UILabel>("FPSLabel").text);
		Assert.Equal("Coins: 30", Get<UILabel>("CoinsLabel").text);
		Assert.True(Shown("LanguageSpanish"));
		Assert.False(Shown("LanguageEnglish"));
		// No ad.txt is served here, so the ad button stays hidden.
		Assert.False(Shown("AdButton"));

		// An unknown saved language falls back to the English button.
		PlayerPrefs.SetString("optionlanguage", "Klingon");
		Load("MenuMain");
		Assert.True(Shown("LanguageEnglish"));
	}

	[Fact]
	public void MenuAndBackButtonsLoadTheirLevelsOrQuit()
	{
		Tap("MenuMain Options", "Back Pressed", "MenuMain Tutorial");
		Assert.Contains("level loaded: MenuOptions\nlevel loaded: MenuMain", Output);
		Assert.Contains("level loaded: Tutorial", Output);
		Load("MenuMain");
		Tap("Exit Pressed", "MenuMain Quit");
		Assert.Contains("quit\nquit", Output);
	}

	[Fact]
	public void ChangeLanguageMovesToTheNextAndWraps()
	{
		Tap("MenuMain ChangeLanguage");
		Assert.Equal("Spanish", PlayerPrefs.GetString("optionlanguage"));
		Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
		// Changing from English to Spanish saves the choice, sets the localizer and relabels the
		// coins at once.
		Assert.Equal("0 Monedas", Get<UILabel>("Points").text);
		Assert.False(Shown("LanguageEnglish"));
		Tap("MenuMain ChangeLanguage");
		Assert.Equal("English", Locks.currentLanguage());
		Assert.True(Shown("LanguageEnglish"));
	}

	[Fact]
	public void WebsiteAndRateOpenTheirPages()
	{
		Tap("MenuMain Website");
		// iOS has one rating link, while on Android the link follows Locks.store. The Assert below
		// checks all four pages in order.
		Locks.os = OS.iOS;
		Tap("MenuMain RateLink");
		Locks.os = OS.Android;
		Locks.store = Store.GooglePlay;
		Tap("MenuMain RateLink");
		Locks.store = Store.Amazon;
		Tap("MenuMain RateLink");
		Assert.Contains("URL opened: http://www.gamestudio.example/\nURL opened: itms-apps://itunes.apple.com/app/airplane!/idYOUR_APP_ID?ls=1&mt=8\n" +
			"URL opened: https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID\nURL opened: http://www.amazon.com/gp/mas/dl/android?p=YOUR_PACKAGE_ID", Output);
	}

	[Fact]
	public void HouseAdIsFetchedShownAndOpened()
	{
		files["/ad.txt"] = url + "ad.png\nhttp://ads.example/tap\n";
		files["/ad.png"] = "image";
		Load("MenuMain");
		Until(() => Shown("AdButton"));
		// The button's texture is named after the image URL it was loaded from.
		Assert.Equal(url + "ad.png", Get<UITexture>("AdButton").mainTexture.name);
		Tap("MenuMain Ad");
		Assert.Contains("URL opened: http://ads.example/tap", Output);
	}

	[Fact]
	public void FailedAdDownloadLeavesTheButtonHiddenAndAdOpensNothing()
	{
		files["/ad.txt"] = url + "missing.png\nhttp://ads.example/tap\n";
		Load("MenuMain");
		// The test waits until the image was asked for, then one more second, so the failure has
		// been handled before Ad is tapped.
		Until(() => asked.Contains("/missing.png"));
		Tap("wait 1", "MenuMain Ad");
		Assert.False(Shown("AdButton"));
		Assert.Null(Locks.ad);
		Assert.DoesNotContain("URL opened", Output);
	}

	[Fact]
	public void DebugPointsNeverGoBelowZero()
	{
		// 0 + 300 - 200 leaves 100, and a further -200 stops at 0 rather than going to -100.
		Tap("MenuMain debugPointsDifference 300", "MenuMain MorePoints", "MenuMain debugPointsDifference 200", "MenuMain LessPoints");
		Assert.Equal(100, Locks.coins);
		Tap("MenuMain LessPoints");
		Assert.Equal(0, PlayerPrefs.GetInt("coins"));
		Assert.Equal("Coins: 0", Get<UILabel>("CoinsLabel").text);
	}

	[Fact]
	public void UnlockAllResetAndToggleFps()
	{
		// MorePoints gives Reset some coins to clear, and ToggleFPS gives it a flag to turn off.
		Tap("MenuMain ToggleFPS", "MenuMain MorePoints", "MenuMain UnlockAll");
		Assert.False(Locks.IsEnvLocked(7) || Locks.IsLocLocked(4));
		Assert.Equal(1, PlayerPrefs.GetInt("plane5"));
		Assert.Equal("FPS TEXT ON", Get<UILabel>("FPSLabel").text);
		Tap("MenuMain Reset");
		Assert.True(Locks.IsEnvLocked(7) && Locks.IsLocLocked(4));
		Assert.Equal(0, Locks.coins + PlayerPrefs.GetInt("coins") + PlayerPrefs.GetInt("debug_fps"));
		Assert.Equal("FPS TEXT OFF", Get<UILabel>("FPSLabel").text);
	}

	[Fact]
	public void FivePictureTapsCheckThePassword()
	{
		files["/password.txt"] = "PASSWORD\n";
		Tap("MenuMain PictureTapped", "MenuMain PictureTapped", "MenuMain PictureTapped", "MenuMain PictureTapped");
		// Four taps are not enough to fetch the password.
		Assert.DoesNotContain("/password.txt", asked);
		MenuMain menu = Get<MenuMain>("MenuMain");
		for(int i = 0; i < 6; i++) menu.PictureTapped();
		// After ten taps in all, the counter is back at 0 and the file has been asked for exactly
		// once.
		Assert.Equal(0, menu.passwordTrack);
		Until(() => Locks.passwordData != null);
		Assert.Single(asked, "/password.txt");
		// A wrong answer leaves the player on the main menu.
		Assert.True(Shown("MenuMain"));

		files["/password.txt"] = "OPEN\n";
		for(int i = 0; i < 5; i++) menu.PictureTapped();
		Until(() => Locks.passwordData == "OPEN");
		// The matching answer loads the UnlockAll level.
		Assert.Contains("level loaded: UnlockAll", Output);
	}
}
