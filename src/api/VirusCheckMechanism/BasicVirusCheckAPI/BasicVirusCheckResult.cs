/*
 * Plain settable data holder: an integer result code plus a check's name, description, command and
 * argument.
 */
namespace BasicVirusCheckAPI
{
    public class BasicVirusCheckResult
    {
        public int ResultCode { get; set; }
        public string TestName { get; set; }
        public string TestDescription { get; set; }
        public string TestCommand { get; set; }
        public string TestArg { get; set; }
    }
}
