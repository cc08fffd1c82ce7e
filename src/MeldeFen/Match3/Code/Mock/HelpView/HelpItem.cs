/*
 * One help row: Init writes a pair's key into the buttons text and its value into the command
 * text.
 */
using System.Collections.Generic;
using Items.Common;
using TMPro;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock.HelpView
{
public class HelpItem : ItemController
{
    public TextMeshPro buttonsText;
    public TextMeshPro commandText;

    public void Init(KeyValuePair<string, string> pair)
    {
        buttonsText.SetText(pair.Key);
        commandText.SetText(pair.Value);
    }
}
}
