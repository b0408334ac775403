/*
 * Loads the map scene named by the "optionmap" preference additively; in debug mode it also loads
 * a master scene for London or San Francisco. Only London, San Francisco and Paris outside debug
 * fetch an asset bundle. The coroutine then polls every 0.1 s until Locks reports the bundles are
 * done, with AssetBundleManager.run set true only while it waits. Last, it loads the "game" scene,
 * destroys the wait screen and disables itself.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;

[System.Serializable]
public class MapLoader : MonoBehaviour
{
	public GameObject waitScreen;

	public static bool debug;
	
	public void Awake()
	{
	}
	
	public IEnumerator Start()
	{
		print("debug=" + debug);
		string map = PlayerPrefs.GetString("optionmap", "islands");
		bool loadAsset = true;
		
		print("map=" + map);
		if(map.Equals("ny"))
		{
			Application.LoadLevelAdditive("MapNY");
			loadAsset=false;
		}
		else if(map.Equals("london"))
		{
			Application.LoadLevelAdditive("MapLondon");
		}
		else if(map.Equals("sanfrancisco"))
		{
			Application.LoadLevelAdditive("MapSanFrancisco");
		}
		else if(map.Equals("paris"))
		{
			Application.LoadLevelAdditive("MapParis");
		}
		else
		{
			Application.LoadLevelAdditive("MapIslands");
			// Any unrecognised value falls back to the islands scene, which needs no bundle.
			loadAsset=false;
		}
		
		if(debug)
		{
			if(map.Equals("london"))
			{
				Application.LoadLevelAdditive("MapLondon_master");
			}
			else if(map.Equals("sanfrancisco"))
			{
				Application.LoadLevelAdditive("MapSanFrancisco_master");
			}

			loadAsset = false;
		}
		
		if(loadAsset)
		{
			AssetBundleManager.run = true;
			StartCoroutine(Locks.instance.LoadAssetBundle(map, map + "MasterPrefab", true, null));
			
			while(!Locks.instance.assetBundlesDone)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			AssetBundleManager.run = false;
		}
		
		Application.LoadLevelAdditive("game");
		
		Destroy(waitScreen);

		this.enabled = false;
	}
}
