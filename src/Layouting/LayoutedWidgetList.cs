/*
 * Names a list type for laid-out widgets; it adds nothing to List.
 */
using System.Collections.Generic;

namespace Syncfusion.Layouting
{
    internal class LayoutedWidgetList : List<LayoutedWidget>
    {
    }
}
