/*
 * Scene singleton component whose Start and Update methods both perform no work.
 */
using Gamelogic.Extensions;
using UnityEngine;
using view = View;

namespace SceneController
{
    public class M3SceneController : Singleton<M3SceneController>
    {
        void Start()
        {

        }

        void Update()
        {
        }
    }
}
