// The phone stand-in's host: it starts the app's launcher activity, runs the main thread's loop,
// shows the current page as text and takes typed touches (see README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Xamarin.Facebook.Ads;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;

namespace Android.App
{
    public sealed class Phone : SynchronizationContext
    {
        private static readonly TimeSpan CommandTimeout = TimeSpan.FromSeconds(20);
        private static readonly TimeSpan SettleTime = TimeSpan.FromMilliseconds(300);

        private readonly BlockingCollection<Action> _mainLoop = new BlockingCollection<Action>();
        private readonly ConditionalWeakTable<Element, ViewRenderer> _renderers = new ConditionalWeakTable<Element, ViewRenderer>();
        private int _operations;

        private Phone()
        {
        }

        public Activity Activity { get; private set; }

        private Xamarin.Forms.Application _application;

        /// <summary>The picture that the camera sees at the next scan; null: the scanner is closed.</summary>
        public static string CameraPicturePath { get; set; }

        /// <summary>Starts the activity that the app marks as its main launcher, as Android does.</summary>
        public static Phone Start(Assembly app)
        {
            var phone = new Phone();
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            phone.Activity = (Activity)Activator.CreateInstance(launcher);
            phone.Activity.Phone = phone;
            phone.Run(phone.Activity.Create);
            return phone;
        }

        /// <summary>Reads typed touches until "quit" or the end of input.</summary>
        public static int Main(Assembly app, TextReader input)
        {
            var phone = Start(app);
            for (var line = input.ReadLine(); line != null && line.Trim() != "quit"; line = input.ReadLine())
            {
                phone.Execute(line.Trim());
            }
            return 0;
        }

        public void Execute(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? "" : line.Substring(space + 1);
            switch (verb)
            {
                case "tap":
                    Run(() => Tap(argument));
                    break;
                case "type":
                    var equals = argument.IndexOf(" = ", StringComparison.Ordinal);
                    var text = equals < 0 ? "" : argument.Substring(equals + 3);
                    Run(() => FindEntry(equals < 0 ? argument : argument.Substring(0, equals)).Text = text);
                    break;
                case "enter":
                    Run(() => FindEntry(argument).SendCompleted());
                    break;
                case "photo":
                    Xamarin.Essentials.MediaPicker.GalleryPhotoPath = Path.GetFullPath(argument);
                    break;
                case "camera":
                    CameraPicturePath = Path.GetFullPath(argument);
                    break;
                case "show":
                    break;
                default:
                    Console.WriteLine("touches: tap TEXT, type PLACEHOLDER = TEXT, enter PLACEHOLDER, photo PATH, camera PATH, show, quit");
                    return;
            }
            Console.Write(SettledScreen());
        }

        /// <summary>The screen once it has stopped changing, as a person sees it after a touch (live counts arrive late).</summary>
        private string SettledScreen()
        {
            var deadline = DateTime.UtcNow + CommandTimeout;
            string settled = null, screen = null;
            while (DateTime.UtcNow < deadline)
            {
                Run(() => screen = Screen());
                if (screen == settled)
                    break;
                settled = screen;
                Thread.Sleep(SettleTime);
            }
            return screen;
        }

        /// <summary>The Shell's current page: a modal one on top, else its current content.</summary>
        public Page CurrentPage
        {
            get
            {
                var shell = (Shell)_application.MainPage;
                ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
                return shell.CurrentPage;
            }
        }

        internal void Show(Xamarin.Forms.Application application)
        {
            _application = application;
            Console.Write(SettledScreen());
        }

        private string Screen()
        {
            var page = CurrentPage;
            var screen = new StringWriter();
            screen.WriteLine($"== {page.Title}");
            if (page.ToolbarItems.Count > 0)
            {
                screen.WriteLine(string.Join(" ", page.ToolbarItems.Select(item => $"[{item.Text}]")));
            }
            foreach (var element in Elements(page))
            {
                CreateRenderer(element);
                switch (element)
                {
                    case Label label:
                        screen.WriteLine(label.FormattedText?.ToString() ?? label.Text);
                        break;
                    case Button button:
                        screen.WriteLine($"[{button.Text}]");
                        break;
                    case Entry entry:
                        screen.WriteLine($"<{entry.Placeholder}> = {entry.Text}");
                        break;
                    case ZXingBarcodeImageView qr:
                        screen.WriteLine($"qr: {qr.BarcodeFormat} {qr.BarcodeValue}");
                        break;
                    case View view when _renderers.TryGetValue(view, out var renderer) && renderer.Control is AdView ad:
                        screen.WriteLine($"ad: {ad.PlacementId} {ad.Size}");
                        break;
                }
            }
            return screen.ToString();
        }

        /// <summary>The renderer that the app exported for the element's type, made once as on the phone.</summary>
        private void CreateRenderer(Element element)
        {
            var rendererType = Registrar.Registered.GetHandlerType(element.GetType());
            if (rendererType == null || !(element is View view) || _renderers.TryGetValue(element, out _))
                return;
            var renderer = (ViewRenderer)Activator.CreateInstance(rendererType, Activity);
            _renderers.Add(element, renderer);
            renderer.SetElement(view);
        }

        public ViewRenderer GetRenderer(Element element) => _renderers.TryGetValue(element, out var renderer) ? renderer : null;

        public static IEnumerable<Element> Elements(Element parent)
        {
            foreach (var child in ((IElementController)parent).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Elements(child))
                    yield return descendant;
            }
        }

        private void Tap(string text)
        {
            var page = CurrentPage;
            var touchables = page.ToolbarItems.Select(item => (item.Text, item.Command, item.CommandParameter))
                .Concat(Elements(page).OfType<Button>().Select(button => (button.Text, button.Command, button.CommandParameter)))
                .Concat(Elements(page).OfType<Label>().SelectMany(label => label.GestureRecognizers.OfType<TapGestureRecognizer>()
                    .Select(tap => (label.Text, tap.Command, tap.CommandParameter))));
            var (_, command, parameter) = touchables.FirstOrDefault(touchable => touchable.Text == text);
            if (command == null || !command.CanExecute(parameter))
            {
                Console.WriteLine($"cannot execute: {text}");
                return;
            }
            command.Execute(parameter);
        }

        private Entry FindEntry(string placeholder) =>
            Elements(CurrentPage).OfType<Entry>().FirstOrDefault(entry => entry.Placeholder == placeholder)
            ?? throw new ArgumentException($"no entry <{placeholder}>");

        /// <summary>
        /// Runs the action on this main thread, then its loop until the async work that it started
        /// (async void commands count as operations) has finished, or the time-out.
        /// </summary>
        public void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                Invoke(action);
                var deadline = DateTime.UtcNow + CommandTimeout;
                while ((_operations > 0 || _mainLoop.Count > 0) && DateTime.UtcNow < deadline)
                {
                    if (_mainLoop.TryTake(out var next, 50))
                        Invoke(next);
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine($"error: {e.Message}");
            }
        }

        /// <summary>
        /// Unlike the base SynchronizationContext, which queues callbacks to the thread pool, Post
        /// adds them to this phone's main loop. They run only while Run is pumping that loop on its
        /// calling thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => _mainLoop.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        /// <summary>
        /// The base class does nothing here. Counting started and completed operations lets Run
        /// keep pumping until every async void method started under this context has finished.
        /// </summary>
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
    }
}
