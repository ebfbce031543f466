/*
 * Starts in-app purchases through ExternAPIProxy and handles receipts. Awake registers
 * "PaymentManager" and "Message" as the receipt callback, and Message logs each receipt and
 * finishes the transaction.
 */
using UnityEngine;

public class PaymentManager : MonoBehaviour {
	
	private string kProductID = "com.example.product.0";
    
	void Awake () {
		ExternAPIProxy.SetReceiveReceiptCallback("PaymentManager", "Message");
    }

    public void Message(string message){

		Utility.DebugLogWarning("[PAY] msg:"+message);
        ExternAPIProxy.FinishTransaction("Message");
    }

  	/// <summary>
  	/// Returns false without buying when purchases are not allowed; the product id is kProductID
  	/// with id appended as text.
  	/// </summary>
  	public bool Paying(int id){
        if(ExternAPIProxy.IsInAppPurchaseAllowed())
		{ 
			ExternAPIProxy.BuyProductFromAppStore(kProductID + id.ToString());
			return true;
        }
        
        return false;
    }	
}
