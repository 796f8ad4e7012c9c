using Android.Runtime;

namespace Instabug.Android.Binding
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.example.instabugwrapper']/interface[@name='IOnInvokeCallback']"
	[Register ("com/example/instabugwrapper/IOnInvokeCallback", "", "Instabug.Android.Binding.IOnInvokeCallbackInvoker")]
	public interface IOnInvokeCallback : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/interface[@name='IOnInvokeCallback']/method[@name='onInvoke' and count(parameter)=0]"
		[Register ("onInvoke", "()V", "GetOnInvokeHandler:Instabug.Android.Binding.IOnInvokeCallbackInvoker, Instabug.Android.Binding")]
		void OnInvoke ();
	}
}
