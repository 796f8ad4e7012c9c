/*
 * Exposes a Java enum and its nested State enum to managed code. The outer enum binds no constants
 * of its own, only the static Entries, ValueOf and Values calls. State adds BETA, DISABLED and
 * LIVE as properties that read the Java static fields on every access. Each class holds its own
 * JniPeerMembers table keyed by its JNI name, and all field reads and static calls go through that
 * table. Results come back as JNI local references that GetObject or GetArray take over, so only
 * ValueOf has a reference of its own to free.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Instabug.Android.Binding
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage']"
	[global::Android.Runtime.Register ("com/example/instabugwrapper/WelcomeMessage", DoNotGenerateAcw=true)]
	public sealed class WelcomeMessage : global::Java.Lang.Enum
	{

		/// <summary>
		/// Class handle for the outer Java enum WelcomeMessage, taken from _members; the new
		/// modifier hides the base-class member of that name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Base-class helpers use this table, so their lookups reach WelcomeMessage rather than
		/// java.lang.Enum.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2080:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Java-class half of the binding pair that the base runtime reads when resolving calls.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2080:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed half of the pair, the typeof(WelcomeMessage) given to _members.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2080:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Runtime entry point for wrapping a Java reference. With no public constructor and no
		/// bound constants, instances arrive only as results of calls such as ValueOf or Values.
		/// </summary>
		internal WelcomeMessage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage']/method[@name='getEntries' and count(parameter)=0]"
		public static unsafe global::Kotlin.Enums.IEnumEntries Entries {
			// Java exposes this property as the static method getEntries, which is why Register is
			// on the getter.
			[Register ("getEntries", "()Lkotlin/enums/EnumEntries;", "")]
			get {
				const string __id = "getEntries.()Lkotlin/enums/EnumEntries;";
				try {
					// Returns a Kotlin EnumEntries wrapper; GetObject consumes the local
					// reference, which leaves finally empty.
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					return global::Java.Lang.Object.GetObject<global::Kotlin.Enums.IEnumEntries> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/example/instabugwrapper/WelcomeMessage;", "")]
		public static unsafe global::Instabug.Android.Binding.WelcomeMessage ValueOf (string value)
		{
			// The id pairs the method name with a signature that takes a String and returns
			// WelcomeMessage.
			const string __id = "valueOf.(Ljava/lang/String;)Lcom/example/instabugwrapper/WelcomeMessage;";

			// Local Java string reference, owned here until finally deletes it.
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				// Argument buffer on the stack; its pointer must not outlive the call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_value);
				// Only a name that exactly matches a constant resolves; any other name ends in an
				// exception from the Java call.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// Passes the returned local reference to GetObject to obtain the managed wrapper.
				return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.WelcomeMessage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Deleted whether or not valueOf throws, so a failed lookup leaks no string
				// reference.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/example/instabugwrapper/WelcomeMessage;", "")]
		public static unsafe global::Instabug.Android.Binding.WelcomeMessage[] Values ()
		{
			const string __id = "values.()[Lcom/example/instabugwrapper/WelcomeMessage;";
			try {
				// Returns a fresh Java array of all constants on every call.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// Converted to a managed WelcomeMessage array; TransferLocalRef releases the Java
				// array.
				return (global::Instabug.Android.Binding.WelcomeMessage[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Instabug.Android.Binding.WelcomeMessage));
			} finally {
			}
		}

		/// <summary>
		/// Keyed by the outer class's JNI name; State below keeps a separate table for
		/// WelcomeMessage$State.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/example/instabugwrapper/WelcomeMessage", typeof (WelcomeMessage));


		// Metadata.xml XPath class reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage.State']"
		[global::Android.Runtime.Register ("com/example/instabugwrapper/WelcomeMessage$State", DoNotGenerateAcw=true)]
		public sealed class State : global::Java.Lang.Enum
		{


			// Metadata.xml XPath field reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage.State']/field[@name='BETA']"
			[Register ("BETA")]
			public static global::Instabug.Android.Binding.WelcomeMessage.State Beta {
				get {
					// Each access reads the Java static field BETA again. The id is the field
					// name, a dot, then the type descriptor of WelcomeMessage$State.
					const string __id = "BETA.Lcom/example/instabugwrapper/WelcomeMessage$State;";
					// Local reference to the constant, which GetObject on the next line frees
					// after wrapping.
					var __obj = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.WelcomeMessage.State> (__obj.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage.State']/field[@name='DISABLED']"
			[Register ("DISABLED")]
			public static global::Instabug.Android.Binding.WelcomeMessage.State Disabled {
				get {
					// Same steps as Beta, for the DISABLED field.
					const string __id = "DISABLED.Lcom/example/instabugwrapper/WelcomeMessage$State;";
					var __obj = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.WelcomeMessage.State> (__obj.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage.State']/field[@name='LIVE']"
			[Register ("LIVE")]
			public static global::Instabug.Android.Binding.WelcomeMessage.State Live {
				get {
					// Same steps again for LIVE; these three are the only State constants bound
					// here.
					const string __id = "LIVE.Lcom/example/instabugwrapper/WelcomeMessage$State;";
					var __obj = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.WelcomeMessage.State> (__obj.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Handle of WelcomeMessage$State, not of the outer enum.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Routes base-class field and method lookups to State's own table.
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2080:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Class half of State's binding pair.
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2080:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// Managed half of the pair: typeof(State).
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2080:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// GetObject uses this constructor when a returned State reference has no managed
			/// wrapper yet, for example when Beta is read.
			/// </summary>
			internal State (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage.State']/method[@name='getEntries' and count(parameter)=0]"
			public static unsafe global::Kotlin.Enums.IEnumEntries Entries {
				// Register sits on the getter because the Java member is the method getEntries.
				[Register ("getEntries", "()Lkotlin/enums/EnumEntries;", "")]
				get {
					const string __id = "getEntries.()Lkotlin/enums/EnumEntries;";
					try {
						// No-argument static call on State; GetObject consumes the result, so
						// finally is empty.
						var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
						return global::Java.Lang.Object.GetObject<global::Kotlin.Enums.IEnumEntries> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage.State']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/example/instabugwrapper/WelcomeMessage$State;", "")]
			public static unsafe global::Instabug.Android.Binding.WelcomeMessage.State ValueOf (string value)
			{
				// The signature returns WelcomeMessage$State, so this resolves State constants,
				// not the outer enum's.
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/example/instabugwrapper/WelcomeMessage$State;";

				// Java copy of value, freed in finally.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					// ValueOf("LIVE") returns the same Java constant that Live reads; a name
					// matching no State constant fails inside the Java call.
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.WelcomeMessage.State> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Frees the string on both the success and the exception path.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage.State']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/example/instabugwrapper/WelcomeMessage$State;", "")]
			public static unsafe global::Instabug.Android.Binding.WelcomeMessage.State[] Values ()
			{
				const string __id = "values.()[Lcom/example/instabugwrapper/WelcomeMessage$State;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// Builds a managed State array from the Java values() array and releases the
					// Java reference.
					return (global::Instabug.Android.Binding.WelcomeMessage.State[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Instabug.Android.Binding.WelcomeMessage.State));
				} finally {
				}
			}

			/// <summary>
			/// State's own table, keyed by its nested JNI name with $.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/example/instabugwrapper/WelcomeMessage$State", typeof (State));


			// Metadata.xml XPath class reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='WelcomeMessage.State.WhenMappings']"
			[global::Android.Runtime.Register ("com/example/instabugwrapper/WelcomeMessage$State$WhenMappings", DoNotGenerateAcw=true)]
			public sealed class WhenMappings : global::Java.Lang.Object
			{
				/// <summary>
				/// Binds no Java members; only the class handle and the peer plumbing are exposed.
				/// </summary>
				internal static new IntPtr class_ref {
					get {
						return _members.JniPeerType.PeerReference.Handle;
					}
				}

				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2080:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
				[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
				[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
				public override global::Java.Interop.JniPeerMembers JniPeerMembers {
					get { return _members; }
				}

				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2080:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
				[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
				[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
				protected override IntPtr ThresholdClass {
					get { return _members.JniPeerType.PeerReference.Handle; }
				}

				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2080:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2072:DynamicallyAccessedMemberTypes.PublicConstructors", Justification = "Java Interop Runtime")]
				[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
				[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
				protected override global::System.Type ThresholdType {
					get { return _members.ManagedPeerType; }
				}

				/// <summary>
				/// Internal only, so the runtime alone creates these wrappers, from existing Java
				/// references.
				/// </summary>
				internal WhenMappings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

				/// <summary>
				/// Table keyed by WelcomeMessage$State$WhenMappings.
				/// </summary>
				static readonly JniPeerMembers _members = new XAPeerMembers ("com/example/instabugwrapper/WelcomeMessage$State$WhenMappings", typeof (WhenMappings));

			}

		}

	}
}
