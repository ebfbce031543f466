/*
 * Checks that every payment path the shop can take reaches its game-side handler and, with each
 * answered as unpaid or failed, leaves the gold untouched on the client and on the server account.
 * The SDK and billing calls are seen only as lines written to Console, so the constructor sends
 * Console output to a StringWriter and Dispose restores the old writer; xUnit builds a new
 * instance for every test, so this wraps each test. Login records the gold at the start, Item
 * opens the shop and returns a gold-pack row, and AssertGoldUnchanged compares both balances with
 * that value.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Every billing answers unpaid: the answer reaches the game's handler and the gold stays as it was.
public class PaymentTests : IDisposable
{
	/// <summary>
	/// The writer in place before the test, put back by Dispose.
	/// </summary>
	readonly TextWriter m_Out = Console.Out;
	readonly StringWriter m_Log = new StringWriter();
	Globals m_Globals;
	int m_Gold;

	public PaymentTests()
	{
		// The synchronized wrapper makes writes coming from several threads go into the log one at
		// a time.
		Console.SetOut(TextWriter.Synchronized(m_Log));
	}

	public void Dispose()
	{
		Console.SetOut(m_Out);
	}

	[Fact]
	public void ShopItemClickPaysThroughTheYiJieSdk()
	{
		Login();
		GameObject item = Item("Gold778");

		item.SendMessage("OnClick", null);
		// The pay call is only written to the log, so the test checks its arguments as printed,
		// callback address included.
		Assert.Contains("android: currentActivity.doSDKPay(黄金500 X2, 1, 1000, http://game-server.example/callback/YiJieSDK_callback.php)", Log());
		// the SDK confirms a payment to the game server only; none came
		GameHost.Step(20);
		// Twenty frames give any late answer time to arrive before the gold is compared.
		AssertGoldUnchanged();
	}

	[Fact]
	public void StoreAndCarrierBillingAnswerUnpaid()
	{
		Login();
		// Paying(3) starts a store purchase; the log shows the buy, the failed answer and the
		// finished transaction.
		Assert.True(m_Globals.PaymentManager.Paying(3));
		Assert.Contains("store: buy com.example.product.03", Log());
		Assert.Contains("[PAY] msg:failed|com.example.product.03", Log());
		Assert.Contains("store: finish transaction Message", Log());

		// The carrier billing answers with result 2 and the handler shows a failure toast.
		Item("Gold60").SendMessage("YDJD_Pay", 1);
		Assert.Contains("cmbilling: doBilling 010 order 10001|0000000000", Log());
		Assert.Contains("BillingResult=010|2", Log());
		Assert.Contains("toast (2): 购买失败", Log());
		AssertGoldUnchanged();
	}

	[Fact]
	public void SdkPaymentsAnsweredUnpaidLeaveTheGold()
	{
		Login();
		GameObject item = Item("Gold60");

		// One frame after pressing Buy, a billing call naming DemoMM shows in the log.
		GUI.Press("Buy");
		GameHost.Step(1);
		Assert.Contains("android: currentActivity.Billing(DemoMM, 1, ", Log());
		GameObject demo = GameHost.Named("DemoMM");
		// The failure callback with code 401 is logged and leaves DemoMM's result label empty.
		demo.SendMessage("OnOrderFailed", "401");
		Assert.Contains("unity OnOrderFailed : 401", Log());
		Assert.Equal(string.Empty, demo.GetComponent<DemoMM>().Result.text);
		item.SendMessage("MMPay", 1);
		Assert.Contains("android: currentActivity.Billing(006045776010, 1, )", Log());

		item.SendMessage("CallPay", 1);
		Assert.Contains("LeGamePaySdk.pay(6, text)", Log());
		// A JSON callback with code 1 and data "cancel" makes the handler log a payment failure
		// carrying "cancel".
		GameHost.Named("LeGamePaySdkCallBack").SendMessage("OnLeGamePaySdkCallback", "{\"callbackType\":\"pay\",\"code\":1,\"data\":\"cancel\"}");
		Assert.Contains("支付失败：cancel", Log());

		item.SendMessage("LJ_Pay", 1);
		Assert.Contains("android: currentActivity.pay(100, 黄金60X2, 1, , )", Log());
		// charge is called directly, and then both failure callbacks are sent by name to the LJSDK
		// object.
		LJSDK.Instance.charge("黄金60X2", 100, 1, "test1", string.Empty);
		Assert.Contains("android: currentActivity.charge(黄金60X2, 100, 1, test1, )", Log());
		GameHost.Named("LJSDK").SendMessage("payonFail", "cancel");
		GameHost.Named("LJSDK").SendMessage("chargeonFail", "cancel");
		Assert.Contains("payonFail=cancel", Log());
		Assert.Contains("chargeonFail=cancel", Log());

		item.SendMessage("QiHooPay", 1);
		Assert.Contains("android: currentActivity.SDKPay(300, 黄金60 X2, 1, 10001)", Log());

		// iPay buys on iOS only; its listener checks a reported payment with the order server
		iPayPlugin.Buy(1, 6, 1);
		// Buy on this platform writes no order line, so nothing containing exorderno appears.
		Assert.DoesNotContain("exorderno", Log());
		Test2 goods = new GameObject("Test2").AddComponent<Test2>();
		// The listener looks up reg1 in this sheet; the callback's resultInfo yields reg1 and
		// order9, as the log line checked below shows.
		goods.GoodsSheet["reg1"] = "gold60";
		GameObject listener = GameHost.Named("iPayListener");
		listener.GetComponent<iPayListener>().SetTestObj(goods);
		listener.SendMessage("PaySuccesCallback", "signature=abc|resultInfo=0&reg1&order9|");
		Assert.Contains("ipay: check order order9 goods gold60 (reg1)", Log());
		// The order check reports the order as not paid, so no gold is granted.
		Assert.Contains("OREDER_STATUS_TYPE : ORDER_NOT_PAID", Log());

		GameHost.Step(20);
		AssertGoldUnchanged();
	}

	void Login()
	{
		GameHost.Reset();
		m_Globals = GameHost.LoginAs("test1", "123456");
		// The gold at login is the value every later check compares against.
		m_Gold = m_Globals.PlayerManager.GetMainPlayer().m_property.m_mainPro.m_gold;
	}

	// A row of gold packs of the shop, opened by its button.
	GameObject Item(string name)
	{
		GameHost.Named("ShopBtn").SendMessage("OnClick", null);
		// Every call opens the shop again and waits for it; two frames let the rows be built
		// before one is found by its child name.
		Assert.True(GameHost.RunUntil(delegate { return m_Globals.GUIListener.shopUI != null; }));
		GameHost.Step(2);
		return m_Globals.GUIListener.shopUI.transform.Find(name).gameObject;
	}

	void AssertGoldUnchanged()
	{
		Assert.Equal(m_Gold, m_Globals.PlayerManager.GetMainPlayer().m_property.m_mainPro.m_gold);
		// The server account is read under GameHost.Server.Lock, the lock NewPlayer also takes.
		lock (GameHost.Server.Lock)
		{
			Assert.Equal(m_Gold, GameHost.Server.Find("test1").gold);
		}
		Assert.Empty(Player.Errors);
	}

	string Log()
	{
		return m_Log.ToString();
	}
}
