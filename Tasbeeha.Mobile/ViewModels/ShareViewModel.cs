/*
 * Runs the share page for one tasbeeha id, which arrives as the "id" navigation query and is
 * stored in BarcodeValue. The page can copy the id to the clipboard, or render it as a QR-code PNG
 * and hand that to the system share sheet.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

using Tasbeeha.Mobile.Services;
using Tasbeeha.Mobile.Models;


namespace Tasbeeha.Mobile.ViewModels
{
    [QueryProperty(nameof(BarcodeValue), "id")]
    public class ShareViewModel : BaseViewModel
    {
        private string _barcodeValue;
        public string BarcodeValue { get => _barcodeValue; set => SetProperty(ref _barcodeValue, value); }

        private ImageSource _qrCodeImageSource;
        public ImageSource QRCodeImageSource { get => _qrCodeImageSource; set => SetProperty(ref _qrCodeImageSource, value); }


        public ICommand CopyCommand { get; }
        public ICommand SaveQRCodeCommand { get; }
        public ICommand CancelCommand { get; }

        public ShareViewModel()
        {
            CopyCommand = new Command(async () => await Copy());
            SaveQRCodeCommand = new Command(async () => await SaveQRCode());
            CancelCommand = new Command(async () => await Shell.Current.GoToAsync(".."));
        }

        private async Task Copy()
        {
            await Clipboard.SetTextAsync(_barcodeValue);
            await Shell.Current.DisplayAlert("تم النسخ", "", "موافق");
        }

        private Task SaveQRCode()
        {
            // The image is written to the app cache and named after the id, overwriting any
            // earlier file for the same id. The share request then points at that file path.
            var bytes = DependencyService.Get<IBarcodeService>().GenerateQRCodeImage(BarcodeValue);

            var imagefilename = BarcodeValue + ".png";
            var imagepath = Path.Combine(FileSystem.CacheDirectory, imagefilename);

            File.WriteAllBytes(imagepath, bytes);
            ShareFileRequest request = new ShareFileRequest
            {
                Title = "تسبيحة",
                File = new ShareFile(imagepath)
            };


            return Share.RequestAsync(request);
        }
    }
}
