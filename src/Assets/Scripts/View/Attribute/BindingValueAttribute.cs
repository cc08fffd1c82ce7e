namespace Assets.Scripts.View.Attribute
{
    /// <summary>
    /// Names the binding-key class of a view handler, e.g. [BindingValue("ShopView")].
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class BindingValueAttribute : System.Attribute
    {
        public readonly string Value;

        public BindingValueAttribute(string value)
        {
            Value = value;
        }
    }
}
