using System;
using System.IO;
using Flashcard.Portable;
using Media.Plugin;
using SkiaSharp;

namespace Flashcard.Android
{
	/// <summary>
	/// Pictures for the card editor: shrinks a picked photo before it is stored, and picks one
	/// itself for the editor that leaves the pick to the platform (OpenPicker).
	/// </summary>
	public class ImagePicker : IImagePicker
	{
		/// <summary>
		/// Scales the picture to fit inside width x height, keeping its proportions, and returns it
		/// as JPEG.
		/// </summary>
		public byte[] ResizeImage(byte[] imageData, float width, float height)
		{
			using (var originalImage = SKBitmap.Decode(imageData))
			{
				float scale = Math.Min(width / originalImage.Width, height / originalImage.Height);
				var size = new SKImageInfo((int)(originalImage.Width * scale), (int)(originalImage.Height * scale));
				using (var resizedImage = originalImage.Resize(size, new SKSamplingOptions(SKFilterMode.Linear)))
				using (var data = resizedImage.Encode(SKEncodedImageFormat.Jpeg, 100))
				{
					return data.ToArray();
				}
			}
		}

		/// <summary>
		/// Picks a photo for side 1 (front) or 3 (back), keeps it in the editor's globals and turns
		/// that side's label to "View Image"; a cancelled pick changes nothing.
		/// </summary>
		public async void OpenPicker(int which)
		{
			var file = await CrossMedia.Current.PickPhotoAsync();
			if (file == null)
				return;
			MemoryStream memoryStream = new MemoryStream();
			file.GetStream().CopyTo(memoryStream);
			file.Dispose();
			byte[] imageData = ResizeImage(memoryStream.ToArray(), 320f, 320f);
			if (which == 1)
			{
				App.currentFrontImage = imageData;
				App.FrontImagePicker.Text = "View Image";
			}
			else
			{
				App.currentBackImage = imageData;
				App.BackImagePicker.Text = "View Image";
			}
		}
	}
}
