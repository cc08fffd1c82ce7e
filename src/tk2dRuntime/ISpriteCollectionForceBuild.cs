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
