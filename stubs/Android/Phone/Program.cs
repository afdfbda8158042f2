// The phone stand-in's start: the app's Android head, touched from standard input.
using System;

return Android.App.Phone.Main(typeof(Tasbeeha.Mobile.Droid.Resource).Assembly, Console.In);
