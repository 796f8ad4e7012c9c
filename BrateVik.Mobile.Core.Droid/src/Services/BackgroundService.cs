/*
 * Runs caller work under a partial wake lock and stops it once the app has been in the background
 * for over three minutes. RunAsync starts the action and a one-second monitor loop side by side.
 * The two share the wake lock, the cancellation source and the ended/expired flags. The static
 * InBackground property feeds the monitor through _InBackgroundSince.
 */
using Android.App;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core.Droid.Services
{
    public class BackgroundService : IBackgroundService
    {
        private const string _DefaultTaskName = "RALNEZO_Background_Task";

        private static bool _InBackground;
        private static DateTime? _InBackgroundSince;

        /// <summary>
        /// Setting true stamps the current time and setting false clears it, so the limit counts
        /// from the latest move to the background, not from the start of a task.
        /// </summary>
        public static bool InBackground
        {
            get => _InBackground;
            set
            {
                _InBackground = value;
                _InBackgroundSince = value ? DateTime.Now : null;
            }
        }

        public async Task RunAsync(Func<CancellationToken, Task> action, Func<Task> onEnded = null, Func<Task> onExpiring = null, Action<Exception> onError = null, string taskName = _DefaultTaskName)
        {
            var powerManager = (Android.OS.PowerManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.PowerService);
            // Only the default name gets a 10-character random suffix, which gives each
            // default-named run its own wake lock tag.
            taskName = taskName == _DefaultTaskName ? $"{taskName}_{RandomGenerator.String(10)}" : taskName;
            var wakeLock = powerManager.NewWakeLock(Android.OS.WakeLockFlags.Partial, taskName);
            wakeLock.Acquire();
            var taskEnded = false;
            var taskExpired = false;
            var cancellationTokenSource = new CancellationTokenSource();
            var backgroundDate = DateTime.Now;

            // StartNew with an async lambda yields a Task<Task>. Awaiting the outer task waits
            // only until the lambda first awaits, so RunAsync returns while the action still runs.
            await Task.Factory.StartNew(async () =>
            {
                try
                {
                    await action.Invoke(cancellationTokenSource.Token);
                }
                catch (Exception ex)
                {
                    onError?.Invoke(ex);
                    throw ex;
                }
                finally
                {
                    taskEnded = true;
                    // Locking on the wake lock stops this release and disposal from interleaving
                    // with the monitor's cancel and release. Nulling the source turns the
                    // monitor's later cancel into a no-op.
                    lock (wakeLock)
                    {
                        if (wakeLock.IsHeld)
                            wakeLock.Release();
                        cancellationTokenSource?.Dispose();
                        cancellationTokenSource = null;
                    }
                    if (onEnded != null)
                        await onEnded.Invoke();
                }
            });

            await Task.Factory.StartNew(async () =>
            {
                while (!taskEnded && !taskExpired)
                {
                    await Task.Delay(1000);

                    if (_InBackgroundSince.HasValue)
                    {
                        var inBackgroundTime = DateTime.Now - _InBackgroundSince.Value;
                        // For example, entering the background 181 seconds ago gives TotalMinutes
                        // of about 3.02. The task then expires: the flag stops this loop, the
                        // token is cancelled and the lock is freed.
                        if (inBackgroundTime.TotalMinutes > 3)
                        {
                            taskExpired = true;
                            onExpiring?.Invoke();
                            lock (wakeLock)
                            {
                                cancellationTokenSource?.Cancel();
                                if (wakeLock.IsHeld)
                                    wakeLock.Release();
                            }
                        }
                    }
                }
            });
        }
    }
}
