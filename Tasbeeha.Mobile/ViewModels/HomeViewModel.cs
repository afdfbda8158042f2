/*
 * Runs the main screen. It shows the current tasbeeha through a TasbeehaViewModel, sends count-ups
 * to the hub and applies the counts the hub broadcasts back. On construction it restores the saved
 * tasbeeha from preferences, subscribes to tasbeehas coming from the new-tasbeeha screen, and
 * starts Init in the background. Any assignment of TasbeehaVM.Current also saves it to
 * preferences.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using Microsoft.AspNetCore.SignalR.Client;

using Tasbeeha.Mobile.Models;
using Tasbeeha.Mobile.Services;

namespace Tasbeeha.Mobile.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        private TasbeehaViewModel _tasbeehaVM;
        public TasbeehaViewModel TasbeehaVM { get => _tasbeehaVM; set => SetProperty(ref _tasbeehaVM, value); }


        private string _newTasbeehaText;
        public string NewTasbeehaText { get => _newTasbeehaText; set { SetProperty(ref _newTasbeehaText, value); ((Command)PostNewTasbeehaCommand).ChangeCanExecute(); } }


        public ICommand PostNewTasbeehaCommand { get; }
        public ICommand ShareCommand { get; }
        public ICommand CountUpCommand { get; }
        public ICommand LoadTasbeehaCommand { get; }


        public HomeViewModel()
        {
            PostNewTasbeehaCommand = new Command(async () => await PostNewTasbeeha());
            CountUpCommand = new Command(async () => await CountUp());
            LoadTasbeehaCommand = new Command(async () => await LoadTasbeeha());
            ShareCommand = new Command(async () => await ShareTasbeeha());


            TasbeehaVM = new TasbeehaViewModel()
            {
                Current = PreferencesService.CurrentTasbeeha
            };

            // Replaces the whole TasbeehaVM, which raises its own PropertyChanged. Setting Current
            // in the initializer still saves the received tasbeeha to preferences.
            MessagingCenter.Subscribe<NewTasbeehaViewModel, Tasbeeha.Mobile.Models.Tasbeeha>(this, "NewTasbeeha", (s, t) =>
            {
                TasbeehaVM = new TasbeehaViewModel()
                {
                    Current = t
                };
            });


            // Init runs on a thread-pool thread, so the constructor does not wait for the network.
            // UI-bound changes made from it go through MainThread.
            Task.Run(Init);
        }

        private async Task Init()
        {

            // Applied to the shared connection before ConnectToSignalR starts it.
            WebService.Connection.KeepAliveInterval = TimeSpan.FromMinutes(10);
            // Connecting and refreshing the saved tasbeeha run in parallel. The Count handler is
            // registered only after both have finished, also when connecting fails, so counts
            // arrive once CountUp connects.
            try
            {
                await Task.WhenAll(WebService.ConnectToSignalR(), GetCurrentTasbeeha());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }



            WebService.Connection.On<string, int>("Count", Count);
        }

        /// <summary>
        /// Shows the first tasbeeha the server lists. On failure or an empty list, the current one
        /// stays.
        /// </summary>
        private async Task LoadTasbeeha()
        {
            var t = await WebService.GetLastTasbeehaAsync();
            if (t == null) return;

            TasbeehaVM.Current = t;


        }

        private void Count(string id, int count)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Counts broadcast for any other tasbeeha are ignored. Checked on the main thread,
                // where the current tasbeeha is replaced.
                if (TasbeehaVM.Current == null || TasbeehaVM.Id != id) return;

                // GetWithNewCount returns a new object, so the Current setter sees a change,
                // refreshes Text, Count and Id, and saves the new count to preferences.
                TasbeehaVM.Current = TasbeehaVM.Current.GetWithNewCount(count);
            });
        }

        private async Task GetCurrentTasbeeha()
        {
            // Nothing is fetched when nothing is saved. If the fetch fails it returns null, and
            // the saved tasbeeha is then kept.
            if (string.IsNullOrEmpty(TasbeehaVM.Id)) return;
            var result = await WebService.GetTasbeehaAsync(TasbeehaVM.Id);
            if (result == null) return;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                TasbeehaVM.Current = result;
            });
        }

        /// <summary>
        /// Does nothing without a current tasbeeha; otherwise it asks the hub to count up. The
        /// displayed count changes only when a Count message comes back.
        /// </summary>
        private async Task CountUp()
        {
            try
            {
                if (!CanCountUp()) return;
                await WebService.CountUp(TasbeehaVM.Id);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }
        private Task PostNewTasbeeha()
        {
            return Shell.Current.GoToAsync("/new");
        }
        private bool CanCountUp()
        {
            return TasbeehaVM.Current != null;
        }

        private async Task ShareTasbeeha()
        {
            // Sharing needs a current tasbeeha. Its Id goes to the share page as the "id" query
            // value, which ShareViewModel maps to BarcodeValue.
            if (TasbeehaVM.Current == null) return;
            await Shell.Current.GoToAsync($"/share?id={TasbeehaVM.Id}");
        }

    }
}
