/*
 * Gives the magnetic tool's assembly, an embedded-resource provider for it that is created on
 * first use and then reused, and the app-wide container.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System.Reflection;

namespace TelvoNix.MagneticTool;

public class MagneticToolModule
{
    private static EmbeddedResourceProvider _Providers;

    public static Assembly Assembly => typeof(MagneticToolModule).Assembly;

    public static EmbeddedResourceProvider Providers => _Providers ??= new EmbeddedResourceProvider(Assembly);

    public static Autofac.IContainer Container => App.Container;
}
