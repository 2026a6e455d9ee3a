/*
 * Enumerates two action modes with the explicit values 0 and 1.
 */
namespace MediaAssistant.Printers
{
    public enum ActionMode
    {
        Normal = 0,     // Normalモード
        DriverOnly = 1, // ドライバ機能のみ利用
    }
}
