/*
 * Value converter that turns "<br/>" tags into newlines and shrinks runs of newlines. Convert and
 * ConvertBack apply the same steps, so a round trip gives the same text.
 */
using System;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class RemoveBrTagConverter:IValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// value must be non-null. The passes run once each, so "a\n\n\nb" becomes "a\n\nb",
			// while "a<br/><br/>b" becomes "a\nb".
			return value.ToString ().Replace ("<br/>", "\n").Replace("\n\n\n\n","\n").Replace("\n\n","\n");
		}

		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.ToString ().Replace ("<br/>", "\n").Replace("\n\n\n\n","\n").Replace("\n\n","\n");
		}

	}
}
