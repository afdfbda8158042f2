// Stand-in for Xamarin.Forms.PancakeView: a ContentView with the properties that HomeView.xaml
// sets; the rounded corners and the shadow are drawing only, and nothing draws here.
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public CornerRadius CornerRadius { get; set; }

        public DropShadow Shadow { get; set; }
    }

    public class DropShadow
    {
        public float BlurRadius { get; set; }

        public float Opacity { get; set; }

        public Point Offset { get; set; }

        public Color Color { get; set; }
    }
}
