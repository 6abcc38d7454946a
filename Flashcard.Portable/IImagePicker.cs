/*
 * Platform picture services for the card editor, supplied through DependencyService.
 */
namespace Flashcard.Portable
{
	public interface IImagePicker
	{
		byte[] ResizeImage(byte[] imageData, float width, float height);
		void OpenPicker(int which);
	}
}
