namespace Syncfusion.Layouting
{
    /// <summary>A widget drawn as a run of text.</summary>
    internal interface IStringWidget : IWidget
    {
    }
}
