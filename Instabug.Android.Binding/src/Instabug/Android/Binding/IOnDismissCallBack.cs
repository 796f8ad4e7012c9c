using Android.Runtime;

namespace Instabug.Android.Binding
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.example.instabugwrapper']/interface[@name='IOnDismissCallBack']"
	[Register ("com/example/instabugwrapper/IOnDismissCallBack", "", "Instabug.Android.Binding.IOnDismissCallBackInvoker")]
	public interface IOnDismissCallBack : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.example.instabugwrapper']/interface[@name='IOnDismissCallBack']/method[@name='onDismiss' and count(parameter)=2 and parameter[1][@type='com.example.instabugwrapper.DismissType'] and parameter[2][@type='com.example.instabugwrapper.ReportType']]"
		[Register ("onDismiss", "(Lcom/example/instabugwrapper/DismissType;Lcom/example/instabugwrapper/ReportType;)V", "GetOnDismiss_Lcom_example_instabugwrapper_DismissType_Lcom_example_instabugwrapper_ReportType_Handler:Instabug.Android.Binding.IOnDismissCallBackInvoker, Instabug.Android.Binding")]
		void OnDismiss (global::Instabug.Android.Binding.DismissType issueState, global::Instabug.Android.Binding.ReportType reportType);
	}
}
