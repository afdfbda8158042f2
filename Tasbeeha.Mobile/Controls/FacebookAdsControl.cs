/*
 * Holds what a native ad view needs, the ad id and size, as bindable properties that XAML or
 * bindings can set, and turns calls from native code into .NET events that page code can handle.
 */
using System;
using Xamarin.Forms;

namespace Tasbeeha.Mobile.Controls
{
    /// <summary>
    /// A banner ad placed in XAML; each platform's renderer shows it and reports its ad events
    /// through the On* methods, which raise the matching events.
    /// </summary>
    public class FacebookAdsControl : View
    {
        public enum FacebookAdSize
        {
            Banner32050,
            BannerHeight50,
            BannerHeight90,
            Interstitial,
            RectangleHeight250
        }

        /// <summary>
        /// No default value is given, so AdId is null until it is set.
        /// </summary>
        public static readonly BindableProperty AdIdProperty =
            BindableProperty.Create(nameof(AdId), typeof(string), typeof(FacebookAdsControl));

        /// <summary>
        /// No default is given, so an unset Size reads as Banner32050, the enum's first (zero)
        /// member.
        /// </summary>
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(FacebookAdSize), typeof(FacebookAdsControl));

        public string AdId { get => (string)GetValue(AdIdProperty); set => SetValue(AdIdProperty, value); }

        public FacebookAdSize Size { get => (FacebookAdSize)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }

        public event EventHandler Click;
        public event EventHandler Loaded;
        public event EventHandler Impression;
        /// <summary>
        /// Handlers read the platform's error number and text as e.Code and e.Message.
        /// </summary>
        public event EventHandler<(int Code, string Message)> Error;

        /// <summary>
        /// Each On* method raises its event only if a handler is attached; with none it does
        /// nothing.
        /// </summary>
        public void OnClick() => Click?.Invoke(this, EventArgs.Empty);

        public void OnLoaded() => Loaded?.Invoke(this, EventArgs.Empty);

        public void OnImpression() => Impression?.Invoke(this, EventArgs.Empty);

        public void OnError(int code, string message) => Error?.Invoke(this, (code, message));
    }
}
