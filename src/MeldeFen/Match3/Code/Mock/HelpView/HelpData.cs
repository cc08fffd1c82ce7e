/*
 * Holds a help title and the key-to-text pairs that FillHelpList fills in.
 */
using System.Collections.Generic;

namespace MeldeFen.Match3.Code.Mock.HelpView
{
public class HelpData
{
    public string title;
    public Dictionary<string, string> dictionary = new Dictionary<string, string>();
}
}
