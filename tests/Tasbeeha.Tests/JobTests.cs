/*
 * End-to-end tests that drive the Android app through PhoneHarness against the loopback server.
 * Each test points TASBEEHA_PHONE_DATA at a fresh folder with NewDataFolder before it seeds
 * PreferencesService.CurrentTasbeeha or calls Start, so a phone begins empty unless the test saves
 * a tasbeeha first. Touch sends one command line ("tap", "type field = value", "enter", "photo",
 * "camera" or "show") and returns everything the phone printed, which the tests match with
 * Assert.Contains. WebService.Connection, the preferences and the server are static and shared, so
 * tests rely on the assembly-wide ban on parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.App;
using Microsoft.AspNetCore.SignalR.Client;
using Tasbeeha.Mobile.Controls;
using Tasbeeha.Mobile.Droid.Renderers;
using Tasbeeha.Mobile.Droid.Services;
using Tasbeeha.Mobile.Services;
using Tasbeeha.Mobile.ViewModels;
using Tasbeeha.Mobile.Views;
using Xamarin.Forms;
using Xunit;
using ZXing.QrCode;

namespace Tasbeeha.Tests
{
    public class StartAndNavigationTests
    {
        [Fact]
        public void StartShowsTheHomePageWithItsPlaceholderCountAndAd()
        {
            PhoneHarness.NewDataFolder();
            var phone = PhoneHarness.Start();

            // The start screen prints one line per element: the title, the two buttons, the hint,
            // the count button with its placeholder [0], and then the ad's placement id and size.
            Assert.Contains("== تسبيحة\n[إضافة] [مشاركة]\nأنشئ تسبيحة أو شارك غيرَك\n[0]\nad: YOUR_ANDROID_AD_PLACEMENT_ID BannerHeight50", phone.StartOutput);
        }

        [Fact]
        public void NewPageOpensWithSaveDisabledUntilTextAndBackReturnsHome()
        {
            PhoneHarness.NewDataFolder();
            var phone = PhoneHarness.Start();

            // With nothing saved, Share does nothing and the home page stays.
            phone.Touch("tap مشاركة");
            Assert.IsType<HomeView>(phone.Phone.CurrentPage);
            phone.Touch("tap إضافة");
            Assert.IsType<NewTasbeehaView>(phone.Phone.CurrentPage);
            // With the text field empty, Save's command refuses to run, and the phone reports that
            // instead of saving.
            Assert.Contains("cannot execute: حفظ", phone.Touch("tap حفظ"));
            phone.Touch("tap رجوع");
            Assert.IsType<HomeView>(phone.Phone.CurrentPage);
        }
    }

    public class LiveTasbeehaTests
    {
        [Fact]
        public void StartRefreshesTheSavedTasbeehaFromTheServer()
        {
            var saved = PhoneHarness.CreateOnServer("سبحان الله وبحمده");
            PhoneHarness.NewDataFolder();
            // The local copy claims a count of 7, but the server holds 0. So "[0]" below proves
            // that start replaced the saved copy with the server's version.
            PreferencesService.CurrentTasbeeha = saved.GetWithNewCount(7);

            var phone = PhoneHarness.Start();

            Assert.Contains("سبحان الله وبحمده\n[0]", phone.Touch("show"));
            Assert.Equal(HubConnectionState.Connected, WebService.Connection.State);
        }

        [Fact]
        public async Task SaveCreatesTheTasbeehaOnTheServerAndShowsIt()
        {
            PhoneHarness.NewDataFolder();
            var phone = PhoneHarness.Start();

            phone.Touch("tap إضافة");
            phone.Touch("type نص التسبيحة = الحمد لله");

            // Save returns to the home page showing the new text. The id kept in preferences is
            // then fetched back from the server to prove that the tasbeeha was created there.
            Assert.Contains("الحمد لله\n[0]", phone.Touch("tap حفظ"));
            var created = await WebService.GetTasbeehaAsync(PreferencesService.CurrentTasbeeha.Id);
            Assert.Equal("الحمد لله", created.Text);
        }

        [Fact]
        public async Task CountsBroadcastForTheShownIdUpdateThePhoneAndOthersAreIgnored()
        {
            var shown = PhoneHarness.CreateOnServer("سبحان الله");
            var other = PhoneHarness.CreateOnServer("الله أكبر");
            PhoneHarness.NewDataFolder();
            PreferencesService.CurrentTasbeeha = shown;
            var phone = PhoneHarness.Start();
            // A tap while the hub is still connecting is dropped by WebService.CountUp, as on a phone.
            Assert.True(SpinWait.SpinUntil(() => WebService.Connection.State == HubConnectionState.Connected, 10000));

            // The count button's label is the count itself, so "tap 0" presses it and the label
            // becomes 1.
            Assert.Contains("[1]", phone.Touch("tap 0"));

            // A second hub client stands in for another phone on the same server.
            var otherPhone = new HubConnectionBuilder().WithUrl(WebService.HUB_ROOT).Build();
            await otherPhone.StartAsync();
            await otherPhone.InvokeAsync("CountUp", other.Id);
            await otherPhone.InvokeAsync("CountUp", other.Id);
            // Two counts for a different id leave the shown count at [1].
            Assert.Contains("[1]", phone.Touch("show"));
            await otherPhone.InvokeAsync("CountUp", shown.Id);
            // A count for the shown id arrives as a broadcast and raises both the screen and the
            // stored copy to 2.
            Assert.Contains("[2]", phone.Touch("show"));
            Assert.Equal(2, PreferencesService.CurrentTasbeeha.Count);
            await otherPhone.DisposeAsync();
        }

        [Fact]
        public void OfflineStartKeepsTheSavedTasbeehaSaveWaitsAndCountsComeOnceTheServerIsBack()
        {
            var saved = PhoneHarness.CreateOnServer("سبحان الله");
            PhoneHarness.NewDataFolder();
            PreferencesService.CurrentTasbeeha = saved;
            PhoneHarness.StopServer();
            PhoneHarness phone;
            string offlineSave;
            try
            {
                // Waits up to 10 s for the shared hub connection to notice that the server is gone
                // before the phone starts.
                Assert.True(SpinWait.SpinUntil(() => WebService.Connection.State == HubConnectionState.Disconnected, 10000));
                phone = PhoneHarness.Start();
                phone.Touch("tap إضافة");
                phone.Touch("type نص التسبيحة = الحمد لله");
                offlineSave = phone.Touch("tap حفظ");
            }
            finally
            {
                // RestartServer runs in finally, so the shared server is back for later tests even
                // if a step above throws. The assertions come after it, so a failed assertion
                // cannot leave the server stopped.
                PhoneHarness.RestartServer();
            }

            // Offline, start still shows the locally saved tasbeeha with its count of 0.
            Assert.Contains("سبحان الله\n[0]", phone.StartOutput);
            Assert.Equal(saved.Id, PreferencesService.CurrentTasbeeha.Id);
            Assert.DoesNotContain("error:", offlineSave);
            // The offline save printed no error and left the new-tasbeeha page open. The second
            // tap succeeds once the server is back, and the count then rises to [1].
            Assert.IsType<NewTasbeehaView>(phone.Phone.CurrentPage);
            Assert.Contains("الحمد لله\n[0]", phone.Touch("tap حفظ"));
            Assert.Contains("[1]", phone.Touch("tap 0"));
        }

        [Fact]
        public void JoinByCodeShowsTheTasbeehaAndAnUnknownCodeAlertsAndStays()
        {
            var joined = PhoneHarness.CreateOnServer("لا إله إلا الله");
            PhoneHarness.NewDataFolder();
            var phone = PhoneHarness.Start();
            phone.Touch("tap إضافة");

            phone.Touch("type رمز التسبيحة = no-such-code");
            // An unknown code raises an alert, and the page does not change.
            Assert.Contains("alert: خطأ الرجاء التأكد من الرمز [موافق]", phone.Touch("tap إضافة بواسطة الرمز"));
            Assert.IsType<NewTasbeehaView>(phone.Phone.CurrentPage);

            phone.Touch($"type رمز التسبيحة = {joined.Id}");
            // Pressing enter in the code field joins the same way the button does.
            Assert.Contains("لا إله إلا الله\n[0]", phone.Touch("enter رمز التسبيحة"));
        }

        [Fact]
        public void RestartShowsTheTasbeehaShownLast()
        {
            var shown = PhoneHarness.CreateOnServer("أستغفر الله");
            PhoneHarness.NewDataFolder();
            var first = PhoneHarness.Start();
            first.Touch("tap إضافة");
            first.Touch($"type رمز التسبيحة = {shown.Id}");
            first.Touch("tap إضافة بواسطة الرمز");

            // No NewDataFolder between the two starts, so the second phone reads the data folder
            // the first one wrote when it joined.
            var again = PhoneHarness.Start();

            Assert.Contains("أستغفر الله\n[0]", again.StartOutput);
        }

        [Fact]
        public void LoadLatestShowsTheNewestTasbeehaOnTheServer()
        {
            PhoneHarness.NewDataFolder();
            var phone = PhoneHarness.Start();
            // The tasbeeha is created after start, so only the command run on the phone's thread
            // via Run can bring it onto the screen.
            PhoneHarness.CreateOnServer("سبحان الله العظيم");

            phone.Phone.Run(() => phone.ViewModel<HomeViewModel>().LoadTasbeehaCommand.Execute(null));

            Assert.Contains("سبحان الله العظيم", phone.Touch("show"));
        }
    }

    public class QRCodeTests
    {
        [Fact]
        public void BarcodeServiceReadsBackItsPngAndGivesEmptyResultsOnFailure()
        {
            var service = new BarcodeService();

            var png = service.GenerateQRCodeImage("abc-123");

            var bitmap = BitmapFactory.DecodeByteArray(png, 0, png.Length);
            // The generated PNG is 300x300 pixels.
            Assert.Equal((300, 300), (bitmap.Width, bitmap.Height));
            Assert.Equal("abc-123", service.ReadQRCode(png));
            // The same PNG also decodes with a plain ZXing QRCodeReader through
            // ImageViewBarcodeReader.GetBinaryBitmap.
            Assert.Equal("abc-123", new QRCodeReader().decode(ImageViewBarcodeReader.GetBinaryBitmap(png)).Text);
            // Bytes that are not an image read as an empty string, and empty text gives an empty
            // PNG array.
            Assert.Equal("", service.ReadQRCode(new byte[] { 1, 2, 3 }));
            Assert.Empty(service.GenerateQRCodeImage(""));
        }

        [Fact]
        public void ShareCopiesTheCodeAndSendsAQrImageOfIt()
        {
            // Uses a tasbeeha whose QR code is known to read back, so the round trip below cannot
            // fail on an unreadable code.
            var shared = PhoneHarness.CreateWithReadableCodeOnServer("سبحان ربي العظيم");
            PhoneHarness.NewDataFolder();
            PreferencesService.CurrentTasbeeha = shared;
            var phone = PhoneHarness.Start();

            Assert.Contains($"qr: QR_CODE {shared.Id}", phone.Touch("tap مشاركة"));
            var copied = phone.Touch("tap نسخ الرمز");
            Assert.Contains($"clipboard: {shared.Id}", copied);
            Assert.Contains("alert: تم النسخ", copied);
            var sent = phone.Touch("tap إرسال الصورة");
            // Takes the PNG path from the share-sheet line and checks that the image decodes back
            // to the tasbeeha id.
            var image = Regex.Match(sent, "share sheet: تسبيحة (.+\\.png)").Groups[1].Value;
            Assert.Equal(shared.Id, DependencyService.Get<IBarcodeService>().ReadQRCode(File.ReadAllBytes(image)));
            phone.Touch("tap رجوع");
            Assert.IsType<HomeView>(phone.Phone.CurrentPage);
        }

        [Fact]
        public void JoinByPhotoAndByCameraReadTheQrCodeAndIgnorePicturesWithout()
        {
            var byPhoto = PhoneHarness.CreateWithReadableCodeOnServer("سبحان ربي الأعلى");
            var byCamera = PhoneHarness.CreateWithReadableCodeOnServer("الحمد لله رب العالمين");
            // The new data folder also holds the test's picture files.
            var folder = Directory.CreateDirectory(PhoneHarness.NewDataFolder()).FullName;
            var white = Path.Combine(folder, "white.png");
            using (var file = File.Create(white))
                Bitmap.CreateBitmap(Enumerable.Repeat(-1, 100 * 100).ToArray(), 100, 100, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, file);
            var noImage = Path.Combine(folder, "no-image.png");
            // Text with a .png name; BitmapFactory gives null for it, so the stub camera scanner
            // returns no result.
            File.WriteAllText(noImage, "no image");
            string QRImage(string id)
            {
                var path = Path.Combine(folder, id + ".png");
                File.WriteAllBytes(path, new BarcodeService().GenerateQRCodeImage(id));
                return path;
            }
            var phone = PhoneHarness.Start();
            phone.Touch("tap إضافة");

            phone.Touch($"photo {white}");
            phone.Touch("tap مسح الرمز من صورة");
            phone.Touch($"camera {noImage}");
            phone.Touch("tap مسح الرمز بواسطة الكاميرا");
            // Neither picture without a code joins anything, so the new-tasbeeha page stays open.
            Assert.IsType<NewTasbeehaView>(phone.Phone.CurrentPage);

            phone.Touch($"photo {QRImage(byPhoto.Id)}");
            Assert.Contains("سبحان ربي الأعلى\n[0]", phone.Touch("tap مسح الرمز من صورة"));
            // Joining by photo returned to the home page, so the new-tasbeeha page is opened again
            // before trying the camera.
            phone.Touch("tap إضافة");
            phone.Touch($"camera {QRImage(byCamera.Id)}");
            Assert.Contains("الحمد لله رب العالمين\n[0]", phone.Touch("tap مسح الرمز بواسطة الكاميرا"));
        }
    }

    public class AdBannerTests
    {
        [Fact]
        public void HomeAdGetsItsRendererAndAdEventsReachTheirControls()
        {
            PhoneHarness.NewDataFolder();
            var phone = PhoneHarness.Start();
            var home = Phone.Elements(phone.Phone.CurrentPage).OfType<FacebookAdsControl>().Single();
            // The home page has exactly one ad control, and the phone maps it to
            // FacebookAdsRenderer.
            Assert.IsType<FacebookAdsRenderer>(phone.Phone.GetRenderer(home));
            Assert.Contains("ad: banner YOUR_ANDROID_AD_PLACEMENT_ID BannerHeight50 loaded", phone.StartOutput);

            var events = new List<string>();
            var banner = new FacebookAdsControl { AdId = "banner-id", Size = FacebookAdsControl.FacebookAdSize.BannerHeight90 };
            // An empty AdId is expected to fail with error code 1001, while the banner with an id
            // loads.
            var refused = new FacebookAdsControl { AdId = "" };
            banner.Loaded += (sender, args) => events.Add("loaded");
            banner.Impression += (sender, args) => events.Add("impression");
            refused.Error += (sender, error) => events.Add($"error {error.Code}");
            // Adding both controls to the home ad's layout puts them on the page, so the next
            // "show" renders them.
            var layout = (StackLayout)home.Parent;
            layout.Children.Add(banner);
            layout.Children.Add(refused);

            Assert.Contains("ad: banner banner-id BannerHeight90 loaded", phone.Touch("show"));
            // Events must arrive in exactly this order: the banner's load, then its impression,
            // then the refused control's error.
            Assert.Equal(new[] { "loaded", "impression", "error 1001" }, events);
        }
    }
}
