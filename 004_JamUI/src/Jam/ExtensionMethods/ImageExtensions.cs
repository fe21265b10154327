using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Jam.ExtensionMethods
{
	/// <summary>
	/// Bridges System.Drawing images, bitmaps and icons to WPF image types; each result is
	/// independent of the source object.
	/// </summary>
	public static class ImageExtensions
	{
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr pObject);


		/// <summary>
		/// Convert a System.Drawing.Image to a BitmapImage
		/// </summary>
		/// <param name="pImage">The image to convert</param>
		public static BitmapImage ToBitmapImage(this Image pImage)
		{
			var bitmapImage = new BitmapImage();

			using (var ms = new System.IO.MemoryStream())
			{
				pImage.Save(ms, ImageFormat.Png);

				// Rewind after Save, otherwise the decoder would start at the end of the stream
				// and find no data.
				ms.Seek(0, System.IO.SeekOrigin.Begin);

				bitmapImage.BeginInit();
				bitmapImage.StreamSource = ms;
				// OnLoad makes EndInit read the whole stream now, so the image stays usable after
				// the using block disposes it.
				bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
				bitmapImage.EndInit();
			}

			return bitmapImage;
		}


		/// <summary>
		/// Convert a System.Drawing.Bitmap to a BitmapSource
		/// </summary>
		/// <param name="pBitmap">The bitmap to convert</param>
		public static BitmapSource ToBitmapSource(this Bitmap pBitmap)
		{
			var hBitmap = pBitmap.GetHbitmap();
			var options = BitmapSizeOptions.FromEmptyOptions();
			var source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, options);

			// GetHbitmap creates a GDI handle owned by the caller; the BitmapSource already holds
			// its own pixel copy, so the handle is released here.
			DeleteObject(hBitmap);

			return source;
		}


		/// <summary>
		/// Convert a System.Drawing.Bitmap to a BitmapImage
		/// </summary>
		/// <param name="pBitmap">The bitmap to convert</param>
		public static BitmapImage ToBitmapImage(this Bitmap pBitmap)
		{
			// Goes through a BitmapSource and then a PNG re-encode, so the pixels are copied
			// twice.
			return pBitmap.ToBitmapSource().ToBitmapImage();
		}


		/// <summary>
		/// Convert an icon to a BitmapSource
		/// </summary>
		/// <param name="pIcon">The icon to convert</param>
		public static BitmapSource ToBitmapSource(this Icon pIcon)
		{
			// The icon handle stays owned by the Icon and is not freed here.
			return Imaging.CreateBitmapSourceFromHIcon(pIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
		}


		/// <summary>
		/// Convert an icon to a BitmapImage
		/// </summary>
		/// <param name="pIcon">The icon to convert</param>
		public static BitmapImage ToBitmapImage(this Icon pIcon)
		{
			var source = pIcon.ToBitmapSource();
			return source.ToBitmapImage();
		}


		/// <summary>
		/// Convert an image source to a BitmapImage
		/// </summary>
		/// <param name="pImage">The image to convert</param>
		public static BitmapImage ToBitmapImage(this BitmapSource pImage)
		{
			var bitmapImage = new BitmapImage();

			var encoder = new PngBitmapEncoder();
			using (var memoryStream = new System.IO.MemoryStream())
			{
				encoder.Frames.Add(BitmapFrame.Create(pImage));
				encoder.Save(memoryStream);

				bitmapImage.BeginInit();
				// Gets a separate stream over a copy of the encoded bytes, because memoryStream is
				// disposed when the block ends.
				bitmapImage.StreamSource = new System.IO.MemoryStream(memoryStream.ToArray());
				bitmapImage.EndInit();

				memoryStream.Close();
			}

			return bitmapImage;
		}
	}
}
