/*
 * Serializable pair of a bundle URL and key with value equality, so two instances holding the same
 * strings compare and hash alike.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class DynamicAssetBundle {
	public string url;
	public string key;

	public override bool Equals (object obj) {
		var bundle = obj as DynamicAssetBundle;
		return bundle != null && 
		url == bundle.url && 
		key == bundle.key;
	}

	public override int GetHashCode () {
		var hashCode = -1320882374;
		// Multiply-and-add over both fields; the default comparer gives a null string a hash
		// instead of throwing.
		hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode (url);
		hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode (key);
		return hashCode;
	}

	public override string ToString () {
		var builder = new StringBuilder ();
		builder.AppendFormat ("Bundle Url - {0}", url);
		builder.AppendFormat ("Bundle Key - {0}", key);
		return builder.ToString ();
	}
}
