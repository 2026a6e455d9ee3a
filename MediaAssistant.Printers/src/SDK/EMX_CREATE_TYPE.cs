/*
 * Six model values with implicit numbering, from 0 for P75 to 5 for P205.
 */
namespace MediaAssistant.Printers.SDK
{
    /// <summary> EMXファイル更新タイプ列挙型
    /// </summary>
    public enum EMX_CREATE_TYPE
    {
        P75,
        P900,
        P85,
        P110,
        P53,
        P205
    }
}
