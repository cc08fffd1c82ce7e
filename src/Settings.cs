/*
 * Settings object that survives scene loads and turns a flat level number into pack, position and
 * variant names. Update compares the inspector fields with remembered previous values, so toggling
 * isEditor or allowSolution at runtime re-applies the change once. FixFloor and FixThisTree
 * rewrite the current tree state as if every floor were completed, and FixThisTree saves
 * afterward.
 */
using System.Collections.Generic;
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using View;
using Tree;
using Tree.Tasks;
using State;
using System.Linq;
using UnityEngine;

public class Settings : AbstractLazySingleton<Settings>
{
    public bool isEditor;
    bool prevIsEditor;

    public int levelNumber;

    public int solutionVariant;
    
    public int gridX;
    public int gridY;
    public bool loadLast;
    public bool saveAsNew;

    /// <summary>
    /// Not serialized, so it starts true on each run. Update mirrors it into the selected
    /// solution's skip flag.
    /// </summary>
    [System.NonSerialized] public bool allowSolution = true;
    bool prevAllowSolution = true;

    protected override void Setup()
    {
        base.Setup();
        // Kept across scene loads so the same settings instance stays available.
        DontDestroyOnLoad(gameObject);
    }

    public string GetLevelName()
    {
        // The full level name is pack-position-variant, e.g. levelNumber 21 with solutionVariant 2
        // gives "2-1-2".
        return GetBaseLevelName() + '-' + solutionVariant;
    }

    public string GetBaseLevelName()
    {
        return GetBaseLevelName(levelNumber);        
    }
    private string GetBaseLevelName(int number)
    {
        return GetPack(number) + "-"  + GetNumber(number);        
    }

    public string GetLevelNameWithVariant(int variant) { 
        return GetBaseLevelName() + '-' + variant;
    }

    public int GetPack() {
        return GetPack(levelNumber);
    }

    public static int GetPack(int number) {
        // Levels come in packs of 20: numbers 1-20 map to pack 1, and 21-40 map to pack 2.
        int pack = (number-1) / 20 + 1;
        return pack;
    }

    public int GetPackPart() {
        // Positions 1-8 return part 0; later positions return part 1.
        return (GetNumber() <= 8) ? 0 : 1;
    }

    public int GetNumber(){
        return GetNumber(levelNumber);
    }

    public int GetNumber(int number){
        // Position inside the pack, from 1 to 20: number 20 gives 20 and number 21 gives 1.
        int part = (number-1) % 20 + 1;
        return part;
    }

    public bool IsLastLevelInPack(JsonSave save)
    {
        string thisLevel = GetBaseLevelName();
        // A level ends its pack part at position 20 or position 8. A levelNumber of 0 or less
        // never qualifies.
        bool isLast20ot20 = levelNumber > 0 && (levelNumber % 20 == 0 || thisLevel.EndsWith("-8"));


        string nextLevel = GetBaseLevelName(levelNumber + 1);
        // At position 20 this is always true. Otherwise the level is last only when the next
        // level's name is not in the save's opened set, e.g. level 8 ("1-8") with "1-9" unopened.
        bool nextIsLast = levelNumber % 20 == 0 || !save.opened.Contains(nextLevel);

        return isLast20ot20 && nextIsLast;
    }

    public bool IsLastLevelOnPage()
    {
        string thisLevel = GetBaseLevelName();
        bool isLast20ot20 = thisLevel.EndsWith("-20");
        return isLast20ot20;
    }

    public void Update()
	{
        if (prevIsEditor != isEditor) {
            Singleton<InputController>.Instance.SetUpMouseHandler();
            prevIsEditor = isEditor;
        }

        if (prevAllowSolution != allowSolution) {
            JsonPuzzle hopoverPuzzle = AbstractLazySingleton<StateHolder>.Instance.HopoverPuzzle;
            List<KeyValuePair<string, JsonSolution>> orderedSolutions = hopoverPuzzle.OrderSolutions();
            // solutionVariant indexes the ordered solution list and must be in range, or this
            // throws. The puzzle is saved after the skip flag changes.
            KeyValuePair<string, JsonSolution> solutionPair = orderedSolutions[this.solutionVariant];
            if (allowSolution) {
                solutionPair.Value.skip = false;
            } else {
                solutionPair.Value.skip = true;
            }
            
            Singleton<InputController>.Instance.SavePuzzleV1();

            prevAllowSolution = allowSolution;
        }

        // Editor-only shortcut: pressing W marks the M3Core puzzle as complete.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.W)) {
            Singleton<M3Core>.Instance.PuzzleValues.IsComplete = true;
        }
    }
    public static void FixThisTree() {

        StateHolder s = AbstractLazySingleton<StateHolder>.Instance;
        JsonIndex index = s.Index;
        JsonTreeState state = s.Save.TreeStates[s.Save.CurrentTree.ToString()];

        // Blackies are cleared first so each floor adds exactly one, using the floor's order as
        // its apparel index.
        state.Blackies.Clear();
        int i = 0;
        foreach (string floorKey in RoomHanlder.CurrentTree.FLOORS) {
            FixFloor(floorKey, i);    
            i++;
        }

        s.SaveGame();
    }

    public static void FixFloor(string floorKey, int apparelIndex = 0) {
        
        StateHolder s = AbstractLazySingleton<StateHolder>.Instance;
        JsonIndex index = s.Index;
        JsonTreeState state = s.Save.TreeStates[s.Save.CurrentTree.ToString()];        

        // Every cell from 1 to the floor size is stored as fixed, e.g. size 4 gives "1" to "4".
        // Any earlier floor state is replaced.
        state.FloorStates[floorKey] = new JsonFloorState() {
            Fixed = new HashSet<string>(Enumerable.Range(1, index.floorSizes[floorKey]).Select(i => i.ToString()))
        };
        // The apparel index is clamped to 0-7, so floors beyond the eighth reuse entry 7 of the
        // tree's sequence.
        state.Blackies.Add(new BlackieInTreeJson() {
            RoomKey = floorKey,
            ApparelIndex = TreeDescriptors.Trees[s.Save.CurrentTree].ApparelSeq[Mathf.Clamp(apparelIndex, 0, 7)]
        });

        // Only tree 0 also sets every quest to its number of defs. FixFloor itself does not save.
        if (s.Save.CurrentTree == 0) {
            foreach (QuestDef quest in Quests.AllQuests) {
                state.QuestStates[quest.Key] = Quests.GetByName(quest.Key).Defs.Count;
            }
        }
    }
}
