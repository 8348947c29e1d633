namespace Syncfusion.DocIO.DLS
{
    /// <summary>An embedded or linked object, drawn as its picture.</summary>
    internal class WOleObject : ParagraphItem
    {
        internal WOleObject(WordDocument doc) : base(doc) { }

        public override EntityType EntityType => EntityType.OleObject;
        /// <summary>The picture shown for the object.</summary>
        internal WPicture OlePicture { get; set; }
        internal OleObjectType OleObjectType { get; set; } = OleObjectType.Undefined;
        internal OleLinkType LinkType { get; set; } = OleLinkType.Embed;
        /// <summary>The program id of the object (e.g. "Equation.3", "PBrush").</summary>
        internal string ObjectType { get; set; }

        protected override Entity CloneImpl()
        {
            WOleObject o = (WOleObject)base.CloneImpl();
            if (OlePicture != null) o.OlePicture = (WPicture)OlePicture.Clone();
            return o;
        }
    }
}
