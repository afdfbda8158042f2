/*
 * Code-behind for a content page whose layout comes entirely from its compiled XAML markup.
 */
using Tasbeeha.Mobile.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Tasbeeha.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTasbeehaView : ContentPage
    {
        public NewTasbeehaView()
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
