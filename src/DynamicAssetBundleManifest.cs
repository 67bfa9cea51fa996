/*
 * Serializable URL and key pair whose Equals and GetHashCode defer to object, so equality is by
 * reference, not by field values.
 */
using UnityEngine;
using System;
using System.Text;
[Serializable]
public class DynamicAssetBundleManifest {
	public string url;
	public string key;


	public override bool Equals (object obj) {
		return base.Equals (obj);
	}

	public override int GetHashCode () {
		return base.GetHashCode ();
	}

	public override string ToString () {
		var builder = new StringBuilder ();
		builder.AppendFormat ("Bundle Url - {0}", url);
		builder.AppendFormat ("Bundle Key - {0}", key);
		return builder.ToString ();
	}
}
