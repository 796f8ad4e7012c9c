using Autofac;
using BrateVik.Core.RefSlider;

namespace TelvoNix.RefSlider.Droid
{
    /// <summary>
    /// Registers the refrigerant slider provider, over the units and refrigerants providers the
    /// refrigerants module registers.
    /// </summary>
    public class RefSliderModuleInitializer : IModuleInitializer
    {
        public void Initialize(ContainerBuilder builder)
        {
            builder.RegisterType<RALNEZORefSliderProvider>().As<IDCSRefSliderProvider>().SingleInstance();
        }
    }
}
