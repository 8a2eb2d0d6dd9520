/*
 * Holds paging state for a list: callers set the current page, page size and total record count,
 * and the getters derive a zero-based record window, the page count and the first page of a
 * 100-page pager block. Each derived value reads the CurrentPageIndex property, so an unset or
 * non-positive index acts as page 1.
 */
namespace RALROREL.Common
{
    public class PageArgs 
    {
        int currentPageIndex;
        int recordCount;
        int recordCountPerPage = 20;
        int totalRecordCount;

        public int CurrentPageIndex
        {
            get
            {                
                // Zero or negative values, including the unset default, are rewritten to 1 when
                // read, so this getter changes the field.
                if (!(currentPageIndex > 0))
                {
                    currentPageIndex = 1;
                }
                return currentPageIndex;
            }
            set
            {
                currentPageIndex = value;
            }
        }

        public int EndRecordNo
        {
            get
            {
                // Page 3 at 20 per page gives 60; with StartRecordNo at 40, the window is records
                // 40 up to, but not including, 60.
                return (this.CurrentPageIndex * recordCountPerPage);
            }
        }

        public int RecordCount
        {
            get
            {
                return recordCount;
            }
            set
            {
                recordCount = value;
            }
        }

        public int RecordCountPerPage
        {
            get
            {
                return recordCountPerPage;
            }
            set
            {
                recordCountPerPage = value;
            }
        }

        public int StartPage
        {
            get
            {
                if (this.CurrentPageIndex == 0)
                {
                    this.CurrentPageIndex = 1;
                }
                // Pages group in blocks of 100: page 100 gives 1, page 200 gives (199/100)*100+1 =
                // 101, and page 250 gives (250/100)*100+1 = 201.
                if (!(this.CurrentPageIndex > 100))
                {
                    return 1;
                }
                else if ((this.CurrentPageIndex % 100) == 0)
                {
                    return (((this.CurrentPageIndex - 1) / 100) * 100) + 1;
                }
                else
                    return ((this.CurrentPageIndex / 100) * 100) + 1;
            }
        }

        public int StartRecordNo
        {
            get
            {
                return ((this.CurrentPageIndex - 1) * recordCountPerPage);
            }
        }

        public int TotalPage
        {
            get
            {
                // Rounds up: 45 records at 20 per page gives 2, and 2*20=40 < 45, so the result is
                // 3. A page size of 0 throws DivideByZeroException.
                int pages = (TotalRecordCount / recordCountPerPage);
                if ((pages * recordCountPerPage) < this.TotalRecordCount)
                {
                    pages++;
                }
                return pages;
            }
        }

        public int TotalRecordCount
        {
            get
            {
                return totalRecordCount;
            }
            set
            {
                totalRecordCount = value;
            }
        }
    }
}
