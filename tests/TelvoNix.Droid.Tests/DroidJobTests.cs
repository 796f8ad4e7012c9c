/*
 * Checks the bridge jobs that end on the device: hardware, recent activities, dialogs, UI state,
 * intents, sub web views, sign-in, local and push notifications, and the shared content provider.
 * Each test posts page messages, then inspects what the app asked of Android: started intents,
 * shown dialogs, pending alarms, active notifications and evaluated scripts. Posts that block
 * until the user acts run on Task.Run while the test clicks or closes the dialog or activity.
 * WaitFor covers work the app finishes after answering, and counts taken before acting keep other
 * tests' intents, dialogs and scripts out of the checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using BrateVik.Mobile.Core.Droid.WebActivity;
using BrateVik.Mobile.Core.Models.Hardware;
using BrateVik.Mobile.LocalNotification;
using BrateVik.Mobile.LocalNotification.Droid;
using BrateVik.Mobile.PushNotification;
using Newtonsoft.Json.Linq;
using Plugin.Firebase.CloudMessaging;
using Xunit;
using static TelvoNix.Droid.Tests.StartedApp;

namespace TelvoNix.Droid.Tests
{
    /// <summary>The jobs that end on the device (the Android stand-in records what the app asked of it), from the started app.</summary>
    public class DroidJobTests
    {
        /// <summary>
        /// Waits until some intent has been started after index from and returns the newest one.
        /// Each call in a test therefore sees the latest intent, even though earlier ones remain in
        /// the list.
        /// </summary>
        static Intent LastIntent(int from) => WaitFor(() => Instrumentation.StartedIntents.Skip(from).LastOrDefault(), x => x != null);

        /// <summary>
        /// Returns the first dialog shown after index from. Passing the start count plus one, two
        /// or three picks a test's second, third or fourth dialog.
        /// </summary>
        static AlertDialog NewDialog(int from) => WaitFor(() => AlertDialog.Shown.Skip(from).FirstOrDefault(), x => x != null);

        [Fact]
        public void Device_features_answer_through_the_hardware_handler()
        {
            // Hardware messages take plain values as data, such as 200 for vibrate. With no
            // permission denied, the notification check reports notifications as enabled.
            Assert.Equal(true, Post("hardware", "global", "vibrate", 200).Resolved);
            Assert.Equal(true, (bool)Post("hardware", "global", "permission/notification/check").Resolved["isEnabled"]);
            // A permission not granted yet, which the user can still be asked for: the page is told to request it.
            With("ANDROID_DENIED_PERMISSIONS", "android.permission.POST_NOTIFICATIONS,android.permission.ACCESS_FINE_LOCATION", () =>
            {
                Assert.Equal((int)NotificationPermissionAction.Request, (int)Post("hardware", "global", "permission/notification/check").Resolved["actionRequired"]);
                Assert.Equal((int)GeolocationPermissionAction.Request, (int)Post("hardware", "global", "permission/location/check").Resolved["actionRequired"]);
            });
            With("ESSENTIALS_BAROMETER", "1013.25", () =>
            {
                // The barometer reading is answered as it is, whether or not an argument is given.
                Assert.Equal(1013.25, (double)Post("hardware", "global", "get-relative-pressure", 1).Resolved);
                Assert.Equal(1013.25, (double)Post("hardware", "global", "get-relative-pressure").Resolved);
            });
            With("ESSENTIALS_LOCATION", "55.68,12.57", () =>
            {
                // Geolocation returns the set location, and placemark echoes the coordinates under
                // location. With location permission denied, geolocation is rejected.
                Assert.Equal(55.68, (double)Post("hardware", "global", "geolocation", new { accuracy = 4 }).Resolved["latitude"]);
                Assert.Equal(12.57, (double)Post("hardware", "global", "placemark", new { latitude = 55.68, longitude = 12.57 }).Resolved["location"]["longitude"]);
                With("ESSENTIALS_PERMISSION_LOCATIONWHENINUSE", "Denied", () => Assert.Equal("reject", Post("hardware", "global", "geolocation").Kind));
            });
        }

        [Fact]
        public void Recent_activities_are_kept_on_pause_paged_and_synced()
        {
            // The timestamp is taken in UTC while the device zone is Berlin. Equality after the
            // round trip shows the stored time is not shifted by the local offset.
            var id = Guid.NewGuid().ToString();
            var timestamp = DateTime.UtcNow;
            // On a device at UTC+1, with the timestamp in UTC as the page writes it.
            With("TZ", "Europe/Berlin", () =>
            {
                // TimeZoneInfo caches the local zone, so the cache is cleared after TZ changes,
                // both here and after leaving the block.
                TimeZoneInfo.ClearCachedData();
                Assert.Equal(true, Post("recentActivities", "global", "save", new { uniqueId = id, snapshotName = "R32 slider", timestamp, latitude = 55.68, longitude = 12.57, data = new { refId = "r32" } }).Resolved);
                // A save without uniqueId is rejected.
                Assert.Equal("reject", Post("recentActivities", "global", "save", new { snapshotName = "no id", scope = "refrigerants" }).Kind);
                // Pausing and resuming the main screen must keep the saved activity, which a range
                // of one day either side of now then finds.
                Launcher.CallActivityOnPause(MainScreen);
                Launcher.CallActivityOnResume(MainScreen);
                var byDate = Post("recentActivities", "global", "get-by-date", new { from = DateTime.Now.AddDays(-1), to = DateTime.Now.AddDays(1), pageSize = 10 }).Resolved;
                Assert.Contains(byDate["data"], x => (string)x["uniqueId"] == id && (string)x["data"]["refId"] == "r32" && (DateTimeOffset)x["timestamp"] == timestamp);
            });
            TimeZoneInfo.ClearCachedData();
            // A query for two days ago finds nothing, since the activity was saved now.
            Assert.Empty(Post("recentActivities", "global", "get-by-date", new { day = DateTime.Now.AddDays(-2) }).Resolved["data"]);

            // The radius is 500 m. 55.681,12.571 lies 0.001° of latitude (about 111 m) and 0.001°
            // of longitude (about 63 m at this latitude) from the saved point, roughly 127 m, so
            // it is found. 48.1,11.5 is hundreds of kilometres away, so it is not.
            With("ESSENTIALS_LOCATION", "55.681,12.571", () => Assert.Contains(Post("recentActivities", "global", "get-around", new { radiusMeters = 500 }).Resolved["data"], x => (string)x["uniqueId"] == id));
            With("ESSENTIALS_LOCATION", "48.1,11.5", () => Assert.DoesNotContain(Post("recentActivities", "global", "get-around", new { radiusMeters = 500 }).Resolved["data"], x => (string)x["uniqueId"] == id));

            // The first sync posts the snapshot, and the web API answers its GUID as created. The
            // second sync's created list no longer holds it, and the posted body is found among
            // the files the web API stored.
            Assert.Contains(id, Post("recentActivities", "global", "sync").Resolved["created"].Select(x => (string)x));
            Assert.Null(Post("recentActivities", "global", "sync").Resolved["created"]?.FirstOrDefault(x => (string)x == id));
            Assert.Contains(Directory.GetFiles(Path.Combine(ApiContent, "posted", "api", "global", "activity-snapshots")), x => File.ReadAllText(x).Contains(id));
        }

        [Fact]
        public void Dialogs_of_the_page_answer_with_the_button_clicked()
        {
            // The dialog count taken before posting anchors NewDialog. Each alert or confirm
            // answers only once its dialog is closed, so it runs on Task.Run.
            var dialogs = AlertDialog.Shown.Count;
            var alert = Task.Run(() => Post("ui", "global", "alert", new { subject = "Saved", message = "Your slider was saved." }));
            var dialog = NewDialog(dialogs);
            Assert.Equal(("Saved", "Your slider was saved.", "OK"), (dialog.Title, dialog.Message, dialog.GetButton(AlertDialog.ButtonPositive).Text));
            dialog.GetButton(AlertDialog.ButtonPositive).PerformClick();
            Assert.Equal(true, alert.Result.Resolved);

            // A destructive confirm has no positive button and puts the yes label on the neutral
            // button. Clicking the negative button resolves false.
            var confirm = Task.Run(() => Post("activity", "global", "confirm", new { message = "Delete?", yesButton = "Delete", noButton = "Keep", destructive = true }));
            dialog = NewDialog(dialogs + 1);
            Assert.Null(dialog.GetButton(AlertDialog.ButtonPositive));
            Assert.Equal("Delete", dialog.GetButton(AlertDialog.ButtonNeutral).Text);
            dialog.GetButton(AlertDialog.ButtonNegative).PerformClick();
            Assert.Equal(false, confirm.Result.Resolved);

            // Dismissed with the back key or a tap outside, as a dialog with no button clicked.
            alert = Task.Run(() => Post("ui", "global", "alert", new { message = "Saved" }));
            // Dismissing a dialog without a click resolves an alert as true and a confirm as
            // false.
            NewDialog(dialogs + 2).Dismiss();
            Assert.Equal(true, alert.Result.Resolved);
            confirm = Task.Run(() => Post("activity", "global", "confirm", new { message = "Delete?" }));
            NewDialog(dialogs + 3).Dismiss();
            Assert.Equal(false, confirm.Result.Resolved);
        }

        [Fact]
        public void The_web_activity_keeps_its_ui_state()
        {
            // Dark mode starts off and is switched back off after the check so later tests see it
            // off. The zoom level starts at 0.
            Assert.Equal(false, Post("ui", "global", "get-dark-mode-state").Resolved);
            Assert.Equal(true, Post("ui", "global", "set-dark-mode-state", new { enabled = true }).Resolved);
            Assert.Equal(true, Post("ui", "global", "get-dark-mode-state").Resolved);
            Post("ui", "global", "set-dark-mode-state", new { enabled = false });
            Assert.Equal(0, Post("ui", "global", "get-zoom-level").Resolved);

            // visibility hides the web view itself; it is made visible again afterwards.
            Post("ui", "global", "visibility", new { visible = false });
            Assert.Equal(Android.Views.ViewStates.Invisible, WebView.Visibility);
            Post("ui", "global", "visibility", new { visible = true });

            // While the page reports a modal as visible, back closes the modal through a
            // dispatched event instead of finishing the activity. The status is reset afterwards.
            Post("ui", "global", "status", new { modalVisible = true });
            var from = WebView.EvaluatedScripts.Count;
            MainScreen.OnBackPressed();
            Assert.Contains("dispatch(\"native.host.ui.modal.close\",null)", ScriptsSince(from));
            Assert.False(MainScreen.IsFinishing);
            Post("ui", "global", "status", new { modalVisible = false });

            // feedback raises the shown count by one, and report-bug raises the service's
            // OnWillInvoke event exactly once.
            var shown = Com.Instabug.Library.Instabug.ShownCount;
            Assert.Equal(true, Post("ui", "global", "feedback").Resolved);
            Assert.Equal(shown + 1, Com.Instabug.Library.Instabug.ShownCount);
            var willInvoke = 0;
            ((BrateVik.Mobile.Core.Droid.Services.InstabugService)BrateVik.Mobile.Core.App.Host.InstabugService).OnWillInvoke += (sender, e) => willInvoke++;
            Assert.Equal(true, Post("ui", "global", "report-bug").Resolved);
            Assert.Equal(1, willInvoke);
            var intents = Instrumentation.StartedIntents.Count;
            Assert.Equal(true, Post("ui", "global", "open-device-settings").Resolved);
            // open-device-settings opens the app's details page in settings, addressed by a
            // package uri.
            Assert.Equal(("android.settings.APPLICATION_DETAILS_SETTINGS", "package:com.telvonix.droid"), (LastIntent(intents).Action, LastIntent(intents).Data.ToString()));
        }

        [Fact]
        public void Sharing_mail_and_links_go_out_as_intents()
        {
            // Every later check in this test reads the newest intent started after this count.
            var from = Instrumentation.StartedIntents.Count;
            Assert.Equal(true, Post("ui", "global", "share-text", new { subject = "R32", body = "Dew point -10 °C" }).Resolved);
            // share-text starts a chooser whose ExtraIntent holds the send intent carrying the
            // body text.
            Assert.Equal("Dew point -10 °C", ((Intent)LastIntent(from).Extras[Intent.ExtraIntent]).GetStringExtra(Intent.ExtraText));
            Assert.Equal(true, Post("ui", "global", "send-email", new { recipients = new[] { "service@example.com" }, subject = "Help" }).Resolved);
            Assert.Equal(new[] { "service@example.com" }, (string[])LastIntent(from).Extras[Intent.ExtraEmail]);
            Assert.Equal(true, Post("ui", "global", "open-url", new { url = "https://example.com/manual" }).Resolved);
            Assert.Equal("https://example.com/manual", LastIntent(from).Data.ToString());

            // No app here opens the custom url: its fallback is opened.
            Assert.Equal(true, Post("ui", "global", "open-custom-url", new { url = "legacytool://open", fallbackUrl = "https://example.com/store" }).Resolved);
            // The custom scheme has no handler, so the fallback URL is opened later. WaitFor keeps
            // reading until the newest intent carries it.
            Assert.Equal("https://example.com/store", WaitFor(() => LastIntent(from).Data?.ToString(), x => x == "https://example.com/store"));

            // The web API serves this file at the datasheet URL. share-file downloads it into the
            // shared-files folder and shares it through the file provider's content uri.
            File.WriteAllText(Path.Combine(ApiContent, "api", "global", "datasheet.json"), "{\"pages\":2}");
            Assert.Equal(true, Post("ui", "global", "share-file", new { url = "http://localhost:5080/api/global/datasheet", fileName = "datasheet.json", title = "Datasheet" }).Resolved);
            Assert.Equal("{\"pages\":2}", File.ReadAllText(BrateVik.Mobile.Core.App.GetFilePath("shared-files", "datasheet.json")));
            Assert.Equal("content://com.telvonix.droid.fileProvider/shared-files/datasheet.json", ((Intent)LastIntent(from).Extras[Intent.ExtraIntent]).Extras[Intent.ExtraStream].ToString());
        }

        [Fact]
        public void A_sub_web_view_hands_its_result_back()
        {
            // waitUntilClosed makes the post answer only when the sub web view closes, so it runs
            // on Task.Run. The sub activity is awaited until its title is set and its page has
            // fully loaded.
            var opened = Task.Run(() => Post("ui", "global", "open-sub-webview", new { url = "file:///android_asset/web-app/index.html", title = "Help", waitUntilClosed = true }));
            var sub = WaitFor(() => Instrumentation.Activities.OfType<SubWebActivity>().LastOrDefault(), x => x?.SupportActionBar?.Title != null && x.UIWebView.Progress == 100);
            Assert.Equal("Help", sub.SupportActionBar.Title);

            // A page of another origin that the sub web view is led to gets no answer.
            sub.UIWebView.LoadUrl("http://localhost:5080/api/global/region-info");
            // A close message from the other origin's page gets no answer, so the open post is
            // still pending after 500 ms.
            sub.UIWebView.InvokeJavascriptInterface("JsToNativeMessageHandler", "postMessage", "{id: 1, handler: 'activity', scope: 'help', method: 'close', data: {accepted: false}}", "*");
            Assert.False(opened.Wait(500));
            // Going back returns to the app's page. Its close message ends the sub activity and
            // hands accepted back as the result.
            sub.UIWebView.GoBack();

            sub.UIWebView.InvokeJavascriptInterface("JsToNativeMessageHandler", "postMessage", "{id: 1, handler: 'activity', scope: 'help', method: 'close', data: {accepted: true}}", "*");

            Assert.Equal(true, (bool)opened.Result.Resolved["accepted"]);
            Assert.True(sub.IsDestroyed);
        }

        [Fact]
        public void Sign_in_gives_tokens_that_authorize_forwarded_requests()
        {
            // Login resolves with an Exception field that must be absent or JSON null.
            var login = Post("auth", "global", "login").Resolved;
            Assert.Null(login["Exception"]?.Type == JTokenType.Null ? null : login["Exception"]);
            var identity = (string)Post("auth", "global", "get-identity-token").Resolved["identityToken"];
            // The identity token's middle part is base64url. It is padded to a multiple of four (a
            // 10-character part becomes 12) and mapped from -_ to +/ before decoding, then checked
            // for the signed-in user's email.
            Assert.Contains("engineer@example.com", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(identity.Split('.')[1].PadRight((identity.Split('.')[1].Length + 3) / 4 * 4, '=').Replace('-', '+').Replace('_', '/'))));
            Assert.NotEmpty((string)Post("auth", "global", "get-access-token").Resolved["accessToken"]);

            // A forwarded request carries the access token, and the web API logs that token's sub
            // and aud claims next to the path.
            Post("http", "ambassador", "get", new { endpoint = "profile" });
            Assert.Contains("GET /api/ambassador/profile user=auth0|engineer@example.com aud=http://localhost:5080/api", File.ReadAllText(Path.Combine(ApiContent, "requests.log")));

            Assert.Equal(true, Post("auth", "global", "logout").Resolved);
            // After logout, no access token can be obtained.
            Assert.Equal("reject", Post("auth", "global", "get-access-token").Kind);
        }

        [Fact]
        public void Local_notifications_are_posted_when_due_and_cancelled()
        {
            var manager = (NotificationManager)MainApplication.GetSystemService(Context.NotificationService);
            var alarms = (AlarmManager)MainApplication.GetSystemService(Context.AlarmService);
            // create answers with the notification id. The one due in 1 s is posted shortly after,
            // and the one due in 60 s stays as a pending alarm whose NOTIFICATION_ID extra holds
            // its id.
            var soon = (int)Post("notification", "global", "create", new { headline = "Service due", bodyText = "Unit 4", referenceId = "unit-4", seconds = 1, url = "/spare-parts" }).Resolved;
            var later = (int)Post("notification", "global", "create", new { headline = "Check leaks", referenceId = "unit-5", seconds = 60 }).Resolved;
            Assert.Contains(alarms.PendingAlarms, x => x.Intent.GetIntExtra("NOTIFICATION_ID", -1) == later);

            var posted = WaitFor(() => manager.GetActiveNotifications().FirstOrDefault(x => x.Id == soon), x => x != null);
            Assert.Equal("Service due", posted.Notification.Extras.GetString(Android.App.Notification.ExtraTitle));

            // cancel-all removes the pending alarm and deletes the saved id file.
            Post("notification", "global", "cancel-all");
            WaitFor(() => alarms.PendingAlarms, x => !x.Any(a => a.Intent.GetIntExtra("NOTIFICATION_ID", -1) == later));
            Assert.False(File.Exists(BrateVik.Mobile.Core.App.GetFilePath("local-notifications", "localNotificationIds.json")));

            // Another scope's record outlives this scope's cancel-all, so its own cancel-all still finds it.
            var service = ((ILocalNotificationHost)BrateVik.Mobile.Core.App.Host).LocalNotificationService;
            // Lists the reference ids in the saved notification record, sorted and joined by
            // commas, or gives an empty string when there is no record.
            string Saved() => string.Join(",", LocalNotificationHelper.GetSavedNotificationIdsAsync().Result?.Select(x => x.ReferenceId).OrderBy(x => x) ?? Enumerable.Empty<string>());
            // A spare-parts notification made through the service and a global one made through
            // the bridge are both saved. The bridge's cancel-all then removes only unit-6, and the
            // spare-parts cancel-all removes the remaining alarm.
            var other = service.Create("Valve shipped", "Order 7", "order-7", "spare-parts", timerSec: 60);
            Post("notification", "global", "create", new { headline = "Check leaks", referenceId = "unit-6", seconds = 60 });
            Assert.Equal("order-7,unit-6", WaitFor(Saved, x => x == "order-7,unit-6"));
            Post("notification", "global", "cancel-all");
            Assert.Equal("order-7", WaitFor(Saved, x => x == "order-7"));
            service.CancelAll("spare-parts");
            Assert.DoesNotContain(WaitFor(() => alarms.PendingAlarms, x => !x.Any(a => a.Intent.GetIntExtra("NOTIFICATION_ID", -1) == other)), a => a.Intent.GetIntExtra("NOTIFICATION_ID", -1) == other);

            // A later start posts to the same channel.
            var restarted = new DroidLocalNotificationService(MainApplication, typeof(TelvoNix.Droid.Activities.MainActivity));
            // A new service instance, as after a restart, posts to the first notification's
            // channel; that notification is then cancelled.
            var again = restarted.Create("Service due", "Unit 4", "unit-4", "global");
            Assert.Equal(posted.Notification.ChannelId, manager.GetActiveNotifications().First(x => x.Id == again).Notification.ChannelId);
            restarted.Cancel(again);

            // With navigation ready, sending the posted notification's content intent dispatches a
            // navigate to its url /spare-parts.
            Post("navigation", "global", "navigation-ready", true);
            var from = WebView.EvaluatedScripts.Count;
            posted.Notification.ContentIntent.Send();
            Assert.Contains(WaitFor(() => ScriptsSince(from).ToList(), x => x.Any(s => s.Contains(".navigate"))), x => x.Contains("\"route\":\"/spare-parts\""));
            Instrumentation.Activities.Last().Finish();
        }

        [Fact]
        public void Push_topics_follow_the_stored_topics_and_the_culture()
        {
            var manager = ((IPushNotificationHost)BrateVik.Mobile.Core.App.Host).FirebaseSubscriptionManager;
            // Storing $fcmTopics subscribes the stored topic plus broadcast, broadcast~android and
            // broadcast~ followed by the culture: four topics in all while the culture is en.
            Post("store", "app", "set", new { data = new { key = "$fcmTopics", value = new[] { "alerts" } } });
            WaitFor(() => manager.SubscribedTopics, x => x.Length == 4);
            Assert.Equal(new[] { "alerts", "broadcast", "broadcast~android", "broadcast~en" }, manager.SubscribedTopics.OrderBy(x => x));

            // Changing the culture to de swaps broadcast~en for broadcast~de; the culture is then
            // set back to en.
            Post("store", "global", "set", new { data = new { key = "$culture", value = "de" } });
            Assert.Contains("broadcast~de", WaitFor(() => manager.SubscribedTopics, x => x.Contains("broadcast~de") && !x.Contains("broadcast~en")));
            Assert.DoesNotContain("broadcast~en", manager.SubscribedTopics);
            Post("store", "global", "set", new { data = new { key = "$culture", value = "en" } });

            Post("navigation", "global", "navigation-ready", true);
            var from = WebView.EvaluatedScripts.Count;
            // Once navigation is ready, tapping a push notification with a url in its data
            // navigates the page to that route.
            CrossFirebaseCloudMessaging.Current.OnNotificationTapped(new FCMNotification("New episode", null, new System.Collections.Generic.Dictionary<string, string> { ["url"] = "/podcast/7" }));
            Assert.Contains("dispatch(\"native.host.ui.global.navigate\",{\"route\":\"/podcast/7\",\"isInternalTraffic\":false})", ScriptsSince(from));
        }

        [Fact]
        public void Shared_values_are_kept_by_the_app_content_provider()
        {
            // Values of the universal scope are kept by the content provider as JSON, so a query
            // through the provider reads the string back with its quotes.
            Assert.Equal(true, Post("store", "universal", "set", new { data = new { key = "units", value = "imperial" } }).Resolved);
            Assert.Equal("imperial", (string)Post("store", "universal", "get", new { data = new { key = "units" } }).Resolved);
            var cursor = MainApplication.ContentResolver.Query(Android.Net.Uri.Parse("content://telvonix.universalkeyvalueprovider.reftools/universal_settings/units"), null, null, null, null);
            cursor.MoveToFirst();
            Assert.Equal("\"imperial\"", cursor.GetString(cursor.GetColumnIndex("value")));
        }
    }
}
