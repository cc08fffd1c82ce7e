/*
 * Gun entity whose postfix is an empty string; otherwise it keeps the GunController behaviour
 * unchanged.
 */
using Assets.MeldeFen.Common.Utils;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.Grid
{
    public class SimpleGunController : GunController
    {
        public override string GetPostfix()
        {
            return string.Empty;
        }
    }
}
