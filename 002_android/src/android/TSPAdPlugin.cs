/*
 * Forwards tracking calls from Unity C# to a Java class, UnityConnector, through JNI. Each public
 * static method picks the access code for the running platform and hands it to a private
 * underscore method. That method attaches the thread, finds UnityConnector, resolves a static
 * method by name and JNI signature, and calls it with the current Activity and Java strings made
 * from the arguments. The two string-returning paths copy the Java result into a managed string
 * before releasing it. On the macOS editor every entry point returns early, and the
 * value-returning ones give null.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

/**
 * TSPAdJava
 */
public class TSPAdJavaVM
{
	/// <summary>
	/// 破棄
	/// </summary>
	[DllImport ("jni", EntryPoint = "DestroyJavaVM")]
	public static extern int DestroyJavaVM();

	/// <summary>
	/// アタッチ
	/// </summary>
	[DllImport ("jni", EntryPoint = "AttachCurrentThread")]
	public static extern int AttachCurrentThread();

	/// <summary>
	/// デタッチ
	/// </summary>
	[DllImport ("jni", EntryPoint = "DetachCurrentThread")]
	public static extern int DetachCurrentThread();

	/// <summary>
	/// バージョン取得
	/// </summary>
	[DllImport ("jni", EntryPoint = "GetEnv")]
	public static extern int GetEnv(int version);

	/// <summary>
	/// Daemon用
	/// </summary>
	[DllImport ("jni", EntryPoint = "AttachCurrentThreadAsDaemon")]
	public static extern int AttachCurrentThreadAsDaemon();
}
/// <summary>
/// Every member is static, so callers use the class name and need no instance in a scene.
/// </summary>
public class TSPAdPlugin : MonoBehaviour {
    
    static void _setConfig(string deviceIdType, bool hash){
		// The thread is attached before any JNI lookup, so these helpers can be called from
		// whichever thread runs the public method.
		TSPAdJavaVM.AttachCurrentThread();
        
        var connectorRef = getConnector();
        // The descriptor selects a static void method taking an Activity and two Strings. The
        // lookup is repeated on every call rather than cached.
        int methodId = TSPAdJNI.GetStaticMethodID (connectorRef, "init", "(Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;)V");
        // A bool becomes a lowercase Java string, so true is sent as "true" and false as "false",
        // since ToString yields "True" or "False".
        TSPAdJNI.CallStaticVoidMethod(connectorRef, methodId, getActibity(), TSPAdJNI.NewStringUTF(deviceIdType), TSPAdJNI.NewStringUTF(hash.ToString().ToLower()));
    }
    
    static void _track(string accessCode, string scheme){
		TSPAdJavaVM.AttachCurrentThread();
        
        var connectorRef = getConnector();
        int methodId = TSPAdJNI.GetStaticMethodID (connectorRef, "track", "(Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;)V");
        TSPAdJNI.CallStaticVoidMethod(connectorRef, methodId, getActibity(), TSPAdJNI.NewStringUTF(accessCode), TSPAdJNI.NewStringUTF(scheme));
    }
    
    static void _event(string accessCode, string eventCode){
		TSPAdJavaVM.AttachCurrentThread();
        
        var connectorRef = getConnector();
        // JNI resolves by both name and signature, so this three-parameter "event" is distinct
        // from the four-parameter overload used by _eventWithMemberId.
        int methodId = TSPAdJNI.GetStaticMethodID (connectorRef, "event", "(Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;)V");
        TSPAdJNI.CallStaticVoidMethod(connectorRef, methodId, getActibity(), TSPAdJNI.NewStringUTF(accessCode), TSPAdJNI.NewStringUTF(eventCode));
    }
    
