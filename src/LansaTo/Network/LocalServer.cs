/*
 * Runs a small HttpListener on a background thread so the video player can stream a clip held in
 * memory through a URL. Callers start the server, hand it bytes with SendFileToLocalServer, then
 * give the player the address from RetrieveFileUrl. Any request whose path contains "filename="
 * gets the last saved byte array as its body, whatever name follows; other paths get 404. Only one
 * clip is held at a time, and saving replaces it for every later request. The component survives
 * scene loads and stops the server when the application quits.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

namespace LansaTo.Network
{
	public class LocalServer : MonoBehaviour
	{
		#region CONST

		/// <summary>
		/// To send Bytes Array to the server, follow this structure: [SERVERURL]/[FILENAME]&[BYTEARRAY]
		/// </summary>
		private const string _urlUploadStructure = "localhost:{0}/filename={1}&byteArray={2}";
		private const string _urlFileRetrieveStructure = "http://localhost:{0}/filename={1}.mp4";
		#endregion

		/// <summary>
		/// Set by the first Awake; any later copy destroys its own GameObject.
		/// </summary>
		public static LocalServer Instance;

		private SimpleServer _server;

		#region MonoBehaviour

		private void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
			}
			else if (Instance != this)
			{
				Destroy(gameObject);
			}

			DontDestroyOnLoad(this);
		}

		void Start()
		{
		}

		private void OnApplicationQuit()
		{
			StopServer();
		}

		#endregion

		#region Class Specific

		public void StartServer()
		{
			// The port is fixed at 3000. Construction starts the listening thread at once, so
			// requests are accepted right after this returns.
			_server = new SimpleServer(Path.Combine(Application.streamingAssetsPath), 3000);
			Debug.Log("#LOCAL-SERVER# Started Local Server");
		}

		public void StopServer()
		{
			// When StartServer was never called there is no server to stop, but the message is
			// still logged.
			if (_server != null)
				_server.Stop();
			Debug.Log("#LOCAL-SERVER# Stopped Local Server");
		}

		#region Streaming

		public string RetrieveFileUrl(string fileName)
		{
			// Needs StartServer to have run first, since the port comes from _server.
			return string.Format(_urlFileRetrieveStructure, _server.Port, fileName);
		}

		public void SendFileToLocalServer(string fileName, byte[] bytes, Action onSuccess)
		{
			Debug.Log("#LOCAL-SERVER# Saving Bytes to Server");
			// fileName is not used; the bytes replace any earlier clip, and onSuccess runs
			// synchronously right after, so it must be non-null.
			_server.SaveBytes(bytes);
			onSuccess.Invoke();
		}
		
		#endregion
		#endregion

		#region Http Server Class

		/// <summary>
		/// Basic Local Server
		/// </summary>
		private class SimpleServer
		{
			#region Static Declaration

			#region CONST

			private readonly string[] _indexFiles = {
				"index.html",
				"index.htm",
				"default.html",
				"default.htm"
			};
			
			static IDictionary<string, string> _mimeTypeMappings = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase) {
				#region extension to MIME type list
				{ ".asf", "video/x-ms-asf" },
				{ ".asx", "video/x-ms-asf" },
				{ ".avi", "video/x-msvideo" },
				{ ".bin", "application/octet-stream" },
				{ ".cco", "application/x-cocoa" },
				{ ".crt", "application/x-x509-ca-cert" },
				{ ".css", "text/css" },
				{ ".deb", "application/octet-stream" },
				{ ".der", "application/x-x509-ca-cert" },
				{ ".dll", "application/octet-stream" },
				{ ".dmg", "application/octet-stream" },
				{ ".ear", "application/java-archive" },
				{ ".eot", "application/octet-stream" },
				{ ".exe", "application/octet-stream" },
				{ ".flv", "video/x-flv" },
				{ ".gif", "image/gif" },
				{ ".hqx", "application/mac-binhex40" },
				{ ".htc", "text/x-component" },
				{ ".htm", "text/html" },
				{ ".html", "text/html" },
				{ ".ico", "image/x-icon" },
				{ ".img", "application/octet-stream" },
				{ ".svg", "image/svg+xml" },
				{ ".iso", "application/octet-stream" },
				{ ".jar", "application/java-archive" },
				{ ".jardiff", "application/x-java-archive-diff" },
				{ ".jng", "image/x-jng" },
				{ ".jnlp", "application/x-java-jnlp-file" },
				{ ".jpeg", "image/jpeg" },
				{ ".jpg", "image/jpeg" },
				{ ".js", "application/x-javascript" },
				{ ".mml", "text/mathml" },
				{ ".mng", "video/x-mng" },
				{ ".mov", "video/quicktime" },
				{ ".mp3", "audio/mpeg" },
				{ ".mpeg", "video/mpeg" },
				{ ".mp4", "video/mp4" }, 
				{ ".mpg", "video/mpeg" },
				{ ".msi", "application/octet-stream" },
				{ ".msm", "application/octet-stream" },
				{ ".msp", "application/octet-stream" },
				{ ".pdb", "application/x-pilot" },
				{ ".pdf", "application/pdf" },
				{ ".pem", "application/x-x509-ca-cert" },
				{ ".pl", "application/x-perl" },
				{ ".pm", "application/x-perl" },
				{ ".png", "image/png" },
				{ ".prc", "application/x-pilot" },
				{ ".ra", "audio/x-realaudio" },
				{ ".rar", "application/x-rar-compressed" },
				{ ".rpm", "application/x-redhat-package-manager" },
				{ ".rss", "text/xml" },
				{ ".run", "application/x-makeself" },
				{ ".sea", "application/x-sea" },
				{ ".shtml", "text/html" },
				{ ".sit", "application/x-stuffit" },
				{ ".swf", "application/x-shockwave-flash" },
				{ ".tcl", "application/x-tcl" },
				{ ".tk", "application/x-tcl" },
				{ ".txt", "text/plain" },
				{ ".war", "application/java-archive" },
				{ ".wbmp", "image/vnd.wap.wbmp" },
				{ ".wmv", "video/x-ms-wmv" },
				{ ".xml", "text/xml" },
				{ ".xpi", "application/x-xpinstall" },
				{ ".zip", "application/zip" }
				#endregion
			};

			#endregion
			#endregion

			private Thread _serverThread;
			private string _rootDirectory;
			private HttpListener _listener;
			private int _port;

			public int Port
			{
				get => _port;
				private set
				{ }
			}

			private string _byteArrayString;
			private byte[] _videoArray;
			private string _fileName = "";

			public SimpleServer(string path, int port)
			{
				Initialize(path, port);
			}

			public SimpleServer(string path)
			{
				#region Automatic assignment

				// Get a empty port by opening a TcpListener on port 0. The listener will pick a random free port
				TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				int port = ((IPEndPoint)listener.LocalEndpoint).Port;
				listener.Stop();
				#endregion

				Initialize(path, port);
			}

			private void Initialize(string path, int port)
			{
				_rootDirectory = path;
				_port = port;
				// Listen blocks in GetContext, so it runs on its own thread to keep Unity's main
				// thread free.
				_serverThread = new Thread(Listen);
				_serverThread.Start();
			}

			public void Stop()
			{
				// Stopping the listener makes the blocked GetContext call end with an exception,
				// and the listening loop then ends with the thread.
				_listener.Stop();
			}

			private void Listen()
			{
				_listener = new HttpListener();
				// The "*" host binds the port on every interface, not only localhost.
				_listener.Prefixes.Add("http://*:" + _port + "/");
				_listener.Start();
				// Requests are served one at a time on this thread while the listener listens; an
				// exception from one request is logged and the loop goes on to the next.
				while (_listener.IsListening)
				{
					try
					{
						HttpListenerContext context = _listener.GetContext();
						Process(context);
					}
					catch (Exception e)
					{
						Debug.LogErrorFormat("#LOCAL-SERVER# {0}", e);
					}
				}
			}

			/// <summary>
			/// Heart of the server, where it read url and give the proper response.
			/// Secure Str = http://192.168.0.10:3000/filename=man.mp4&byteArray=...
			/// Unsecure Str = http://127.0.0.1:3000/filename=man.mp4&byteArray=...
			/// </summary>
			/// <param name="context"></param>
			private void Process(HttpListenerContext context)
			{
				// Drops the leading slash: "/filename=clip.mp4" becomes "filename=clip.mp4".
				string filename = context.Request.Url.AbsolutePath.Substring(1);
				Debug.LogFormat("#LOCAL-SERVER# URL listened to: {0}", filename);
				string fileStructure = @"filename=(.*)";

				#region File Name and Byte Array

				// Create a Regex  
				Regex reg = new Regex(fileStructure, RegexOptions.IgnoreCase);
				// The match is case-insensitive and captures everything after "filename=":
				// "filename=clip.mp4" stores "clip.mp4", which does not affect the body sent.
				Match m = reg.Match(filename);
				if (m.Success)
				{
					_fileName = m.Groups[1].Value;

					#region Server Response

					try
					{
						context.Response.StatusCode = (int)HttpStatusCode.OK;
						context.Response.ContentType = "video/mp4";
						// If SaveBytes has not run, _videoArray is null and reading Length throws;
						// the catch then answers 500.
						context.Response.ContentLength64 = _videoArray.Length;
						context.Response.OutputStream.Write(_videoArray, 0, _videoArray.Length);
					}
					catch (Exception e)
					{
						context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
						Debug.LogErrorFormat("#LOCAL-SERVER# Error on File output: {0}", e);
					}

					#endregion
				}
				else
				{
					#region Error Case

					// Server will get a 404 Not Found
					context.Response.StatusCode = (int)HttpStatusCode.NotFound;
					Debug.LogErrorFormat(@"#LOCAL-SERVER# Error on URL '{0}', structure should be 'fileName=NAME<&byteArray=ARRAY>", filename);
					#endregion
				}


				#endregion

				// Closing the output stream sends the response and ends the request, so every
				// branch, including 404, reaches this line.
				context.Response.OutputStream.Close();
			}

			public void SaveBytes(byte[] byteArray)
			{
				// Replaces the single served clip; the listener thread reads this field on its
				// next request.
				_videoArray = byteArray;
				Debug.Log("#LOCAL-SERVER# Saved Bytes to Server");
			}
		}

		#endregion
	}
}
