// Stand-in for the save-to-camera-roll plug-in: the camera roll is the folder <persistentDataPath>/CameraRoll.
using System.IO;
using UnityEngine;

namespace GARVETEC
{
	public static class F84SaveToCameraRoll
	{
		/// <summary>Copies the PNG at path into the camera roll as a new numbered photo; a missing file is only logged.</summary>
		public static void SavePNGToCameraRoll(string path)
		{
			if (!File.Exists(path))
			{
				Debug.Log("CameraRoll: no file " + path);
				return;
			}
			string dir = Path.Combine(Application.persistentDataPath, "CameraRoll");
			Directory.CreateDirectory(dir);
			string name = Path.GetFileNameWithoutExtension(path) + "_" + (Directory.GetFiles(dir).Length + 1) + ".png";
			File.Copy(path, Path.Combine(dir, name), true);
			Debug.Log("CameraRoll: saved " + name);
		}
	}
}
