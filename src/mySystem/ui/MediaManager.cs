/*
 * Factory for media resources: images from PNG data or a stream, sounds by name.
 */
using System.IO;
using mySystem.io;

namespace mySystem.ui
{
	public class MediaManager
	{
		public static MediaImage getImage(byte[] data)
		{
			return new MediaImage(data);
		}

		/// <summary>Reads the stream to its end and wraps the data.</summary>
		public static MediaImage getImage(InputStream input)
		{
			MemoryStream ms = new MemoryStream();
			byte[] buf = new byte[4096];
			int n;
			while ((n = input.read(buf, 0, buf.Length)) > 0)
			{
				ms.Write(buf, 0, n);
			}
			return new MediaImage(ms.ToArray());
		}

		public static MediaSound getSound(string name)
		{
			return new MediaSound(name);
		}
	}
}
