namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract
{
    // Marks an interface as a Web API service contract.
    public interface IServiceContract
    {
    }
}
