using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using TelvoNix.Droid;
using TelvoNix.Droid.Activities;

// Does Android's part and no more: creates the app and calls OnCreate, starts the main activity,
// waits for its page to load, then posts each line of standard input (one bridge message as JSON) to the web view's
// JsToNativeMessageHandler as the page does, and prints each script the app evaluates in the web
// view, and each dialog, intent and notification the app shows, starts or posts.
var instrumentation = new Instrumentation();
var app = Instrumentation.NewApplication(typeof(MainApp), null);
instrumentation.CallApplicationOnCreate(app);
var activity = (MainActivity)instrumentation.StartActivitySync(new Intent(app, typeof(MainActivity)));
var webView = activity.UIWebView;

// The scripts of the start first, then each one as it is evaluated.
var lastAnswer = DateTime.UtcNow;
var printedScripts = 0;
void PrintScripts()
{
	lock (Console.Out)
		for (var scripts = webView.EvaluatedScripts; printedScripts < scripts.Count; printedScripts++) Console.WriteLine("script: " + scripts[printedScripts]);
}
webView.ScriptEvaluated += (sender, script) =>
{
	lastAnswer = DateTime.UtcNow;
	PrintScripts();
};
PrintScripts();

var printed = new HashSet<object>();
var notifications = (NotificationManager)app.GetSystemService(Context.NotificationService);
var records = new Timer(_ =>
{
	var shown = AlertDialog.Shown.Select(x => (Key: (object)x, Text: $"dialog: {x.Title} | {x.Message} | {string.Join(" / ", new[] { AlertDialog.ButtonPositive, AlertDialog.ButtonNeutral, AlertDialog.ButtonNegative }.Select(x.GetButton).Where(b => b != null).Select(b => b.Text))}"))
		.Concat(Instrumentation.StartedIntents.Select(x => (Key: (object)x, Text: "intent: " + x)))
		.Concat(notifications.GetActiveNotifications().Select(x => (Key: (object)x.Notification, Text: $"notification {x.Id}: {x.Notification.Extras.GetString(Notification.ExtraTitle)} | {x.Notification.Extras.GetString(Notification.ExtraText)}")));
	foreach (var (key, text) in shown.ToList())
		if (printed.Add(key)) lock (Console.Out) Console.WriteLine(text);
}, null, 0, 100);

while (webView.Progress < 100) Thread.Sleep(50);
string line;
while ((line = Console.ReadLine()) != null)
{
	if (line.Trim().Length > 0) webView.InvokeJavascriptInterface("JsToNativeMessageHandler", "postMessage", line, "*");
}

// Input ended: wait until the app has been quiet for a second (at most 15 seconds).
var end = DateTime.UtcNow.AddSeconds(15);
while (DateTime.UtcNow - lastAnswer < TimeSpan.FromSeconds(1) && DateTime.UtcNow < end) Thread.Sleep(100);
Thread.Sleep(200);
