/*
 * Holds the build and runtime switches that other classes read. The static bools are ordinary
 * fields and can change while the game runs. BundleManager uses USE_LOCALHOST to choose its
 * download root and USE_INFODEBUG to allow its debug overlay.
 */
namespace Defines
{

//NETTYPE
//0 inner net
//1 outer net

//DEVELOP_MODE
//0 for develop
//1 for released
	public class DefineType
		{
	public enum LanguageType
		{
				LANG_CHINESE_SIMPLE = 0, 
						LANG_CHINESE_COMPLEX = 1, 
						LANG_ENGLISH = 2
		}
		;

		public enum NetType
		{
				TYPE_INNER_NET = 0, 
						TYPE_OUT_NET = 1
		}

		;

		public enum DevelopMode
		{
				MODE_DEVELOP = 0, 
						MODE_RELEASED = 1
		}

		;
		public static bool FROM_WEB = false;
		public static bool USE_IDE = true;
		    //是否使用IDE，以控制浏览器上偏移GUI为0，0
		public static bool USE_STREAMING = false;
		public static bool USE_STREAMING_Local = false;
		public static bool USE_LOCALHOST = false;//true开启IDE模式
		/// <summary>
		/// DEVELOP_MODE, LANG and NETTYPE are const, so each build carries one fixed choice, and
		/// any change needs the code that reads them rebuilt.
		/// </summary>
		public const DevelopMode DEVELOP_MODE = DevelopMode.MODE_DEVELOP;
		public static bool USE_INFODEBUG = false;//true开启插件debugger模式
		public const LanguageType LANG = LanguageType.LANG_CHINESE_SIMPLE;
		public const NetType NETTYPE = NetType.TYPE_INNER_NET;
		}
}
