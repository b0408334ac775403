/*
 * Walks the level menus: choosing an open environment, downloading a city's bundle from the map
 * menu with its progress, cancel and failure paths, going from the plane menu through the
 * interstitial to the game, and placing a downloaded city or loading its debug scenes in the map
 * loader. Downloads come from the GameTest server, so a city with no entry in files fails with
 * 404.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void OpenEnvironmentIsChosenAndTheLockedOnesShowTheirLock()
	{
		Load("MenuEnvironment");
		Assert.True(Shown("fogLock"));
		Assert.False(Shown("duskLock"));
		Tap("dusk Pressed");
		Assert.Equal(Env.Dusk, Locks.env);
		Assert.Equal("dusk", PlayerPrefs.GetString("optionenvironment"));
		Assert.Contains("level loaded: MenuPlaneSelect", Output);
	}

	[Fact]
	public void SceneryIsDownloadedOnceThenTheEnvironmentMenuOpens()
	{
		// A 200000-character body makes the download take long enough for the progress slider to
		// be read.
		files["/bundles/london"] = new string('x', 200000);
		Locks.UnlockAll();
		Load("MenuMapSelect");
		Tap("london Pressed");
		UISlider progress = Get<UISlider>("Progress");
		Until(() => Shown("MenuEnvironment"));
		Assert.Equal(1, progress.value);
		Assert.Equal("london", PlayerPrefs.GetString("optionmap"));
		Load("MenuMapSelect");
		Tap("london Pressed");
		Assert.True(Shown("MenuEnvironment"));
		// The second london press opens the menu at once and makes no new request.
		Assert.Single(asked, "/bundles/london");

		Load("MenuMapSelect");
		Tap("ny Pressed");
		Assert.True(Shown("MenuEnvironment"));
		// ny opens the menu at once although no file is served for it, and after that london no
		// longer counts as downloaded.
		Assert.False(Locks.instance.IsAssetBundleDownloaded("london"));
	}

	[Fact]
	public void CancelledDownloadStaysOnTheMenuAndAFailedOneShowsItsAlert()
	{
		files["/bundles/paris"] = "bundle";
		Locks.UnlockAll();
		Load("MenuMapSelect");
		// The one-second server delay keeps the paris download pending, so the cancel lands first.
		delay = 1000;
		Tap("paris Pressed", "MenuMapSelect CancelDownload", "wait 0.2");
		Assert.False(Shown("LoadingLocation") || Locks.instance.IsAssetBundleDownloaded("paris"));
		Assert.True(Get<UIButton>("london").enabled);
		Assert.DoesNotContain("level loaded: MenuEnvironment", Output);
		delay = 0;
		// No sanfrancisco file exists, so the 404 shows DownloadFailed and leaves the city buttons
		// disabled.
		Tap("sanfrancisco Pressed");
		Until(() => Shown("DownloadFailed"));
		Assert.False(Get<UIButton>("london").enabled);
	}

	[Fact]
	public void PlaneMenuGoesThroughTheAdToTheMapAndTheGame()
	{
		Load("MenuPlaneSelect");
		Tap("MenuPlaneSelect nextLevel", "wait 0.1");
		// The printout also shows that the map loader ran with debug off and the islands map.
		Assert.Contains("level loaded: InterstitialAd\nlevel loaded: MenuMapLoader\ndebug=False\nmap=islands\n" +
			"level loaded: MapIslands\nlevel loaded: game", Output);
		Assert.False(Shown("WaitScreen"));
	}

	[Fact]
	public void MapLoaderPlacesTheDownloadedCityOrLoadsItsDebugScene()
	{
		files["/bundles/paris"] = "bundle";
		PlayerPrefs.SetString("optionmap", "paris");
		Load("MenuMapLoader");
		Until(() => Shown("MapCamera"));
		Assert.True(Shown("parisMasterPrefab(Clone)"));
		Assert.Contains("level loaded: MapParis", Output);

		// debug is static, so it is reset right after the load. In debug mode the London scenes
		// load directly and the bundle is never requested.
		MapLoader.debug = true;
		PlayerPrefs.SetString("optionmap", "london");
		Load("MenuMapLoader");
		MapLoader.debug = false;
		Assert.Contains("level loaded: MapLondon\nlevel loaded: MapLondon_master\nlevel loaded: game", Output);
		Assert.DoesNotContain("/bundles/london", asked);
	}
}
