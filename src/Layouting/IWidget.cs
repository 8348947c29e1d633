namespace Syncfusion.Layouting
{
    /// <summary>An item the layouter places; its layout info is set while it is laid out.</summary>
    internal interface IWidget
    {
        ILayoutInfo LayoutInfo { get; }
        void InitLayoutInfo();
    }
}
