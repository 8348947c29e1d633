using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out run of an equation: the text as an ordinary laid-out widget.</summary>
    internal class LayoutedOfficeRunWidget : LayoutedFuntionWidget
    {
        internal LayoutedOfficeRunWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedWidget LayoutedWidget { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            if (LayoutedWidget != null) LayoutedWidget.ShiftLocation(dx, dy);
        }
    }
}
