using System;
using System.IO;
using System.Linq;
using Android.App;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tasbeeha.Tests
{
    /// <summary>
    /// The server replacement on loopback, started once, and phones started from MainActivity as
    /// the phone stand-in starts them, each touch returning what the phone printed.
    /// </summary>
    public sealed class PhoneHarness
    {
        public static readonly string ServerRoot = StartServer();

        private static string StartServer()
        {
            var server = TasbeehaServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            server.StartAsync().GetAwaiter().GetResult();
            var root = server.Urls.First();
            Environment.SetEnvironmentVariable("TASBEEHA_SERVER", root);
            return root;
        }

        public static string NewDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "tasbeeha-phone-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("TASBEEHA_PHONE_DATA", folder);
            return folder;
        }

        /// <summary>Made by the app's own WebService, as the new-tasbeeha page makes one.</summary>
        public static Tasbeeha.Mobile.Models.Tasbeeha CreateOnServer(string text)
        {
            _ = ServerRoot;
            return Tasbeeha.Mobile.Services.WebService.PostNewTasbeeha(text).GetAwaiter().GetResult();
        }

        public Phone Phone { get; private set; }

        public string StartOutput { get; private set; }

        public static PhoneHarness Start()
        {
            _ = ServerRoot;
            var harness = new PhoneHarness();
            harness.StartOutput = Capture(() => harness.Phone = Phone.Start(typeof(Tasbeeha.Mobile.Droid.MainActivity).Assembly));
            return harness;
        }

        public string Touch(string line) => Capture(() => Phone.Execute(line));

        public T ViewModel<T>() => (T)Phone.CurrentPage.BindingContext;

        private static string Capture(Action action)
        {
            var output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            action();
            return output.ToString();
        }
    }
}
