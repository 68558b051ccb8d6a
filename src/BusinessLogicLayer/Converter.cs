using System;
using System.Globalization;

namespace BusinessLogicLayer
{
    /// <summary>
    /// Formats dates and amounts the way the reports show them.
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// The .NET format string that the date editors show dates in. The page asks only for
        /// "Date".
        /// </summary>
        public string GetDateFormat(string type)
        {
            return "dd-MM-yyyy";
        }

        /// <summary>
        /// US grouping and exactly two decimals, for example 10000 gives "10,000.00" and -8550.5
        /// gives "-8,550.50".
        /// </summary>
        public string formatmoneyinUs(decimal amount)
        {
            return amount.ToString("#,##0.00", CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// The date of a date string, written for the export header line.
        /// </summary>
        public string ArrangeDate2(string date)
        {
            return Convert.ToDateTime(date).ToString(GetDateFormat("Date"));
        }
    }
}
