/*
 * Base for lobby views that lay items out in containers inside a list view. Each item goes into a
 * container prefab chosen by the item's size. At most one unfilled container per size is held open
 * at a time; when it fills, it is dropped and the next item of that size starts a new one. Init
 * sets up the base view first, then the subclass's list, then an optional banner strip. The banner
 * strip puts every banner item into a single container under the banner view.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Caltador.Net;

namespace Caltador.Lobby
{
    public abstract class LobbyContainerView : LobbyListView
    {
		public BannerView m_bannerView;

		protected abstract void InitListView();

		/// <summary>
		/// The open, not yet full container for each item size. An entry is removed as soon as its
		/// container fills.
		/// </summary>
		Dictionary<int,LobbyItemContainer> m_containerDic = new Dictionary<int, LobbyItemContainer>();

		/// <summary>
		/// List index of each container that is still being filled.
		/// </summary>
		Dictionary<LobbyItemContainer,int> m_containerIndexDic = new Dictionary<LobbyItemContainer, int>();

        public override void Init(CaltadorLobbyModel model, LobbyViewController lobbyViewController)
        {
            // Must run before InitListView, which reads the model and the list view.
            base.Init(model,lobbyViewController);

			InitListView();
            InitBannerView();
        }

		protected virtual void InitBannerView()
		{
			// Views without a banner view skip the banner strip entirely.
			if (m_bannerView == null)
				return;

			LobbyItemContainer container = null;
		    string resourcePath = string.Format ("{0}{1}",
                                                 Constants.RESOURCES_PATH_PREFABS_UI,
		                                         "BannerItemContainer_s2");
		    container = GameObject.Instantiate(Resources.Load (resourcePath) as GameObject).GetComponent<LobbyItemContainer>();
		    container.Init(this);
            container.gameObject.transform.SetParent(m_bannerView.gameObject.transform);
            container.gameObject.transform.position = m_bannerView.gameObject.transform.position;
            container.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			m_bannerView.Container = container;

			for (int i = 0; i < model.lobbyBannerListInfo.itemList.Count; i++) {
				List<LobbyItemInfo> itemList = model.lobbyBannerListInfo.itemList[i];
				CreateBannerItem(itemList);
			}
		}


		/// <summary>
		/// Adds a container to the list view the first time it is used, when its count is 0. It
		/// records that list index so slot items can register their location, then places each item
		/// into its container's next frame.
		/// </summary>
		protected void CreateItems(List<LobbyItemInfo> infoList,bool bAddDivider = true)
		{
			int position = 0;
			LobbyItemContainer container = null;
			for (int i = 0; i < infoList.Count; i++) {
				LobbyItemInfo info = infoList [i];
				container = GetItemContainer (info);

				//生成此container,加入listview
				if (container.Count == 0 ) {
					
					listView.AddMultiItem (container.rectTransform);
					m_containerIndexDic[container] = listView.Count () - 1;
					position++;
					try
					{
						// Here, position counts the containers this call has added. A divider
						// follows the 3rd, 6th, 9th and later new containers, but not when the
						// current info is the last one in the list. Any exception from creating
						// the divider is swallowed.
						if (position % 3 == 0 && position > 1 && bAddDivider && i < infoList.Count-1)
					    {
							CreateItemDivider(true);
						}
					}
					catch(Exception ex)
					{
						
					}
				}


				//生成 并 加入container
				LobbyBaseItem item = LobbyItemManager.Instance.Get (this, info);

				if (info is LobbySlotInfo) {
					LobbySlotInfo slotInfo = info as LobbySlotInfo;
					// The list index is the one recorded when this item's container was added;
					// the slot index is the container's count before this item is added.
					LobbyViewLocationManager.AddItemLocation (LobbyItemType.SLOT, this.id, slotInfo.id, m_containerIndexDic[container], container.Count);
				}
				container.AddItem (item);

				// Removing the full container from both dictionaries makes GetItemContainer create
				// a fresh container for the next item of this size.
				if (container.IsFull ()) {
					m_containerDic.Remove (info.size);
					m_containerIndexDic.Remove (container);
				}
			}
		}


		/// <summary>
		/// Reuses the open container for the info's size or creates one. A new container is not yet
		/// in the list view; CreateItems adds it when its count is 0.
		/// </summary>
		LobbyItemContainer GetItemContainer(LobbyItemInfo info)
		{
			if(m_containerDic.ContainsKey(info.size))
			{
				return m_containerDic[info.size];
			}
			else
			{
				return CreateNewContainer(info);
			}
		}

		LobbyItemContainer CreateNewContainer(LobbyItemInfo info)
		{
			LobbyItemContainer container = null;
		    // Prefab name comes from the size; for example, size 2 loads "LobbyItemContainer_s2".
		    string resourcePath = string.Format ("{0}{1}{2}",
		                                         Constants.RESOURCES_PATH_PREFABS_UI,
		                                         "LobbyItemContainer_s", info.size);
		    container = GameObject.Instantiate(Resources.Load (resourcePath) as GameObject).GetComponent<LobbyItemContainer>();
		    container.Init(this);
			m_containerDic.Add (info.size, container);
			return container;
		}

		/// <summary>
		/// isRight selects the "_R" prefab variant, otherwise "_L". The divider takes its own entry
		/// in the list view.
		/// </summary>
		protected void CreateItemDivider(bool isRight)
		{
			//生成此container,加入listview
			string resourcePath = Constants.RESOURCES_PATH_PREFABS_UI + "LobbySlotDividerBar" + ((isRight) ? "_R" :"_L");
			LobbyBaseItem divider = GameObject.Instantiate(Resources.Load (resourcePath) as GameObject).GetComponent<LobbyBaseItem>();
			divider.Init (this);
			listView.AddMultiItem(divider.rectTransform);
		}


		protected void CreateEmptyBar()
		{
			//生成此container,加入listview
			string resourcePath = Constants.RESOURCES_PATH_PREFABS_UI + "LobbySlotEmptyBar";
			LobbyBaseItem emptyBar = GameObject.Instantiate(Resources.Load (resourcePath) as GameObject).GetComponent<LobbyBaseItem>();
			emptyBar.Init (this);
			listView.AddMultiItem(emptyBar.rectTransform);
		}
			
		/// <summary>
		/// Relies on InitBannerView having assigned the banner container first. Once that container
		/// is full, further items are ignored by its AddItem.
		/// </summary>
		protected void CreateBannerItem(List<LobbyItemInfo> infoList)
		{
			for (int i = 0; i < infoList.Count; i++) {
				LobbyItemInfo info = infoList [i];
				LobbyBaseItem item = LobbyItemManager.Instance.Get (this, info);
				m_bannerView.Container.AddItem (item);
			}
		}
	}
}
