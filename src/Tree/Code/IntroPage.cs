/*
 * Empty component that marks a page object.
 */
using UnityEngine;

namespace Tree.Code
{
    public class IntroPage : MonoBehaviour
    {
    }
}
