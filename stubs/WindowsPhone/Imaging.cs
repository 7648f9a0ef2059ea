// Stand-in of the Windows Phone 8 imaging that Snap a Calorie uses (BitmapImage, WriteableBitmap,
// PictureDecoder): JPEG decoding, scaling and encoding through SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }

    public class BitmapImage : BitmapSource
    {
        // Decodes the stream from its start to know the picture's size.
        public void SetSource(Stream streamSource)
        {
            streamSource.Seek(0, SeekOrigin.Begin);
            var info = SKBitmap.DecodeBounds(Microsoft.Phone.PictureDecoder.ReadAll(streamSource));
            PixelWidth = info.Width;
            PixelHeight = info.Height;
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        internal WriteableBitmap(SKBitmap bitmap)
        {
            Bitmap = bitmap;
            PixelWidth = bitmap.Width;
            PixelHeight = bitmap.Height;
        }

        internal SKBitmap Bitmap { get; private set; }

        // Encodes the picture, scaled to width x height, as a JPEG of that quality.
        public void SaveJpeg(Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (var scaled = Bitmap.Resize(new SKImageInfo(targetWidth, targetHeight), SKSamplingOptions.Default))
            using (var image = SKImage.FromBitmap(scaled))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                data.SaveTo(targetStream);
            }
        }
    }
}

namespace Microsoft.Phone
{
    public static class PictureDecoder
    {
        // Decodes a JPEG and scales it down to fit maxPixelWidth x maxPixelHeight, keeping its aspect.
        public static System.Windows.Media.Imaging.WriteableBitmap DecodeJpeg(Stream source, int maxPixelWidth, int maxPixelHeight)
        {
            var bitmap = SKBitmap.Decode(ReadAll(source));
            var scale = Math.Min(1, Math.Min((double)maxPixelWidth / bitmap.Width, (double)maxPixelHeight / bitmap.Height));
            if (scale < 1)
            {
                var info = new SKImageInfo(Math.Max(1, (int)Math.Round(bitmap.Width * scale)), Math.Max(1, (int)Math.Round(bitmap.Height * scale)));
                var scaled = bitmap.Resize(info, SKSamplingOptions.Default);
                bitmap.Dispose();
                bitmap = scaled;
            }
            return new System.Windows.Media.Imaging.WriteableBitmap(bitmap);
        }

        // SkiaSharp closes a stream that it reads; the phone leaves it open for the app.
        internal static byte[] ReadAll(Stream source)
        {
            var copy = new MemoryStream();
            source.CopyTo(copy);
            return copy.ToArray();
        }
    }
}
