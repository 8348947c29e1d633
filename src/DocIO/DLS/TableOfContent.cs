using System;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A table of contents field: which styles give which TOC levels.</summary>
    internal class TableOfContent
    {
        internal TableOfContent(WField field) { Field = field; }

        internal WField Field { get; }
        /// <summary>Style names by TOC level (1-9), in level order.</summary>
        internal SortedDictionary<int, List<string>> TOCLevels { get; } = new SortedDictionary<int, List<string>>();

        /// <summary>Reads the levels from the field code: \o "1-3" gives the heading styles, \t "Style,1,Other,2" named styles.</summary>
        internal void UpdateTOCStyleLevels()
        {
            TOCLevels.Clear();
            string outline = Field.GetSwitchArgument("\\o");
            if (outline != null || Field.GetSwitchArgument("\\t") == null)
            {
                int from = 1, to = 9;
                string[] range = (outline ?? "1-9").Split('-');
                if (!int.TryParse(range[0], out from)) from = 1;
                if (range.Length < 2 || !int.TryParse(range[1], out to)) to = from;
                for (int i = Math.Max(1, from); i <= Math.Min(9, to); i++) Add(i, "heading " + i);
            }
            string styles = Field.GetSwitchArgument("\\t");
            if (styles != null)
            {
                string[] parts = styles.Split(',', ';');
                for (int i = 0; i + 1 < parts.Length; i += 2)
                    if (int.TryParse(parts[i + 1].Trim(), out int level) && level >= 1 && level <= 9) Add(level, parts[i].Trim());
            }
        }

        private void Add(int level, string style)
        {
            if (!TOCLevels.TryGetValue(level, out List<string> list)) TOCLevels[level] = list = new List<string>();
            list.Add(style);
        }
    }
}
