/*
 * Shared core for mechanics that hold one integer level. Assigning IntValue refreshes the view.
 * Clear and LoadArgs write the field or load first, then refresh through
 * UpdateMechanicViewImmediate. By default the value is saved in args.ints under the key plus
 * "Level", and Toggle cycles it modulo ValuesLimit and then asks for a target and UI update.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
  public abstract class AbstractIntMechanic : AbstractMechanic, IIntMechanic
  {
    /// <summary>
    /// Writing the field directly skips the view refresh that the IntValue setter performs.
    /// </summary>
    protected int _intValue;
    public abstract string MechanicKey { get; }

    protected abstract void UpdateMechanicView();

    protected abstract void LoadArgsInternal(JsonArgs args);

    protected AbstractIntMechanic()
    {
    }

    public int IntValue
    {
      get { return _intValue; }
      set
      {
        _intValue = value;
        UpdateMechanicView();
      }
    }

    /// <summary>
    /// With the default of 1, Toggle always sets the value to 0.
    /// </summary>
    public virtual int ValuesLimit { get { return 1; } }

    protected virtual void UpdateMechanicViewImmediate()
    {
      UpdateMechanicView();
    }

    public virtual bool Rotate()
    {
      return false;
    }

    public virtual void Clear()
    {
      _intValue = 0;
      UpdateMechanicViewImmediate();
    }

    public virtual void SetArgs(JsonArgs args)
    {
      // Dictionary.Add throws if the key is already present in args.ints.
      args.ints.Add(MechanicKey + "Level", IntValue);
    }

    public virtual void LoadArgs(JsonArgs args)
    {
      LoadArgsInternal(args);
      UpdateMechanicViewImmediate();
    }

    public virtual void Toggle()
    {
      // With ValuesLimit 2 the value alternates 0 → 1 → 0.
      IntValue = (IntValue + 1) % ValuesLimit;
      var updateTarget = this as ICanUpdateTarget;
      if (updateTarget != null)
      {
        updateTarget.UpdateTarget();
      }
      
      Core.UIController.OnChange();
    }
  }
}
