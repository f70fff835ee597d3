/*
 * Pickup item that, when collected, removes itself, may open the intro tutorial and removes its
 * minimap icon.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Zensator.DinoFireFighter
{
	public class DfMapItem : DfMapUnit
	{
		public DfNetData_Item NetData;

		public eItemType ItemType => NetData.ItemType;

		public DfDataInfo_Item DataInfo => Root.GetItemInfo(ItemType);

		public void OnPickup(DfAvatarPlayerController player)
		{
			Debug.Log("OnPickup:" + DataInfo.ItemName);
			// Unity defers Destroy to the end of the frame, so gameObject and its components stay
			// usable below.
			UnityEngine.Object.Destroy(gameObject);

			if (DfWindow_MainGame.Instance.Popup_InitTutorial.IsTutorial
						  && gameObject.name.CompareTo("Item_FireExtinguisher_ForInitTutorial") == 0)
			{
				DfWindow_MainGame.Instance.Popup_InitTutorial.Root
					.GetComponent<DfWindow_InitTutorial>().Open();
			}

			foreach (var icon in DfWindow_MainGame.Instance.MiniMap_Items)
			{
				if (icon != null)
				{
					var key = icon.Key;
					// Icons are matched by the item's NetData.Key, and the slot under that key is
					// cleared after its icon is destroyed.
					if (key == gameObject.GetComponent<DfMapItem>().NetData.Key)
					{
						UnityEngine.Object.Destroy(icon.Prefab);
						DfWindow_MainGame.Instance.MiniMap_Items[key] = null;
					}
				}
			}
		}
	}
}
