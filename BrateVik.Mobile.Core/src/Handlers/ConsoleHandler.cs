/*
 * Exposes two JavaScript-style console calls, "logInfo" and "logError", that write a bridged
 * message to the app log. Each one formats the message with a scope label, writes it on a
 * thread-pool task and answers the caller with true once the write has finished.
 */
using System;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Handlers
{
    [Handler("console", "global")]
    public sealed class ConsoleHandler : Handler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => "global";

        [HandlerMethod("logInfo")]
        public async Task<JToken> LogInfo(ConsoleDataModel model)
        {
            // Awaiting the task means the caller gets its reply only after the log call has run,
            // and any exception thrown by the log call surfaces here.
            await Task.Factory.StartNew(() =>
            {
                App.LogInfo($"console.log: ({model.Scope.SelfOrDefault(Scope)}): {model.Message}");
            });
            // The bool converts implicitly to a JToken value.
            return true;
        }

        [HandlerMethod("logError")]
        public async Task<JToken> LogError(ConsoleDataModel model)
        {
            await Task.Factory.StartNew(() =>
            {
                App.LogError($"console.error: ({model.Scope.SelfOrDefault(Scope)}): {model.Message}. {model.Error}");
            });
            return true;
        }
    }
}
