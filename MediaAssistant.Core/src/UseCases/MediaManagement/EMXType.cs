namespace MediaAssistant.Core.UseCases.MediaManagement
{
    /// <summary>
    /// Format of a media file; Genuine is the first member, so it is the default value.
    /// </summary>
    public enum EMXType
    {
        /// <summary>
        /// オリジナルのEMX
        /// </summary>
        Genuine,
        EMX,
        EMY,
        EMYv2,
        EPML,
        /// <summary>
        /// EMXファイルを持たないプリンターのメディア
        /// </summary>
        NONE
    }
}
