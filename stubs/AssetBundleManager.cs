// Stand-in for the asset bundle manager plug-in: the flag that tells it to run.
namespace AssetBundles
{
	public class AssetBundleManager
	{
		public static bool run;
	}
}
