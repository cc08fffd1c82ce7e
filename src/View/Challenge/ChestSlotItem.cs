/*
 * Shows one chest slot in a list of slots. Clicking the slot toggles a panel that holds a copy of
 * the chest's product view. Before opening, it closes the panels of every slot in the shared
 * ChestSlotItems list, so at most one panel stays open. Init must run before the first click,
 * because it sets that list.
 */
using Assets.Scripts;
using DG.Tweening;
using Items.Common;
using TMPro;
using UnityEngine;
using View.M3.DLS;
using Object = UnityEngine.Object;

namespace View.Challenge
{
    public class ChestSlotItem : ItemController
    {
        public TextMeshPro textMesh;
        public tk2dUIItem uiItem;
        public Transform chestContentView;
        public tk2dUIItem bgUiItem;

        static private System.Action<ChestSlotItem> fbi;
        private ChestSlotItems chestSlotItems;


        private void OnEnable()
        {
            uiItem.OnClick += ShowChestContent;

            if (bgUiItem != null) bgUiItem.OnClick += CloseChestContent;
        }


        private void OnDisable()
        {
            uiItem.OnClick -= ShowChestContent;

            if (bgUiItem != null) bgUiItem.OnClick -= CloseChestContent;
        }


        private void ShowChestContent()
        {
            // A second click on an open panel closes it instead of opening it again.
            if (chestContentView.gameObject.activeSelf)
            {
                CloseChestContent();
                return;
            }

            chestSlotItems.Items.ForEach(item => item.CloseChestContent()); // close opened another chests
            chestContentView.gameObject.SetActive(true);
            Constants.ShakeScale(1, chestContentView);
        }


        private void CloseChestContent() 
            => chestContentView.gameObject.SetActive(false);


        public void Init(ChestSlotItems chests, DLSProduct dlsProduct)
        {
            chestSlotItems = chests;

            DLSProduct chestContent = Object.Instantiate(dlsProduct, chestContentView);
            chestContent.Init();

            // Places the copied content at (122, -116, -2) for a DLSList and at (122, -220, -2)
            // for any other product, relative to the content panel.
            Vector3 contentSize = 122 * Vector3.right + 2 * Vector3.back;
            contentSize += dlsProduct is DLSList ? -116 * Vector3.up : -220 * Vector3.up;

            chestContent.transform.localPosition = contentSize;
        }
    }

    public class ChestSlotItems : ItemsController<ChestSlotItem> {}
}
