/*
 * Defines the attributes that tag each unit class with one member of its quantity's enum. Each
 * concrete attribute's constructor stores the enum value in Unit, copies its name into Id and
 * exposes its integer value as Key, so [PressureUnitDescriber(PressureUnit.Bar)] yields Id "Bar".
 * The abstract base allows one describer per class and lets Name fall back to Id. The pressure
 * variant also adds to GetMetadata whether PressureHelper counts the unit as absolute.
 */
using System;
using System.Collections.Generic;
using BrateVik.Core.Units.Helpers;

namespace BrateVik.Core.Units
{
    public class AreaUnitDescriberAttribute : UnitDescriberAttribute
    {
        public AreaUnitDescriberAttribute(AreaUnit unit)
        {
            Unit = unit;
            // Id comes from the enum name; for a value that is not a defined member, ToString
            // yields its number instead, such as "7".
            Id = Unit.ToString();
        }

        /// <summary>
        /// Unit has a public setter, but Id is set only in the constructor, so reassigning Unit
        /// changes Key while Id keeps the old name.
        /// </summary>
        public AreaUnit Unit { get; set; }
        /// <summary>
        /// Key is recomputed from Unit on every read, giving the enum's underlying integer.
        /// </summary>
        public override int Key => (int)Unit;
    }

    public class DistanceUnitDescriberAttribute : UnitDescriberAttribute
    {
        public DistanceUnitDescriberAttribute(DistanceUnit unit)
        {
            Unit = unit;
            Id = Unit.ToString();
        }

        public DistanceUnit Unit { get; set; }
        public override int Key => (int)Unit;
    }

    public class FlowUnitDescriberAttribute : UnitDescriberAttribute
    {
        public FlowUnitDescriberAttribute(FlowUnit unit)
        {
            Unit = unit;
            Id = Unit.ToString();
        }

        public FlowUnit Unit { get; set; }
        public override int Key => (int)Unit;
    }

    public class PartsPerNotationUnitDescriberAttribute : UnitDescriberAttribute
    {
        public PartsPerNotationUnitDescriberAttribute(PartsPerNotationUnit unit)
        {
            Unit = unit;
            Id = Unit.ToString();
        }

        public PartsPerNotationUnit Unit { get; set; }
        public override int Key => (int)Unit;
    }

    public class PowerUnitDescriberAttribute : UnitDescriberAttribute
    {
        public PowerUnitDescriberAttribute(PowerUnit unit)
        {
            Unit = unit;
            Id = Unit.ToString();
        }

        public PowerUnit Unit { get; set; }
        public override int Key => (int)Unit;
    }

    public class PressureUnitDescriberAttribute : UnitDescriberAttribute
    {
        public PressureUnitDescriberAttribute(PressureUnit unit)
        {
            Unit = unit;
            Id = Unit.ToString();
        }

        public PressureUnit Unit { get; set; }
        /// <summary>
        /// Evaluated by PressureHelper on every read, so it follows any later change to Unit.
        /// </summary>
        public bool IsAbsolute => PressureHelper.IsAbsoluteUnit(Unit);

        public override int Key => (int)Unit;

        public override Dictionary<string, object> GetMetadata()
        {
            var baseMetadata = base.GetMetadata();
            // The indexer overwrites any "isAbsolute" entry the base already returned; Add would
            // throw on a duplicate key instead.
            baseMetadata["isAbsolute"] = IsAbsolute;
            return baseMetadata;
        }
    }

    public class TemperatureUnitDescriberAttribute : UnitDescriberAttribute
    {
        public TemperatureUnitDescriberAttribute(TemperatureUnit unit)
        {
            Unit = unit;
            Id = Unit.ToString();
        }

        public TemperatureUnit Unit { get; set; }
        public override int Key => (int)Unit;
    }

    public class RotationalSpeedUnitDescriberAttribute : UnitDescriberAttribute
    {
        public RotationalSpeedUnitDescriberAttribute(RotationalSpeedUnit unit)
        {
            Unit = unit;
            Id = Unit.ToString();
        }

        public RotationalSpeedUnit Unit { get; set; }
        public override int Key => (int)Unit;
    }

    /// <summary>
    /// The derived describer attributes inherit this usage, so a class can carry only one of each
    /// kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public abstract class UnitDescriberAttribute : EntityDescriberAttribute
    {
        private string _Name;
        public override string Name
        {
            // Until a Name is assigned, reads return Id; assigning null brings that fallback back.
            get => _Name ?? Id;
            set => _Name = value;
        }
    }
}
