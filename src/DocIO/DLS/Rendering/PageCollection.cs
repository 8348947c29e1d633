/*
 * A plain list of laid-out Page objects with no added members.
 */
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS.Rendering
{
    internal class PageCollection : List<Page>
    {
    }
}
