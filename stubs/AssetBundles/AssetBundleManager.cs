// Stand-in for the AssetBundle Manager sample (namespace AssetBundles): the game only imports the namespace and calls nothing in it.
namespace AssetBundles
{
    public static class AssetBundleManager
    {
    }
}
