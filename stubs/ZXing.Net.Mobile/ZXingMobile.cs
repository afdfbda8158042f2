// Stand-in for ZXing.Net.Mobile on Android: the writer that draws into a Bitmap, and the camera
// scanner, which decodes the picture that the phone stand-in's camera sees with ZXing.Net.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Mobile
{
    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
    }

    /// <summary>Draws the matrix black on white, one pixel a module, at the matrix's size.</summary>
    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var pixels = new int[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    pixels[y * matrix.Width + x] = matrix[x, y] ? unchecked((int)0xFF000000) : -1;
                }
            }
            return Bitmap.CreateBitmap(pixels, matrix.Width, matrix.Height, Bitmap.Config.Argb8888);
        }
    }

    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }

        public bool UseNativeScanning { get; set; }
    }

    public class MobileBarcodeScanner
    {
        /// <summary>The code in the picture that the camera sees; null when the scanner closes without one.</summary>
        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            var path = Phone.CameraPicturePath;
            Phone.CameraPicturePath = null;
            var bytes = path == null ? new byte[0] : File.ReadAllBytes(path);
            var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            if (bitmap == null)
                return Task.FromResult<Result>(null);

            var reader = new BarcodeReader<Bitmap>(Luminance) { Options = { PossibleFormats = options.PossibleFormats } };
            return Task.FromResult(reader.Decode(bitmap));
        }

        private static LuminanceSource Luminance(Bitmap bitmap)
        {
            var gray = new byte[bitmap.Width * bitmap.Height];
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    var color = new Color(bitmap.GetPixel(x, y));
                    gray[y * bitmap.Width + x] = (byte)((color.R * 299 + color.G * 587 + color.B * 114) / 1000);
                }
            }
            return new RGBLuminanceSource(gray, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.Gray8);
        }
    }
}
