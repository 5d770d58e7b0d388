namespace WindowsForms_ApplicationsSelections
{
    /// <summary>
    /// Counts over all configured products, refilled by the selection page.
    /// </summary>
    class installStatusSummary
    {
        internal int productsInstalled;
        internal int productsAvailableOnThisMedia;
        internal int productNamesNoOf;

        internal void resetCounters()
        {
            productsInstalled = 0;
            productsAvailableOnThisMedia = 0;
            productNamesNoOf = 0;
        }
    }
}
