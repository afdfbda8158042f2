// Stand-in for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView: the bindable properties that
// ShareView.xaml sets. The phone stand-in shows its value as text.
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Xamarin.Forms.Image
    {
        public static readonly Xamarin.Forms.BindableProperty BarcodeFormatProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE);

        /// <summary>
        /// Unlike the library's view, setting a value here draws no barcode.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty BarcodeValueProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView));

        public static readonly Xamarin.Forms.BindableProperty BarcodeOptionsProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView));

        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }

        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }

        public EncodingOptions BarcodeOptions { get => (EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }
    }
}
