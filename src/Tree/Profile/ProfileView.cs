/*
 * An animated view that remembers the given BlackieInTreeController and then opens via JustOpen.
 * Its content setup adds nothing of its own.
 */
using Assets.Scripts.LevelsView;
using Items.Common;
using UnityEngine;
using Gamelogic.Extensions;
using View;
using View.Challenge;

namespace Tree.Profile {
  public class ProfileView : AbstractAnimatedView {
    BlackieInTreeController _blackie;

    public ProfileView() : base() {
    }

    protected override void InitContent()
    {
    }

    public void Open(BlackieInTreeController blackie)
    {
      _blackie = blackie;
      JustOpen();
    }
  }
}
