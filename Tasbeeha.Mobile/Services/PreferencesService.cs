using Xamarin.Essentials;
using Newtonsoft.Json;


using Tasbeeha.Mobile.Models;

namespace Tasbeeha.Mobile.Services
{
    /// <summary>
    /// Keeps the current tasbeeha across app runs as a JSON string in device preferences under one
    /// key. Each read deserializes a fresh object, and null is stored as an empty string.
    /// </summary>
    public static class PreferencesService
    {
        const string KEY_CURRENT_TASBEEHA = "current";
        public static Tasbeeha.Mobile.Models.Tasbeeha CurrentTasbeeha
        {
            get
            {
                var current = Preferences.Get(KEY_CURRENT_TASBEEHA, "");
                // An empty or missing entry means nothing is saved, so null is returned without
                // parsing.
                if (string.IsNullOrEmpty(current)) return null;
                return JsonConvert.DeserializeObject<Tasbeeha.Mobile.Models.Tasbeeha>(current);
            }
            set
            {
                if (value == null)
                {
                    Preferences.Set(KEY_CURRENT_TASBEEHA, "");
                }
                else
                {


                    Preferences.Set(KEY_CURRENT_TASBEEHA, JsonConvert.SerializeObject(value));
                }
            }
        }
    }
}
