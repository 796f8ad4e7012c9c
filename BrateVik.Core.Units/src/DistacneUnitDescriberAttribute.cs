/*
 * Attribute that describes a distance unit, taking its Id from the enum member's name and its Key
 * from the enum's integer value.
 */
namespace BrateVik.Core.Units
{
    /// <summary>
    /// 距離の単位の属性
    /// </summary>
    public class DistacneUnitDescriberAttribute : UnitDescriberAttribute
    {
        public DistacneUnitDescriberAttribute(DistanceUnit unit)
        {
            Unit = unit;
            // Unit must be assigned first because Id is built from it, so renaming a DistanceUnit
            // member changes the Id.
            Id = Unit.ToString();
        }

        /// <summary>
        /// 単位
        /// </summary>
        public DistanceUnit Unit { get; set; }

        /// <summary>
        /// Enum用のKey
        /// </summary>
        public override int Key => (int)Unit;
    }
}
