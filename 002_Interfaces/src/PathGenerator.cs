using UnityEngine;
/// <summary>
/// This Singleton generates the correct path to a video whether its online or not.
/// </summary>
public class PathGenerator
{
		#region singleton

		private static PathGenerator _instance;

		private PathGenerator ()
		{
		
		}

		public static PathGenerator Instance {
				get {
						if (_instance == null) {
								_instance = new PathGenerator ();
						}
	
						return _instance;
				}
		}

		#endregion

		#region public methods

		public string GetPathComplete (string path, string file)
		{
				if (!path.EndsWith ("/") && !file.StartsWith ("/")) {
						path += "/";
				}
		
				return GetPathComplete (path + file);
		}

		public string GetPathComplete (string path)
		{
		
				path = path.Replace ("\\", "/");
		
				if (path.StartsWith ("/")) {
						path = path.TrimStart (new char[]{'/'});
				}
		
				if (path.EndsWith ("/")) {
						path = path.TrimEnd (new char[]{'/'});
				}
		
				if (!IsPathLink (path)) {
						path = CreateFilePath (path);
				}
		
				return path;
		}

		#endregion
	
		#region private methods

		private string GetFilename (string filePath)
		{		
				return filePath.Substring (filePath.LastIndexOf ("/") + 1);
		}

		public bool IsPathLink (string path)
		{
				bool isLink = false;
				if (path.StartsWith ("file://") ||
						path.StartsWith ("jar:file://") ||
						path.StartsWith ("http://") ||
						path.StartsWith ("https://") ||
						path.StartsWith ("rtsp://") ||
						path.StartsWith ("rtp://") ||
						path.StartsWith ("udp://")) {
			
						isLink = true;
				}
		
				return isLink;
		}

		public bool IsPathOnlineLink (string path)
		{
				bool isLink = false;
				if (path.StartsWith ("http://") ||
						path.StartsWith ("https://") ||
						path.StartsWith ("rtsp://") ||
						path.StartsWith ("rtp://") ||
						path.StartsWith ("udp://")) {
			
						isLink = true;
				}
		
				return isLink;
		}

		private string CreateFilePath (string filePath)
		{
		#if UNITY_3_2 || UNITY_3_3 || UNITY_3_4
				if (Application.platform == RuntimePlatform.Android) {
		#else
				if (Application.platform == RuntimePlatform.Android) {
		#endif
						filePath = "jar:file://" + filePath;
				} else {
						filePath = "file:///" + filePath;
				}		
				return filePath;
		}
		#endregion
}
