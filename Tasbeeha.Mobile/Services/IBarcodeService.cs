/*
 * Declares the platform's QR-code work: encoding text into image bytes and decoding image bytes
 * back into text.
 */
namespace Tasbeeha.Mobile.Services
{
    public interface IBarcodeService
    {
        byte[] GenerateQRCodeImage(string text);
        string ReadQRCode(byte[] bytes);
    }
}