    static void _eventWithMemberId(string accessCode, string eventCode, string memberId){
		TSPAdJavaVM.AttachCurrentThread();
        
        var connectorRef = getConnector();
        // Same Java method name as _event, but the extra String in the descriptor binds the
        // overload that also receives memberId.
        int methodId = TSPAdJNI.GetStaticMethodID (connectorRef, "event", "(Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
        TSPAdJNI.CallStaticVoidMethod(connectorRef, methodId, getActibity(), TSPAdJNI.NewStringUTF(accessCode), TSPAdJNI.NewStringUTF(eventCode), TSPAdJNI.NewStringUTF(memberId));
    }

    static void _addCourse(string accessCode, string courseCode, string memberId){
		TSPAdJavaVM.AttachCurrentThread();
        
        var connectorRef = getConnector();
        // The course helpers share one shape, Activity plus accessCode, courseCode and memberId,
        // and differ only in the Java method name.
        int methodId = TSPAdJNI.GetStaticMethodID (connectorRef, "addCourse", "(Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
        TSPAdJNI.CallStaticVoidMethod(connectorRef, methodId, getActibity(), TSPAdJNI.NewStringUTF(accessCode), TSPAdJNI.NewStringUTF(courseCode), TSPAdJNI.NewStringUTF(memberId));
    }
    
    static void _changeCourse(string accessCode, string courseCode, string memberId){
		TSPAdJavaVM.AttachCurrentThread();
        
        var connectorRef = getConnector();
        int methodId = TSPAdJNI.GetStaticMethodID (connectorRef, "changeCourse", "(Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
        TSPAdJNI.CallStaticVoidMethod(connectorRef, methodId, getActibity(), TSPAdJNI.NewStringUTF(accessCode), TSPAdJNI.NewStringUTF(courseCode), TSPAdJNI.NewStringUTF(memberId));
    }
    
    static void _removeCourse(string accessCode, string courseCode, string memberId){
		TSPAdJavaVM.AttachCurrentThread();
        
        var connectorRef = getConnector();
        int methodId = TSPAdJNI.GetStaticMethodID (connectorRef, "removeCourse", "(Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
        TSPAdJNI.CallStaticVoidMethod(connectorRef, methodId, getActibity(), TSPAdJNI.NewStringUTF(accessCode), TSPAdJNI.NewStringUTF(courseCode), TSPAdJNI.NewStringUTF(memberId));
    }

    static string _getBrowserUrl(string accessCode, string scheme){
		TSPAdJavaVM.AttachCurrentThread();
        
        var connectorRef = getConnector();
        // This descriptor takes an Activity and one String and returns a String, so only
        // accessCode is passed below.
        int methodId = TSPAdJNI.GetStaticMethodID (connectorRef, "getBrowserUrl", "(Landroid/app/Activity;Ljava/lang/String;)Ljava/lang/String;");
        IntPtr retString = TSPAdJNI.CallStaticObjectMethod(connectorRef, methodId, getActibity(), TSPAdJNI.NewStringUTF(accessCode));
        // GetStringUTFChars gives a native pointer to the Java string's characters, and that
        // pointer is valid only until it is released.
        IntPtr str = TSPAdJNI.GetStringUTFChars(retString, 0);
        string st = Marshal.PtrToStringAnsi(str);
        // The release comes after PtrToStringAnsi has copied the text into the managed string st.
        // Releasing first would leave that copy reading freed memory.
        TSPAdJNI.ReleaseStringUTFChars(retString, str);
        return st;
    }
    
    static string _getDeviceId(){
		TSPAdJavaVM.AttachCurrentThread();
        
        var connectorRef = getConnector();
        int methodId = TSPAdJNI.GetStaticMethodID (connectorRef, "getDeviceId", "(Landroid/app/Activity;)Ljava/lang/String;");
        // Same copy-then-release sequence as _getBrowserUrl, with only the Activity as an
        // argument.
        IntPtr retString = TSPAdJNI.CallStaticObjectMethod(connectorRef, methodId, getActibity());
        IntPtr str = TSPAdJNI.GetStringUTFChars(retString, 0);
        string st = Marshal.PtrToStringAnsi(str);
        TSPAdJNI.ReleaseStringUTFChars(retString, str);
        return st;
    }
    /*==============================================================*/
    
	public static void setConfig(string deviceIdType, bool hash){
		// The editor check runs first, so on the macOS editor no JNI call is attempted. Platforms
		// other than Android and iPhone fall through both branches and do nothing.
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}

		// Both branches call the same helper with identical arguments, because setConfig has no
		// per-platform access code.
		if (Application.platform == RuntimePlatform.Android) {
			_setConfig(deviceIdType, hash);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_setConfig(deviceIdType, hash);
		}
	}
    
    /// <summary>
    /// For example, on Android track("a", "b", s) sends "b" to _track, and on iPhone it sends "a".
    /// </summary>
    public static void track(string iOSAccessCode, string androidAccessCode, string scheme){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		
		if (Application.platform == RuntimePlatform.Android) {
			_track(androidAccessCode, scheme);
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			_track(iOSAccessCode, scheme);
		}
    }
    
	/// <summary>
	/// Overload without a member id, routed to _event.
	/// </summary>
	public static void doEvent(string iOSAccessCode, string androidAccessCode, string eventCode){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}

		if (Application.platform == RuntimePlatform.Android) {
			_event(androidAccessCode, eventCode);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_event(iOSAccessCode, eventCode);
		}
	}
    
	/// <summary>
	/// Overload with a member id, routed to _eventWithMemberId instead of _event.
	/// </summary>
	public static void doEvent(string iOSAccessCode, string androidAccessCode, string eventCode, string memberId){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}

		if (Application.platform == RuntimePlatform.Android) {
			_eventWithMemberId(androidAccessCode, eventCode, memberId);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_eventWithMemberId(iOSAccessCode, eventCode, memberId);
		}
	}
    
	/// <summary>
	/// Chooses the access code by platform, then passes courseCode and memberId through unchanged
	/// to _addCourse.
	/// </summary>
	public static void addCourse(string iOSAccessCode, string androidAccessCode, string courseCode, string memberId){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}

		if (Application.platform == RuntimePlatform.Android) {
			_addCourse(androidAccessCode, courseCode, memberId);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_addCourse(iOSAccessCode, courseCode, memberId);
		}
	}
    
