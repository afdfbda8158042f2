/*
 * Mirrors one tasbeeha into bindable Text, Count and Id. Setting Current copies those fields and
 * saves the tasbeeha to preferences.
 */
using Tasbeeha.Mobile.Models;
using Tasbeeha.Mobile.Services;

namespace Tasbeeha.Mobile.ViewModels
{
    public class TasbeehaViewModel : BaseViewModel
    {
        private Tasbeeha.Mobile.Models.Tasbeeha _current;
        public Tasbeeha.Mobile.Models.Tasbeeha Current { get => _current; set => SetProperty(ref _current, value, onChanged: TasbeehaChanged); }

        private string _text = "أنشئ تسبيحة أو شارك غيرَك";
        public string Text { get => _text; set => SetProperty(ref _text, value); }

        private string _id;
        public string Id { get => _id; set => SetProperty(ref _id, value); }


        private int _count;
        public int Count { get => _count; set => SetProperty(ref _count, value); }

        public TasbeehaViewModel()
        {

        }

        /// <summary>
        /// Runs only when Current changes by reference. Null shows a fixed placeholder text, a zero
        /// count and an empty Id, and the empty Id makes HomeViewModel skip its fetch. Until
        /// Current is first set, the default Text is shown.
        /// </summary>
        private void TasbeehaChanged()
        {
            PreferencesService.CurrentTasbeeha = _current;
            if (_current == null)
            {
                Text = "لا يوجد";
                Count = 0;
                Id = "";
            }
            else
            {
                Text = _current.Text;
                Count = _current.Count;
                Id = _current.Id;
            }
        }
    }
}
