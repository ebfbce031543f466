// Stand-in for the iPay order check (DorteRel): every order is answered as not paid.
using System;
using UnityEngine;

namespace DorteRel
{
	public enum OREDER_STATUS_TYPE
	{
		ORDER_NOT_PAID
	}

	public class CheckOrderParams
	{
		public string goodsId;
		public string goodsRegisterId;
		public string areaId;
		public string version;
	}

	public class DorteRelMgr
	{
		private static DorteRelMgr instance;

		public static DorteRelMgr GetInstance()
		{
			if (instance == null)
			{
				instance = new DorteRelMgr();
			}
			return instance;
		}

		public void CheckOrderStatus(string orderNo, CheckOrderParams orderParams, Action<OREDER_STATUS_TYPE> callback)
		{
			Debug.Log("ipay: check order " + orderNo + " goods " + orderParams.goodsId + " (" + orderParams.goodsRegisterId + ")");
			callback(OREDER_STATUS_TYPE.ORDER_NOT_PAID);
		}
	}
}
