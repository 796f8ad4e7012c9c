/*
 * Lets the runtime map Java class names in one package to managed binding types. RegisterPackages
 * gives TypeManager the package prefix together with a lookup function. When a Java class from
 * that package needs a managed type, the lookup fills the name table on first use, searches it,
 * and loads the managed type by name. A name with no entry, or one that cannot be loaded, yields
 * null rather than an exception.
 */
namespace Java.Interop {

	internal class __TypeRegistrations {

		/// <summary>
		/// Table of 'javaName:managedName' pairs that stays null until the first lookup, so its
		/// strings are not allocated if no type in the package is ever resolved.
		/// </summary>
		static string[] package_com_example_instabugwrapper_mappings;

		/// <summary>
		/// The runtime cannot map this package's Java classes until this has run. The prefix array
		/// and converter array are parallel, so the converter at index 0 serves the package at
		/// index 0.
		/// </summary>
		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
				new string[] {
					"com/example/instabugwrapper",
				},
				new global::System.Converter<string, global::System.Type>[] {
					lookup_com_example_instabugwrapper_package,
				}
			);
		}

		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage ("Trimming", "IL2057")]
		static global::System.Type Lookup (string[] mappings, string javaType)
		{
			// TypeManager finds the entry whose Java half matches javaType and returns its managed
			// half; null means the class has no entry in this table.
			string managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			if (managedType == null)
				return null;
			// Type.GetType returns null when the named type cannot be loaded, so callers must
			// expect null from this path as well.
			return global::System.Type.GetType (managedType);
		}

		static global::System.Type lookup_com_example_instabugwrapper_package (string klass)
		{
			// The first call fills the table and later calls reuse it. For example,
			// 'com/example/instabugwrapper/BugReporting$Companion' pairs with the managed nested
			// type written BugReporting/Companion.
			if (package_com_example_instabugwrapper_mappings == null) {
				package_com_example_instabugwrapper_mappings = new string[] {
					"com/example/instabugwrapper/BugReporting:Instabug.Android.Binding.BugReporting",
					"com/example/instabugwrapper/BugReporting$Companion:Instabug.Android.Binding.BugReporting/Companion",
					"com/example/instabugwrapper/DismissType:Instabug.Android.Binding.DismissType",
					"com/example/instabugwrapper/DismissType$Companion:Instabug.Android.Binding.DismissType/Companion",
					"com/example/instabugwrapper/DismissType$Companion$WhenMappings:Instabug.Android.Binding.DismissType/Companion/WhenMappings",
					"com/example/instabugwrapper/DismissType$WhenMappings:Instabug.Android.Binding.DismissType/WhenMappings",
					"com/example/instabugwrapper/Feature:Instabug.Android.Binding.Feature",
					"com/example/instabugwrapper/Feature$State:Instabug.Android.Binding.Feature/State",
					"com/example/instabugwrapper/Feature$State$WhenMappings:Instabug.Android.Binding.Feature/State/WhenMappings",
					"com/example/instabugwrapper/InstabugColorTheme:Instabug.Android.Binding.InstabugColorTheme",
					"com/example/instabugwrapper/InstabugColorTheme$WhenMappings:Instabug.Android.Binding.InstabugColorTheme/WhenMappings",
					"com/example/instabugwrapper/InstabugFloatingButtonEdge:Instabug.Android.Binding.InstabugFloatingButtonEdge",
					"com/example/instabugwrapper/InstabugFloatingButtonEdge$WhenMappings:Instabug.Android.Binding.InstabugFloatingButtonEdge/WhenMappings",
					"com/example/instabugwrapper/InstabugInvocationEvent:Instabug.Android.Binding.InstabugInvocationEvent",
					"com/example/instabugwrapper/InstabugInvocationEvent$WhenMappings:Instabug.Android.Binding.InstabugInvocationEvent/WhenMappings",
					"com/example/instabugwrapper/InstabugLog:Instabug.Android.Binding.InstabugLog",
					"com/example/instabugwrapper/InstabugLog$Companion:Instabug.Android.Binding.InstabugLog/Companion",
					"com/example/instabugwrapper/InstabugSdk:Instabug.Android.Binding.InstabugSdk",
					"com/example/instabugwrapper/InstabugSdk$Builder:Instabug.Android.Binding.InstabugSdk/Builder",
					"com/example/instabugwrapper/InstabugSdk$Companion:Instabug.Android.Binding.InstabugSdk/Companion",
					"com/example/instabugwrapper/ReportType:Instabug.Android.Binding.ReportType",
					"com/example/instabugwrapper/ReportType$Companion:Instabug.Android.Binding.ReportType/Companion",
					"com/example/instabugwrapper/ReportType$Companion$WhenMappings:Instabug.Android.Binding.ReportType/Companion/WhenMappings",
					"com/example/instabugwrapper/ReportType$WhenMappings:Instabug.Android.Binding.ReportType/WhenMappings",
					"com/example/instabugwrapper/WelcomeMessage:Instabug.Android.Binding.WelcomeMessage",
					"com/example/instabugwrapper/WelcomeMessage$State:Instabug.Android.Binding.WelcomeMessage/State",
					"com/example/instabugwrapper/WelcomeMessage$State$WhenMappings:Instabug.Android.Binding.WelcomeMessage/State/WhenMappings",
				};
			}
			return Lookup (package_com_example_instabugwrapper_mappings, klass);
		}
	}
}
