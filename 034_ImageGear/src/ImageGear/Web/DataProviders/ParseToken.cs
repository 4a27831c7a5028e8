namespace ImageGear.Web.DataProviders
{
    /// <summary>
    /// Context data handed to a document connection when the provider opens a document for itself (GetImage).
    /// The token's text is a resource string whose data is not in the repository: a token made of its name.
    /// </summary>
    internal static class ParseToken
    {
        internal const string RuntimeContextDataToken = "ParseToken.RuntimeContextDataToken";

        /// <summary>The context data string of <paramref name="token"/>: the token itself.</summary>
        internal static string Create(string token)
        {
            return token;
        }
    }
}
