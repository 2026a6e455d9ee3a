/*
 * Sorts a media entry into one of three kinds: standard, cloned or other.
 */
namespace MediaAssistant.Core.UseCases.MediaManagement
{
    public enum MediaType
    {
        Standard,
        Cloned,
        Other
    }
}
