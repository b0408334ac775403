// The start: it plays the engine's part. When the engine stand-in loads a level, it builds that
// level's objects as the scene holds them, wired as the inspector would. Then it reads standard
// input a line at a time: "OBJECT MEMBER [VALUE]" calls that public method of the active object's
// components, as a button's tap or a plug-in's callback does (a button that is not enabled takes
// no tap), or sets that public field or property, as the inspector does; "wait SECONDS" runs that
// much game time. After each line it runs a frame.
// Its command line may set bundleUrl=URL, adUrl=URL and passwordUrl=URL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Command-line pairs, name to value, split at the first '=' only, so "bundleUrl=a=b" gives the
	/// name "bundleUrl" and the value "a=b"; a name given twice makes ToDictionary throw.
	/// </summary>
	static Dictionary<string, string> settings;
	/// <summary>
	/// World positions of the three airports; Build puts one finish point on each for a map level,
	/// and the game level finds those points by name, so it needs a map level's objects still in
	/// place when it is built.
	/// </summary>
	static Vector3[] airports = { new Vector3(0, 0, 0), new Vector3(3000, 0, 2000), new Vector3(-2500, 0, 3500) };

	public static void Main(string[] args)
	{
		Start(args);
		string line;
		while((line = Console.ReadLine()) != null)
		{
			try
			{
				Input(line);
			}
			catch(Exception e)
			{
				// Reflection wraps a member's exception in a TargetInvocationException, so the
				// inner message is the one printed; the loop then reads the next line.
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
	}

	public static void Start(params string[] args)
	{
		// Restart clears objects, coroutines, prefs, time and the levelRequested handlers, so
		// Build must be subscribed after it or no level would be built.
		Application.Restart();
		settings = args.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a[1]);
		Application.levelRequested += Build;
		Application.LoadLevel("MenuMain");
		// One frame runs Start on the menu's behaviours, which woke at the end of the load.
		Application.Frame();
	}

	public static void Input(string line)
	{
		// At most three words, so the third keeps the rest of the line: "Obj member a b" passes "a
		// b" as the value.
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 2 && words[0] == "wait")
		{
			// Each frame adds 0.1 s times Time.timeScale, so "wait 1" at scale 1 runs about ten
			// frames.
			float end = Time.time + float.Parse(words[1], CultureInfo.InvariantCulture);
			while(Time.time < end) Application.Frame();
			return;
		}
		// A lone word, or "wait" with no number, sends nothing and only runs the frame below.
		if(words.Length >= 2) Tap(words[0], words[1], words.Length == 3 ? words[2] : null);
		Application.Frame();
	}

	static void Tap(string objectName, string member, string value)
	{
		// Find sees only objects active in the hierarchy, so a hidden alert or button cannot be
		// tapped.
		GameObject go = GameObject.Find(objectName);
		UIButton button = go ? (UIButton) go.GetComponent(typeof(UIButton)) : null;
		if(!go || (button && !button.enabled))
		{
			Console.WriteLine(objectName + " takes no tap");
			return;
		}
		// The Transform is among the components, so a line such as "Plane position 0,100,0" sets
		// its position.
		foreach(Component c in go.GetComponents(typeof(Component)))
		{
			// Only public members are found; on one component a method takes precedence over a
			// field or property of the same name.
			MethodInfo method = c.GetType().GetMethod(member);
			FieldInfo field = c.GetType().GetField(member);
			PropertyInfo property = c.GetType().GetProperty(member);
			// A field or property is set on every component that has it, as the loop goes on.
			if(method != null)
			{
				ParameterInfo[] parameters = method.GetParameters();
				// SendMessage reaches every behaviour of the object that has the method, not just
				// c, and runs it as a coroutine if it returns IEnumerator; only the first
				// parameter gets a value.
				go.SendMessage(member, parameters.Length == 0 ? null : Parse(value, parameters[0].ParameterType));
				return;
			}
			else if(field != null) field.SetValue(c, Parse(value, field.FieldType));
			else if(property != null) property.SetValue(c, Parse(value, property.PropertyType));
		}
	}

	static object Parse(string value, Type type)
	{
		// Enum names match regardless of case, so "night" gives Env.Night.
		if(type.IsEnum) return Enum.Parse(type, value, true);
		// ChangeType turns "5" into an int or "true" into a bool; a missing value gives null for a
		// string but throws for a value type, which Main reports.
		if(type != typeof(Vector3)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		// A Vector3 is written "x,y,z": "1,2.5,3" gives (1, 2.5, 3).
		float[] v = value.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
		return new Vector3(v[0], v[1], v[2]);
	}

	static string Setting(string name, string value)
	{
		// The command line's value wins; otherwise the component's own default is kept.
		return settings.TryGetValue(name, out string set) ? set : value;
	}

	static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if(parent != null) go.transform.parent = parent.transform;
		// Build runs while the level is loading, when SetActive prints nothing and wakes no
		// behaviour; every object wakes at the end of the load.
		go.SetActive(active);
		return go;
	}

	static UIButton Back(GameObject menu, string level)
	{
		GameObject back = Make("Back", menu);
		// The UIButton beside BackButton2 is the one a menu's enableButtons turns off and Tap
		// checks.
		back.AddComponent<BackButton2>().levelToLoad = level;
		return back.AddComponent<UIButton>();
	}

	// The alerts of a menu, on its root object; the unlock alert comes first.
	static AlertParent Alerts(GameObject menu, params GameObject[] more)
	{
		AlertParent alerts = menu.AddComponent<AlertParent>();
		GameObject unlock = Make("UnlockAlert", menu, false);
		unlock.AddComponent<UnlockPlaneAlert>();
		unlock.AddComponent<UILabel>();
		alerts.rateAlert = Make("RateAlert", menu, false);
		alerts.pleaseWait = Make("PleaseWait", menu, false);
		alerts.purchasedAlready = Make("PurchasedAlready", menu, false);
		alerts.iapError = Make("IAPError", menu, false);
		alerts.iapError.AddComponent<UILabel>();
		// The unlock alert is index 0, which the map and environment buttons take as their
		// unlockAlert; extra alerts follow the five shared ones.
		alerts.alerts = new[] { unlock, alerts.rateAlert, alerts.pleaseWait, alerts.purchasedAlready, alerts.iapError }.Concat(more).ToArray();
		return alerts;
	}

	/// <summary>
	/// Runs through levelRequested while Application.loading is set, so AddComponent wakes nothing
	/// yet: every field is wired before any behaviour's Awake, whatever the order below.
	/// </summary>
	static void Build(string level)
	{
		// Only menus and the ad level get a root named after the level; map and game objects are
		// made at the top.
		GameObject root = level.StartsWith("Menu") || level == "InterstitialAd" ? Make(level) : null;

		if(level == "MenuMain")
		{
			// Locks is kept across loads, so coming back to MenuMain finds it and the command-line
			// addresses apply only to the first one.
			if(!GameObject.Find("Locks"))
			{
				Locks locks = Make("Locks").AddComponent<Locks>();
				locks.bundleUrl = Setting("bundleUrl", locks.bundleUrl);
				locks.adUrl = Setting("adUrl", locks.adUrl);
			}
			MenuMain menu = root.AddComponent<MenuMain>();
			menu.passwordUrl = Setting("passwordUrl", menu.passwordUrl);
			menu.fpsLabel = Make("FPSLabel", root).AddComponent<UILabel>();
			menu.debugPointsLabel = Make("CoinsLabel", root).AddComponent<UILabel>();
			menu.adButton = Make("AdButton", root);
			menu.ad = menu.adButton.AddComponent<UITexture>();
			menu.points = Make("Points", root).AddComponent<Points>();
			menu.points.gameObject.AddComponent<UILabel>();
			// One object a language, named such as "LanguageEnglish", in the order of
			// Locks.languages.
			menu.languageButtons = Locks.languages.Select(language => Make("Language" + language, root)).ToArray();
			menu.pleaseWait = Make("PleaseWait", root, false);
			Make("Exit", root).AddComponent<BackButton2>().exitButton = true;
		}
		else if(level == "MenuMapSelect" || level == "MenuEnvironment")
		{
			NewMenuEnvironment menu = root.AddComponent<NewMenuEnvironment>();
			GameObject loading = Make("LoadingLocation", root, false);
			GameObject failed = Make("DownloadFailed", root, false);
			AlertParent alerts = Alerts(root, failed);
			alerts.menuEnvironment = menu;
			menu.cancelDownloadCancelButton = Make("CancelDownload", loading).AddComponent<UIButton>();
			UISlider progress = Make("Progress", loading).AddComponent<UISlider>();
			bool maps = level == "MenuMapSelect";
			// The cancel and back buttons come first, so enableButtons covers them along with the
			// item buttons.
			List<UIButton> buttons = new List<UIButton> { menu.cancelDownloadCancelButton, Back(root, maps ? "MenuMain" : "MenuMapSelect") };
			// Button names are the bundle names or the lower-cased Env names, such as "day", and
			// index i matches the cost tables in Locks.
			string[] names = maps ? Locks.locationAssetBundles : Enum.GetNames(typeof(Env)).Select(n => n.ToLower()).ToArray();
			for(int i = 0; i < names.Length; i++)
			{
				GameObject go = Make(names[i], root);
				buttons.Add(go.AddComponent<UIButton>());
				if(maps)
				{
					LocationButton button = go.AddComponent<LocationButton>();
					button.location = names[i];
					button.locationIndex = i;
					// The lock is a child named after the item, such as "islandsLock".
					button.lockGameObject = Make(names[i] + "Lock", go);
					button.unlockAlert = alerts.alerts[0];
					button.menuEnvironment = menu;
					button.alertParent = alerts;
					button.loadingLocationPleaseWait = loading;
					button.downloadFailedAlert = failed;
					button.progress = progress;
				}
				else
				{
					EnvironmentButton button = go.AddComponent<EnvironmentButton>();
					button.environment = names[i];
					button.environmentIndex = i;
					button.lockGameObject = Make(names[i] + "Lock", go);
					button.unlockAlert = alerts.alerts[0];
					button.menuEnvironment = menu;
					button.alertParent = alerts;
				}
			}
			menu.buttons = buttons.ToArray();
		}
		else if(level == "MenuPlaneSelect")
		{
			MenuPlane menu = root.AddComponent<MenuPlane>();
			Alerts(root).menuPlane = menu;
			menu.buttons = new[] { Back(root, "MenuEnvironment") };
		}
		else if(level == "MenuOptions")
		{
			NewMenuOptions menu = root.AddComponent<NewMenuOptions>();
			Alerts(root).menuOptions = menu;
			menu.buttons = new[] { Back(root, "MenuMain") };
		}
		else if(level == "InterstitialAd") root.AddComponent<InterstitialAd>();
		else if(level == "MenuMapLoader") root.AddComponent<MapLoader>().waitScreen = Make("WaitScreen", root);
		else if(level.StartsWith("Map") && !level.EndsWith("_master"))
		{
			CameraSettings camera = Make("CameraSettings", root).AddComponent<CameraSettings>();
			camera.y = 5000;
			for(int i = 0; i < airports.Length; i++)
			{
				// Finish points count from 1, as Game's airports do: Airport1FinishPoint stands at
				// (0, 0, 0).
				Make("Airport" + (i + 1) + "FinishPoint", root).transform.position = airports[i];
				Make("AirportLabel" + (i + 1), camera.gameObject, false).AddComponent<UILabel>();
			}
		}
		else if(level == "game")
		{
			GameObject plane = Make("Plane", root);
			plane.AddComponent<PlaneMovement>();
			Settings flight = Make("Settings", root).AddComponent<Settings>();
			flight.target = plane.transform;
			flight.airports = Enumerable.Range(1, airports.Length).Select(i => GameObject.Find("Airport" + i + "FinishPoint").transform).ToArray();
			Make("Game", root).AddComponent<Game>();
			Camera follow = Make("FollowCamera", root).AddComponent<Camera>();
			PlaneFollow behind = follow.gameObject.AddComponent<PlaneFollow>();
			behind.height = 30;
			behind.distance = 80;
			Camera gui = Make("GuiCamera", root).AddComponent<Camera>();
			gui.orthographicSize = 1;
			GameObject mapCamera = Make("MapCamera", root);
			mapCamera.transform.eulerAngles = new Vector3(90, 0, 0);
			// Turned 90° about x, the map camera looks straight down; size 4000 spans 8000 units
			// top to bottom and 8000 × 1280 / 720 ≈ 14222 across, so airports within 3500 of the
			// centre fit.
			mapCamera.AddComponent<Camera>().orthographicSize = 4000;
			MapCamera map = mapCamera.AddComponent<MapCamera>();
			map.settings = flight;
			map.followCamera = follow;
			map.guiCam = gui;
			map.nguiCamera = gui;
			map.mapIconPlane = Make("MapIconPlane", root);
			map.mapIconPlaneShadow = Make("MapIconPlaneShadow", root);
			map.mapIconDestination = Make("MapIconDestination", root);
			// Offsets 0, 0.02 and 0.04, one an airport.
			map.airportLabelOffsets = airports.Select((a, i) => 0.02f * i).ToArray();
			map.airportLabels = new UILabel[0];
			map.arrowLineMaterial = new Material();
			map.pathLineMaterial = new Material();
			MenuMission mission = Make("MenuMission", root).AddComponent<MenuMission>();
			// One lock a plane SKU, PlaneLock0 to PlaneLock5, so the plane index ClearLock gets
			// picks the matching one.
			mission.planeLocks = Locks.PlaneSKUs.Select((sku, i) => Make("PlaneLock" + i, mission.gameObject)).ToArray();
			mission.buttons = new[] { Make("Fly", mission.gameObject).AddComponent<UIButton>() };
			Alerts(mission.gameObject).menuMission = mission;
		}
	}
}
