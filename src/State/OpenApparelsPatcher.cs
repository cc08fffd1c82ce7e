/*
 * One-time migration that unlocks apparels already earned through M3 puzzle progress. It runs only
 * in the tree scene, marks itself done with an event in the save, and saves straight away. Outside
 * that scene nothing is recorded, so the patch is tried again on a later call.
 */
using Fx;
using State;
using UnityEngine;
using System.Linq;
using Tree;
using MeldeFen.TK2DEasyBinding.MonoView;
using View;
using Assets.Scripts.Domain;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;

namespace State
{
	public class OpenApparelsPatcher : MonoBehaviour
	{
		public void ApplyOpenApparelsPatch(Assets.Scripts.Domain.JsonSave save)
		{
			if (!save.Events.Contains("open_apparels_patch")) {
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TreeScene"){		
					GameObject[] apparels = Combinatorial.Take (Singleton<global::Tree.TreeView>.Instance.Apparels, 8);
					int currentM3Puzzle = save.currentM3Puzzle;


					System.Collections.Generic.HashSet<string> unlockedApparels = new System.Collections.Generic.HashSet<string>();

					foreach (GameObject apparelObj in apparels) {
						// An apparel counts as earned when currentM3Puzzle is at least its
						// availableOnLevel, e.g. puzzle 5 unlocks apparels available on level 5 or
						// below.
						if (currentM3Puzzle >= apparelObj.GetComponent<global::Tree.Apparel.ApparelData> ().availableOnLevel) {
							unlockedApparels.Add (apparelObj.name);
						}
					}
					foreach (string unlockedApparel in unlockedApparels) {
						save.UnlockedApparels.Add (unlockedApparel);
					}
					save.Events.Add ("open_apparels_patch");
					AbstractLazySingleton<StateHolder>.Instance.SaveGame();
				}
			}
		}
  }  
}
