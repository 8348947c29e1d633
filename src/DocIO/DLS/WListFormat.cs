namespace Syncfusion.DocIO.DLS
{
    /// <summary>The list membership of a paragraph or paragraph style: list, instance and level.</summary>
    internal class WListFormat
    {
        private int m_levelNumber;

        internal WListFormat(WordDocument doc, object owner)
        {
            Document = doc;
            OwnerBase = owner;
        }

        internal WordDocument Document { get; }
        internal object OwnerBase { get; }
        /// <summary>Name of the list definition (ListStyle).</summary>
        internal string CustomStyleName { get; set; }
        /// <summary>Name of the list instance (ListOverrideStyle), null when the definition is used directly.</summary>
        internal string LFOStyleName { get; set; }
        /// <summary>True when the level number was set here.</summary>
        internal bool HasLevelNumber { get; private set; }
        /// <summary>True when numbering was explicitly removed (numId 0), hiding a style's list.</summary>
        internal bool IsEmptyList { get; set; }

        internal int ListLevelNumber
        {
            get => m_levelNumber;
            set { m_levelNumber = value < 0 ? 0 : value > 8 ? 8 : value; HasLevelNumber = true; }
        }

        /// <summary>True when this format names a list (or removes one).</summary>
        internal bool IsListDefined => IsEmptyList || CustomStyleName != null || LFOStyleName != null;

        internal ListOverrideStyle CurrentListOverride => Document?.ListOverrides.FindByName(LFOStyleName);

        internal ListStyle CurrentListStyle
        {
            get
            {
                if (IsEmptyList || Document == null) return null;
                ListOverrideStyle lfo = CurrentListOverride;
                return Document.ListStyles.FindByName(lfo != null ? lfo.ListStyleName : CustomStyleName);
            }
        }

        /// <summary>The level of the list that the format points at, overrides applied.</summary>
        internal WListLevel CurrentListLevel => GetListLevel(m_levelNumber);

        internal WListLevel GetListLevel(int levelNumber)
        {
            ListStyle style = CurrentListStyle;
            if (style == null) return null;
            ListOverrideStyle lfo = CurrentListOverride;
            return lfo != null && lfo.LevelOverrides.TryGetValue(levelNumber, out WListLevel l) ? l : style.GetLevel(levelNumber);
        }

        internal ListType ListType
        {
            get
            {
                WListLevel level = CurrentListLevel;
                return level == null ? ListType.NoList : level.PatternType == ListPatternType.Bullet ? ListType.Bulleted : ListType.Numbered;
            }
        }

        /// <summary>Makes the format point at the named list definition.</summary>
        internal void ApplyStyle(string listStyleName)
        {
            CustomStyleName = listStyleName;
            IsEmptyList = false;
        }

        internal void RemoveList()
        {
            CustomStyleName = null;
            LFOStyleName = null;
            IsEmptyList = true;
        }

        internal void ImportListFormat(WListFormat source)
        {
            CustomStyleName = source.CustomStyleName;
            LFOStyleName = source.LFOStyleName;
            IsEmptyList = source.IsEmptyList;
            m_levelNumber = source.m_levelNumber;
            HasLevelNumber = source.HasLevelNumber;
        }
    }
}
