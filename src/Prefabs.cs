/*
 * Scene-wide registry of prefab references assigned in the inspector, plus a lookup of map
 * entities by object name.
 */
using System.Collections.Generic;
using Gamelogic.Extensions;
using Assets.Scripts.Grid;
using UnityEngine;

public class Prefabs : Singleton<Prefabs>
{
    public tk2dSprite dot;
    public tk2dSprite solutionPin;
    public tk2dSprite star;
    public tk2dSprite crown;
    public tk2dSprite coin;
    public tk2dSprite hint;
    public tk2dSprite life;
    public tk2dSprite nightcap;
    public Transform tutorialFinger;
    public Transform helmet;
    public CellController cell;
    public CellController hexCell;
    public Transform hexGridPart;
    public MapEntity cat;
    public MapEntity finish;
    public MapEntity arrow;
    public MapEntity fixedArrow;
    public MapEntity fixedCat;
    public MapEntity doubleCat;
    public MapEntity gun;
    public MapEntity heavyGun;
    public MapEntity hintArrow;
    public List<MapEntity> mapEntities;

    public MapEntity GetByName(string mapEntityName)
    {
        // The name "SimpleGun" resolves to the entity called "Gun". List.Find returns null when no
        // entity has the requested name.
        if (mapEntityName.Equals("SimpleGun")) {
            mapEntityName = "Gun";
        }
        return mapEntities.Find(e => e.name.Equals(mapEntityName));
    }
}
