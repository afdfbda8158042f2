/*
 * Renders the shared FacebookAdsControl on Android as a native Facebook AdView. When the control
 * is first attached, the renderer builds the AdView from the control's ad id and size and starts
 * loading it. It then forwards the view's click, load, impression and error events to the
 * control's handler methods, so shared code can react to the ad without touching Android types.
 */
using Android.Content;
using Android.Views;
using Tasbeeha.Mobile.Controls;
using Tasbeeha.Mobile.Droid.Renderers;
using Xamarin.Facebook;
using Xamarin.Facebook.Ads;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Context = Android.Content.Context;
using App = Android.App.Application;
using ErrorEventArgs = Xamarin.Facebook.Ads.ErrorEventArgs;

[assembly: ExportRenderer(typeof(FacebookAdsControl), typeof(FacebookAdsRenderer))]
namespace Tasbeeha.Mobile.Droid.Renderers
{
    public class FacebookAdsRenderer : ViewRenderer
    {
        public FacebookAdsRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Casts Element without a check; the assembly-level ExportRenderer attribute maps this
        /// renderer to FacebookAdsControl.
        /// </summary>
        protected FacebookAdsControl AdViewControl => (FacebookAdsControl)Element;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            // The native view is built only on first attach. A non-null OldElement means the
            // renderer is being reused for a new element, and a null Element means it is being
            // detached, so neither case creates another AdView.
            if (e.OldElement != null || Element == null)
                return;

            SetNativeControl();
        }

        private void SetNativeControl()
        {
            // Wrap content in both directions, so the view takes the size of the ad.
            var adView = new AdView(Context, AdViewControl.AdId, GetAdSize(AdViewControl.Size))
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            };
            adView.LoadAd();

            // Each handler reads AdViewControl when the event fires, so it reaches the element
            // that is current at that moment.
            adView.Click += (sender, args) => AdViewControl.OnClick();
            adView.AdLoaded += (sender, args) => AdViewControl.OnLoaded();
            adView.LoggingImpression += (sender, args) => AdViewControl.OnImpression();
            // The error's code and message are unpacked from args.P1, so the control receives
            // plain values.
            adView.Error += (sender, args) => { AdViewControl.OnError(args.P1.ErrorCode, args.P1.ErrorMessage); };

            SetNativeControl(adView);
        }

        private AdSize GetAdSize(FacebookAdsControl.FacebookAdSize size)
        {
            switch (size)
            {
                case FacebookAdsControl.FacebookAdSize.Banner32050:
                    return AdSize.Banner32050;
                case FacebookAdsControl.FacebookAdSize.BannerHeight50:
                    return AdSize.BannerHeight50;
                case FacebookAdsControl.FacebookAdSize.BannerHeight90:
                    return AdSize.BannerHeight90;
                case FacebookAdsControl.FacebookAdSize.Interstitial:
                    return AdSize.Interstitial;
                case FacebookAdsControl.FacebookAdSize.RectangleHeight250:
                    return AdSize.RectangleHeight250;
                // Any size value not listed falls back to the same 250-high rectangle as
                // RectangleHeight250.
                default:
                    return AdSize.RectangleHeight250;
            }
        }
    }
}
