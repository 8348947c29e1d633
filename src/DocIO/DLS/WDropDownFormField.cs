/*
 * A drop-down legacy form field that holds its item list and selected index, from which
 * DropDownValue reads the selected text; the constructor fixes the field type as a drop-down.
 */
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    internal class WDropDownFormField : WFormField
    {
        internal WDropDownFormField(WordDocument doc) : base(doc) { FieldType = FieldType.FieldFormDropDown; }

        public override EntityType EntityType => EntityType.DropDownFormField;
        internal List<DropDownItem> DropDownItems { get; } = new List<DropDownItem>();
        /// <summary>
        /// Not range-checked here; an index such as -1 or Count makes DropDownValue return the
        /// empty string.
        /// </summary>
        internal int DropDownSelectedIndex { get; set; }

        /// <summary>The text of the selected item ("" when there is none).</summary>
        internal string DropDownValue =>
            DropDownSelectedIndex >= 0 && DropDownSelectedIndex < DropDownItems.Count ? DropDownItems[DropDownSelectedIndex].Text : string.Empty;
    }
}
