/*
 * Static object fields naming the dialog's visibility, close and open members.
 */
using System.Linq.Expressions;
using Gamelogic.Extensions;

public class PuzzleDialog
{
    public static object IsVisible;
    public static object Close;
    public static object Open;
}
