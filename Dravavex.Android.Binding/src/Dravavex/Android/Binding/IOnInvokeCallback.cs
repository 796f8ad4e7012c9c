using Android.Runtime;

namespace Dravavex.Android.Binding
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.example.dravavexwrapper']/interface[@name='IOnInvokeCallback']"
	[Register ("com/example/dravavexwrapper/IOnInvokeCallback", "", "Dravavex.Android.Binding.IOnInvokeCallbackInvoker")]
	public interface IOnInvokeCallback : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.dravavexwrapper']/interface[@name='IOnInvokeCallback']/method[@name='onInvoke' and count(parameter)=0]"
		[Register ("onInvoke", "()V", "GetOnInvokeHandler:Dravavex.Android.Binding.IOnInvokeCallbackInvoker, Dravavex.Android.Binding")]
		void OnInvoke ();
	}
}
