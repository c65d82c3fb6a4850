/*
 * Registers the generic PayTable popup under one key on entering the machine, removes it on exit,
 * and opens it with Init when the pay-table button is pressed; each handler then passes the event
 * on to the base SlotMachine.
 */
using JALNEDOR.Popup;
using Caltador.Popup;
using UnityEngine;

namespace Caltador.Slot.Slot1000
{
	/// <summary>
	/// The base machine, with the plain pay table cached while it is entered.
	/// </summary>
	public class Slot1000 : JALNEDOR.Slot.SlotMachine
	{
		const string POPUP_PAYTABLE = "Slot1000_PayTable";

		protected override void OnSlotMachineEnter()
		{
			GameObjectSingleton<PopupManager>.Instance.AddPopupCache<PayTable>(POPUP_PAYTABLE, PopupOptions.New(model.assetBundleName, POPUP_PAYTABLE, string.Empty));
			base.OnSlotMachineEnter();
		}
		protected override void OnSlotMachineExit()
		{
			GameObjectSingleton<PopupManager>.Instance.RemovePopupCache(POPUP_PAYTABLE);
			base.OnSlotMachineExit();
		}
		protected override void OnClickPayTable()
		{
			GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<PayTable>(POPUP_PAYTABLE, x => x.Init());
			base.OnClickPayTable();
		}
	}
}
