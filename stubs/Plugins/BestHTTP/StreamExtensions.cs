// Stand-in for BestHTTP's BestHTTP.Extensions (Stream.WriteLine): writes a line as UTF-8 bytes and a CRLF.
using System.IO;
using System.Text;

namespace BestHTTP.Extensions
{
	public static class Extensions
	{
		public static void WriteLine(this Stream fs, string line)
		{
			byte[] buff = Encoding.UTF8.GetBytes(line + "\r\n");
			fs.Write(buff, 0, buff.Length);
		}
	}
}
