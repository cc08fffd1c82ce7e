/*
 * Builds one repeated trunk segment of the tree and shows only one of its rooms. Init takes every
 * maxVisibleItems-th floor from startIndex, counting from the end of CurrentTree.FLOORS. It
 * initializes the matching child room and registers it in TreeView's shared room array and key
 * map. Customize then leaves active only the room whose index equals itemId.
 */
using System.Collections.Generic;
using Gamelogic.Extensions;
using UnityEngine;

namespace Tree
{
    public class FloorController : MonoBehaviour
    {
        private Transform _trunk;
        private readonly Dictionary<Transform, int> Indexes = new Dictionary<Transform, int>();
        private readonly Dictionary<int, RoomHanlder> _roomsInThisItem = new Dictionary<int, RoomHanlder>();
        public GameObject Shadow;


        public void Init(int startIndex, int maxVisibleItems)
        {
            _trunk = transform.Find("Trunk/Hole");
            for (int i = startIndex; i < RoomHanlder.CurrentTree.FLOORS.Length; i += maxVisibleItems)
            {
                // Counts from the end of FLOORS. Example: 5 floors, startIndex 1, step 2 gives i 1
                // and 3, so real indexes 3 and 1, and map values 2 and 4, which equal i + 1.
                int realIndex = RoomHanlder.CurrentTree.FLOORS.Length - (i + 1);
                string roomKey = RoomHanlder.CurrentTree.FLOORS[realIndex];
                RoomHanlder floor = _trunk.Find(roomKey).GetComponent<RoomHanlder>();
                floor.Init();
                TreeView.Instance.AllRooms[realIndex] = floor;
                TreeView.RoomKeyToIndexMap[roomKey] = RoomHanlder.CurrentTree.FLOORS.Length - realIndex;
                _roomsInThisItem[realIndex] = floor;
            }
        }

        public void Customize(int itemId, int allItemsCount)
        {
            Indexes[transform] = allItemsCount - itemId;

            int enabledRooms = 0;
            foreach (KeyValuePair<int, RoomHanlder> keyValuePair in _roomsInThisItem)
            {
                // Room keys are real floor indexes, so itemId must be one to show anything.
                var enabled = keyValuePair.Key == itemId;
                if (enabled)
                {
                    enabledRooms++;
                }

                keyValuePair.Value.gameObject.SetActive(enabled);
            }
        }
    }
}
