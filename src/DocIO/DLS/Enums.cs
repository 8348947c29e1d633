/*
 * Declares the enumerations used across the document model for shapes, borders, fields, revisions,
 * layout and formatting. Most members get implicit values counted from 0 in declaration order.
 * That makes the first member the value of any unset field of that type, and inserting or
 * reordering members changes the number of every later member. A few types give explicit bit
 * values; of these, only ExportBookmarkType carries the Flags attribute.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// 158 members numbered 0 to 157. Rectangle is the unset value and Unknown is last at 157, so
    /// adding a shape before Unknown raises Unknown's number.
    /// </summary>
    internal enum AutoShapeType
    {
        Rectangle,
        FlowChartProcess,
        RoundedRectangle,
        SnipSingleCornerRectangle,
        SnipSameSideCornerRectangle,
        SnipDiagonalCornerRectangle,
        SnipAndRoundSingleCornerRectangle,
        RoundSingleCornerRectangle,
        RoundSameSideCornerRectangle,
        RoundDiagonalCornerRectangle,
        Line,
        StraightConnector,
        ElbowConnector,
        BentConnector2,
        BentConnector4,
        BentConnector5,
        CurvedConnector,
        CurvedConnector2,
        CurvedConnector4,
        CurvedConnector5,
        Oval,
        RightTriangle,
        IsoscelesTriangle,
        Parallelogram,
        FlowChartData,
        Trapezoid,
        Diamond,
        FlowChartDecision,
        RegularPentagon,
        Hexagon,
        Heptagon,
        Octagon,
        Decagon,
        Dodecagon,
        Pie,
        Chord,
        Teardrop,
        Frame,
        HalfFrame,
        L_Shape,
        DiagonalStripe,
        Cross,
        Plaque,
        Can,
        Cube,
        Bevel,
        Donut,
        NoSymbol,
        BlockArc,
        FoldedCorner,
        SmileyFace,
        Heart,
        LightningBolt,
        Sun,
        Moon,
        Cloud,
        Arc,
        DoubleBracket,
        DoubleBrace,
        LeftBracket,
        RightBracket,
        LeftBrace,
        RightBrace,
        RightArrow,
        LeftArrow,
        UpArrow,
        DownArrow,
        LeftRightArrow,
        UpDownArrow,
        QuadArrow,
        BentArrow,
        LeftRightUpArrow,
        UTurnArrow,
        LeftUpArrow,
        BentUpArrow,
        CurvedRightArrow,
        CurvedLeftArrow,
        CurvedDownArrow,
        CurvedUpArrow,
        StripedRightArrow,
        NotchedRightArrow,
        Pentagon,
        Chevron,
        RightArrowCallout,
        DownArrowCallout,
        LeftArrowCallout,
        UpArrowCallout,
        LeftRightArrowCallout,
        QuadArrowCallout,
        CircularArrow,
        MathPlus,
        MathMinus,
        MathMultiply,
        MathDivision,
        MathEqual,
        MathNotEqual,
        FlowChartAlternateProcess,
        FlowChartPredefinedProcess,
        FlowChartInternalStorage,
        FlowChartDocument,
        FlowChartMultiDocument,
        FlowChartPreparation,
        FlowChartManualInput,
        FlowChartManualOperation,
        FlowChartConnector,
        FlowChartOffPageConnector,
        FlowChartCard,
        FlowChartTerminator,
        FlowChartPunchedTape,
        FlowChartSummingJunction,
        FlowChartOr,
        FlowChartCollate,
        FlowChartSort,
        FlowChartExtract,
        FlowChartMerge,
        FlowChartStoredData,
        FlowChartDelay,
        FlowChartSequentialAccessStorage,
        FlowChartMagneticDisk,
        FlowChartDirectAccessStorage,
        FlowChartDisplay,
        RectangularCallout,
        RoundedRectangularCallout,
        OvalCallout,
        CloudCallout,
        LineCallout1,
        LineCallout1NoBorder,
        LineCallout2,
        LineCallout2NoBorder,
        LineCallout3,
        LineCallout3NoBorder,
        LineCallout1AccentBar,
        LineCallout1BorderAndAccentBar,
        LineCallout2AccentBar,
        LineCallout2BorderAndAccentBar,
        LineCallout3AccentBar,
        LineCallout3BorderAndAccentBar,
        Explosion1,
        Explosion2,
        Star4Point,
        Star5Point,
        Star6Point,
        Star7Point,
        Star8Point,
        Star10Point,
        Star12Point,
        Star16Point,
        Star24Point,
        Star32Point,
        UpRibbon,
        DownRibbon,
        CurvedUpRibbon,
        CurvedDownRibbon,
        VerticalScroll,
        HorizontalScroll,
        Wave,
        DoubleWave,
        Unknown
    }

    /// <summary>
    /// None is 0 and the unset value; NotDefined, at 4, has to be assigned explicitly.
    /// </summary>
    internal enum BackgroundType
    {
        None,
        Picture,
        Color,
        Gradient,
        NotDefined
    }

    /// <summary>
    /// None, 0, is the unset value; RTL is 1 and LTR is 2.
    /// </summary>
    internal enum BiDirectionalOverride
    {
        None,
        RTL,
        LTR
    }

    /// <summary>
    /// GrayScale is 0, so BlipFormat assigns Automatic explicitly as its starting value.
    /// </summary>
    internal enum BlipTransparency
    {
        GrayScale,
        Automatic
    }

    /// <summary>
    /// None is 0, and Cleared, the last of 29 members, is 28.
    /// </summary>
    internal enum BorderStyle
    {
        None,
        Double,
        ThinThickSmallGap,
        ThinThinSmallGap,
        ThinThickMediumGap,
        ThickThinMediumGap,
        ThinThickLargeGap,
        ThickThinLargeGap,
        ThinThickThinSmallGap,
        ThickThickThinMediumGap,
        Triple,
        ThinThickThinLargeGap,
        DashLargeGap,
        DashSmallGap,
        Dot,
        DotDash,
        DotDotDash,
        Single,
        Thick,
        Hairline,
        Wave,
        DoubleWave,
        DashDotStroker,
        Emboss3D,
        Engrave3D,
        Outset,
        Inset,
        TwistedLines1,
        Cleared
    }

    internal enum BreakType
    {
        PageBreak,
        ColumnBreak,
        LineBreak,
        TextWrappingBreak
    }

    /// <summary>
    /// 13 members, from Gregorian at 0 to Thai at 12.
    /// </summary>
    internal enum CalendarType
    {
        Gregorian,
        GregorianArabic,
        GregorianMiddleEastFrench,
        GregorianEnglish,
        GregorianTransliteratedEnglish,
        GregorianTransliteratedFrench,
        Hebrew,
        Hijri,
        Japan,
        Korean,
        Saka,
        Taiwan,
        Thai
    }

    /// <summary>
    /// ShowInBalloons, 0, is the only named value, so every unset field holds it.
    /// </summary>
    internal enum CommentDisplayMode
    {
        ShowInBalloons
    }

    /// <summary>
    /// CommentStart is 0 and CommentEnd is 1.
    /// </summary>
    internal enum CommentMarkType
    {
        CommentStart,
        CommentEnd
    }

    /// <summary>
    /// Word2013 is 0 and so is the unset value. The numbers 0, 1 and 2 don't follow the years in
    /// the member names, so comparing two members with &lt; or &gt; says nothing about those years.
    /// </summary>
    internal enum CompatibilityMode
    {
        Word2013,
        Word2007,
        Word2010
    }

    internal enum ContentControlAppearance
    {
        Hidden,
        Tags,
        BoundingBox
    }

    /// <summary>
    /// DateStorageDate, 0, is the unset value.
    /// </summary>
    internal enum ContentControlDateStorageFormat
    {
        DateStorageDate,
        DateStorageText,
        DateStorageDateTime
    }

    /// <summary>
    /// Picture, not Text, is 0, so an unset field reads as Picture.
    /// </summary>
    internal enum ContentControlType
    {
        Picture,
        Text,
        RichText,
        ComboBox,
        DropDownList,
        Group,
        RepeatingSection,
        Date,
        CheckBox,
        BuildingBlockGallery
    }

    /// <summary>
    /// RepeatingSectionItem is 0 and None is 1, so an unset field reads as RepeatingSectionItem,
    /// not None.
    /// </summary>
    internal enum ContentRepeatingType
    {
        RepeatingSectionItem,
        None
    }

    /// <summary>
    /// 37 members, from Picture at 0 to Watermark at 36. The numbers don't group related kinds: for
    /// example, TableRow is 6 and Table is 8.
    /// </summary>
    internal enum EntityType
    {
        Picture,
        TextBox,
        AutoShape,
        Chart,
        BookmarkStart,
        TextRange,
        TableRow,
        TableCell,
        Table,
        Symbol,
        Paragraph,
        OleObject,
        Field,
        DropDownFormField,
        CheckBox,
        AbsoluteTab,
        BlockContentControl,
        InlineContentControl,
        Footnote,
        ChildShape,
        Math,
        CommentMark,
        EditableRangeStart,
        EditableRangeEnd,
        GroupShape,
        ChildGroupShape,
        TextFormField,
        HeaderFooter,
        BookmarkEnd,
        TextBody,
        Section,
        Break,
        FieldMark,
        Comment,
        AlternateChunk,
        XmlParaItem,
        Watermark
    }

    /// <summary>
    /// With Bookmarks at 1 and Headings at 2, both together are 3. The value 0 has no name and
    /// means neither.
    /// </summary>
    [System.Flags]
    internal enum ExportBookmarkType
    {
        Bookmarks = 1,
        Headings = 2
    }

    /// <summary>
    /// ToString returns these lowercase spellings exactly; sdt is 0.
    /// </summary>
    internal enum FFDOCXTriggerElements
    {
        sdt,
        tbl,
        combobox,
        dropDownList,
        checkBox
    }

    /// <summary>
    /// FieldSeparator is 0 and FieldEnd is 1.
    /// </summary>
    internal enum FieldMarkType
    {
        FieldSeparator,
        FieldEnd
    }

    /// <summary>
    /// 49 members. FieldUnknown is 0 and the unset value, and FieldFormula is 48.
    /// </summary>
    internal enum FieldType
    {
        FieldUnknown,
        FieldPage,
        FieldNumPages,
        FieldSectionPages,
        FieldSection,
        FieldHyperlink,
        FieldRef,
        FieldPageRef,
        FieldNoteRef,
        FieldTOC,
        FieldTOCEntry,
        FieldIndex,
        FieldIndexEntry,
        FieldDocVariable,
        FieldDocProperty,
        FieldExpression,
        FieldAutoNum,
        FieldAutoNumLegal,
        FieldAutoNumOutline,
        FieldListNum,
        FieldSequence,
        FieldFormTextInput,
        FieldFormCheckBox,
        FieldFormDropDown,
        FieldMergeField,
        FieldIf,
        FieldSymbol,
        FieldDate,
        FieldTime,
        FieldCreateDate,
        FieldSaveDate,
        FieldPrintDate,
        FieldAuthor,
        FieldTitle,
        FieldSubject,
        FieldFileName,
        FieldNumWords,
        FieldNumChars,
        FieldIncludePicture,
        FieldIncludeText,
        FieldShape,
        FieldEmbed,
        FieldAdvance,
        FieldQuote,
        FieldStyleRef,
        FieldBarcode,
        FieldGoToButton,
        FieldMacroButton,
        FieldFormula
    }

    /// <summary>
    /// FillGradient is 0, so FillFormat sets FillSolid explicitly as its starting type.
    /// </summary>
    internal enum FillType
    {
        FillGradient,
        FillPicture,
        FillSolid,
        FillPatterned
    }

    /// <summary>
    /// Docx is 0 and Doc is 1.
    /// </summary>
    internal enum FormatType
    {
        Docx,
        Doc
    }

    /// <summary>
    /// None is 0, Point 1, Percentage 2 and Auto 3.
    /// </summary>
    internal enum FtsWidth
    {
        None,
        Point,
        Percentage,
        Auto
    }

    /// <summary>
    /// The five members share numbers with the first five of HorizontalAlignment, from Left at 0 to
    /// Distributed/Distribute at 4. HorizontalAlignment's values 5 to 8 have no name here.
    /// </summary>
    internal enum HAlignment
    {
        Left,
        Center,
        Right,
        Justify,
        Distributed
    }

    internal enum HorizontalAbsolutePosition
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// JustifyMedium, JustifyHigh, JustifyLow and ThaiJustify are 5 to 8, beyond the range of
    /// HAlignment.
    /// </summary>
    internal enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Justify,
        Distribute,
        JustifyMedium,
        JustifyHigh,
        JustifyLow,
        ThaiJustify
    }

    /// <summary>
    /// Margin is 0 and so is the unset origin.
    /// </summary>
    internal enum HorizontalOrigin
    {
        Margin,
        Page,
        Column,
        Character,
        LeftMargin,
        RightMargin,
        InsideMargin,
        OutsideMargin
    }

    /// <summary>
    /// FileLink is 0 and the unset kind; Bookmark is 3.
    /// </summary>
    internal enum HyperlinkType
    {
        FileLink,
        EMailLink,
        WebLink,
        Bookmark
    }

    internal enum LineEndLength
    {
        ShortArrow,
        MediumLenArrow,
        LongArrow
    }

    internal enum LineEndWidth
    {
        NarrowArrow,
        MediumWidthArrow,
        WideArrow
    }

    internal enum LineFormatType
    {
        Patterned,
        Gradient,
        Solid
    }

    /// <summary>
    /// AtLeast is 0 and the unset rule; Multiple is 2.
    /// </summary>
    internal enum LineSpacingRule
    {
        AtLeast,
        Exactly,
        Multiple
    }

    /// <summary>
    /// ThinThin is 0 and Single is 1.
    /// </summary>
    internal enum LineStyle
    {
        ThinThin,
        Single
    }

    internal enum ListNumberAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Numbered is 0, so an unset field reads as Numbered; NoList is 2.
    /// </summary>
    internal enum ListType
    {
        Numbered,
        Bulleted,
        NoList
    }

    internal enum OleLinkType
    {
        Embed,
        Link
    }

    /// <summary>
    /// Equation is 0 and Undefined is 1, so an unset field reads as Equation.
    /// </summary>
    internal enum OleObjectType
    {
        Equation,
        Undefined
    }

    internal enum PageBorderOffsetFrom
    {
        PageEdge,
        Text
    }

    /// <summary>
    /// 20 members, from Auto at 0 to ClassicBlue at 19.
    /// </summary>
    internal enum RevisionColor
    {
        Auto,
        ByAuthor,
        Black,
        Blue,
        BrightGreen,
        DarkBlue,
        DarkRed,
        DarkYellow,
        Gray25,
        Gray50,
        Green,
        Pink,
        Red,
        Teal,
        Turquoise,
        Violet,
        White,
        Yellow,
        ClassicRed,
        ClassicBlue
    }

    /// <summary>
    /// Explicit values: None is 0, and the others are the single bits 1, 2, 4, 16 and 32, with 8
    /// left unused.
    /// </summary>
    internal enum RevisionType
    {
        None = 0,
        Insertions = 1,
        Deletions = 2,
        Formatting = 4,
        MoveFrom = 16,
        MoveTo = 32
    }

    /// <summary>
    /// None 0, Center 1, Left 2, Right 3, Inside 4, Outside 5. ShapeVerticalAlignment puts Center
    /// at 2, so a number cast from one type to the other changes meaning.
    /// </summary>
    internal enum ShapeHorizontalAlignment
    {
        None,
        Center,
        Left,
        Right,
        Inside,
        Outside
    }

    /// <summary>
    /// None 0, Top 1, Center 2, Bottom 3, Inside 4, Outside 5.
    /// </summary>
    internal enum ShapeVerticalAlignment
    {
        None,
        Top,
        Center,
        Bottom,
        Inside,
        Outside
    }

    /// <summary>
    /// None is 0, SuperScript 1 and SubScript 2.
    /// </summary>
    internal enum SubSuperScript
    {
        None,
        SuperScript,
        SubScript
    }

    /// <summary>
    /// The explicit single bits 1 and 2.
    /// </summary>
    internal enum SupportedElementFlag_1
    {
        BookmarkStart = 1,
        BookmarkEnd = 2
    }

    /// <summary>
    /// The explicit values 1 to 32 are each a single bit, so members can be combined with | and
    /// tested with &amp;.
    /// </summary>
    internal enum SupportedElementFlag_2
    {
        Row = 1,
        EditableRangeStart = 2,
        EditableRangeEnd = 4,
        TableCell = 8,
        StructureDocumentTagCell = 16,
        StructureDocumentTagRow = 32
    }

    /// <summary>
    /// Left is 0 and List, the last, is 5.
    /// </summary>
    internal enum TabJustification
    {
        Left,
        Centered,
        Right,
        Decimal,
        Bar,
        List
    }

    /// <summary>
    /// Double is 0, not Single, so an unset field reads as Double.
    /// </summary>
    internal enum TextBoxLineStyle
    {
        Double,
        Triple,
        Single,
        Simple,
        ThinThick,
        ThickThin
    }

    /// <summary>
    /// Horizontal is 0 and VerticalBottomToTop is 5.
    /// </summary>
    internal enum TextDirection
    {
        Horizontal,
        HorizontalFarEast,
        VerticalTopToBottom,
        VerticalFarEast,
        Vertical,
        VerticalBottomToTop
    }

    /// <summary>
    /// Tight is 0 and the unset style; Inline is 3.
    /// </summary>
    internal enum TextWrappingStyle
    {
        Tight,
        Through,
        Square,
        Inline,
        InFrontOfText,
        Behind,
        TopAndBottom
    }

    /// <summary>
    /// Right is 0 and Largest is 3.
    /// </summary>
    internal enum TextWrappingType
    {
        Right,
        Left,
        Both,
        Largest
    }

    /// <summary>
    /// 18 members, from None at 0 to WavyDouble at 17.
    /// </summary>
    internal enum UnderlineStyle
    {
        None,
        Single,
        Words,
        Double,
        Dotted,
        DottedHeavy,
        Thick,
        Dash,
        DashHeavy,
        DashLong,
        DashLongHeavy,
        DotDash,
        DotDashHeavy,
        DotDotDash,
        DotDotDashHeavy,
        Wavy,
        WavyHeavy,
        WavyDouble
    }

    internal enum VerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }

    /// <summary>
    /// Paragraph is 0 and the unset origin; OutsideMargin is 7.
    /// </summary>
    internal enum VerticalOrigin
    {
        Paragraph,
        Margin,
        TopMargin,
        Page,
        Line,
        BottomMargin,
        InsideMargin,
        OutsideMargin
    }

    /// <summary>
    /// PictureWatermark is 0, so an unset field reads as a picture watermark.
    /// </summary>
    internal enum WatermarkType
    {
        PictureWatermark,
        TextWatermark
    }

    /// <summary>
    /// Default is 0 and CS is 2.
    /// </summary>
    internal enum FontHintType
    {
        Default,
        EastAsia,
        CS
    }

    /// <summary>
    /// ParagraphStyle is 0 and NumberingStyle is 3.
    /// </summary>
    internal enum StyleType
    {
        ParagraphStyle,
        CharacterStyle,
        TableStyle,
        NumberingStyle
    }

    /// <summary>
    /// EvenHeader 0, OddHeader 1, EvenFooter 2, OddFooter 3, FirstPageHeader 4, FirstPageFooter 5.
    /// Headers and footers don't split by parity or by range, so test members by name.
    /// </summary>
    internal enum HeaderFooterType
    {
        EvenHeader,
        OddHeader,
        EvenFooter,
        OddFooter,
        FirstPageHeader,
        FirstPageFooter
    }

    /// <summary>
    /// NoBreak is 0 and the unset code; Oddpage is 4.
    /// </summary>
    internal enum SectionBreakCode
    {
        NoBreak,
        NewColumn,
        NewPage,
        EvenPage,
        Oddpage
    }

    internal enum PageOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// Arabic is 0; None is last at 11, not 0.
    /// </summary>
    internal enum ListPatternType
    {
        Arabic,
        UpRoman,
        LowRoman,
        UpLetter,
        LowLetter,
        Ordinal,
        Number,
        OrdinalText,
        LeadingZero,
        Bullet,
        FarEast,
        None
    }

    /// <summary>
    /// Tab is 0 and the unset value.
    /// </summary>
    internal enum LevelFollowCharacter
    {
        Tab,
        Space,
        Nothing
    }

    /// <summary>
    /// Top is 0 and Bottom is 3.
    /// </summary>
    internal enum PageAlignment
    {
        Top,
        Middle,
        Justified,
        Bottom
    }

    /// <summary>
    /// Arabic is 0 and LetterLower is 4.
    /// </summary>
    internal enum PageNumberStyle
    {
        Arabic,
        RomanUpper,
        RomanLower,
        LetterUpper,
        LetterLower
    }

    /// <summary>
    /// None is 0 and Continuous is 3.
    /// </summary>
    internal enum LineNumberingMode
    {
        None,
        RestartPage,
        RestartSection,
        Continuous
    }

    /// <summary>
    /// NoGrid is 0 and the unset value.
    /// </summary>
    internal enum GridPitchType
    {
        NoGrid,
        CharsAndLine,
        LinesOnly,
        SnapToChars
    }

    /// <summary>
    /// Footnote is 0 and Endnote is 1.
    /// </summary>
    internal enum FootnoteType
    {
        Footnote,
        Endnote
    }
}
