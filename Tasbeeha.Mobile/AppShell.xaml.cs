using Xamarin.Forms;

namespace Tasbeeha.Mobile
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class AppShell : global::Xamarin.Forms.Shell
	{
		public AppShell ()
		{
			this.InitializeComponent ();

            // Routes must be registered before any navigation to "/new" or "/share", otherwise
            // Shell cannot resolve them.
            Routing.RegisterRoute("/new", typeof(Views.NewTasbeehaView));
            Routing.RegisterRoute("/share", typeof(Views.ShareView));
        }
    }
}
