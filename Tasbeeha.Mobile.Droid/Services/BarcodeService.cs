/*
 * Implements IBarcodeService on Android and registers it with the Xamarin.Forms DependencyService,
 * turning text into a QR code PNG and reading text back from image bytes. Encoding uses ZXing's
 * BarcodeWriter with a bitmap renderer. Decoding turns the bytes into an Android Bitmap, then into
 * a packed RGB byte array, then into a binarized bitmap that MultiFormatReader scans for QR codes
 * only. Both public methods catch every exception and return an empty result instead.
 * ImageViewBarcodeReader repeats the same bytes-to-BinaryBitmap conversion as a static helper,
 * next to a reader subclass for ImageView sources.
 */
using System;
using Android.Graphics;
using Android.Runtime;
using System.IO;
using System.Collections.Generic;
using Tasbeeha.Mobile.Services;
using ZXing;
using ZXing.Common;
using BitmapRenderer = ZXing.Mobile.BitmapRenderer;
using BarcodeWriter = ZXing.Mobile.BarcodeWriter;
using Color = Android.Graphics.Color;
using Stream = System.IO.Stream;
using Uri = System.Uri;
using ZXing.Mobile;

[assembly: Xamarin.Forms.Dependency(typeof(Tasbeeha.Mobile.Droid.Services.BarcodeService))]
namespace Tasbeeha.Mobile.Droid.Services
{
    public class BarcodeService : IBarcodeService
    {
        public byte[] GenerateQRCodeImage(string text)
        {
            try
            {
                // The output size is fixed at 300 by 300 pixels, whatever the length of the text.
                var barcode = new BarcodeWriter
                {
                    Format = BarcodeFormat.QR_CODE,
                    Options = new EncodingOptions
                    {
                        Height = 300, Width = 300
                    },
                    Renderer = new BitmapRenderer()
                };
                Bitmap bitmap = barcode.Write(text);

                var stream = new MemoryStream();
                // PNG is lossless, so the quality argument of 100 does not change the output. The
                // bitmap is recycled right after compression to free its native pixel memory.
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                bitmap.Recycle();
                stream.Position = 0;

                return stream.ToArray();
            }
            catch (Exception)
            {
                // Any failure gives an empty array instead of an exception, so callers must treat
                // a zero-length result as failure.
                return Array.Empty<byte>();
            }
        }

        public string ReadQRCode(byte[] bytes)
        {
            try
            {
                var hints = new Dictionary<DecodeHintType, object>();

                // Limiting the possible formats to QR_CODE stops MultiFormatReader from trying its
                // other barcode readers.
                hints.Add(DecodeHintType.POSSIBLE_FORMATS, new List<BarcodeFormat>{BarcodeFormat.QR_CODE});

                var reader = new MultiFormatReader {Hints = hints};

                var result = reader.decode(GetBinaryBitmap(bytes));

                return result.Text;
            }
            catch (Exception)
            {
                // Undecodable bytes, an image with no QR code and any other exception all give an
                // empty string. An empty result therefore cannot be told apart from a QR code that
                // encodes empty text.
                return "";
            }
        }

        private BinaryBitmap GetBinaryBitmap(byte[] image)
        {
            // GetRgbBytes copies the pixels into a new array before Recycle runs, so the returned
            // BinaryBitmap no longer depends on the Android bitmap.
            var bitmapImage = BitmapFactory.DecodeByteArray(image, 0, image.Length);
            var binaryBitmap = new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(GetRgbBytes(bitmapImage), bitmapImage.Width,
                                                             bitmapImage.Height)));
            bitmapImage.Recycle();
            return binaryBitmap;
        }

        private byte[] GetRgbBytes(Bitmap image)
        {
            // Packs pixels row by row, top to bottom, three bytes (R, G, B) per pixel, with alpha
            // dropped. For example, a 300 by 300 image yields 270,000 bytes, which matches the
            // width and height passed to RGBLuminanceSource.
            var bytes = new List<byte>();

            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    // GetPixel returns a packed ARGB int, and wrapping it in Color splits out the
                    // separate channels.
                    var color = new Color(image.GetPixel(x, y));

                    bytes.AddRange(new[]
                    {
                        color.R, color.G, color.B
                    });
                }
            }

            return bytes.ToArray();
        }
    }

    /// <summary>
    /// Subclasses ZXing's generic BarcodeReader for ImageView inputs. The constructor only passes
    /// on the function that turns an ImageView into a LuminanceSource.
    /// </summary>
    public class ImageViewBarcodeReader : BarcodeReader<Android.Widget.ImageView>
    {
        public ImageViewBarcodeReader(Func<Android.Widget.ImageView, LuminanceSource> createLuminanceSource) : base(createLuminanceSource)
        {
        }
        
        /// <summary>
        /// Does the same conversion as BarcodeService.GetBinaryBitmap, as a static method that
        /// needs no instance.
        /// </summary>
        public static BinaryBitmap GetBinaryBitmap(byte[] image)
        {
            var bitmapImage = BitmapFactory.DecodeByteArray(image, 0, image.Length);
            return new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(GetRgbBytes(bitmapImage), bitmapImage.Width,
                                                             bitmapImage.Height)));
        }

        /// <summary>
        /// Uses the same row-major R, G, B packing as BarcodeService.GetRgbBytes, three bytes per
        /// pixel.
        /// </summary>
        private static byte[] GetRgbBytes(Bitmap image)
        {
            var bytes = new List<byte>();

            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    var color = new Color(image.GetPixel(x, y));

                    bytes.AddRange(new[]
                    {
                        color.R, color.G, color.B
                    });
                }
            }

            return bytes.ToArray();
        }
    }
}
