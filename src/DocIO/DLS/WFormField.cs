namespace Syncfusion.DocIO.DLS
{
    /// <summary>A legacy form field (text input, check box, drop-down).</summary>
    internal abstract class WFormField : WField
    {
        protected WFormField(WordDocument doc) : base(doc) { }

        internal string Name { get; set; }
        internal bool Enabled { get; set; } = true;
        internal string StatusBarHelp { get; set; }
        internal string Help { get; set; }
        internal bool CalculateOnExit { get; set; }
    }
}
