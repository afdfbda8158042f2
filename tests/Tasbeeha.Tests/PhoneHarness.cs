using System;
using System.IO;
using System.Linq;
using System.Threading;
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
        private static Microsoft.AspNetCore.Builder.WebApplication _server;

        public static readonly string ServerRoot = StartServer("http://127.0.0.1:0");

        private static string StartServer(string urls)
        {
            // The phone's main thread blocks while it waits for the screen to settle, and xunit may run
            // it on a pool thread: enough threads keep the hub's messages from queueing behind it.
            ThreadPool.SetMinThreads(32, 32);
            _server = TasbeehaServer.Server.Build(new[] { "--urls", urls, "--Logging:LogLevel:Default=Warning" });
            _server.StartAsync().GetAwaiter().GetResult();
            var root = _server.Urls.First();
            Environment.SetEnvironmentVariable("TASBEEHA_SERVER", root);
            return root;
        }

        /// <summary>The phone is offline until the server comes back, at the same address and empty.</summary>
        public static void StopServer() => _server.StopAsync().GetAwaiter().GetResult();

        public static void RestartServer() => StartServer(ServerRoot);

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

        /// <summary>
        /// ZXing.Net 0.16.11 itself cannot read back about one in a hundred of its 300x300 QR codes
        /// of a Guid (on a phone too), so the QR jobs' tests take a tasbeeha whose code it reads.
        /// </summary>
        public static Tasbeeha.Mobile.Models.Tasbeeha CreateWithReadableCodeOnServer(string text)
        {
            var barcodes = new Tasbeeha.Mobile.Droid.Services.BarcodeService();
            while (true)
            {
                var tasbeeha = CreateOnServer(text);
                if (barcodes.ReadQRCode(barcodes.GenerateQRCodeImage(tasbeeha.Id)) == tasbeeha.Id)
                    return tasbeeha;
            }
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
