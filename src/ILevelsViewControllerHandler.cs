/*
 * Hooks a levels screen calls to set up pages, locks and titles, to check whether a level in a
 * pack is open, and to open a level by a single number.
 */
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;

public interface ILevelsViewControllerHandler
{
    void Init();
    void SetUpLastPage(tk2dItemsBinding binding);
    void SetUpLocks(GameObject page, tk2dItemsBinding binding);

    bool IsLevelOpen(int pack, int levelInPack);
    void OpenLevel(int levelNumber);   

    void UpdateTitle(LevelsViewController levelsViewController, int prevPage, int curPage);

    void UpdatePage(GameObject page);
}
