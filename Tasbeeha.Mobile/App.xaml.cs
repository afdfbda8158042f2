/*
 * Builds the app's root page once at construction: a shell with a fixed light background and
 * right-to-left layout. The start, sleep and resume hooks do nothing.
 */
using Xamarin.Forms;

namespace Tasbeeha.Mobile
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new AppShell()
            {
                BackgroundColor = Color.FromHex("#ecf0f3"),
                FlowDirection = FlowDirection.RightToLeft,
            };
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
