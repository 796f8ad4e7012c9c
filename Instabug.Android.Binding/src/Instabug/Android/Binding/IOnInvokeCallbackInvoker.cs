/*
 * Lets managed code call a Java object that implements the invoke callback interface, and lets
 * calls from Java reach a managed implementation. It uses the same pattern as the dismiss invoker,
 * except that onInvoke takes no arguments and returns nothing. The constructor validates the
 * handle and keeps a global reference to its concrete class, which OnInvoke uses to look up the
 * method ID once; n_OnInvoke, wrapped in one shared delegate, resolves the managed peer and calls
 * its OnInvoke.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.Lang;

namespace Instabug.Android.Binding;

[Register("com/example/instabugwrapper/IOnInvokeCallback", DoNotGenerateAcw = true)]
internal class IOnInvokeCallbackInvoker
    : Java.Lang.Object,
        IOnInvokeCallback,
        IJavaObject,
        IDisposable,
        IJavaPeerable
{
    private static readonly JniPeerMembers _members = new XAPeerMembers(
        "com/example/instabugwrapper/IOnInvokeCallback",
        typeof(IOnInvokeCallbackInvoker)
    );

    private nint class_ref;

    private static Delegate? cb_onInvoke;

    private nint id_onInvoke;

    private static nint java_class_ref => _members.JniPeerType.PeerReference.Handle;

    public override JniPeerMembers JniPeerMembers => _members;

    protected override nint ThresholdClass => class_ref;

    protected override global::System.Type ThresholdType => _members.ManagedPeerType;

    public static IOnInvokeCallback GetObject(nint handle, JniHandleOwnership transfer)
    {
        return Java.Lang.Object.GetObject<IOnInvokeCallback>(handle, transfer)!;
    }

    /// <summary>
    /// Throws InvalidCastException for a handle whose Java class does not implement the interface,
    /// before the base constructor takes the handle.
    /// </summary>
    private static nint Validate(nint handle)
    {
        if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
        {
            throw new InvalidCastException(
                $"Unable to convert instance of type '{global::Android.Runtime.JNIEnv.GetClassNameFromInstance(handle)}' to type 'com.example.instabugwrapper.IOnInvokeCallback'."
            );
        }
        return handle;
    }

    protected override void Dispose(bool disposing)
    {
        if (class_ref != IntPtr.Zero)
        {
            JNIEnv.DeleteGlobalRef(class_ref);
        }
        class_ref = IntPtr.Zero;
        base.Dispose(disposing);
    }

    public IOnInvokeCallbackInvoker(nint handle, JniHandleOwnership transfer)
        : base(Validate(handle), transfer)
    {
        IntPtr objectClass = JNIEnv.GetObjectClass(base.Handle);
        class_ref = JNIEnv.NewGlobalRef(objectClass);
        JNIEnv.DeleteLocalRef(objectClass);
    }

    private static Delegate GetOnInvokeHandler()
    {
        if (IOnInvokeCallbackInvoker.cb_onInvoke == null)
        {
            IOnInvokeCallbackInvoker.cb_onInvoke = JNINativeWrapper.CreateDelegate(
                (_JniMarshal_PP_V)n_OnInvoke
            );
        }
        return IOnInvokeCallbackInvoker.cb_onInvoke;
    }

    /// <summary>
    /// The receiver handle stays owned by the Java caller, so the lookup uses DoNotTransfer.
    /// </summary>
    private static void n_OnInvoke(nint jnienv, nint native__this)
    {
        IOnInvokeCallback object2 = Java.Lang.Object.GetObject<IOnInvokeCallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
        object2.OnInvoke();
    }

    public void OnInvoke()
    {
        // Looked up on the first call only and cached per instance; the signature ()V means no
        // arguments and a void result.
        if (id_onInvoke == IntPtr.Zero)
        {
            id_onInvoke = JNIEnv.GetMethodID(class_ref, "onInvoke", "()V");
        }
        JNIEnv.CallVoidMethod(base.Handle, id_onInvoke);
    }
}
