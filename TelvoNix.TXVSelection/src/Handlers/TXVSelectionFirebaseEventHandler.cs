/*
 * Binds the base Firebase event handler to the txv-selection scope and this module's embedded
 * resources, the same pair the other handlers use.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using System.Collections.Concurrent;

namespace TelvoNix.TXVSelection.Handlers
{
    [HandlerAttribute("analytics", "txv-selection")]
    public class TXVSelectionFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => TXVSelectionModule.Scope;

        public override EmbeddedResourceProvider Providers => TXVSelectionModule.Providers;
    }
}
