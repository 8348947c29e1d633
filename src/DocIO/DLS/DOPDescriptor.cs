namespace Syncfusion.DocIO.DLS
{
    /// <summary>Document-wide layout options (a view of the document settings).</summary>
    internal class DOPDescriptor
    {
        private readonly Settings m_settings;

        internal DOPDescriptor(Settings settings) { m_settings = settings; }

        /// <summary>Inside and outside margins swap on even pages.</summary>
        internal bool MirrorMargins { get => m_settings.MirrorMargins; set => m_settings.MirrorMargins = value; }
        internal Dop2000 Dop2000 { get; } = new Dop2000();
    }
}
