/*
 * Lets managed code call a Java object that implements the dismiss callback interface, and lets
 * calls from Java reach a managed implementation. The constructor checks the handle against the
 * interface type and keeps a global reference to the object's concrete class. OnDismiss looks up
 * the onDismiss method ID on that class once, then calls it through JNI with the handles of both
 * arguments. For calls from Java, the handler getter builds one shared delegate around
 * n_OnDismiss..., which resolves the managed peers and forwards to OnDismiss.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.Lang;

namespace Instabug.Android.Binding;

[Register("com/example/instabugwrapper/IOnDismissCallBack", DoNotGenerateAcw = true)]
internal class IOnDismissCallBackInvoker
    : Java.Lang.Object,
        IOnDismissCallBack,
        IJavaObject,
        IDisposable,
        IJavaPeerable
{
    private static readonly JniPeerMembers _members = new XAPeerMembers(
        "com/example/instabugwrapper/IOnDismissCallBack",
        typeof(IOnDismissCallBackInvoker)
    );

    /// <summary>
    /// Global reference to the wrapped object's runtime class, created in the constructor and freed
    /// in Dispose; it is zero after disposal.
    /// </summary>
    private nint class_ref;

    /// <summary>
    /// Static, so all instances share one native marshalling wrapper, which is created on the first
    /// request.
    /// </summary>
    private static Delegate? cb_onDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_;

    /// <summary>
    /// Per-instance method ID cache; zero means onDismiss has not yet been looked up on class_ref.
    /// </summary>
    private nint id_onDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_;

    private static nint java_class_ref => _members.JniPeerType.PeerReference.Handle;

    public override JniPeerMembers JniPeerMembers => _members;

    protected override nint ThresholdClass => class_ref;

    protected override global::System.Type ThresholdType => _members.ManagedPeerType;

    public static IOnDismissCallBack GetObject(nint handle, JniHandleOwnership transfer)
    {
        return Java.Lang.Object.GetObject<IOnDismissCallBack>(handle, transfer)!;
    }

    /// <summary>
    /// Runs as the argument to the base constructor, so a handle whose Java class does not
    /// implement the interface throws InvalidCastException, naming that class, before the base
    /// takes the handle.
    /// </summary>
    private static nint Validate(nint handle)
    {
        if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
        {
            throw new InvalidCastException(
                $"Unable to convert instance of type '{global::Android.Runtime.JNIEnv.GetClassNameFromInstance(handle)}' to type 'com.example.instabugwrapper.IOnDismissCallBack'."
            );
        }
        return handle;
    }

    /// <summary>
    /// The class reference is zeroed after deletion so that a repeated Dispose does not delete it
    /// twice.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (class_ref != IntPtr.Zero)
        {
            JNIEnv.DeleteGlobalRef(class_ref);
        }
        class_ref = IntPtr.Zero;
        base.Dispose(disposing);
    }

    public IOnDismissCallBackInvoker(nint handle, JniHandleOwnership transfer)
        : base(Validate(handle), transfer)
    {
        // GetObjectClass returns a local reference that is valid only in the current JNI frame, so
        // it is promoted to a global one and the local one is freed at once.
        IntPtr objectClass = JNIEnv.GetObjectClass(base.Handle);
        class_ref = JNIEnv.NewGlobalRef(objectClass);
        JNIEnv.DeleteLocalRef(objectClass);
    }

    private static Delegate GetOnDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_Handler()
    {
        if (
            IOnDismissCallBackInvoker.cb_onDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_
            == null
        )
        {
            IOnDismissCallBackInvoker.cb_onDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_ =
                JNINativeWrapper.CreateDelegate(
                    (_JniMarshal_PPLL_V)n_OnDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_
                );
        }
        return IOnDismissCallBackInvoker.cb_onDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_;
    }

    /// <summary>
    /// Called from Java with references the caller still owns, hence DoNotTransfer on every lookup;
    /// native_issueState becomes the DismissType argument.
    /// </summary>
    private static void n_OnDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_(
        nint jnienv,
        nint native__this,
        nint native_issueState,
        nint native_reportType
    )
    {
        IOnDismissCallBack object2 = Java.Lang.Object.GetObject<IOnDismissCallBack>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
        DismissType dismissType = Java.Lang.Object.GetObject<DismissType>(
            native_issueState,
            JniHandleOwnership.DoNotTransfer
        )!;
        ReportType reportType = Java.Lang.Object.GetObject<ReportType>(native_reportType, JniHandleOwnership.DoNotTransfer)!;
        object2.OnDismiss(dismissType, reportType);
    }

    public unsafe void OnDismiss(DismissType issueState, ReportType reportType)
    {
        if (id_onDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_ == IntPtr.Zero)
        {
            id_onDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_ = JNIEnv.GetMethodID(
                class_ref,
                "onDismiss",
                "(Lcom/example/instabugwrapper/DismissType;Lcom/example/instabugwrapper/ReportType;)V"
            );
        }
        // Two stack slots hold the JNI arguments in signature order; a null argument is sent as a
        // null reference.
        JValue* ptr = stackalloc JValue[2];
        ptr[0] = new JValue(issueState == null ? IntPtr.Zero : issueState.Handle);
        ptr[1] = new JValue(reportType == null ? IntPtr.Zero : reportType.Handle);
        JNIEnv.CallVoidMethod(
            base.Handle,
            id_onDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_,
            ptr
        );
    }
}
