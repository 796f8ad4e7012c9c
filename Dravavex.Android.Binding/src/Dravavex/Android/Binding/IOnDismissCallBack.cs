using Android.Runtime;

namespace Dravavex.Android.Binding
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.example.dravavexwrapper']/interface[@name='IOnDismissCallBack']"
	[Register ("com/example/dravavexwrapper/IOnDismissCallBack", "", "Dravavex.Android.Binding.IOnDismissCallBackInvoker")]
	public interface IOnDismissCallBack : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.dravavexwrapper']/interface[@name='IOnDismissCallBack']/method[@name='onDismiss' and count(parameter)=2 and parameter[1][@type='com.example.dravavexwrapper.DismissType'] and parameter[2][@type='com.example.dravavexwrapper.ReportType']]"
		[Register ("onDismiss", "(Lcom/example/dravavexwrapper/DismissType;Lcom/example/dravavexwrapper/ReportType;)V", "GetOnDismiss_Lcom_example_dravavexwrapper_DismissType_Lcom_example_dravavexwrapper_ReportType_Handler:Dravavex.Android.Binding.IOnDismissCallBackInvoker, Dravavex.Android.Binding")]
		void OnDismiss (global::Dravavex.Android.Binding.DismissType issueState, global::Dravavex.Android.Binding.ReportType reportType);
	}
}
