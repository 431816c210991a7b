// Stands in for SharePoint: url helpers.
namespace Microsoft.SharePoint.Utilities
{
    /// <summary>
    /// Url helpers.
    /// </summary>
    public static class SPUrlUtility
    {
        /// <summary>
        /// Joins two url parts with one slash between them.
        /// </summary>
        public static string CombineUrl(string baseUrlPath, string additionalNodes)
        {
            return baseUrlPath.TrimEnd('/') + "/" + additionalNodes.TrimStart('/');
        }
    }
}
