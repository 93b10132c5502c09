namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract
{
    /// <summary>
    /// Represents a request that can be combined with a "relative uri" to form a route for the request
    /// </summary>
    public interface IRelativeUriRequest
    {
        /// <summary>
        /// Relative uri to add to base request route
        /// </summary>
        string RelativeUri { get; }
    }
}
