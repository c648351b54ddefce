/*
 * Formats a DateTime as a zero-padded, hyphen-separated year-month-day string, dropping the time
 * of day.
 */
using System;
using del.icio.us.api;


namespace del.icio.us {
    public class delHelper
    {
        private delHelper (){}
 
        public static string getDelDate(DateTime date) {

            return date.ToString("yyyy'-'MM'-'dd");

        }

    }
}
