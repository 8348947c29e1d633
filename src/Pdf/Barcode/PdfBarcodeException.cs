using System;
using System.Runtime.Serialization;

namespace Syncfusion.Pdf.Barcode
{
    /// <summary>
    ///  Represents an exception thrown when an error occurs while accessing the PDF Barcode functionalities.
    /// </summary>
    public class PdfBarcodeException : System.ApplicationException
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBarcodeException"/> class.
        /// </summary>
        public PdfBarcodeException()
            : base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBarcodeException"/> class.
        /// </summary>
        /// <param name="message">Specifies an error message.</param>
        public PdfBarcodeException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBarcodeException"/> class.
        /// </summary>
        /// <param name="message">Specifies an error message.</param>
        /// <param name="innerException">Represents the inner exception</param>
        public PdfBarcodeException(string message, System.Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBarcodeException"/> class with serialized data.
        /// </summary>
        /// <param name="info">Holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">Represents the contextual information about the source or destination.</param>
        protected PdfBarcodeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
        #endregion
    }
}
