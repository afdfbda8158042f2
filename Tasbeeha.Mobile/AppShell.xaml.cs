/*
 * Loads the shell's XAML-compiled layout, then registers two routes so code can navigate to the
 * new-item and share views by route name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tasbeeha.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();

            Routing.RegisterRoute("/new", typeof(Views.NewTasbeehaView));
            Routing.RegisterRoute("/share", typeof(Views.ShareView));
        }
    }
}
