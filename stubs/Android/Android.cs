// Stand-in for Mono.Android: the Android types that the app's Android head uses, and no more.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>On a phone this renumbers library resources; the stand-in has none.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    public class Application : Android.Content.Context
    {
    }

    public class Activity : Android.Content.Context
    {
        internal Phone Phone { get; set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        internal void Create() => OnCreate(null);
    }
}

namespace Android.Views
{
    public class View
    {
        public View(Android.Content.Context context) => Context = context;

        public Android.Content.Context Context { get; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }
    }

    public static class ViewGroup
    {
        public class LayoutParams
        {
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }
    }
}

namespace Android.Widget
{
    public class ImageView : Android.Views.View
    {
        public ImageView(Android.Content.Context context) : base(context)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb) => _argb = argb;

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;
    }

    /// <summary>ARGB pixels in memory; PNG and JPEG work is handed to StbImageSharp and StbImageWriteSharp.</summary>
    public class Bitmap
    {
        public enum CompressFormat { Png }

        public enum Config { Argb8888 }

        private int[] _pixels;

        private Bitmap(int[] pixels, int width, int height)
        {
            _pixels = pixels;
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Keeps the colors array itself and ignores config, so later writes to that array change
        /// this bitmap; Android copies the colors into a new bitmap.
        /// </summary>
        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config) => new Bitmap(colors, width, height);

        /// <summary>
        /// There is no bounds check: an x past the row end reads the start of the next row, unlike
        /// Android, which throws IllegalArgumentException for an x or y out of range.
        /// </summary>
        public int GetPixel(int x, int y) => _pixels[y * Width + x];

        /// <summary>Frees the pixels; the bitmap is not used again.</summary>
        public void Recycle() => _pixels = null;

        /// <summary>
        /// Ignores format and quality, always writes PNG and returns true; Android also ignores
        /// quality for PNG.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var rgba = new byte[_pixels.Length * 4];
            for (int i = 0; i < _pixels.Length; i++)
            {
                var color = new Color(_pixels[i]);
                rgba[i * 4] = color.R;
                rgba[i * 4 + 1] = color.G;
                rgba[i * 4 + 2] = color.B;
                rgba[i * 4 + 3] = (byte)(_pixels[i] >> 24);
            }
            new ImageWriter().WritePng(rgba, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return true;
        }

        internal static Bitmap FromRgba(byte[] rgba, int width, int height)
        {
            var pixels = new int[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = rgba[i * 4 + 3] << 24 | rgba[i * 4] << 16 | rgba[i * 4 + 1] << 8 | rgba[i * 4 + 2];
            }
            return new Bitmap(pixels, width, height);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the bytes are no image that the decoder knows.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            try
            {
                var image = ImageResult.FromStream(new MemoryStream(data, offset, length), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                return Bitmap.FromRgba(image.Data, image.Width, image.Height);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
