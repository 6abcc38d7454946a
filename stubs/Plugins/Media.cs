// Stand-in for Xam.Plugin.Media: CrossMedia.Current.IsPickPhotoSupported / PickPhotoAsync and the
// MediaFile it returns. The app's files import both namespaces the plug-in has used (Media.Plugin in
// old versions, Plugin.Media in later ones); CrossMedia lives in Media.Plugin, where its caller looks.
// The picker returns the picture named by the environment variable FLASHCARD_PICK_PHOTO; when it is
// unset or the file is missing, the pick is cancelled (null), as the real plug-in answers a cancel.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
	public interface IMedia
	{
		bool IsPickPhotoSupported { get; }

		/// <summary>Lets the user pick a photo; null when the pick is cancelled.</summary>
		Task<MediaFile> PickPhotoAsync();
	}

	/// <summary>A picked file: its path and a stream over its contents.</summary>
	public class MediaFile : IDisposable
	{
		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		/// <summary>A new read stream over the file; the caller disposes it.</summary>
		public Stream GetStream()
		{
			return File.OpenRead(Path);
		}

		public void Dispose()
		{
		}
	}
}

namespace Media.Plugin
{
	using global::Plugin.Media.Abstractions;

	public static class CrossMedia
	{
		static readonly IMedia current = new SettingPhotoPicker();

		public static IMedia Current
		{
			get { return current; }
		}
	}

	internal class SettingPhotoPicker : IMedia
	{
		/// <summary>The environment variable that names the picture the picker returns.</summary>
		internal const string PickPhotoVariable = "FLASHCARD_PICK_PHOTO";

		public bool IsPickPhotoSupported
		{
			get { return true; }
		}

		public Task<MediaFile> PickPhotoAsync()
		{
			string path = Environment.GetEnvironmentVariable(PickPhotoVariable);
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				Console.WriteLine("Media: photo pick cancelled (" + PickPhotoVariable + " names no file)");
				return Task.FromResult<MediaFile>(null);
			}
			Console.WriteLine("Media: picked photo " + path);
			return Task.FromResult(new MediaFile(path));
		}
	}
}

namespace Plugin.Media
{
	// Files write `using Plugin.Media;` but call nothing from it; this keeps the namespace present.
	internal class NamespacePlaceholder
	{
	}
}
