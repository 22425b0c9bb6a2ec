// Stand-in for the platform's Result and ResultSeverity (Welririx.Core), which cannot be had.
namespace Welririx.Core
{
    /// <summary>
    /// Severity of a Result, least severe first.
    /// </summary>
    public enum ResultSeverity
    {
        Success,
        Error,
        _Stop
    }

    /// <summary>
    /// Outcome of a platform call: a code, its severity and the message for the host to show.
    /// </summary>
    public class Result
    {
        /// <param name="p_objSource">The object that reports the result.</param>
        public Result(object p_objSource, long p_lCode, ResultSeverity p_Severity, string p_sMessage)
            : this(p_lCode, p_Severity, p_sMessage)
        {
        }

        public Result(long p_lCode, ResultSeverity p_Severity, string p_sMessage)
        {
            Code = p_lCode;
            Severity = p_Severity;
            Message = p_sMessage;
        }

        public static Result Success
        {
            get { return new Result(0, ResultSeverity.Success, string.Empty); }
        }

        /// <summary>
        /// What a load that finds no row returns: a success that says so.
        /// </summary>
        internal static Result NoDataFound
        {
            get { return new Result(0, ResultSeverity.Success, "No data found.") { IsNoDataFound = true }; }
        }

        public long Code { get; private set; }

        public ResultSeverity Severity { get; private set; }

        public string Message { get; private set; }

        public bool IsSuccess
        {
            get { return Severity == ResultSeverity.Success; }
        }

        public bool IsNoDataFound { get; private set; }

        /// <summary>
        /// Keeps the more severe of the two results; of two as severe, the first.
        /// </summary>
        public static Result operator +(Result p_Left, Result p_Right)
        {
            return p_Right.Severity > p_Left.Severity ? p_Right : p_Left;
        }
    }
}
