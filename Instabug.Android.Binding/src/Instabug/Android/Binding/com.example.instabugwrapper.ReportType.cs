/*
 * Exposes a Java enum with four constants (BUG, FEEDBACK, OTHER, QUESTION) to managed code, along
 * with its nested Companion and WhenMappings classes. Every class here keeps its own static
 * JniPeerMembers table, keyed by its JNI class name, and all field reads, static calls and object
 * creation go through that table. Constant properties read the Java static field on every access
 * and pass the returned local reference to GetObject, which yields the managed wrapper. ValueOf,
 * Values and Entries call the Java enum's static methods and convert their results; of these, only
 * ValueOf allocates a Java reference of its own, a string that it frees. The internal handle
 * constructors are how the runtime wraps Java references it already holds, while Companion also
 * has a public constructor that creates a new Java object.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Instabug.Android.Binding
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType']"
	[global::Android.Runtime.Register ("com/example/instabugwrapper/ReportType", DoNotGenerateAcw=true)]
	public sealed class ReportType : global::Java.Lang.Enum
	{


		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType']/field[@name='BUG']"
		[Register ("BUG")]
		public static global::Instabug.Android.Binding.ReportType Bug {
			// Each read does a new JNI static field lookup and caches nothing, so repeated reads
			// each cost a JNI call. The id joins the Java field name to its type descriptor with a
			// dot, which is the key format the static field accessor resolves.
			get {
				const string __id = "BUG.Lcom/example/instabugwrapper/ReportType;";
				// GetObjectValue returns a JNI local reference to the constant stored in the Java
				// field BUG.
				var __obj = _members.StaticFields.GetObjectValue (__id);
				// TransferLocalRef hands that reference to GetObject, which finds or creates the
				// managed wrapper and releases the local reference, so the caller has nothing to
				// free.
				return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.ReportType> (__obj.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType']/field[@name='FEEDBACK']"
		[Register ("FEEDBACK")]
		public static global::Instabug.Android.Binding.ReportType Feedback {
			// Same steps as Bug, with the id naming the FEEDBACK field; a typo in the name or
			// descriptor shows up only at runtime, when the field lookup runs.
			get {
				const string __id = "FEEDBACK.Lcom/example/instabugwrapper/ReportType;";
				var __obj = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.ReportType> (__obj.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType']/field[@name='OTHER']"
		[Register ("OTHER")]
		public static global::Instabug.Android.Binding.ReportType Other {
			// Reads the OTHER field the same way.
			get {
				const string __id = "OTHER.Lcom/example/instabugwrapper/ReportType;";
				var __obj = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.ReportType> (__obj.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType']/field[@name='QUESTION']"
		[Register ("QUESTION")]
		public static global::Instabug.Android.Binding.ReportType Question {
			// Reads the QUESTION field the same way; these four properties are the only constants
			// this class binds.
			get {
				const string __id = "QUESTION.Lcom/example/instabugwrapper/ReportType;";
				var __obj = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.ReportType> (__obj.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JNI class handle of the Java enum class, held by _members. The new modifier hides the
		/// member of the same name on the Java.Lang.Enum base, and callers must not delete this
		/// handle.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives base-class helpers this class's member table, so their field and method lookups
		/// target the Java enum class rather than java.lang.Enum.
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
		/// Together with ThresholdType, names the Java class and managed type this wrapper is bound
		/// to; the base runtime reads this pair when resolving calls on an instance.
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
		/// Managed half of that pair, which is the typeof(ReportType) passed in when _members was
		/// built.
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
		/// GetObject builds wrappers through this constructor when a returned handle has no managed
		/// peer yet; transfer tells it whether to take ownership of javaReference.
		/// </summary>
		internal ReportType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType']/method[@name='getEntries' and count(parameter)=0]"
		public static unsafe global::Kotlin.Enums.IEnumEntries Entries {
			// Register sits on the getter because the Java side exposes this property as the
			// static method getEntries.
			[Register ("getEntries", "()Lkotlin/enums/EnumEntries;", "")]
			get {
				const string __id = "getEntries.()Lkotlin/enums/EnumEntries;";
				try {
					// The call passes no arguments, and GetObject takes over the result's local
					// reference, so the empty finally has nothing to release.
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					return global::Java.Lang.Object.GetObject<global::Kotlin.Enums.IEnumEntries> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/example/instabugwrapper/ReportType;", "")]
		public static unsafe global::Instabug.Android.Binding.ReportType ValueOf (string value)
		{
			// The key is the Java method name, a dot, then the JNI signature: one java.lang.String
			// in, one ReportType out.
			const string __id = "valueOf.(Ljava/lang/String;)Lcom/example/instabugwrapper/ReportType;";

			// Creates a Java string local reference from value; this method owns it, and finally
			// deletes it.
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				// One-slot argument buffer on the stack, valid only for the duration of this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_value);
				// The Java valueOf matches the constant name exactly. ValueOf("QUESTION") yields
				// the same Java constant as Question, while a name that matches no constant makes
				// the Java call fail with an exception.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Instabug.Android.Binding.ReportType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Runs on success and on exception alike, so the Java string reference is freed
				// either way.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/example/instabugwrapper/ReportType;", "")]
		public static unsafe global::Instabug.Android.Binding.ReportType[] Values ()
		{
			const string __id = "values.()[Lcom/example/instabugwrapper/ReportType;";
			try {
				// values() returns a new Java array that holds every constant of the enum.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// GetArray builds a managed ReportType array from it, wrapping each element as the
				// given element type, and TransferLocalRef releases the Java array reference.
				return (global::Instabug.Android.Binding.ReportType[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Instabug.Android.Binding.ReportType));
			} finally {
			}
		}

		/// <summary>
		/// Per-class lookup table keyed by the JNI class name. Every field read and static call
		/// above resolves its id through this table, so the name must match the Java class exactly.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/example/instabugwrapper/ReportType", typeof (ReportType));


		// Metadata.xml XPath class reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType.Companion']"
		[global::Android.Runtime.Register ("com/example/instabugwrapper/ReportType$Companion", DoNotGenerateAcw=true)]
		public sealed class Companion : global::Java.Lang.Object
		{
			/// <summary>
			/// Handle of the Java class ReportType$Companion; the $ marks a nested class in JNI
			/// names.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Points this wrapper's inherited helpers at Companion's own table instead of the
			/// outer enum's.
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
			/// Class side of the Companion binding pair that the base runtime reads.
			/// </summary>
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
			/// Wraps an existing Java Companion reference; unlike the public constructor below, it
			/// creates no Java object.
			/// </summary>
			internal Companion (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Kept separate from the outer ReportType table, so Companion's construction targets
			/// its own Java class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/example/instabugwrapper/ReportType$Companion", typeof (Companion));

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType.Companion']/constructor[@name='ReportType.Companion' and count(parameter)=1 and parameter[1][@type='kotlin.jvm.internal.DefaultConstructorMarker']]"
			[Register (".ctor", "(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", "")]
			public unsafe Companion (global::Kotlin.Jvm.Internal.DefaultConstructorMarker _constructor_marker)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// If the handle is already set, a Java object already backs this wrapper, and
				// returning here keeps a second one from being created.
				if (Handle != IntPtr.Zero)
					return;

				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null marker is sent as a null Java reference; otherwise the marker's own
					// handle is passed.
					__args [0] = new JniArgumentValue ((_constructor_marker == null ? IntPtr.Zero : ((global::Java.Lang.Object) _constructor_marker).Handle));
					// Creation takes two steps. StartCreateInstance obtains the Java object for
					// this wrapper's runtime type, and the constructor signature selects which
					// Java constructor the second step runs.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", GetType (), __args);
					// FinishCreateInstance calls through this wrapper's handle, so SetHandle must
					// come first; TransferLocalRef lets the wrapper take over the local reference.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					// Runs the Java constructor with the same argument buffer.
					_members.InstanceMethods.FinishCreateInstance ("(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", this, __args);
				} finally {
					// Keeps the marker wrapper alive until the JNI calls that used its raw handle
					// have finished, so it cannot be finalized mid-call.
					global::System.GC.KeepAlive (_constructor_marker);
				}
			}

			// Metadata.xml XPath class reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType.Companion.WhenMappings']"
			[global::Android.Runtime.Register ("com/example/instabugwrapper/ReportType$Companion$WhenMappings", DoNotGenerateAcw=true)]
			public sealed class WhenMappings : global::Java.Lang.Object
			{
				/// <summary>
				/// Nested under Companion, this class binds no Java fields or methods; it exposes
				/// only the peer plumbing that every wrapper here shares.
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
				/// This is its only constructor and it is internal, so instances come only from the
				/// runtime wrapping Java references.
				/// </summary>
				internal WhenMappings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

				/// <summary>
				/// Table for the Java class ReportType$Companion$WhenMappings, distinct from
				/// Companion's table.
				/// </summary>
				static new readonly JniPeerMembers _members = new XAPeerMembers ("com/example/instabugwrapper/ReportType$Companion$WhenMappings", typeof (WhenMappings));

			}

		}


		// Metadata.xml XPath class reference: path="/api/package[@name='com.example.instabugwrapper']/class[@name='ReportType.WhenMappings']"
		[global::Android.Runtime.Register ("com/example/instabugwrapper/ReportType$WhenMappings", DoNotGenerateAcw=true)]
		public sealed class WhenMappings : global::Java.Lang.Object
		{
			/// <summary>
			/// Despite the same managed name, this is a different Java class from
			/// Companion.WhenMappings: this one is ReportType$WhenMappings, nested directly in the
			/// enum.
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
			/// Like the other WhenMappings, it can be constructed only from an existing Java
			/// reference.
			/// </summary>
			internal WhenMappings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Its own table, keyed by ReportType$WhenMappings.
			/// </summary>
			static new readonly JniPeerMembers _members = new XAPeerMembers ("com/example/instabugwrapper/ReportType$WhenMappings", typeof (WhenMappings));

		}

	}
}
