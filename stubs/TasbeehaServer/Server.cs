// Stand-in for the app's server: a small working replacement that keeps the tasbeehas in memory.
// Run: dotnet run --project stubs/TasbeehaServer --urls http://127.0.0.1:5080
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;

namespace TasbeehaServer
{
    public class Tasbeeha
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public int Count { get; set; }

        public DateTimeOffset CreatedAt { get; set; }
    }

    public class NewTasbeeha
    {
        public string Text { get; set; }
    }

    public class TasbeehaHub : Hub
    {
        private readonly ConcurrentDictionary<string, Tasbeeha> _tasbeehas;

        public TasbeehaHub(ConcurrentDictionary<string, Tasbeeha> tasbeehas) => _tasbeehas = tasbeehas;

        /// <summary>Raises the count by one and tells every client; an unknown id changes nothing.</summary>
        public Task CountUp(string id)
        {
            if (id == null || !_tasbeehas.TryGetValue(id, out var tasbeeha))
                return Task.CompletedTask;

            int count;
            lock (tasbeeha)
            {
                count = ++tasbeeha.Count;
            }
            return Clients.All.SendAsync("Count", id, count);
        }
    }

    public static class Server
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSingleton(new ConcurrentDictionary<string, Tasbeeha>());
            // The app keeps its connection alive every 10 minutes, so the hub waits as long.
            builder.Services.AddSignalR(options => options.ClientTimeoutInterval = TimeSpan.FromMinutes(10));

            var app = builder.Build();
            app.MapGet("/api/v1/tasbeehas", (ConcurrentDictionary<string, Tasbeeha> tasbeehas) =>
                tasbeehas.Values.OrderByDescending(t => t.CreatedAt).ToArray());
            app.MapGet("/api/v1/tasbeehas/{id}", (string id, ConcurrentDictionary<string, Tasbeeha> tasbeehas) =>
                tasbeehas.TryGetValue(id, out var tasbeeha) ? Results.Ok(tasbeeha) : Results.NotFound());
            app.MapPost("/api/v1/tasbeehas", (NewTasbeeha request, ConcurrentDictionary<string, Tasbeeha> tasbeehas) =>
            {
                var tasbeeha = new Tasbeeha { Id = Guid.NewGuid().ToString(), Text = request.Text, CreatedAt = DateTimeOffset.UtcNow };
                tasbeehas[tasbeeha.Id] = tasbeeha;
                return tasbeeha;
            });
            app.MapHub<TasbeehaHub>("/tasbeehashub");
            return app;
        }

        public static void Main(string[] args) => Build(args).Run();
    }
}
