/*
 * 支付接口
 */

using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Static wrapper over native payment functions linked into the iOS player through the "__Internal"
/// import.
/// </summary>
public class iPayPlugin
{
    [DllImport("__Internal", EntryPoint = "_init")]
    extern static private void _init();

    [DllImport("__Internal", EntryPoint = "_buy")]
    extern static private void _buy(string _exorderno, int _waresid, int _price, int _quantity);

    [DllImport("__Internal", EntryPoint = "_register")]
    extern static private void _register();

    //初始化
    public static void Init()
    {
        // On any platform other than iPhone player this call does nothing.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _init();
        }
    }

    //支付
    public static void Buy(int _waresid, int _price, int _quantity)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("bug....");
            // Guid converts to its 36-character hyphenated form, leaving 32 hex digits once the
            // four hyphens are removed.
            string exorderno = System.Convert.ToString(System.Guid.NewGuid());
            Debug.Log("exorderno : " + exorderno);
            string order = string.Empty;
            string[] subStr = exorderno.Split('-');
            foreach (var subString in subStr)
            {
                order += subString;
            }
            // Keeps the first 23 hex digits: "0f8fad5b-d9cb-469f-a165-70867728950e" becomes
            // "0f8fad5bd9cb469fa165708", used as the external order number.
            order = order.Substring(0, 23);
            Debug.Log("order : " + order);
            Debug.Log("_waresid : " + _waresid);
            Debug.Log("_price : " + _price);
            Debug.Log("_quantity : " + _quantity);
            _buy(order, _waresid, _price, _quantity);
        }
    }

    //注册帐号
    public static void Register()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _register();
        }
    }
}
