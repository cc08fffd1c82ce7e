/*
 * Registers the tile prefab for pooling and runs a repeating shine on the tile's gold sprite.
 * Start enables the effect only for a tile whose name contains "2". Shine fires Shine1 every
 * intervalTime seconds. Shine1 sweeps the shader's _TimeController from 0 to 1, then fades _Width
 * to 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class TileMechanicNode : MechanicNode<TileMechanicNode>
    {
        [PoolIt]
        public Transform Tile;
        private Material tileMaterial;

        private void Start()
        {
            // Without a tile there is nothing to shine, and tileMaterial stays null, so Shine1
            // must never run.
            if (Tile == null) return;
            if (Tile.name.Contains("2"))
            {
                // Uses sharedMaterial, so the shader values change on every renderer that shares
                // this material, not just one tile.
                tileMaterial = Tile.Find("Gold").GetComponent<SpriteRenderer>().sharedMaterial;
                // Coroutines are started by name string, so renaming Shine or Shine1 breaks this
                // call without a compile error.
                StartCoroutine("Shine");
            }
        }


        private IEnumerator Shine()
        {
            while (gameObject.activeSelf)
            {
                yield return new WaitForSeconds(intervalTime);
                // Shine1 is started without waiting for it, so a pass longer than intervalTime
                // overlaps the next pass on the same material.
                StartCoroutine("Shine1");
            }
        }

        private IEnumerator Shine1()
        {
            float currentTime = 0;
            // Example: shiningTime 1 gives speed 1, so _TimeController is about 0.5 at 0.5 s; Lerp
            // clamps the last frame's overshoot to 1.
            float speed = 1.0f / shiningTime;
            
            tileMaterial.SetFloat("_Width",width);
            while (currentTime <= shiningTime)
            {
                currentTime += Time.deltaTime;
                var amount = Mathf.Lerp(0, 1, speed * currentTime);
                tileMaterial.SetFloat("_TimeController", amount);
                yield return null;
            }

            currentTime = 0;
            while (currentTime <= 0.5f)
            {
                currentTime += Time.deltaTime;
                // Factor 2 makes the width fade take 0.5 s: at 0.25 s and width 0.2, _Width is
                // 0.1.
                var amount = Mathf.Lerp(width, 0, 2 * currentTime);
                tileMaterial.SetFloat("_Width",amount);
                yield return null;
            }
            yield return new WaitForSeconds(1.0f);
        }

        /// <summary>
        /// Inspector tunables: sweep duration, seconds between passes, and peak shader width.
        /// </summary>
        public float shiningTime = 1f;
        public float intervalTime = 5f;
        public float width = 0.2f;
    }
}
