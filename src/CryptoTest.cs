/*
 * Runs one encrypt-then-decrypt round trip with Crypto at start: video2.avi in StreamingAssets is
 * encrypted to encoded.enc, which is then decrypted to decoded.avi, with each step logged.
 */
using UnityEngine;

using LansaTo.Security;

public class CryptoTest : MonoBehaviour {

	// Use this for initialization
	void Start () {

		Crypto crypto = new Crypto ();

		string _videoPath = Application.streamingAssetsPath + "/video2.avi";
		string _encodedPath = Application.streamingAssetsPath + "/encoded.enc";

		Debug.Log ("Encrypting File...");
		crypto.EncryptFile (_videoPath, _encodedPath);
		Debug.Log ("Decrypting File...");
		crypto.DecryptFile (_encodedPath, Application.streamingAssetsPath + "/decoded.avi");
		Debug.Log ("File decrypted!");
	}
	
	// Update is called once per frame
	void Update () {
	}
}
