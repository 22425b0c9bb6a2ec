namespace Welririx.Billing
{
    /// <summary>
    /// Condition of a Close Accounts Run task, handed to the batch process as XML through TaskConfig.
    /// </summary>
    public class CloseAccountsRunTaskCondition
    {
        public int CloseAccountsRunKey { get; set; }

        /// <summary>
        /// Key of the event handler that decides which accounts close.
        /// </summary>
        public int ConditionalFormulaKey { get; set; }

        public string ConditionalFomulaName { get; set; }

        public int DaysWithoutTransactions { get; set; }

        public int NumberOfCalculatedAccounts { get; set; }

        public int NumberOfExceptionAccounts { get; set; }

        public int NumberOfProcessedAccounts { get; set; }

        public bool IsProcessing { get; set; }

        /// <summary>
        /// Code of the log type.
        /// </summary>
        public string AccountLog { get; set; }

        /// <summary>
        /// Key of the alert definition.
        /// </summary>
        public int Alert { get; set; }
    }
}
