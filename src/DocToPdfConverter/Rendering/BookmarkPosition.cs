#region using directives
using System.Drawing;
#endregion

namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>
    /// Specifies the Bookmark's Location in the page.
    /// </summary>
    internal class BookmarkPosition
    {
        #region Fields

        private RectangleF m_bounds;
        private int m_pageNumber;
        private int m_bookmarkStyle;
        private string m_bookmarkName;

        #endregion
        #region Properties

        /// <summary>
        /// Zero when built with the three-argument constructor; the four-argument one sets it to
        /// the list level plus one.
        /// </summary>
        internal int BookmarkStyle
        {
            get
            {
                return m_bookmarkStyle;
            }
            set
            {
                m_bookmarkStyle = value;
            }
        }

        /// <summary>
        /// Gets the page bounds.
        /// </summary>
        /// <value>The page.</value>
        /// <remarks>Returns an <see cref="System.Drawing.RectangleF"/> that represents the area of the page in <see cref="Syncfusion.DocIO.DLS.WordDocument"/> that this structure occupies</remarks>
        public RectangleF Bounds
        {
            get { return m_bounds; }
            set { m_bounds = value; }
        }

        /// <summary>
        /// Gets the number of the page.
        /// </summary>
        /// <value>The page number.</value>
        public int PageNumber
        {
            get { return m_pageNumber; }
            set { m_pageNumber = value; }
        }

        /// <summary>
        /// Gets the name of the bookmark.
        /// </summary>
        /// <value>The name of the bookmark.</value>
        public string BookmarkName
        {
            get { return m_bookmarkName; }
            set { m_bookmarkName = value; }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BookmarkPosition"/> class.
        /// </summary>
        /// <param name="bookmarkName">Name of the bookmark.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="bounds">The bounds.</param>
        public BookmarkPosition(string bookmarkName, int pageNumber, RectangleF bounds)
        {
            // No check is made on the name, page number or bounds, so null or negative values are
            // stored as given.
            BookmarkName = bookmarkName;
            PageNumber = pageNumber;
            Bounds = bounds;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BookmarkPosition"/> class.
        /// </summary>
        /// <param name="bookmarkName">The name of the bookmark.</param>
        /// <param name="pageNumber">The zero based page number.</param>
        /// <param name="bounds">The bookmark location in the page.</param>
        /// <param name="level">The list level of bookmark.</param>
        internal BookmarkPosition(string bookmarkName, int pageNumber, RectangleF bounds, int level)
            : this(bookmarkName, pageNumber, bounds)
        {
            // Level 0 gives 1, so a style of 0 is left only to positions built without a level.
            m_bookmarkStyle = level + 1;
        }
        #endregion
    }

}
