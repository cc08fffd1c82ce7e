/*
 * Scene singleton component; its Update method performs no work.
 */
using Gamelogic.Extensions;
using TMBasic = TMPro.TextMeshPro;
using UnityEngine;

namespace SceneController
{
    public class HopoverSceneController : Singleton<HopoverSceneController>
    {
        void Update()
        {

        }
    }
}
