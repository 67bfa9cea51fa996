using UnityEngine;

[System.Serializable]
public class  GroupedAssetBundleManifest{
	/// <summary>
	/// Each entry describes one downloadable bundle file and its hash.
	/// </summary>
	public AssetBundleManifestAsset[] assets;
	public string platform;
}

//	Structure of the Asset on the Manifest to be downloaded
[System.Serializable]
public class AssetBundleManifestAsset{
	public string fullFilePath;
	public string folderPath;
	public string key;
	public string hash;
}
