/*
 * Exposes the Java InstabugSdk class and its nested Builder and Companion classes to managed code
 * through JNI. Static methods here call the Java static methods of the same name, while
 * Companion's methods call the same-named methods nonvirtually on a companion instance. Each
 * setter passes one object handle, or a null reference for a null argument, and keeps that
 * argument alive until the Java call returns. Builder is constructed in Java from an Application
 * and a token string, and SetInvocationEvents wraps the Builder that Java returns. Objects
 * returned by Java are wrapped with GetObject, which takes ownership of the local reference.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Util;
using Kotlin.Jvm.Internal;

namespace Instabug.Android.Binding;

[Register("com/example/instabugwrapper/InstabugSdk", DoNotGenerateAcw = true)]
public sealed class InstabugSdk : Java.Lang.Object
{
    /// <summary>
    /// Resolves the Java class by name; every call below is looked up through it with a key made of
    /// the method name, a dot and the JNI signature, such as "show.()V".
    /// </summary>
    private static readonly JniPeerMembers _members = new XAPeerMembers(
        "com/example/instabugwrapper/InstabugSdk",
        typeof(InstabugSdk)
    );

    internal static nint class_ref => _members.JniPeerType.PeerReference.Handle;

    public override JniPeerMembers JniPeerMembers => _members;

    /// <summary>
    /// Both ThresholdClass and class_ref report the Java class handle held by _members.
    /// </summary>
    protected override nint ThresholdClass => _members.JniPeerType.PeerReference.Handle;

    protected override global::System.Type ThresholdType => _members.ManagedPeerType;

    /// <summary>
    /// Wraps an existing Java reference instead of creating a Java object; transfer states who owns
    /// that reference.
    /// </summary>
    internal InstabugSdk(nint javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer) { }

    [Register(".ctor", "()V", "")]
    public InstabugSdk()
        : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    {
        // Returns early when the base constructor has already left a handle in place, so no second
        // Java object is created.
        if (Handle != IntPtr.Zero)
            return;

        // StartCreateInstance yields the new Java object's local reference, and SetHandle hands it
        // to this wrapper before FinishCreateInstance receives this with the same signature.
        JniObjectReference jniObjectReference = JniPeerMembers.InstanceMethods.StartCreateInstance(
            "()V",
            GetType(),
            null
        );
        SetHandle(jniObjectReference.Handle, JniHandleOwnership.TransferLocalRef);
        JniPeerMembers.InstanceMethods.FinishCreateInstance("()V", this, null);
    }

    [Register("getBuilder", "()Lcom/example/instabugwrapper/InstabugSdk$Builder;", "")]
    public static Builder GetBuilder()
    {
        // The static getter returns a local reference, and TransferLocalRef passes its ownership
        // to the returned Builder wrapper.
        return GetObject<Builder>(
            _members.StaticMethods.InvokeObjectMethod(
                    "getBuilder.()Lcom/example/instabugwrapper/InstabugSdk$Builder;",
                    null
                )
                .Handle,
            JniHandleOwnership.TransferLocalRef
        )!;
    }

    /// <summary>
    /// A null _set___ is sent as a null reference. KeepAlive in the finally block keeps the
    /// wrapper, and so its handle, from being collected before the Java call returns, even if the
    /// call throws.
    /// </summary>
    [Register("setBuilder", "(Lcom/example/instabugwrapper/InstabugSdk$Builder;)V", "")]
    public static unsafe void SetBuilder(Builder _set___)
    {
        try
        {
            JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
            parameters[0] = new JniArgumentValue(_set___ == null ? IntPtr.Zero : _set___.Handle);
            _members.StaticMethods.InvokeVoidMethod(
                "setBuilder.(Lcom/example/instabugwrapper/InstabugSdk$Builder;)V",
                parameters
            );
        }
        finally
        {
            GC.KeepAlive(_set___);
        }
    }

    /// <summary>
    /// Uses the same argument handling as SetBuilder and forwards one InstabugColorTheme to the
    /// Java static method.
    /// </summary>
    [Register(
        "setColorTheme",
        "(Lcom/example/instabugwrapper/InstabugColorTheme;)V",
        ""
    )]
    public static unsafe void SetColorTheme(InstabugColorTheme colorTheme)
    {
        try
        {
            JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
            parameters[0] = new JniArgumentValue(colorTheme == null ? IntPtr.Zero : colorTheme.Handle);
            _members.StaticMethods.InvokeVoidMethod(
                "setColorTheme.(Lcom/example/instabugwrapper/InstabugColorTheme;)V",
                parameters
            );
        }
        finally
        {
            GC.KeepAlive(colorTheme);
        }
    }

    /// <summary>
    /// Passes the managed Locale's Java handle directly; a null locale becomes a null reference.
    /// </summary>
    [Register(
        "setLocale",
        "(Ljava/util/Locale;)V",
        ""
    )]
    public static unsafe void SetLocale(Locale locale)
    {
        try
        {
            JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
            parameters[0] = new JniArgumentValue(locale == null ? IntPtr.Zero : locale.Handle);
            _members.StaticMethods.InvokeVoidMethod("setLocale.(Ljava/util/Locale;)V", parameters);
        }
        finally
        {
            GC.KeepAlive(locale);
        }
    }

    /// <summary>
    /// SetReproStepsState, SetTrackingUserStepsState and SetViewHierarchyState take the same
    /// Feature.State type and differ only in the member key string they pass.
    /// </summary>
    [Register(
        "setReproStepsState",
        "(Lcom/example/instabugwrapper/Feature$State;)V",
        ""
    )]
    public static unsafe void SetReproStepsState(Feature.State state)
    {
        try
        {
            JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
            parameters[0] = new JniArgumentValue(state == null ? IntPtr.Zero : state.Handle);
            _members.StaticMethods.InvokeVoidMethod(
                "setReproStepsState.(Lcom/example/instabugwrapper/Feature$State;)V",
                parameters
            );
        }
        finally
        {
            GC.KeepAlive(state);
        }
    }

    [Register(
        "setTrackingUserStepsState",
        "(Lcom/example/instabugwrapper/Feature$State;)V",
        ""
    )]
    public static unsafe void SetTrackingUserStepsState(Feature.State state)
    {
        try
        {
            JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
            parameters[0] = new JniArgumentValue(state == null ? IntPtr.Zero : state.Handle);
            _members.StaticMethods.InvokeVoidMethod(
                "setTrackingUserStepsState.(Lcom/example/instabugwrapper/Feature$State;)V",
                parameters
            );
        }
        finally
        {
            GC.KeepAlive(state);
        }
    }

    [Register(
        "setViewHierarchyState",
        "(Lcom/example/instabugwrapper/Feature$State;)V",
        ""
    )]
    public static unsafe void SetViewHierarchyState(Feature.State state)
    {
        try
        {
            JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
            parameters[0] = new JniArgumentValue(state == null ? IntPtr.Zero : state.Handle);
            _members.StaticMethods.InvokeVoidMethod(
                "setViewHierarchyState.(Lcom/example/instabugwrapper/Feature$State;)V",
                parameters
            );
        }
        finally
        {
            GC.KeepAlive(state);
        }
    }

    /// <summary>
    /// Takes a WelcomeMessage.State, a different type from Feature.State, and applies the same null
    /// and KeepAlive handling.
    /// </summary>
    [Register(
        "setWelcomeMessageState",
        "(Lcom/example/instabugwrapper/WelcomeMessage$State;)V",
        ""
    )]
    public static unsafe void SetWelcomeMessageState(WelcomeMessage.State welcomeMessage)
    {
        try
        {
            JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
            parameters[0] = new JniArgumentValue(
                welcomeMessage == null ? IntPtr.Zero : welcomeMessage.Handle
            );
            _members.StaticMethods.InvokeVoidMethod(
                "setWelcomeMessageState.(Lcom/example/instabugwrapper/WelcomeMessage$State;)V",
                parameters
            );
        }
        finally
        {
            GC.KeepAlive(welcomeMessage);
        }
    }

    [Register("show", "()V", "")]
    public static void Show()
    {
        // The method takes no arguments, so the parameter pointer is null.
        _members.StaticMethods.InvokeVoidMethod("show.()V", null);
    }

    /// <summary>
    /// Wraps the Java nested class InstabugSdk$Builder. Instances come either from the public
    /// constructor, which creates a Java object, or from the internal one, which wraps a reference
    /// that Java returns.
    /// </summary>
    [Register("com/example/instabugwrapper/InstabugSdk$Builder", DoNotGenerateAcw = true)]
    public sealed class Builder : Java.Lang.Object
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers(
            "com/example/instabugwrapper/InstabugSdk$Builder",
            typeof(InstabugSdk.Builder)
        );

        internal static nint class_ref => _members.JniPeerType.PeerReference.Handle;

        public override JniPeerMembers JniPeerMembers => _members;

        protected override nint ThresholdClass => _members.JniPeerType.PeerReference.Handle;

        protected override global::System.Type ThresholdType => _members.ManagedPeerType;

        internal Builder(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        [Register(
            ".ctor",
            "(Landroid/app/Application;Ljava/lang/String;)V",
            ""
        )]
        public unsafe Builder(Application context, string instabugToken)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            // NewString creates a Java string holding the token as a local reference owned here,
            // so the finally block deletes it whether or not construction succeeds.
            nint intPtr = JNIEnv.NewString(instabugToken);
            try
            {
                JniArgumentValue* parameters = stackalloc JniArgumentValue[2];
                // The context handle and the token string fill the two slots in the order the JNI
                // signature gives them.
                parameters[0] = new JniArgumentValue(context == null ? IntPtr.Zero : context.Handle);
                parameters[1] = new JniArgumentValue(intPtr);
                JniObjectReference jniObjectReference = JniPeerMembers.InstanceMethods.StartCreateInstance(
                    "(Landroid/app/Application;Ljava/lang/String;)V",
                    GetType(),
                    parameters
                );
                // The new object's local reference is handed to this wrapper before
                // FinishCreateInstance runs with the same two arguments.
                SetHandle(jniObjectReference.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance(
                    "(Landroid/app/Application;Ljava/lang/String;)V",
                    this,
                    parameters
                );
            }
            finally
            {
                JNIEnv.DeleteLocalRef(intPtr);
                // Keeps context alive until the Java constructor has used its handle.
                GC.KeepAlive(context);
            }
        }

        /// <summary>
        /// Invoked nonvirtually, so this class's Java build method runs; it returns nothing, so the
        /// call cannot be chained.
        /// </summary>
        [Register("build", "()V", "")]
        public void Build()
        {
            JniPeerMembers.InstanceMethods.InvokeNonvirtualVoidMethod("build.()V", this, null);
        }

        /// <summary>
        /// Because of params, callers can list events inline: SetInvocationEvents(a, b) sends a
        /// Java array of two elements.
        /// </summary>
        [Register(
            "setInvocationEvents",
            "([Lcom/example/instabugwrapper/InstabugInvocationEvent;)Lcom/example/instabugwrapper/InstabugSdk$Builder;",
            ""
        )]
        public unsafe Builder SetInvocationEvents(
            params InstabugInvocationEvent[] instabugInvocationEvents
        )
        {
            // Creates a new Java array holding the managed array's elements; the local reference
            // is owned by this method.
            IntPtr value = JNIEnv.NewArray(instabugInvocationEvents);
            try
            {
                JniArgumentValue* ptr = stackalloc JniArgumentValue[1];
                ptr[0] = new JniArgumentValue(value);
                JniObjectReference jniObjectReference = JniPeerMembers.InstanceMethods.InvokeNonvirtualObjectMethod(
                    "setInvocationEvents.([Lcom/example/instabugwrapper/InstabugInvocationEvent;)Lcom/example/instabugwrapper/InstabugSdk$Builder;",
                    this,
                    ptr
                );
                // Wraps whatever Builder reference the Java method returns, so chained calls act
                // on that object.
                return GetObject<Builder>(jniObjectReference.Handle, JniHandleOwnership.TransferLocalRef)!;
            }
            finally
            {
                // After the call, CopyArray writes the Java array's elements back into the managed
                // array, so changes made on the Java side reach the caller; the local array
                // reference is then deleted. Both steps are skipped for a null argument.
                if (instabugInvocationEvents != null)
                {
                    JNIEnv.CopyArray(value, instabugInvocationEvents);
                    JNIEnv.DeleteLocalRef(value);
                }

                GC.KeepAlive(instabugInvocationEvents);
            }
        }
    }

    /// <summary>
    /// Wraps the Kotlin companion object of InstabugSdk; its members call the same-named Java
    /// methods on a companion instance rather than as static calls.
    /// </summary>
    [Register("com/example/instabugwrapper/InstabugSdk$Companion", DoNotGenerateAcw = true)]
    public sealed class Companion : Java.Lang.Object
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers(
            "com/example/instabugwrapper/InstabugSdk$Companion",
            typeof(InstabugSdk.Companion)
        );

        internal static nint class_ref => _members.JniPeerType.PeerReference.Handle;

        public override JniPeerMembers JniPeerMembers => _members;

        protected override nint ThresholdClass => _members.JniPeerType.PeerReference.Handle;

        protected override global::System.Type ThresholdType => _members.ManagedPeerType;

        internal Companion(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        /// <summary>
        /// DefaultConstructorMarker is the extra parameter of a Kotlin synthetic constructor; it is
        /// passed through as is, and as a null reference when null.
        /// </summary>
        [Register(
            ".ctor",
            "(Lkotlin/jvm/internal/DefaultConstructorMarker;)V",
            ""
        )]
        public unsafe Companion(DefaultConstructorMarker _constructor_marker)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Returns early if a handle is already set, as in the outer class's constructor.
            if (Handle != IntPtr.Zero)
                return;

            try
            {
                JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
                parameters[0] = new JniArgumentValue(
                    _constructor_marker == null ? IntPtr.Zero : _constructor_marker.Handle
                );
                JniObjectReference jniObjectReference = JniPeerMembers.InstanceMethods.StartCreateInstance(
                    "(Lkotlin/jvm/internal/DefaultConstructorMarker;)V",
                    GetType(),
                    parameters
                );
                SetHandle(jniObjectReference.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance(
                    "(Lkotlin/jvm/internal/DefaultConstructorMarker;)V",
                    this,
                    parameters
                );
            }
            finally
            {
                // Keeps the marker wrapper alive until the Java constructor has used its handle.
                GC.KeepAlive(_constructor_marker);
            }
        }

        /// <summary>
        /// Reads and writes the builder through the companion's getBuilder and setBuilder, both
        /// invoked nonvirtually on this instance; the getter hands the returned local reference to
        /// the Builder wrapper.
        /// </summary>
        public unsafe InstabugSdk.Builder Builder
        {
            [Register(
                "getBuilder",
                "()Lcom/example/instabugwrapper/InstabugSdk$Builder;",
                ""
            )]
            get
            {
                return GetObject<InstabugSdk.Builder>(
                    JniPeerMembers.InstanceMethods.InvokeNonvirtualObjectMethod(
                            "getBuilder.()Lcom/example/instabugwrapper/InstabugSdk$Builder;",
                            this,
                            null
                        )
                        .Handle,
                    JniHandleOwnership.TransferLocalRef
                )!;
            }
            [Register(
                "setBuilder",
                "(Lcom/example/instabugwrapper/InstabugSdk$Builder;)V",
                ""
            )]
            set
            {
                try
                {
                    JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
                    // value is the assigned Builder; a null value is sent as a null reference, and
                    // the value is kept alive until the call ends.
                    parameters[0] = new JniArgumentValue(value == null ? IntPtr.Zero : value.Handle);
                    JniPeerMembers.InstanceMethods.InvokeNonvirtualVoidMethod(
                        "setBuilder.(Lcom/example/instabugwrapper/InstabugSdk$Builder;)V",
                        this,
                        parameters
                    );
                }
                finally
                {
                    GC.KeepAlive(value);
                }
            }
        }

        /// <summary>
        /// Forwards like the static SetColorTheme, but calls the method nonvirtually on this
        /// companion instance.
        /// </summary>
        [Register(
            "setColorTheme",
            "(Lcom/example/instabugwrapper/InstabugColorTheme;)V",
            ""
        )]
        public unsafe void SetColorTheme(InstabugColorTheme colorTheme)
        {
            try
            {
                JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
                parameters[0] = new JniArgumentValue(colorTheme == null ? IntPtr.Zero : colorTheme.Handle);
                JniPeerMembers.InstanceMethods.InvokeNonvirtualVoidMethod(
                    "setColorTheme.(Lcom/example/instabugwrapper/InstabugColorTheme;)V",
                    this,
                    parameters
                );
            }
            finally
            {
                GC.KeepAlive(colorTheme);
            }
        }

        /// <summary>
        /// Forwards the Locale handle to the companion's setLocale; a null locale becomes a null
        /// reference.
        /// </summary>
        [Register("setLocale", "(Ljava/util/Locale;)V", "")]
        public unsafe void SetLocale(Locale locale)
        {
            try
            {
                JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
                parameters[0] = new JniArgumentValue(locale == null ? IntPtr.Zero : locale.Handle);
                JniPeerMembers.InstanceMethods.InvokeNonvirtualVoidMethod(
                    "setLocale.(Ljava/util/Locale;)V",
                    this,
                    parameters
                );
            }
            finally
            {
                GC.KeepAlive(locale);
            }
        }

        /// <summary>
        /// This and the next two Feature.State setters share the same argument handling and differ
        /// only in their member key.
        /// </summary>
        [Register(
            "setReproStepsState",
            "(Lcom/example/instabugwrapper/Feature$State;)V",
            ""
        )]
        public unsafe void SetReproStepsState(Feature.State state)
        {
            try
            {
                JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
                parameters[0] = new JniArgumentValue(state == null ? IntPtr.Zero : state.Handle);
                JniPeerMembers.InstanceMethods.InvokeNonvirtualVoidMethod(
                    "setReproStepsState.(Lcom/example/instabugwrapper/Feature$State;)V",
                    this,
                    parameters
                );
            }
            finally
            {
                GC.KeepAlive(state);
            }
        }

        [Register(
            "setTrackingUserStepsState",
            "(Lcom/example/instabugwrapper/Feature$State;)V",
            ""
        )]
        public unsafe void SetTrackingUserStepsState(Feature.State state)
        {
            try
            {
                JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
                parameters[0] = new JniArgumentValue(state == null ? IntPtr.Zero : state.Handle);
                JniPeerMembers.InstanceMethods.InvokeNonvirtualVoidMethod(
                    "setTrackingUserStepsState.(Lcom/example/instabugwrapper/Feature$State;)V",
                    this,
                    parameters
                );
            }
            finally
            {
                GC.KeepAlive(state);
            }
        }

        [Register(
            "setViewHierarchyState",
            "(Lcom/example/instabugwrapper/Feature$State;)V",
            ""
        )]
        public unsafe void SetViewHierarchyState(Feature.State state)
        {
            try
            {
                JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
                parameters[0] = new JniArgumentValue(state == null ? IntPtr.Zero : state.Handle);
                JniPeerMembers.InstanceMethods.InvokeNonvirtualVoidMethod(
                    "setViewHierarchyState.(Lcom/example/instabugwrapper/Feature$State;)V",
                    this,
                    parameters
                );
            }
            finally
            {
                GC.KeepAlive(state);
            }
        }

        /// <summary>
        /// WelcomeMessage.State setter with the same null-to-null-reference handling and the same
        /// KeepAlive.
        /// </summary>
        [Register(
            "setWelcomeMessageState",
            "(Lcom/example/instabugwrapper/WelcomeMessage$State;)V",
            ""
        )]
        public unsafe void SetWelcomeMessageState(WelcomeMessage.State welcomeMessage)
        {
            try
            {
                JniArgumentValue* parameters = stackalloc JniArgumentValue[1];
                parameters[0] = new JniArgumentValue(
                    welcomeMessage == null ? IntPtr.Zero : welcomeMessage.Handle
                );
                JniPeerMembers.InstanceMethods.InvokeNonvirtualVoidMethod(
                    "setWelcomeMessageState.(Lcom/example/instabugwrapper/WelcomeMessage$State;)V",
                    this,
                    parameters
                );
            }
            finally
            {
                GC.KeepAlive(welcomeMessage);
            }
        }

        [Register("show", "()V", "")]
        public unsafe void Show()
        {
            // Takes no arguments; the companion's show method is invoked on this instance.
            JniPeerMembers.InstanceMethods.InvokeNonvirtualVoidMethod("show.()V", this, null);
        }
    }
}
