using System;
using Android.Runtime;

namespace Com.Alibaba.Idst.Nui {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.alibaba.idst.nui']/interface[@name='INativeTtsCallback']"
	/// <summary>
	/// <para>TTS（文字转语音）回调。</para>
	/// </summary>
	/// <java-name>
	/// com/alibaba/idst/nui/INativeTtsCallback
	/// </java-name>
	[global::Android.Runtime.Register ("com/alibaba/idst/nui/INativeTtsCallback", "", "Com.Alibaba.Idst.Nui.INativeTtsCallbackInvoker")]
	public interface INativeTtsCallback : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.alibaba.idst.nui']/interface[@name='INativeTtsCallback']/method[@name='onTtsDataCallback' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int'] and parameter[3][@type='byte[]']]"
		[global::Android.Runtime.Register ("onTtsDataCallback", "(Ljava/lang/String;I[B)V", "GetOnTtsDataCallback_Ljava_lang_String_IarrayBHandler:Com.Alibaba.Idst.Nui.INativeTtsCallbackInvoker, Com.Ixnotec.AliyunNuiSDK.Droid")]
		void OnTtsDataCallback (string? info, int info_len, byte[]? data);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.alibaba.idst.nui']/interface[@name='INativeTtsCallback']/method[@name='onTtsEventCallback' and count(parameter)=3 and parameter[1][@type='com.alibaba.idst.nui.INativeTtsCallback.TtsEvent'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int']]"
		[global::Android.Runtime.Register ("onTtsEventCallback", "(Lcom/alibaba/idst/nui/INativeTtsCallback$TtsEvent;Ljava/lang/String;I)V", "GetOnTtsEventCallback_Lcom_alibaba_idst_nui_INativeTtsCallback_TtsEvent_Ljava_lang_String_IHandler:Com.Alibaba.Idst.Nui.INativeTtsCallbackInvoker, Com.Ixnotec.AliyunNuiSDK.Droid")]
		void OnTtsEventCallback (global::Com.Alibaba.Idst.Nui.NativeTtsCallbackTtsEvent? @event, string? task_id, int ret_code);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.alibaba.idst.nui']/interface[@name='INativeTtsCallback']/method[@name='onTtsVolCallback' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register ("onTtsVolCallback", "(I)V", "GetOnTtsVolCallback_IHandler:Com.Alibaba.Idst.Nui.INativeTtsCallbackInvoker, Com.Ixnotec.AliyunNuiSDK.Droid")]
		void OnTtsVolCallback (int vol);

	}
}
