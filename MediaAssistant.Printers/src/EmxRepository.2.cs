/*
 * Declares an empty EmxRepository class with no members or behavior.
 */
namespace MediaAssistant.Printers
{
  class EmxRepository
  {
  }
}
