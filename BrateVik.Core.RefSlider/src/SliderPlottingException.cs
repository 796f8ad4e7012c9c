/*
 * Exception for a failed slider plot. Its message is assembled once, at construction, from
 * whichever of these were supplied: the refrigerant name, the failing temperature or pressure, and
 * the query settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BrateVik.Core.Refrigerants.Models;

namespace BrateVik.Core
{
	public class SliderPlottingException : Exception
	{
		string _Message;

		public SliderPlottingException(string forRefrigerant, QueryModel withQuery, double? atTemperature = null, double? atPressure = null, Exception innerException = null)
			: base(null, innerException)
		{
			ForRefrigerant = forRefrigerant;
			WithQuery = withQuery;
			AtTemperature = atTemperature;
			AtPressure = atPressure;

			var messages = new List<string>();

			if (!string.IsNullOrWhiteSpace(forRefrigerant))
			{
				messages.Add($"Unable to produce slider for '{ForRefrigerant}'.");
			}

			// Temperature wins over pressure: when both are given, only the temperature sentence
			// appears.
			if (AtTemperature.HasValue)
			{
				messages.Add($"Field to calculate pressure for {AtTemperature.Value:R} K.");
			}
			else if (AtPressure.HasValue)
			{
				messages.Add($"Field to calculate temperature for {AtPressure.Value:R} Pa.");
			}
			if (withQuery != null)
			{
				messages.Add($"With: {withQuery.TemperatureUnit}/{withQuery.PressureUnit}/{withQuery.PressureCalculationPoint}/{withQuery.PressureReferencePoint}.");
			}

			// Parts are joined with single spaces, and with no name, point or query the message is
			// empty.
			_Message = string.Join(" ", messages);
		}

		public string ForRefrigerant { get; }
		public double? AtTemperature { get; }
		public double? AtPressure { get; }
		public QueryModel WithQuery { get; }

		public override string Message => _Message;
	}
}
