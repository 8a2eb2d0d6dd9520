/*
 * Computes the absolute gap between two dates, given as DateTime values or as strings read with
 * DateTime.Parse. The result is a TimeSpan, or whole days, total months, years, or a
 * years-and-months pair chosen by diffResultFormat. Argument order does not matter, because the
 * later date is always taken as the minuend.
 */
using System;

namespace RALROREL.Common
{
    public static class dateTimeDiff
    {
        public static TimeSpan toResult(string d1, string d2)
        {
            try{
                DateTime date1 = DateTime.Parse(d1);
                DateTime date2 = DateTime.Parse(d2);
                return toResult(date1, date2);
            }catch{
                throw new Exception("字符串参数不正确!");
            }
            
        }
        public static TimeSpan toResult(DateTime d1, DateTime d2)
        {
            TimeSpan ts;
            if (d1 > d2){
                ts = d1 - d2;
            }else{
                ts = d2 - d1;
            }
 return ts;
        }
        public static int[] toResult(string d1, string d2, diffResultFormat drf)
        {
            try
            {
                DateTime date1 = DateTime.Parse(d1);
                DateTime date2 = DateTime.Parse(d2);
                return toResult(date1, date2, drf);
            }
            catch
            {
                throw new Exception("字符串参数不正确!");
            }

        }
        public static int[] toResult(DateTime d1, DateTime d2, diffResultFormat drf)
        {
            DateTime dDate, xDate;
            if (d1 > d2)
            {
                dDate = d1;
                xDate = d2;
            }
            else
            {
                dDate = d2;
                xDate = d1;
            }
            int y, m;
            int y2 = dDate.Year;
            int m2 = dDate.Month;
            // A year is borrowed when the later month is smaller. For example, 2023-03 against
            // 2021-11 gives m2=15 and y2=2022, so y=1 and m=4. Day of month is ignored.
            if (dDate.Month < xDate.Month)
            {
                y2--;
                m2 += 12;
            }

            y = y2 - xDate.Year;
            m = m2 - xDate.Month;


            if (drf == diffResultFormat.dd)
            {
                TimeSpan ts = dDate - xDate;
                // The whole-day count is truncated, and any leftover hours are dropped.
                return new int[] { ts.Days };
            }
            else if (drf == diffResultFormat.mm) return new int[] { m + y * 12 };
            else if (drf == diffResultFormat.yy) return new int[] { y };
            else return new int[] { y, m };
        }
    }
}
