/*
 * Builds and caches, for each measurement category, a lookup from each unit enum value to one
 * IUnit object, and derives from these lookups a single UI model of selectable options. Each
 * category dictionary sits behind its own Lazy field, which runs a loader method on first access.
 * The public properties and the GetUnit overloads only read through those fields. The UI model is
 * a further Lazy that, when first read, forces all eight unit caches to load, turns each unit into
 * a UIOptionModel through Options, and adds options built directly from four enum types through
 * EnumsOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVik.Core.Models.UI;
using BrateVik.Core.Units.Area;
using BrateVik.Core.Units.Distance;
using BrateVik.Core.Units.Flow;
using BrateVik.Core.Units.PartsPerNotation;
using BrateVik.Core.Units.Power;
using BrateVik.Core.Units.Pressure;
using BrateVik.Core.Units.RotationalSpeed;
using BrateVik.Core.Units.Temperature;

namespace BrateVik.Core.Units
{
    /// <summary>
    /// Every member is static, so all callers share one set of caches no matter how many instances
    /// exist.
    /// </summary>
    public class RALNEZOUnitsNavigator
    {
        #region Lazy UIModel
        /// <summary>
        /// Static field initializers run in textual order, so when this lambda is created the unit
        /// cache fields declared below are still null. It works only because Lazy defers the lambda
        /// until the first Value read, which happens after the type initializer has finished.
        /// Evaluating the lambda eagerly at this point would hit a NullReferenceException.
        /// </summary>
        private static readonly Lazy<Models.UI.UIModel> UIModelCache = Lazy(() => new Models.UI.UIModel
        {
            PressureUnits = Options(PressureUnitsCache),
            TemperatureUnits = Options(TemperatureUnitsCache),
            DistanceUnits = Options(DistanceUnitsCache),
            AreaUnits = Options(AreaUnitsCache),
            FlowUnits = Options(FlowUnitsCache),
            PowerUnits = Options(PowerUnitsCache),
            GaugeTypes = EnumsOptions<GaugeType>(),
            GwpArs = EnumsOptions<GWPAR>(),
            PressureCalculationPoints = EnumsOptions<PressureCalculationPoint>(),
            PressureReferencePoints = EnumsOptions<PressureReferencePoint>(),
            PartsPerNotationUnits = Options(PartsPerNotationUnitsCache),
            RotationalSpeedUnits = Options(RotationalSpeedUnitsCache),
        });

        /// <summary>
        /// The first read builds the whole model and loads every unit dictionary along the way.
        /// Later reads return that same model object.
        /// </summary>
        public static Models.UI.UIModel UIModel { get { return UIModelCache.Value; } }
        /// <summary>
        /// Makes one option per enum name. Enum.GetNames returns the names sorted by their
        /// underlying value, and each name's position in that array becomes its SortOrder. For an
        /// enum declared as A = 5, B = 2, the result is b (Key 2, SortOrder 0) and a (Key 5,
        /// SortOrder 1). Names that share a value each get their own option with the same Key.
        /// </summary>
        public static Dictionary<string, UIOptionModel> EnumsOptions<EnumType>() where EnumType : Enum
        {
            var enumType = typeof(EnumType);
            var names = Enum.GetNames(enumType);
            // The (int) cast unboxes the boxed enum returned by Enum.Parse. That succeeds only
            // when the enum's underlying type is int; an enum based on byte or long makes it throw
            // InvalidCastException.
            var options = names.Select((name, index) => new { name, index }).Select(x => new UIOptionModel
                                                                                         {
                                                                                             // important this is like other options
                                                                                             Key = (int)Enum.Parse(enumType, x.name),
                                                                                             Id = x.name.ToLower(),
                                                                                             SortOrder = x.index,
                                                                                             Name = x.name,
                                                                                         });
            // Ids are lowercased names and the dictionary compares keys ignoring case. Two enum
            // names that differ only in case therefore collide, and ToDictionary throws
            // ArgumentException. A lookup with "B" or "b" finds the same option.
            return options.ToDictionary(x => x.Id, StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Reads source.Value, so this loads the category if it has not been loaded yet. Only the
        /// dictionary values are used; the enum keys are dropped and each option's Id becomes its
        /// new key.
        /// </summary>
        private static Dictionary<string, UIOptionModel> Options<Key, Value>(Lazy<Dictionary<Key, Value>> source) where Value : IUnit
        {
            // Sorting by SortOrder and then Name only fixes the order in which entries are added.
            // Dictionary does not promise to enumerate in insertion order, so the order is carried
            // by the SortOrder on each option. Two units whose Id values match ignoring case make
            // ToDictionary throw ArgumentException, which surfaces when UIModel is first read.
            return source.Value.Values.Select(x => x.ToUIOption()).OrderBy(x => x.SortOrder).ThenBy(x => x.Name).ToDictionary(x => x.Id, StringComparer.OrdinalIgnoreCase);
        }

        private static Lazy<T> Lazy<T>(Func<T> loadFunction)
        {
            // This constructor uses LazyThreadSafetyMode.ExecutionAndPublication. Each factory
            // therefore runs at most once across threads, and the instance keeps either its result
            // or the exception the factory threw, rethrowing that exception on every later Value
            // read.
            return new Lazy<T>(loadFunction);
        }
        #endregion

        #region Lazy Units
        /// <summary>
        /// Each category follows the same pattern: a private Lazy field wrapping a loader, and a
        /// public property returning the single cached dictionary. Every caller gets the same
        /// mutable instance, so an entry one caller adds or removes changes what GetUnit and all
        /// other callers see. An already built UI model is not affected, because it holds converted
        /// options rather than this dictionary.
        /// </summary>
        private static readonly Lazy<Dictionary<PressureUnit, IUnit>> PressureUnitsCache = Lazy<Dictionary<PressureUnit, IUnit>>(LoadPressureUnits);
        public static Dictionary<PressureUnit, IUnit> PressureUnits { get { return PressureUnitsCache.Value; } }

        private static readonly Lazy<Dictionary<TemperatureUnit, IUnit>> TemperatureUnitsCache = Lazy<Dictionary<TemperatureUnit, IUnit>>(LoadTemperatureUnits);
        public static Dictionary<TemperatureUnit, IUnit> TemperatureUnits { get { return TemperatureUnitsCache.Value; } }

        private static readonly Lazy<Dictionary<DistanceUnit, IUnit>> DistanceUnitsCache = Lazy<Dictionary<DistanceUnit, IUnit>>(LoadDistanceUnits);
        public static Dictionary<DistanceUnit, IUnit> DistanceUnits { get { return DistanceUnitsCache.Value; } }

        private static readonly Lazy<Dictionary<AreaUnit, IUnit>> AreaUnitsCache = Lazy<Dictionary<AreaUnit, IUnit>>(LoadAreaUnits);
        public static Dictionary<AreaUnit, IUnit> AreaUnits { get { return AreaUnitsCache.Value; } }

        private static readonly Lazy<Dictionary<FlowUnit, IUnit>> FlowUnitsCache = Lazy<Dictionary<FlowUnit, IUnit>>(LoadFlowUnits);
        public static Dictionary<FlowUnit, IUnit> FlowUnits { get { return FlowUnitsCache.Value; } }

        private static readonly Lazy<Dictionary<PowerUnit, IUnit>> PowerUnitsCache = Lazy<Dictionary<PowerUnit, IUnit>>(LoadPowerUnits);
        public static Dictionary<PowerUnit, IUnit> PowerUnits { get { return PowerUnitsCache.Value; } }

        private static readonly Lazy<Dictionary<PartsPerNotationUnit, IUnit>> PartsPerNotationUnitsCache = Lazy<Dictionary<PartsPerNotationUnit, IUnit>>(LoadPartsPerNotationUnits);
        public static Dictionary<PartsPerNotationUnit, IUnit> PartsPerNotationUnits { get { return PartsPerNotationUnitsCache.Value; } }

        /// <summary>
        /// As with the other categories, the loader does not run until this property, GetUnit, or
        /// the UI model first reads the Lazy field.
        /// </summary>
        private static readonly Lazy<Dictionary<RotationalSpeedUnit, IUnit>> RotationalSpeedUnitsCache = Lazy<Dictionary<RotationalSpeedUnit, IUnit>>(LoadRotationalSpeedUnits);
        public static Dictionary<RotationalSpeedUnit, IUnit> RotationalSpeedUnits { get { return RotationalSpeedUnitsCache.Value; } }

        #endregion

        /// <summary>
        /// Overload resolution on the enum parameter type picks the category. The first call in a
        /// category triggers that category's loader. An enum value that has no entry in its loader,
        /// such as one made by casting an arbitrary integer, makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static IUnit GetUnit(PressureUnit pressureUnit) => PressureUnits[pressureUnit];
        public static IUnit GetUnit(TemperatureUnit temperatureUnit) => TemperatureUnits[temperatureUnit];
        public static IUnit GetUnit(DistanceUnit distanceUnit) => DistanceUnits[distanceUnit];
        public static IUnit GetUnit(AreaUnit areaUnit) => AreaUnits[areaUnit];
        public static IUnit GetUnit(FlowUnit flowUnit) => FlowUnits[flowUnit];
        public static IUnit GetUnit(PowerUnit powerUnit) => PowerUnits[powerUnit];
        public static IUnit GetUnit(PartsPerNotationUnit partsPerNotationUnit) => PartsPerNotationUnits[partsPerNotationUnit];
        public static IUnit GetUnit(RotationalSpeedUnit rotationalSpeedUnit) => RotationalSpeedUnits[rotationalSpeedUnit];

        #region Unit Loaders
        /// <summary>
        /// Each loader builds its dictionary through a collection initializer, which calls Add for
        /// every entry. A repeated key therefore throws ArgumentException on first access, and Lazy
        /// rethrows that exception on every later access. Because the loader runs only once, each
        /// unit object here is created once and shared by all callers.
        /// </summary>
        private static Dictionary<PressureUnit, IUnit> LoadPressureUnits() => new Dictionary<PressureUnit, IUnit>
                                                                              {
                                                                                  { PressureUnit.Bar, new Bar() },
                                                                                  { PressureUnit.KPa, new KPa() },
                                                                                  { PressureUnit.MmHg, new MmHg() },
                                                                                  { PressureUnit.MPa, new MPa() },
                                                                                  { PressureUnit.MumHg, new MumHg() },
                                                                                  { PressureUnit.Psi, new Psi() },
                                                                                  { PressureUnit.At, new At() },
                                                                                  { PressureUnit.Atm, new Atm() },
                                                                                  { PressureUnit.Pascal, new Pascal() },
                                                                                  { PressureUnit.InHg, new InHg() },
                                                                              };

        /// <summary>
        /// Has three entries, so the temperature option dictionary in the UI model also has three
        /// entries, one per unit listed here.
        /// </summary>
        private static Dictionary<TemperatureUnit, IUnit> LoadTemperatureUnits() => new Dictionary<TemperatureUnit, IUnit>
                                                                                    {
                                                                                        { TemperatureUnit.Kelvin, new Kelvin() },
                                                                                        { TemperatureUnit.Celsius, new Celsius() },
                                                                                        { TemperatureUnit.Fahrenheit, new Fahrenheit() },
                                                                                    };

        private static Dictionary<DistanceUnit, IUnit> LoadDistanceUnits() => new Dictionary<DistanceUnit, IUnit>
                                                                              {
                                                                                  { DistanceUnit.Mile, new Mile() },
                                                                                  { DistanceUnit.Millimeter, new Millimeter() },
                                                                                  { DistanceUnit.Inch, new Inch() },
                                                                                  { DistanceUnit.Feet, new Feet() },
                                                                                  { DistanceUnit.Kilometer, new Kilometer() },
                                                                                  { DistanceUnit.Meter, new Meter() },
                                                                              };

        private static Dictionary<AreaUnit, IUnit> LoadAreaUnits() => new Dictionary<AreaUnit, IUnit>
                                                                      {
                                                                          { AreaUnit.SqrM, new SqrM() },
                                                                          { AreaUnit.SqrFt, new SqrFt() },
                                                                      };

        /// <summary>
        /// The number of entries here sets both how many FlowUnit values GetUnit accepts and how
        /// many flow options the UI model offers.
        /// </summary>
        private static Dictionary<FlowUnit, IUnit> LoadFlowUnits() => new Dictionary<FlowUnit, IUnit>
                                                                      {
                                                                          { FlowUnit.LpM, new LpM() },
                                                                          { FlowUnit.M3pH, new M3pH() },
                                                                          { FlowUnit.LpH, new LpH() },
                                                                          { FlowUnit.USGpM, new USGpM() },
                                                                          { FlowUnit.UKGpM, new UKGpM() },
                                                                          { FlowUnit.LpS, new LpS() },
                                                                          { FlowUnit.M3pDay, new M3pDay() },
                                                                          { FlowUnit.M3pM, new M3pM() },
                                                                          { FlowUnit.M3pS, new M3pS() },
                                                                          { FlowUnit.USGpH, new USGpH() },
                                                                      };

        private static Dictionary<PowerUnit, IUnit> LoadPowerUnits() => new Dictionary<PowerUnit, IUnit>
                                                                        {
                                                                            { PowerUnit.W, new W() },
                                                                            { PowerUnit.MW, new MW() },
                                                                            { PowerUnit.KW, new KW() },
                                                                            { PowerUnit.HP, new HP() },
                                                                            { PowerUnit.BTUpH, new BTUpH() },
                                                                            { PowerUnit.TR, new TR() },
                                                                        };

        /// <summary>
        /// Has a single entry, so the matching UI option dictionary has one option and GetUnit
        /// accepts only PpM for this category.
        /// </summary>
        private static Dictionary<PartsPerNotationUnit, IUnit> LoadPartsPerNotationUnits() => new Dictionary<PartsPerNotationUnit, IUnit>
                                                                                              {
                                                                                                  { PartsPerNotationUnit.PpM, new PpM() },
                                                                                              };

        /// <summary>
        /// Likewise has one entry, so RpM is the only rotational speed value GetUnit can resolve
        /// without throwing.
        /// </summary>
        private static Dictionary<RotationalSpeedUnit, IUnit> LoadRotationalSpeedUnits() => new Dictionary<RotationalSpeedUnit, IUnit>
                                                                                            {
                                                                                                { RotationalSpeedUnit.RpM, new RpM() },
                                                                                            };
        #endregion

    }
}
