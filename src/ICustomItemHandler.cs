/*
 * Updates a page GameObject given its page number.
 */
using UnityEngine;

public interface ICustomItemHandler
{
    void UpdatePage(GameObject page, int pageNumber);
}
