// Stand-in for Facebook Audience Network (Xamarin.Facebook.Ads): a plain ad view that "loads" a
// banner at once, on the main thread's next turn as the real service answers later.
using System;
using System.Threading;

namespace Xamarin.Facebook
{
    /// <summary>The SDK's root namespace, which the ad renderer imports.</summary>
    public static class AudienceNetwork
    {
    }
}

namespace Xamarin.Facebook.Ads
{
    public sealed class AdSize
    {
        public static readonly AdSize Banner32050 = new AdSize(nameof(Banner32050));
        public static readonly AdSize BannerHeight50 = new AdSize(nameof(BannerHeight50));
        public static readonly AdSize BannerHeight90 = new AdSize(nameof(BannerHeight90));
        public static readonly AdSize Interstitial = new AdSize(nameof(Interstitial));
        public static readonly AdSize RectangleHeight250 = new AdSize(nameof(RectangleHeight250));

        private readonly string _name;

        private AdSize(string name) => _name = name;

        public override string ToString() => _name;
    }

    public class AdError
    {
        public AdError(int errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public int ErrorCode { get; }

        public string ErrorMessage { get; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(AdError p1) => P1 = p1;

        public AdError P1 { get; }
    }

    public class AdView : Android.Views.View
    {
        public AdView(Android.Content.Context context, string placementId, AdSize adSize) : base(context)
        {
            PlacementId = placementId;
            Size = adSize;
        }

        internal string PlacementId { get; }

        internal AdSize Size { get; }

#pragma warning disable CS0067 // nobody clicks an ad on the stand-in
        public event EventHandler Click;
#pragma warning restore CS0067

        public event EventHandler AdLoaded;

        public event EventHandler LoggingImpression;

        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>An empty placement id is refused with an error; any other loads a banner.</summary>
        public void LoadAd()
        {
            (SynchronizationContext.Current ?? new SynchronizationContext()).Post(_ =>
            {
                if (string.IsNullOrEmpty(PlacementId))
                {
                    Error?.Invoke(this, new ErrorEventArgs(new AdError(1001, "No placement id")));
                    return;
                }
                Console.WriteLine($"ad: banner {PlacementId} {Size} loaded");
                AdLoaded?.Invoke(this, EventArgs.Empty);
                LoggingImpression?.Invoke(this, EventArgs.Empty);
            }, null);
        }
    }
}
