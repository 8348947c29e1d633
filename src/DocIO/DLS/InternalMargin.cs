namespace Syncfusion.DocIO.DLS
{
    /// <summary>Space between a text box's edge and its text, in points.</summary>
    internal class InternalMargin : FormatBase
    {
        internal const int LeftKey = 0, RightKey = 1, TopKey = 2, BottomKey = 3;

        internal InternalMargin(object owner) : base(null, owner) { }

        internal float Left { get => Get<float>(LeftKey); set => Set(LeftKey, value); }
        internal float Right { get => Get<float>(RightKey); set => Set(RightKey, value); }
        internal float Top { get => Get<float>(TopKey); set => Set(TopKey, value); }
        internal float Bottom { get => Get<float>(BottomKey); set => Set(BottomKey, value); }

        /// <summary>Word's defaults: 0.1 inch left and right, 0.05 inch top and bottom.</summary>
        protected override object GetDefValue(int key) => key == LeftKey || key == RightKey ? 7.2f : 3.6f;
    }
}
