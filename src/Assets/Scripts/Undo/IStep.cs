/*
 * A step that collects Action delegates through AddAction and exposes Undo.
 */
using System;

namespace Assets.Scripts.Undo
{
    public interface IStep
    {
        void Undo();
        void AddAction(Action action);
    }
}
