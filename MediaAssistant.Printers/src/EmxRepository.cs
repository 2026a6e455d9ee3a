/*
 * Declares an internal class with no state, whose constructor does nothing.
 */
namespace MediaAssistant.Printers
{
    class EmxRepository
    {
        public EmxRepository()
        {
        }
    }
}
