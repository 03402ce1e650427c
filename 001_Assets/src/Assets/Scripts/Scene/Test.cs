/*
 * Unpacks downloaded zip bytes into the persistent data directory one entry at a time, overwriting
 * existing files. Each entry's resolved path is checked before extraction.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using MiniJSON;

public class Test : MonoBehaviour {
	
	// Use this for initialization
	void Start () {


	}

//コースデータのDLが終わったとき
	private void GetGolfDBSuccess(WWW www) {
		using (Stream ms = new MemoryStream(www.bytes)) 
		{
			using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(ms)) 
			{
				zip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;
				string baseDir = Path.GetFullPath(Application.persistentDataPath);
				// The trailing separator keeps a sibling folder such as "…DataX" from passing the
				// prefix test for "…Data".
				string basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
				foreach (Ionic.Zip.ZipEntry entry in zip)
				{
					string target = Path.GetFullPath(Path.Combine(baseDir, entry.FileName));
					// Entries whose combined full path resolves outside the base directory, such
					// as names containing "../", are logged and skipped.
					if (!target.StartsWith(basePrefix, System.StringComparison.Ordinal))
					{
						Debug.LogWarning("skip zip entry: " + entry.FileName);
						continue;
					}
					entry.Extract(Application.persistentDataPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
				}
			}
		}
	}
}
