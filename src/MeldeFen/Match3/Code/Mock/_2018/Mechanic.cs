/*
 * A titled button item for the mechanics menu. Init sets its caption and adds the given action to
 * its click handlers, and MechanicTools holds a list of these items.
 */
using System;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Items.Common;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock._2018
{
    public class MechanicTool : ItemController
    {
        public tk2dTextMesh Title;
        public tk2dUIItem UIItem;

        public void Init(string title, Action action)
        {
            Title.text = title;
            UIItem.OnClick += action;
        }
    }

    public class MechanicTools: ItemsController<MechanicTool>
	{
		
	}
}
