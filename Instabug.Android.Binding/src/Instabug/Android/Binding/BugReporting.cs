/*
 * Exposes a Java bug-reporting settings class to managed code by forwarding each call over JNI.
 * Every static method of BugReporting packs its arguments into a stack buffer of JniArgumentValue.
 * It then invokes the Java static method with the same name and signature through the shared
 * _members table. The nested Companion does the same with nonvirtual instance calls on its own
 * Java object. Object arguments travel as their Java handles, with null sent as a Java null, and
 * are kept alive until the call returns; the array given to SetInvocationEvents is converted to a
 * Java array and copied back afterwards.
 */
namespace Instabug.Android.Binding {
	[global::Android.Runtime.Register ("com/example/instabugwrapper/BugReporting", DoNotGenerateAcw=true)]
	public sealed partial class BugReporting : global::Java.Lang.Object {
		/// <summary>
		/// Raw JNI handle of the Java class, read from the peer type that _members resolved from
		/// the class name; 'new' hides the inherited member of the same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base Java.Lang.Object machinery this class's member table, so its lookups and
		/// invocations resolve against this class's Java type.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026", Justification = "_members.JniPeerType.GetClass`() constains unsafe reference to Type.GetType(string) which is unsafe. Unfortunately, we cannot annotate TClass.")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType report the Java class handle and managed type this
		/// binding wraps. Both come from _members, so they always agree with the class name given
		/// there.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:Using member 'Android.Runtime.JavaObject.ThresholdClass' which has 'RequiresUnreferencedCodeAttribute'. Use the return value of 'System.Object.GetType()' instead.", Justification = "_members.JniPeerType.GetClass() does not require unreferenced code - it gets java class from handle.")]
		protected override unsafe global::System.IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type? ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java reference that already exists instead of creating one. The transfer value
		/// says whether this wrapper takes over that reference or only borrows it.
		/// </summary>
		internal BugReporting (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// One lookup table per class, keyed by the JNI class name; the '__id' strings below find
		/// method IDs in it as 'name.signature'. Being static readonly, it is built once when the
		/// type initializes and shared by every static call and instance.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/example/instabugwrapper/BugReporting", typeof (global::Instabug.Android.Binding.BugReporting));

		/// <summary>
		/// Creates a new Java object through its no-argument constructor "()V". The base call
		/// passes IntPtr.Zero with DoNotTransfer, so the wrapper starts out owning no reference.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BugReporting () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means a Java object is already bound to this instance,
			// so a second one is not created.
			if (Handle != IntPtr.Zero)
				return;

			global::Java.Interop.JniObjectReference reference;
			// Uses the runtime type of this (GetType, not typeof) and no argument block (null) to
			// obtain the new Java object as a local reference.
			reference = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			// The handle must be set before FinishCreateInstance, which works on this.
			// TransferLocalRef makes the wrapper responsible for the local reference, so it is not
			// released separately here.
			SetHandle (reference.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// Completes construction by running the "()V" constructor against the handle now held
			// by this.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}


		/// <summary>
		/// The JNI signature (ZZZZ)V means four booleans in and no return value, so slot order must
		/// match the Java parameter order. For example, SetAttachmentTypesEnabled(true, false,
		/// true, false) fills slots 0 to 3 with true, false, true and false, in that order.
		/// </summary>
		[global::Android.Runtime.Register ("setAttachmentTypesEnabled", "(ZZZZ)V", "")]
		public static unsafe void SetAttachmentTypesEnabled (bool initialScreenshot, bool extraScreenshot, bool imageFromGallery, bool screenRecording)
		{
			// If this name or signature does not match the Java method, the mismatch surfaces only
			// when the call runs, not at compile time.
			const string __id = "setAttachmentTypesEnabled.(ZZZZ)V";
			// stackalloc keeps the argument block in this frame with no heap allocation. The
			// pointer is valid only until the method returns, which is enough because the invoke
			// below completes before then.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [4];
			__args [0] = new global::Java.Interop.JniArgumentValue (initialScreenshot);
			__args [1] = new global::Java.Interop.JniArgumentValue (extraScreenshot);
			__args [2] = new global::Java.Interop.JniArgumentValue (imageFromGallery);
			__args [3] = new global::Java.Interop.JniArgumentValue (screenRecording);
			_members.StaticMethods.InvokeVoidMethod (__id, __args);
		}

		/// <summary>
		/// (Z)V takes one boolean and returns nothing; the flag is passed through unchanged.
		/// </summary>
		[global::Android.Runtime.Register ("setAutoScreenRecordingEnabled", "(Z)V", "")]
		public static unsafe void SetAutoScreenRecordingEnabled (bool autoScreenRecordingEnabled)
		{
			const string __id = "setAutoScreenRecordingEnabled.(Z)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (autoScreenRecordingEnabled);
			_members.StaticMethods.InvokeVoidMethod (__id, __args);
		}

		/// <summary>
		/// Sends the wrapper's Java handle rather than the managed object; a null argument becomes
		/// IntPtr.Zero, which the Java method receives as null.
		/// </summary>
		[global::Android.Runtime.Register ("setFloatingButtonEdge", "(Lcom/example/instabugwrapper/InstabugFloatingButtonEdge;)V", "")]
		public static unsafe void SetFloatingButtonEdge (global::Instabug.Android.Binding.InstabugFloatingButtonEdge instabugFloatingButtonEdge)
		{
			const string __id = "setFloatingButtonEdge.(Lcom/example/instabugwrapper/InstabugFloatingButtonEdge;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (instabugFloatingButtonEdge == null ? IntPtr.Zero : ((global::Java.Lang.Object) instabugFloatingButtonEdge).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Keeps the managed wrapper reachable until the Java call has finished, so a
				// collection cannot release the handle read above while Java still uses it. Being
				// in finally, it runs even when the call throws.
				global::System.GC.KeepAlive (instabugFloatingButtonEdge);
			}
		}

		/// <summary>
		/// (I)V takes a 32-bit int that is passed as is; the managed side does no range check.
		/// </summary>
		[global::Android.Runtime.Register ("setFloatingButtonOffset", "(I)V", "")]
		public static unsafe void SetFloatingButtonOffset (int offset)
		{
			const string __id = "setFloatingButtonOffset.(I)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (offset);
			_members.StaticMethods.InvokeVoidMethod (__id, __args);
		}

		/// <summary>
		/// params lets callers write SetInvocationEvents(a, b), which arrives here as a two-element
		/// array and is rebuilt as a Java array of the same length.
		/// </summary>
		[global::Android.Runtime.Register ("setInvocationEvents", "([Lcom/example/instabugwrapper/InstabugInvocationEvent;)V", "")]
		public static unsafe void SetInvocationEvents (params global::Instabug.Android.Binding.InstabugInvocationEvent[] instabugInvocationEvents)
		{
			const string __id = "setInvocationEvents.([Lcom/example/instabugwrapper/InstabugInvocationEvent;)V";
			// NewArray creates a Java array holding each element's Java reference. The local
			// reference it returns is deleted in the finally block below.
			IntPtr native_instabugInvocationEvents = global::Android.Runtime.JNIEnv.NewArray (instabugInvocationEvents);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_instabugInvocationEvents);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Only a non-null managed array has a Java array to reconcile. Its elements are
				// copied back in case the Java method replaced any, then the local reference is
				// freed; a null argument skips both steps.
				if (instabugInvocationEvents != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_instabugInvocationEvents, instabugInvocationEvents);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_instabugInvocationEvents);
				}
				// Holds the managed array, and through it the element wrappers, until the Java
				// side is done with them.
				global::System.GC.KeepAlive (instabugInvocationEvents);
			}
		}

		/// <summary>
		/// Passes the callback's Java handle. The cast requires the implementation to be a
		/// Java.Lang.Object; any other implementation throws InvalidCastException before the JNI
		/// call is made.
		/// </summary>
		[global::Android.Runtime.Register ("setOnDismissCallback", "(Lcom/example/instabugwrapper/IOnDismissCallBack;)V", "")]
		public static unsafe void SetOnDismissCallback (global::Instabug.Android.Binding.IOnDismissCallBack onDismissCallback)
		{
			const string __id = "setOnDismissCallback.(Lcom/example/instabugwrapper/IOnDismissCallBack;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (onDismissCallback == null ? IntPtr.Zero : ((global::Java.Lang.Object) onDismissCallback).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				global::System.GC.KeepAlive (onDismissCallback);
			}
		}

		/// <summary>
		/// Same handle passing and cast rule as SetOnDismissCallback, applied to the invoke
		/// callback; null reaches Java as null.
		/// </summary>
		[global::Android.Runtime.Register ("setOnInvokeCallback", "(Lcom/example/instabugwrapper/IOnInvokeCallback;)V", "")]
		public static unsafe void SetOnInvokeCallback (global::Instabug.Android.Binding.IOnInvokeCallback onInvokeCallback)
		{
			const string __id = "setOnInvokeCallback.(Lcom/example/instabugwrapper/IOnInvokeCallback;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (onInvokeCallback == null ? IntPtr.Zero : ((global::Java.Lang.Object) onInvokeCallback).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				global::System.GC.KeepAlive (onInvokeCallback);
			}
		}

		/// <summary>
		/// Passes the threshold int through unchanged; the managed side does not validate it.
		/// </summary>
		[global::Android.Runtime.Register ("setShakingThreshold", "(I)V", "")]
		public static unsafe void SetShakingThreshold (int threshold)
		{
			const string __id = "setShakingThreshold.(I)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (threshold);
			_members.StaticMethods.InvokeVoidMethod (__id, __args);
		}

		/// <summary>
		/// Hands the ReportType wrapper's handle to the Java static showWrapper. As with the other
		/// object arguments, null maps to IntPtr.Zero and the wrapper is kept alive across the
		/// call.
		/// </summary>
		[global::Android.Runtime.Register ("showWrapper", "(Lcom/example/instabugwrapper/ReportType;)V", "")]
		public static unsafe void ShowWrapper (global::Instabug.Android.Binding.ReportType reportType)
		{
			const string __id = "showWrapper.(Lcom/example/instabugwrapper/ReportType;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (reportType == null ? IntPtr.Zero : ((global::Java.Lang.Object) reportType).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				global::System.GC.KeepAlive (reportType);
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026", Justification = "_members.JniPeerType.GetClass`() constains unsafe reference to Type.GetType(string) which is unsafe. Unfortunately, we cannot annotate TClass.")]
		[global::Android.Runtime.Register ("com/example/instabugwrapper/BugReporting$Companion", DoNotGenerateAcw=true)]
		public sealed partial class Companion : global::Java.Lang.Object {
			/// <summary>
			/// Wrapper for the Java nested class BugReporting$Companion, which has its own class
			/// reference and member table, separate from the outer class.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Routes the base machinery to the Companion table, not to BugReporting's.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// As in the outer class, both values come from this class's own _members.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:Using member 'Android.Runtime.JavaObject.ThresholdClass' which has 'RequiresUnreferencedCodeAttribute'. Use the return value of 'System.Object.GetType()' instead.", Justification = "_members.JniPeerType.GetClass() does not require unreferenced code - it gets java class from handle.")]
			protected override unsafe global::System.IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type? ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java Companion reference, with transfer choosing ownership, like
			/// the outer class's matching constructor.
			/// </summary>
			internal Companion (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Keyed by the nested JNI name written with '$'. It is a separate static table, so
			/// Companion method IDs are resolved apart from the outer class's static ones.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/example/instabugwrapper/BugReporting$Companion", typeof (global::Instabug.Android.Binding.BugReporting.Companion));

			/// <summary>
			/// Calls the Java constructor that takes a Kotlin DefaultConstructorMarker. The marker
			/// is passed by handle, so a null marker becomes a Java null.
			/// </summary>
			[global::Android.Runtime.Register (".ctor", "(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", "")]
			public unsafe Companion (global::Kotlin.Jvm.Internal.DefaultConstructorMarker _constructor_marker) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (_constructor_marker == null ? IntPtr.Zero : ((global::Java.Lang.Object) _constructor_marker).Handle);
					global::Java.Interop.JniObjectReference reference;
					// Unlike the outer constructor, the argument block goes to both
					// StartCreateInstance and FinishCreateInstance. Both get the same signature
					// string, so they address one Java constructor.
					reference = _members.InstanceMethods.StartCreateInstance ("(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", ((object) this).GetType (), __args);
					SetHandle (reference.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", this, __args);
				} finally {
					// Keeps the marker wrapper alive until construction has finished using its
					// handle.
					global::System.GC.KeepAlive (_constructor_marker);
				}
			}


			/// <summary>
			/// InvokeNonvirtualVoidMethod runs the method declared on the Companion Java class
			/// against this object, with no virtual dispatch to a Java override. Arguments are
			/// packed in the same order as the static SetAttachmentTypesEnabled.
			/// </summary>
			[global::Android.Runtime.Register ("setAttachmentTypesEnabled", "(ZZZZ)V", "")]
			public unsafe void SetAttachmentTypesEnabled (bool initialScreenshot, bool extraScreenshot, bool imageFromGallery, bool screenRecording)
			{
				const string __id = "setAttachmentTypesEnabled.(ZZZZ)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [4];
				__args [0] = new global::Java.Interop.JniArgumentValue (initialScreenshot);
				__args [1] = new global::Java.Interop.JniArgumentValue (extraScreenshot);
				__args [2] = new global::Java.Interop.JniArgumentValue (imageFromGallery);
				__args [3] = new global::Java.Interop.JniArgumentValue (screenRecording);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}

			/// <summary>
			/// Same boolean marshalling as the outer SetAutoScreenRecordingEnabled, but invoked on
			/// this Companion object rather than statically.
			/// </summary>
			[global::Android.Runtime.Register ("setAutoScreenRecordingEnabled", "(Z)V", "")]
			public unsafe void SetAutoScreenRecordingEnabled (bool autoScreenRecordingEnabled)
			{
				const string __id = "setAutoScreenRecordingEnabled.(Z)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (autoScreenRecordingEnabled);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}

			/// <summary>
			/// Passes the edge wrapper by handle, with null sent as Java null, and keeps it alive
			/// across the call.
			/// </summary>
			[global::Android.Runtime.Register ("setFloatingButtonEdge", "(Lcom/example/instabugwrapper/InstabugFloatingButtonEdge;)V", "")]
			public unsafe void SetFloatingButtonEdge (global::Instabug.Android.Binding.InstabugFloatingButtonEdge instabugFloatingButtonEdge)
			{
				const string __id = "setFloatingButtonEdge.(Lcom/example/instabugwrapper/InstabugFloatingButtonEdge;)V";
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (instabugFloatingButtonEdge == null ? IntPtr.Zero : ((global::Java.Lang.Object) instabugFloatingButtonEdge).Handle);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (instabugFloatingButtonEdge);
				}
			}

			/// <summary>
			/// The offset int reaches the Companion's instance method unchanged.
			/// </summary>
			[global::Android.Runtime.Register ("setFloatingButtonOffset", "(I)V", "")]
			public unsafe void SetFloatingButtonOffset (int offset)
			{
				const string __id = "setFloatingButtonOffset.(I)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (offset);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}

			/// <summary>
			/// Array handling matches the static SetInvocationEvents: a temporary Java array,
			/// elements copied back afterwards, then its local reference released. The copy and
			/// release are skipped for a null array.
			/// </summary>
			[global::Android.Runtime.Register ("setInvocationEvents", "([Lcom/example/instabugwrapper/InstabugInvocationEvent;)V", "")]
			public unsafe void SetInvocationEvents (params global::Instabug.Android.Binding.InstabugInvocationEvent[] instabugInvocationEvents)
			{
				const string __id = "setInvocationEvents.([Lcom/example/instabugwrapper/InstabugInvocationEvent;)V";
				IntPtr native_instabugInvocationEvents = global::Android.Runtime.JNIEnv.NewArray (instabugInvocationEvents);
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (native_instabugInvocationEvents);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					if (instabugInvocationEvents != null) {
						global::Android.Runtime.JNIEnv.CopyArray (native_instabugInvocationEvents, instabugInvocationEvents);
						global::Android.Runtime.JNIEnv.DeleteLocalRef (native_instabugInvocationEvents);
					}
					global::System.GC.KeepAlive (instabugInvocationEvents);
				}
			}

			/// <summary>
			/// Casting to Java.Lang.Object throws InvalidCastException for an implementation that
			/// is not Java-backed, before any JNI call.
			/// </summary>
			[global::Android.Runtime.Register ("setOnDismissCallback", "(Lcom/example/instabugwrapper/IOnDismissCallBack;)V", "")]
			public unsafe void SetOnDismissCallback (global::Instabug.Android.Binding.IOnDismissCallBack onDismissCallback)
			{
				const string __id = "setOnDismissCallback.(Lcom/example/instabugwrapper/IOnDismissCallBack;)V";
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (onDismissCallback == null ? IntPtr.Zero : ((global::Java.Lang.Object) onDismissCallback).Handle);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (onDismissCallback);
				}
			}

			/// <summary>
			/// Same handle passing and cast rule as SetOnDismissCallback above.
			/// </summary>
			[global::Android.Runtime.Register ("setOnInvokeCallback", "(Lcom/example/instabugwrapper/IOnInvokeCallback;)V", "")]
			public unsafe void SetOnInvokeCallback (global::Instabug.Android.Binding.IOnInvokeCallback onInvokeCallback)
			{
				const string __id = "setOnInvokeCallback.(Lcom/example/instabugwrapper/IOnInvokeCallback;)V";
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (onInvokeCallback == null ? IntPtr.Zero : ((global::Java.Lang.Object) onInvokeCallback).Handle);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (onInvokeCallback);
				}
			}

			/// <summary>
			/// The threshold int is passed unchanged, with no managed validation.
			/// </summary>
			[global::Android.Runtime.Register ("setShakingThreshold", "(I)V", "")]
			public unsafe void SetShakingThreshold (int threshold)
			{
				const string __id = "setShakingThreshold.(I)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (threshold);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}

			/// <summary>
			/// Nonvirtual instance call to showWrapper with the ReportType handle; null reaches
			/// Java as null.
			/// </summary>
			[global::Android.Runtime.Register ("showWrapper", "(Lcom/example/instabugwrapper/ReportType;)V", "")]
			public unsafe void ShowWrapper (global::Instabug.Android.Binding.ReportType reportType)
			{
				const string __id = "showWrapper.(Lcom/example/instabugwrapper/ReportType;)V";
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (reportType == null ? IntPtr.Zero : ((global::Java.Lang.Object) reportType).Handle);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (reportType);
				}
			}

		}
	}
}
