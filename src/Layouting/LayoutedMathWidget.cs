using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out WMath: its equations, one per row.</summary>
    internal class LayoutedMathWidget : LayoutedWidget
    {
        internal LayoutedMathWidget(IWidget widget) : base(widget) { }
        internal new List<LayoutedOMathWidget> ChildWidgets { get; } = new List<LayoutedOMathWidget>();
    }
}
