namespace WebPortal
{
    /// <summary>
    /// Dates of the generation query string (generate.aspx).
    /// </summary>
    public static class TimeDef
    {
        /// <summary>
        /// Splits a date written day, month, year (dd/MM/yyyy; "." or "-" also separate) into its
        /// three parts in that order.
        /// </summary>
        public static string[] SplitDate(string date)
        {
            return date.Split('/', '.', '-');
        }
    }
}
