namespace MediaAssistant.Services.ContentServerAccessor
{
    /// <summary>
    /// HTTP method of ContentServerAccessor.Send.
    /// </summary>
    public enum HttpMethodType
    {
        GET,
        PUT,
        POST,
        DELETE
    }

    /// <summary>
    /// Value of the "category" query parameter: media files or information records.
    /// </summary>
    public enum CategoryId
    {
        Emx = 1,
        Information = 2
    }

    /// <summary>
    /// Value of the "sub_category" query parameter of an information search.
    /// </summary>
    public enum SubCategoryId
    {
        ExternalEmxInformation = 1
    }
}
