// Stand-in for Unity's SystemInfo (UnityEngine): a device id made once and kept in the data folder.
using System;
using System.IO;

namespace UnityEngine;

public static class SystemInfo
{
	public static string deviceUniqueIdentifier
	{
		get
		{
			var file = Path.Combine(Application.persistentDataPath, "device_id");
			if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
			return File.ReadAllText(file).Trim();
		}
	}
}
