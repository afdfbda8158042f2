// Stand-in for Xamarin.Essentials on the phone stand-in (stubs/Android): the members that the
// app calls, doing the device's part in the phone's data folder (TASBEEHA_PHONE_DATA).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>The phone's data folder: TASBEEHA_PHONE_DATA, else phone-data in the working folder.</summary>
        public static string AppDataDirectory => Directory.CreateDirectory(Environment.GetEnvironmentVariable("TASBEEHA_PHONE_DATA") ?? "phone-data").FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    }

    /// <summary>Kept as JSON in preferences.json in the phone's data folder, so a restart keeps them.</summary>
    public static class Preferences
    {
        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        private static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static string Get(string key, string defaultValue) => Load().TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(string key, string value)
        {
            lock (typeof(Preferences))
            {
                var values = Load();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
        }
    }

    public static class MainThread
    {
        /// <summary>The phone stand-in runs main-thread actions at once.</summary>
        public static void BeginInvokeOnMainThread(Action action) => action();
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Console.WriteLine($"clipboard: {text}");
            return Task.CompletedTask;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    /// <summary>The share sheet: it prints what it was handed.</summary>
    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine($"share sheet: {request.Title} {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }

    public class FileResult
    {
        private readonly string _path;

        public FileResult(string fullPath) => _path = fullPath;

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(new ContentStream(_path));

        /// <summary>The picked file as a content provider hands it over: at most 4 KB a read.</summary>
        private sealed class ContentStream : FileStream
        {
            public ContentStream(string path) : base(path, FileMode.Open, FileAccess.Read)
            {
            }

            public override int Read(byte[] array, int offset, int count) => base.Read(array, offset, Math.Min(count, 4096));
        }
    }

    public static class MediaPicker
    {
        /// <summary>The picture that the gallery returns at the next pick; null: the user cancels.</summary>
        public static string GalleryPhotoPath { get; set; }

        public static Task<FileResult> PickPhotoAsync()
        {
            var path = GalleryPhotoPath;
            GalleryPhotoPath = null;
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }
}
