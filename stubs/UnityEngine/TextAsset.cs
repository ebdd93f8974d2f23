// Stand-in for Unity's TextAsset (UnityEngine): a text file loaded by Resources.Load.
using System.Text;

namespace UnityEngine;

public class TextAsset : Object
{
	readonly byte[] bytes;
	internal TextAsset(string name, byte[] bytes) { this.name = name; this.bytes = bytes; }
	public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
}
