/*
 * Code-behind for a Xamarin.Forms page that only loads its XAML layout.
 */
using Tasbeeha.Mobile.ViewModels;
using Xamarin.Forms;

namespace Tasbeeha.Mobile.Views
{
    public partial class HomeView : ContentPage
    {
        public HomeView()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
