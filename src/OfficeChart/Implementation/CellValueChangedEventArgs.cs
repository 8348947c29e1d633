/*
 * An event-argument type deriving from EventArgs that adds no data.
 */
using System;

namespace Syncfusion.OfficeChart.Implementation
{
    internal class CellValueChangedEventArgs : EventArgs
    {
    }
}
