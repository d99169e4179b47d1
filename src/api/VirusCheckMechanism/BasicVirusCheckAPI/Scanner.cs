/*
 * Two named result codes: GOOD is zero and NOTMONITORED is one.
 */
namespace BasicVirusCheckAPI
{
    public enum BasicScanResultCode
    {
        GOOD = 0,            
        NOTMONITORED = 1,
    }
}
