/*
 * Enum of observer kinds that IObserver.GetType returns, ending with OT_None.
 */
using UnityEngine;
public enum ObserverType{

	OT_MainPage,
	OT_MainInfo,
	OT_CardTransform,
	OT_QuestUI,
	OT_ActiveUI,
	OT_ItemUI,
	OT_AddValueServiceUI,
	OT_CardBagUI,
	OT_SocialMessageUI,
	OT_PVPUI,
	OT_BeachHeadMine,
	OT_BeachHeadConquer,
	OT_BeachHeadOccupy,
	OT_SocialUI,
	OT_None
};