	/// <summary>
	/// Same dispatch as addCourse, ending in the Java changeCourse method.
	/// </summary>
	public static void changeCourse(string iOSAccessCode, string androidAccessCode, string courseCode, string memberId){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}

		if (Application.platform == RuntimePlatform.Android) {
			_changeCourse(androidAccessCode, courseCode, memberId);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_changeCourse(iOSAccessCode, courseCode, memberId);
		}
	}
    
	/// <summary>
	/// Same dispatch as addCourse, ending in the Java removeCourse method.
	/// </summary>
	public static void removeCourse(string iOSAccessCode, string androidAccessCode, string courseCode, string memberId){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}

		if (Application.platform == RuntimePlatform.Android) {
			_removeCourse(androidAccessCode, courseCode, memberId);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_removeCourse(iOSAccessCode, courseCode, memberId);
		}
	}
    
    /// <summary>
    /// Returns null on the macOS editor and on any platform other than Android and iPhone.
    /// Otherwise it returns whatever _getBrowserUrl reads back from Java.
    /// </summary>
    public static string getBrowserUrl(string iOSAccessCode, string androidAccessCode, string scheme){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return null;
		}

		if(Application.platform == RuntimePlatform.Android){
			return _getBrowserUrl(androidAccessCode, scheme);
		}else if(Application.platform == RuntimePlatform.IPhonePlayer){
			return _getBrowserUrl(iOSAccessCode, scheme);
		}else{
			return null;
		}
    }
    
    
    /// <summary>
    /// Takes no access code, so both platform branches make the identical call. Null is returned
    /// where no branch applies.
    /// </summary>
    public static string getDeviceId(){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return null;
		}

		if(Application.platform == RuntimePlatform.Android){
            return _getDeviceId();
		}else if(Application.platform == RuntimePlatform.IPhonePlayer){
            return _getDeviceId();
		}else{
			return null;
		}
    }


	/*==============================================================*/
    // プラグインからクラスを取得
	static IntPtr getConnector() {
        // The class name uses the slash-separated JNI form, and it is looked up anew on every
        // helper call.
        return TSPAdJNI.FindClass("jp/tspad/tracking/android/unity/UnityConnector");
    }
    
    // unity-androidサンプルと同様の方法でActivity取得
    static IntPtr getActibity() {
        // The lookup of UnityPlayer's static field runs on every call, so each helper passes
        // whichever Activity is current at that moment.
        var unityPlayer = TSPAdJNI.FindClass ("com/unity3d/player/UnityPlayer");
        // The descriptor Landroid/app/Activity; must match the field's declared type for the field
        // ID to resolve.
        int currentActivityId = TSPAdJNI.GetStaticFieldID(unityPlayer, "currentActivity", "Landroid/app/Activity;");
        IntPtr actibity = TSPAdJNI.GetStaticObjectField(unityPlayer, currentActivityId);
        return actibity;
    }
}
