/*
 * Row showing one DLC's name and cache status.
 */
using Items.Common;
using TMPro;
using UnityEngine;

namespace Tree.DLC
{
    public class DLCItem : ItemController
    {
        public TextMeshPro Name;
        public TextMeshPro Status;
    }
}
