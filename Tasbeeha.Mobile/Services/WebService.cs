/*
 * Talks to the tasbeeha server in two ways: HTTP for creating and fetching tasbeehas, and a
 * SignalR hub for counting. Both base URLs come from one root, which is read from the
 * TASBEEHA_SERVER environment variable or else uses a fixed fallback. The HttpClient and the hub
 * connection are each created on first use and then shared by all callers. The HTTP methods return
 * null instead of throwing when the status is not a success or an exception occurs. The hub
 * methods start the connection only from Disconnected, and counts come back through "Count"
 * handlers registered on the shared connection.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using System.Timers;

using Newtonsoft.Json;
using Microsoft.AspNetCore.SignalR.Client;

using Tasbeeha.Mobile.Models;
using Xamarin.Forms;

namespace Tasbeeha.Mobile.Services
{
    public static class WebService
    {

        private static readonly string ROOT = Environment.GetEnvironmentVariable("TASBEEHA_SERVER") ?? "https://tasbeeha.example";
        public static readonly string TASBEEHA_API_ROOT = ROOT + "/api/v1/tasbeehas";

        public static readonly string HUB_ROOT = ROOT + "/tasbeehashub";
        private static HttpClient _client;
        public static HttpClient Client
        {
            get
            {
                if (_client == null)
                {
                    _client = new HttpClient();
                }
                return _client;
            }
        }


        private static HubConnection _connection;
        public static HubConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    _connection = new HubConnectionBuilder()
                        .WithUrl(HUB_ROOT)
                        .Build();
                }
                return _connection;
            }
        }

        /// <summary>
        /// Sends a JSON body that holds only Text. The response body is read before the status
        /// check, but it is parsed only when the request succeeded.
        /// </summary>
        public static async Task<Tasbeeha.Mobile.Models.Tasbeeha> PostNewTasbeeha(string text)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(new { Text = text }), Encoding.UTF8, "application/json");

                var response = await Client.PostAsync(TASBEEHA_API_ROOT, content);

                var result = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Tasbeeha.Mobile.Models.Tasbeeha>(result);

                }
                return null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }

        }

        public static async Task<Tasbeeha.Mobile.Models.Tasbeeha> GetLastTasbeehaAsync()
        {


            try
            {
                var result = await Client.GetAsync(TASBEEHA_API_ROOT);
                if (!result.IsSuccessStatusCode) return null;

                var json = await result.Content.ReadAsStringAsync();
                // The endpoint returns a list, and its first item is taken. An empty array gives
                // null, the same result as a failed request.
                return JsonConvert.DeserializeObject<Tasbeeha.Mobile.Models.Tasbeeha[]>(json).FirstOrDefault();
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Looks up one tasbeeha by id. A not-found status and an exception both give null, so
        /// callers cannot tell them apart.
        /// </summary>
        public static async Task<Tasbeeha.Mobile.Models.Tasbeeha> GetTasbeehaAsync(string id)
        {
            try
            {
                var result = await Client.GetAsync(TASBEEHA_API_ROOT + $"/{id}");
                if (!result.IsSuccessStatusCode) return null;

                var json = await result.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<Tasbeeha.Mobile.Models.Tasbeeha>(json);
            }
            catch
            {
                return null;
            }
        }

        public static async Task CountUp(string tasbeehaId)
        {
            // StartAsync is called only from Disconnected, and a failure to start propagates to
            // the caller. If the state is Connecting or Reconnecting, nothing is started, and the
            // Connected check below then skips the send.
            if (Connection.State == HubConnectionState.Disconnected)
            {
                await Connection.StartAsync();
            }

            if (Connection.State == HubConnectionState.Connected)
            {
                await Connection.SendAsync("CountUp", tasbeehaId);
            }
        }

        public static async Task ConnectToSignalR()
        {
            if (Connection.State == HubConnectionState.Disconnected)
            {
                await Connection.StartAsync();
            }
        }

        /// <summary>
        /// Registers a handler that receives a tasbeeha id and its new count for each "Count" hub
        /// message.
        /// </summary>
        public static void AttachCountAction(Action<string, int> countAction)
        {
            Connection.On<string, int>("Count", countAction);
        }
    }
}
