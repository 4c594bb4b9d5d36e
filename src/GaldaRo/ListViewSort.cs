using System.Collections;
using System.Windows.Forms;

namespace GaldaRo
{
    /// <summary>
    /// This class is an implementation of the 'IComparer' interface.
    /// </summary>
    public class ListViewSort : IComparer
    {
        private int sortColumn;                                                 // Specifies the column to be sorted
        private SortOrder sortOrder;                                            // Specifies the order in which to sort (i.e. 'Ascending')
        private CaseInsensitiveComparer compareObj = new CaseInsensitiveComparer();     // Case insensitive comparer object

        /*************************************************************
         * Public Methods
         *************************************************************/

        /// <summary>
        /// This method is inherited from the IComparer interface. It compares the two objects passed using a case insensitive comparison.
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        public int Compare(object obj1, object obj2)
        {
            int compareResult = 0;
            ListViewItem listViewX = obj1 as ListViewItem;
            ListViewItem listViewY = obj2 as ListViewItem;

            // Null or non-ListViewItem arguments compare as equal, so such entries get no defined
            // order.
            if (listViewX == null || listViewY == null)
            {
                return 0;
            }

            // A row with no subitem at the sort column ties with any other row instead of
            // throwing.
            if (listViewX.SubItems.Count - 1 < sortColumn || listViewY.SubItems.Count - 1 < sortColumn)
            {
                return 0;
            }

            // Text is compared ignoring case, so "abc" and "ABC" tie.
            compareResult = compareObj.Compare(listViewX.SubItems[sortColumn].Text, listViewY.SubItems[sortColumn].Text);
            
            // Calculate correct return value based on object comparison
            if (sortOrder == SortOrder.Ascending)
            {
                return compareResult;
            }
            
            // Descending negates the result; any other order, such as None, treats every pair as
            // equal.
            if (sortOrder == SortOrder.Descending)
            {
                    return (-compareResult);
            }

            // Return '0' to indicate they are equal
            return 0;
        }

        /*************************************************************
         * Public Properties
         *************************************************************/

        /// <summary>
        /// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '0').
        /// </summary>
        public int SortColumn
        {
            set 
            { 
                // No range check here; Compare returns 0 for rows too short for this column.
                sortColumn = value; 
            }
            get
            {
                return (sortColumn);
            }
        }

        /// <summary>
        /// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
        /// </summary>
        public SortOrder Order
        {
            set 
            {
                sortOrder = value;
            }
            get
            {
                return (sortOrder);
            }
        }
    }
}
