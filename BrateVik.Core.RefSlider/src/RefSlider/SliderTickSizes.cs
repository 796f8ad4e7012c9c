/*
 * Lists the tick sizes a slider can use, None through Labeled.
 */
namespace BrateVik.Core.RefSlider
{
    public enum SliderTickSizes
    {
        None,
        Small,
        Medium,
        Large,
        Labeled,
    }
}
