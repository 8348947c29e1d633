using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A list instance (num): a list definition with per-level restarts or replaced levels.</summary>
    internal class ListOverrideStyle
    {
        internal ListOverrideStyle(string name, string listStyleName)
        {
            Name = name;
            ListStyleName = listStyleName;
        }

        internal string Name { get; set; }
        internal string ListStyleName { get; set; }
        /// <summary>Start values that restart a level where the instance is first used, by level number.</summary>
        internal Dictionary<int, int> StartAtOverrides { get; } = new Dictionary<int, int>();
        /// <summary>Levels that replace the definition's levels, by level number.</summary>
        internal Dictionary<int, WListLevel> LevelOverrides { get; } = new Dictionary<int, WListLevel>();
    }
}
