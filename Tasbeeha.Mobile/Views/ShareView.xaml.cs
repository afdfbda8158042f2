/*
 * A Xamarin.Forms page whose layout comes from its XAML, compiled at build time.
 */
using Tasbeeha.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tasbeeha.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareView : ContentPage
    {
        public ShareView()
        {
            // Builds the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }
    }
}
