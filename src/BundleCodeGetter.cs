using EvvaRo;

public class BundleCodeGetter {
	/// <summary>
	/// Kept as a string to match the bundle code in the manifest.
	/// </summary>
	public const string BUNDLE_VERSION = "34"; //Current bundle code, defined on the manifest
}
