/*
 * Tracks one loaded AssetBundle with a reference count that starts at 1 for its first user.
 * OnUnload unloads the bundle but keeps assets already loaded from it, then raises the unload
 * event for subscribers.
 */
using UnityEngine;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        internal event System.Action unload;
        
        internal void OnUnload()
        {
            m_AssetBundle.Unload(false);
            if(unload != null)
            {
                unload();
            }
        }

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }
}
