/*
 * A static wrapper that forwards each call to the static Java method of the same name on one
 * Android class. Every method except getSid goes through callSdkApi, which opens the class,
 * invokes the method with the given arguments and disposes the handle. The callbackType names
 * handled in LeGamePaySdkCallBack match these method names.
 */
using UnityEngine;

public class LeGamePaySdk : MonoBehaviour {
	//替换成SDK中提供的类名
	private const string SDK_JAVA_CLASS = "com.alretix.kpsg.leyo.LeGamePaySdk";
	
	//初始化
	public static void init(int oritation, bool debug){
		callSdkApi("init", oritation, debug);
	}
	
	//显示登录界面-
	public static void login(){
		callSdkApi("login");
	}
	
	//退出登录-
	public static void loginout(){ 
		callSdkApi("loginout");
	}
	
	//购买-
	public static void pay(float amout, string cpText){
		callSdkApi("pay", amout, cpText);
	}
	
	//快速购买-
	public static void fastPay(float amout, string cpText){
		callSdkApi("fastPay", amout, cpText);
	}
	
	//用户中心-
	public static void openUserCenter(){
		callSdkApi("openUserCenter");
	}
	
	//获取SID-
	public static string getSid(){
		log("Unity3D getSid calling...");
		// getSid calls the class directly rather than through callSdkApi because it needs
		// CallStatic's string return value.
		using(AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS)) {
            return jc.CallStatic<string>("getSid");
        }
	}
	
	//打开精品推荐-
	public static void enterGameRecommend(){
		callSdkApi("enterGameRecommend");
	}
	
	//匿名登录-
	public static void anonymousLogin(){
		callSdkApi("anonymousLogin");
	}
	
	//弹出对话框-
	public static void MessageBoxText(string tag, string message){
		callSdkApi("MessageBoxText", tag, message);
	}
	
	//展示工具栏-
	public static void createToolBar(int position){
		callSdkApi("createToolBar", position);
	}
	
	//销毁工具栏
	public static void destoryToolBar(){
		callSdkApi("destoryToolBar");
	}
	
	//执行接口调用
	private static void callSdkApi(string apiName, params object[] args){
		log("Unity3D " + apiName + " calling...");
		using(AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS)) {
            jc.CallStatic(apiName, args);
        }
	}
	
	private static void log(string msg) {
	}
}
