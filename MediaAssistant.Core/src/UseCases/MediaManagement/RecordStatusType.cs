/*
 * Two states for a record: not yet acquired, or applied.
 */
namespace MediaAssistant.Core.UseCases.MediaManagement
{
    public enum RecordStatusType
    {
        NotAcquired,
        Applied
    }
}
