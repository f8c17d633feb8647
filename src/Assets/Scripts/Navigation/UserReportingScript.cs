using UnityEngine;

/// Files bug reports. The reporting service is not reached from here: a report goes to the log.
public class UserReportingScript : MonoBehaviour
{
    public void CreateUserReport(Bug report)
    {
        Debug.LogErrorFormat("Bug report: {0} ({1})\n{2}\n{3}", report.Summary, report.Reason, report.Description, report.StackTrace);
    }
}
