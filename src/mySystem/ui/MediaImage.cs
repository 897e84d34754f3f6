/*
 * PNG data waiting to be decoded: use() decodes it into an Image, getImage() returns that Image.
 */
namespace mySystem.ui
{
	public class MediaImage
	{
		private byte[] data_;
		private Image image_;

		internal MediaImage(byte[] data)
		{
			data_ = data;
		}

		/// <summary>Decodes the data (once).</summary>
		public void use()
		{
			if (image_ == null)
			{
				image_ = Image.load(data_);
			}
		}

		/// <summary>The decoded image, null before use().</summary>
		public Image getImage()
		{
			return image_;
		}
	}
}
