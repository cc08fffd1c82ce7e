// 2D Toolkit's own interface, once vendored in src/tk2dRuntime: kept here so the stand-in's sprites and text meshes implement it.
using UnityEngine;

namespace tk2dRuntime {
	/// <summary>
	/// Implementers are rebuilt by ForceBuild when UsesSpriteCollection reports a dependency on a
	/// changed collection.
	/// </summary>
	public interface ISpriteCollectionForceBuild {
		/// <summary>Return true if dependes on the specified <see cref="tk2dSpriteCollectionData"/>.</summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		
		void ForceBuild();
	}
}
