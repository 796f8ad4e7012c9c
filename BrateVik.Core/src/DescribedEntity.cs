/*
 * Serves as the base for classes that carry a describer attribute on their type, and reads that
 * attribute through reflection to expose its id, name, sort order, metadata and UI option. The
 * static helpers scan an assembly for types that bear the attribute. They return either the
 * attributes, sorted by SortOrder and then Name, or one new instance of each type, keyed by the
 * describer Id without regard to case. When no assembly is given, the scan uses the attribute
 * type's assembly, or the interface's assembly for GetEntities.
 */
using BrateVik.Core.Models.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BrateVik.Core
{
	public abstract class DescribedEntity<TDescriberAttributeType> where TDescriberAttributeType : class, IEntityDescriber
	{
		private TDescriberAttributeType _describer;

		public TDescriberAttributeType Describer
		{
			get
			{
				// The lookup passes inherit=true, so a subclass without its own attribute picks up
				// its base class's attribute. A found attribute is cached, but a type without one
				// repeats the lookup on every access.
				if (_describer == null && GetType().GetCustomAttributes(typeof(TDescriberAttributeType), true).FirstOrDefault() is TDescriberAttributeType describerAttribute)
					_describer = describerAttribute;
				return _describer;
			}
		}

		public Dictionary<string, object> Metadata => Describer.GetMetadata();

		public UIOptionModel ToUIOption()
		{
			// Returns null when the type carries no describer.
			return Describer?.ToUIOption();
		}

		public static Dictionary<string, UIOptionModel> GetOptions()
		{
			// ToDictionary throws on duplicate keys, and keys ignore case, so describers with Ids
			// "Meter" and "meter" collide.
			return GetDescribers().ToDictionary(x => x.Id, x => x.ToUIOption(), StringComparer.OrdinalIgnoreCase);
		}

		public static Dictionary<string, InterfaceType> GetEntities<EntityType, InterfaceType>()
			where EntityType : DescribedEntity<TDescriberAttributeType>, InterfaceType
		{
			return GetEntities<EntityType, InterfaceType>(typeof(InterfaceType).Assembly);
		}

		public static Dictionary<string, InterfaceType> GetEntities<EntityType, InterfaceType>(Assembly assembly)
			where EntityType : DescribedEntity<TDescriberAttributeType>, InterfaceType
		{
			var describedType = typeof(InterfaceType);
			var types = GetDescribedTypes(assembly).ToArray();
			return GetEntities<EntityType, InterfaceType>(types);
		}

		public static Dictionary<string, InterfaceType> GetEntities<EntityType, InterfaceType>(Type[] types)
			where EntityType : DescribedEntity<TDescriberAttributeType>, InterfaceType
		{
			var entities = new List<EntityType>();
			var describerType = typeof(TDescriberAttributeType);

			foreach (var type in types)
			{
				// Each type needs a parameterless constructor and must be assignable to
				// EntityType, or this line throws.
				var entity = (EntityType)Activator.CreateInstance(type);
				entities.Add(entity);
			}
			// SortOrder decides first and Name breaks ties; entities with equal Ids in any casing
			// make ToDictionary throw.
			return entities.OrderBy(x => x.Describer.SortOrder)
			             .ThenBy(x => x.Describer.Name)
			             .ToDictionary(
				             x => x.Describer.Id,
				             x => (InterfaceType)x,
				             StringComparer.OrdinalIgnoreCase);
		}

		public static List<TDescriberAttributeType> GetDescribers(Assembly assembly = null)
		{
			var describerType = typeof(TDescriberAttributeType);
			if (assembly == null)
				assembly = describerType.Assembly;

			var describers = new List<TDescriberAttributeType>();

			foreach (var type in assembly.GetTypes())
			{
				var attributes = type.GetCustomAttributes(describerType, true);
				// When a type carries several matching attributes, only the first one counts.
				if (attributes.Length > 0 && attributes.First() is TDescriberAttributeType describerAttribute)
				{
					describers.Add(describerAttribute);
				}
			}

			return describers.OrderBy(x => x.SortOrder)
			                 .ThenBy(x => x.Name)
			                 .ToList();
		}

		/// <summary>
		/// Enumeration is lazy: the assembly is scanned only when the result is iterated, and again
		/// on each iteration.
		/// </summary>
		public static IEnumerable<Type> GetDescribedTypes(Assembly assembly = null)
		{
			var describerType = typeof(TDescriberAttributeType);
			if (assembly == null)
				assembly = describerType.Assembly;

			foreach (var type in assembly.GetTypes())
			{
				if (type.GetCustomAttributes(describerType, true).Length > 0)
				{
					yield return type;
				}
			}
		}
	}
}
