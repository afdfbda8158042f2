/*
 * Runs the screen for getting a tasbeeha: posting new text, scanning a QR code with the camera,
 * decoding one from a picked photo, or typing an id. Each route that succeeds publishes a server
 * tasbeeha in a "NewTasbeeha" message, which HomeViewModel takes as its current one, and then
 * navigates back. Empty input, a cancelled pick or scan, or a null server result ends the route
 * without a message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing.Mobile;

using Tasbeeha.Mobile.Models;
using Tasbeeha.Mobile.Services;
using Xamarin.Essentials;

namespace Tasbeeha.Mobile.ViewModels
{
    public class NewTasbeehaViewModel : BaseViewModel
    {
        private string _newTasbeehaText;
        public string NewTasbeehaText { get => _newTasbeehaText; set { SetProperty(ref _newTasbeehaText, value); ((Command)PostNewTasbeehaCommand).ChangeCanExecute(); } }

        private string _tasbeehaGuid;
        public string TasbeehaGuid { get => _tasbeehaGuid; set => SetProperty(ref _tasbeehaGuid, value); }



        public ICommand PostNewTasbeehaCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ScanQRCodeCommand { get; }
        public ICommand ReadQRCodeCommand { get; }
        public ICommand FromGuidCommand { get; }

        public NewTasbeehaViewModel()
        {
            CancelCommand = new Command(async () => await Cancel());
            // CanPostNewTasbeeha gates this command. The NewTasbeehaText setter calls
            // ChangeCanExecute, so the command becomes enabled once text is entered.
            PostNewTasbeehaCommand = new Command(async () => await PostNewTasbeeha(), CanPostNewTasbeeha);
            ScanQRCodeCommand = new Command(async () => await ScanQRCode());
            ReadQRCodeCommand = new Command(async () => await ReadQRCode());
            FromGuidCommand = new Command(async () => await FromGuid());
        }

        private Task Cancel()
        {
            return Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// A null result returns early so that the message and navigation are skipped. IsBusy is still
        /// cleared in finally.
        /// </summary>
        private async Task PostNewTasbeeha()
        {
            try
            {
                // IsBusy drives bindings, so it is set through the main thread. The post starts
                // without waiting for that update.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });
                var t = await WebService.PostNewTasbeeha(_newTasbeehaText);
                if (t == null)
                {
                    return;
                }
                // MessagingCenter.Send runs subscribers inline, so HomeViewModel already holds the
                // new tasbeeha before the page navigates back.
                MessagingCenter.Send<NewTasbeehaViewModel, Tasbeeha.Mobile.Models.Tasbeeha>(this, "NewTasbeeha", t);
                await Cancel();
            }
            finally
            {

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                });
            }
        }

        private bool CanPostNewTasbeeha()
        {
            return !string.IsNullOrEmpty(_newTasbeehaText);
        }

        private async Task ScanQRCode()
        {
            // Only QR codes are looked for, using the platform's native scanner. A null result
            // ends the command.
            var options = new MobileBarcodeScanningOptions
            {
                PossibleFormats = new List<ZXing.BarcodeFormat>() { ZXing.BarcodeFormat.QR_CODE },
                UseNativeScanning = true
            };

            var scanner = new MobileBarcodeScanner();

            var result = await scanner.Scan(options);

            if (result == null) return;

            await ProcessAfterScan(result.Text);

        }

        private async Task ReadQRCode()
        {
            // A photo pick that returns null ends the command.
            var result = await MediaPicker.PickPhotoAsync();
            if (result == null) return;

            using var stream = await result.OpenReadAsync();
            // The buffer is sized to the whole stream so the decoder receives the complete image
            // file. Read may give fewer bytes than asked, so it is called until the buffer is full.
            stream.Position = 0;

            byte[] bytes = new byte[stream.Length];
            int read = 0, chunk;
            while (read < bytes.Length && (chunk = stream.Read(bytes, read, bytes.Length - read)) > 0)
            {
                read += chunk;
            }

            // Decoding is left to the platform's IBarcodeService. A null or empty result is then
            // dropped in ProcessAfterScan.
            string id = DependencyService.Get<IBarcodeService>().ReadQRCode(bytes);

            await ProcessAfterScan(id);
        }

        /// <summary>
        /// Shared end of both QR routes. The decoded text is treated as a tasbeeha id, and the
        /// tasbeeha must exist on the server before it is sent on. Unknown ids are dropped without
        /// any message to the user.
        /// </summary>
        private async Task ProcessAfterScan(string id)
        {
            if (string.IsNullOrEmpty(id)) return;
            var tasbeeha = await WebService.GetTasbeehaAsync(id);
            if (tasbeeha == null) return;
            await SendTasbeeha(tasbeeha);

        }

        /// <summary>
        /// Publishes the tasbeeha to HomeViewModel, then leaves the page with the same ".."
        /// navigation that Cancel uses.
        /// </summary>
        private async Task SendTasbeeha(Tasbeeha.Mobile.Models.Tasbeeha tasbeeha)
        {
            MessagingCenter.Send<NewTasbeehaViewModel, Tasbeeha.Mobile.Models.Tasbeeha>(this, "NewTasbeeha", tasbeeha);
            await Cancel();
        }

        private async Task FromGuid()
        {
            // Empty input, or a lookup already marked busy, ends the command.
            if (string.IsNullOrEmpty(_tasbeehaGuid) || IsBusy) return;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                IsBusy = true;
            });

            try
            {

                var t = await WebService.GetTasbeehaAsync(_tasbeehaGuid);
                if (t == null)
                {
                    // An unknown id or a failed request shows an alert and keeps the page open,
                    // unlike the QR routes, which end without any message.
                    await Shell.Current.DisplayAlert("خطأ", "الرجاء التأكد من الرمز", "موافق");
                    return;
                }
                await SendTasbeeha(t);
            }
            finally
            {
                // Reached after the alert, after SendTasbeeha and on exceptions, so IsBusy is
                // cleared on every exit.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                });
            }
        }
    }
}
