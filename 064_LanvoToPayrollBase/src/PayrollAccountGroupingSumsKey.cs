/*
 * Pairs a code with an optional account id and joins both into one Key string.
 */
namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// Typad nyckel för <see cref="PayrollAccountGroupingSums"/>
    /// </summary>
    public class PayrollAccountGroupingSumsKey
    {
        public string Code { get; set; }
        public int? AccountId { get; set; }

        public string Key
        {
            get
            {
                // Code "A" and id 5 give "A;5"; a null id gives "A;".
                return string.Format("{0};{1}", Code, AccountId);
            }
        }
    }
}
