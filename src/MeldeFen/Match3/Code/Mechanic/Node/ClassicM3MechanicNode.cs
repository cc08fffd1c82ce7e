/*
 * Holds prefabs for rainbow, bomb, plasma, crystal sphere, blast and ray effects plus their
 * sounds, and scrolls the plasma material's texture every frame.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class ClassicM3MechanicNode : MechanicNode<ClassicM3MechanicNode>
	{
		public Material PlasmaMaterial;
        
		[PoolIt(Preload = 20)]
		public Transform Plasma;
		
		[PoolIt]
		public AbstractToken RainbowToken;

		[PoolIt(Preload = 10)] 
		public AbstractToken BombMatch4;
		
		[PoolIt]
		public AbstractToken BombMatch5;
		
		[PoolIt]
		public AbstractToken BombMatch6;
		
		[PoolIt]
		public AbstractToken BombMatch7;
        
        [PoolIt(Preload= 20)]
        public Transform CrystalEnergySphere;
		
		[PoolIt(Preload = 10)]
		public Transform[] BlowFxs;
		
        [PoolIt(Preload = 20)]
        public Transform RayPoint;
        
		public AudioClip AddRainbowSound;
		
		public AudioClip RainbowFxSound;
		
		public AudioClip CreateBonusSound;
        
        private void Update()
        {
            UpdatePlasmaOffset();
        }

        /// <summary>
        /// This changes the material asset itself, so every renderer sharing PlasmaMaterial scrolls
        /// together; PlasmaMaterial must be assigned because Update runs every frame.
        /// </summary>
        private void UpdatePlasmaOffset()
        {
            Vector2 offset = PlasmaMaterial.mainTextureOffset;
            // Moves one texture unit per second and wraps with % 1, e.g. 0.98 plus a 0.05 s frame
            // gives 1.03, stored as 0.03.
            offset.y = (offset.y + Time.deltaTime * 1f) % 1f;
            PlasmaMaterial.mainTextureOffset = offset;
        }
	}
}
