/*
 * Configures the Instabug SDK and exposes its bug reporter. Initialize builds the SDK with
 * automatic invocation turned off and routes the SDK's invoke and dismiss callbacks into static
 * events. Each instance re-raises those events as OnWillInvoke and OnDidDismiss until Dispose
 * unsubscribes it. The static helpers run SDK UI calls on the main thread through ExeOnMainThread.
 */
using Com.Instabug.Bug;
using Com.Instabug.Library;
using Com.Instabug.Library.Invocation;
using Com.Instabug.Library.Invocation.Util;
using Com.Instabug.Library.Logging;
using Com.Instabug.Library.UI.Onboarding;
using Com.Instabug.Library.Visualusersteps;
using BrateVik.Mobile.Core.Services;
using Java.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Droid.Services
{
    public class InstabugService : IInstabugService
    {
        /// <summary>
        /// Last normalized culture given to SetLocale, used to skip repeated calls with the same
        /// value.
        /// </summary>
        private static string CurrentCultureIso;

        public static event EventHandler OnInstabugWillInvoke;
        public static event EventHandler OnInstabugDidDismiss;

        /// <summary>
        /// Invocation events are None in both the builder and BugReporting, so the reporter opens
        /// only through SetInvocationEvents or the Show helpers.
        /// </summary>
        public static void Initialize(Android.App.Application context, string instabugToken)
        {
            new Instabug.Builder(context, instabugToken)
               .SetViewHierarchyState(Feature.State.Disabled)
               .SetInvocationEvents(InstabugInvocationEvent.None)
               .Build();

            Instabug.SetTrackingUserStepsState(Feature.State.Disabled);
            Instabug.SetReproStepsState(State.Disabled);
            Instabug.SetColorTheme(InstabugColorTheme.InstabugColorThemeDark);

            Instabug.SetWelcomeMessageState(WelcomeMessage.State.Disabled);
            BugReporting.SetFloatingButtonEdge(InstabugFloatingButtonEdge.Right);
            BugReporting.SetFloatingButtonOffset(120);
            BugReporting.SetInvocationEvents(InstabugInvocationEvent.None);
            BugReporting.SetShakingThreshold(500);
            BugReporting.SetAttachmentTypesEnabled(true, false, false, false);
            BugReporting.SetAutoScreenRecordingEnabled(false);

            // Each callback raises the matching static event with a null sender and null args, so
            // every subscribed instance hears it.
            BugReporting.SetOnDismissCallback(new InstabugCallback(() =>
            {
                OnInstabugDidDismiss?.Invoke(null, null);
            }));

            BugReporting.SetOnInvokeCallback(new InstabugCallback(() =>
            {
                OnInstabugWillInvoke?.Invoke(null, null);
            }));
        }

        public event EventHandler OnWillInvoke;
        public event EventHandler OnDidDismiss;

        /// <summary>
        /// Subscribing to static events keeps this instance reachable until Dispose removes the
        /// handlers.
        /// </summary>
        public InstabugService()
        {
            InstabugService.OnInstabugWillInvoke += InstabugService__OnInstabugWillInvoke;
            InstabugService.OnInstabugDidDismiss += InstabugService__OnInstabugDidDismiss;
        }

        private void InstabugService__OnInstabugWillInvoke(object sender, EventArgs e)
        {
            this.OnWillInvoke?.Invoke(sender, e);
        }

        private void InstabugService__OnInstabugDidDismiss(object sender, EventArgs e)
        {
            this.OnDidDismiss?.Invoke(sender, e);
        }

        public void Dispose()
        {
            InstabugService.OnInstabugWillInvoke -= InstabugService__OnInstabugWillInvoke;
            InstabugService.OnInstabugDidDismiss -= InstabugService__OnInstabugDidDismiss;
        }

        /// <summary>
        /// The list always holds exactly one value. Passing false sends None and turns the floating
        /// button off.
        /// </summary>
        public static Task SetInvocationEvents(bool floatingButton)
        {
            var events = new List<InstabugInvocationEvent>();
            if (floatingButton)
            {
                events.Add(InstabugInvocationEvent.FloatingButton);
            }
            else
            {
                events.Add(InstabugInvocationEvent.None);
            }

            return ExeOnMainThread(() =>
            {
                BugReporting.SetInvocationEvents(events.ToArray());
            });
        }

        public static void SetLocale(string cultureIso)
        {
            // Input is trimmed and lower-cased before the comparison, so "en-US " and "en-us"
            // count as the same culture.
            cultureIso = cultureIso?.Trim().ToLower();
            if (cultureIso == CurrentCultureIso)
            {
                return;
            }

            // Stored before the try, so a culture whose locale fails is not retried on the next
            // identical call.
            CurrentCultureIso = cultureIso;

            // Any exception while building or applying the locale is swallowed, which leaves the
            // SDK locale as it was.
            try
            {
                var cultureIsoComponents = cultureIso?.Split('-');
                Locale locale = null;
                // "fr" makes Locale("fr"), while "en-us" makes Locale("en", "US") with the region
                // upper-cased. Any components after the second are ignored.
                if (cultureIsoComponents.Length == 1)
                {
                    locale = new Locale(cultureIsoComponents[0]);
                }
                else if (cultureIso.Length > 1)
                {
                    locale = new Locale(cultureIsoComponents[0], cultureIsoComponents[1].ToUpper());
                }

                Instabug.SetLocale(locale);
            }
            catch { }
        }

        public static Task Show()
        {
            return ExeOnMainThread(Instabug.Show);
        }

        public static Task ReportBug()
        {
            return ExeOnMainThread(() =>
            {
                BugReporting.Show(0);
            });
        }

        /// <summary>
        /// Forwards to the static Show, so callers using IInstabugService get the same main-thread
        /// dispatch.
        /// </summary>
        public Task Invoke()
        {
            return InstabugService.Show();
        }

        public void LogInfo(string info)
        {
            InstabugLog.I(info);
        }

        public void LogError(string info)
        {
            InstabugLog.E(info);
        }

        /// <summary>
        /// The returned task completes only after the action has run on the main thread, and it
        /// faults with the action's exception if that throws. On success the result is always true.
        /// </summary>
        private static async Task<bool> ExeOnMainThread(Action action)
        {
            var tcs = new TaskCompletionSource<bool>();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            await tcs.Task;
            return true;
        }
    }
}
