// Stand-in for Unity's WWW (UnityEngine): a real HTTP GET started at construction; a coroutine
// that yields it waits until it is done.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine;

public class WWW : IEnumerator, IDisposable
{
	static readonly HttpClient http = new();
	readonly Task task;
	byte[] data = new byte[0];
	string failure;

	public WWW(string url) { task = Fetch(url); }

	async Task Fetch(string url)
	{
		try
		{
			using var response = await http.GetAsync(url);
			data = await response.Content.ReadAsByteArrayAsync();
			if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
		}
		catch (Exception e) { failure = e.Message; }
	}

	public bool isDone => task.IsCompleted;
	public string error => isDone ? failure : null;
	byte[] bytes => isDone ? data : new byte[0];
	public string text => Encoding.UTF8.GetString(bytes);
	public Texture2D texture { get { var (w, h) = ImageSize(bytes); return new Texture2D(w, h); } }
	public void LoadImageIntoTexture(Texture2D tex) { }

	// Width and height from a PNG or JPEG header; Unity's 8x8 error texture otherwise.
	static (int, int) ImageSize(byte[] b)
	{
		if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
			return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
		for (int i = 2; b.Length > 1 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length;)
		{
			if (b[i] != 0xFF) break;
			int marker = b[i + 1], length = (b[i + 2] << 8) | b[i + 3];
			if (marker >= 0xC0 && marker <= 0xC3) return ((b[i + 7] << 8) | b[i + 8], (b[i + 5] << 8) | b[i + 6]);
			i += 2 + length;
		}
		return (8, 8);
	}

	object IEnumerator.Current => null;
	bool IEnumerator.MoveNext() => !isDone;
	void IEnumerator.Reset() { }
	public void Dispose() { }
}
