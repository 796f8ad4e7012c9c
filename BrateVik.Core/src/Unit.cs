/*
 * Serves as the base for units defined by a factor to SI: ToSI multiplies by it and FromSI
 * divides, both rounded to 5 decimals, so with factor 1000 the value 2.5 becomes 2500.
 */
using System;

namespace BrateVik.Core
{
	public abstract class Unit<DescriberAttributeType> :
		DescribedEntity<DescriberAttributeType>, IUnit
		where DescriberAttributeType : EntityDescriberAttribute
	{
		public abstract double UnitToSIConversionRate { get; }

		public virtual double FromSI(double valInSIUnit)
		{
			return Math.Round(valInSIUnit / UnitToSIConversionRate, 5);
		}

		public virtual double ToSI(double val)
		{
			return Math.Round(val * UnitToSIConversionRate, 5);
		}
	}
}
