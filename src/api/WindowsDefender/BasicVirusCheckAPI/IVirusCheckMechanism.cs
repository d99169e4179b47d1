/*
 * Contract for a virus-check backend: a support query, two culture setters, a check returning
 * BasicVirusCheckResult, and cancel and fix calls returning integers.
 */
namespace BasicVirusCheckAPI
{
    public interface IVirusCheckMechanism
    {
        bool IsVirusScannerSupported();
        void SetUICultureName(string cultureName);
        void SetCurrentCultureName(string cultureName);
        BasicVirusCheckResult BasicVirusCheckForOneClickCare();
        int CancelScan();
        int FixCheckIssue(string fixAction);
    }
}
