namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract
{
    /// <summary>
    /// Marks an interface as a Web API service contract.
    /// </summary>
    public interface IServiceContract
    {
    }
}
