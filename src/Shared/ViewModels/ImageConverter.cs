/*
 * Binding converter that turns stored image bytes into a bitmap for display. A byte array is
 * decoded as a JPEG scaled to the CalorieItemViewModel image width and height; any other input,
 * null included, converts to null, so the bound image is left empty. Converting back is not
 * supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using taldeTor.SnapACalorie.Resources;
using System.IO.IsolatedStorage;
using System.IO;

using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.Globalization;


namespace taldeTor.SnapACalorie.ViewModels
{
	public class ImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is byte[])
			{
				//convert to WriteableBitmap

                MemoryStream stream = new MemoryStream(value as byte[]);

                // The bytes are decoded as JPEG at the view model's fixed size, so every image
                // shows at the same dimensions whatever its stored size.
                WriteableBitmap bitmap = Microsoft.Phone.PictureDecoder.DecodeJpeg(stream, CalorieItemViewModel.IMAGE_WIDTH, CalorieItemViewModel.IMAGE_HEIGHT);
				return bitmap;
			}
			return null;
		}
		// ConvertBack is not supported for a OneWay binding.
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
