namespace Assets.Scripts.Domain
{
    /// <summary>
    /// Straight edges come first, then outer corners, then inner corners. Each corner group is
    /// ordered LeftDown, LeftUp, RightDown, RightUp. Values are implicit ints, so code that relies
    /// on these ranges breaks if entries move.
    /// </summary>
    public enum BorderType
    {
        /// <summary>слева</summary>
        Left,

        /// <summary>справа</summary>
        Right,

        /// <summary>сверху</summary>
        Up,

        /// <summary>снизу</summary>
        Down,

        /// <summary>снизу слева, внешний угол</summary>
        LeftDownOut,

        /// <summary>сверху слева, внешний угол</summary>
        LeftUpOut,

        /// <summary>снизу справа, внешний угол</summary>
        RightDownOut,

        /// <summary>сверху справа, внешний угол</summary>
        RightUpOut,

        /// <summary>снизу слева, внутренний угол</summary>
        LeftDownIn,

        /// <summary>сверху слева, внутренний угол</summary>
        LeftUpIn,

        /// <summary>снизу справа, внутренний угол</summary>
        RightDownIn,

        /// <summary> сверху справа, внутренний угол</summary>
        RightUpIn
    }
}
