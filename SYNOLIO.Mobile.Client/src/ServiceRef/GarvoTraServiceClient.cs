namespace SYNOLIO.Mobile.Client.ServiceRef {
    using System;
    
    
    /// <summary>
    /// SYNOLIO.Mobile.Client.ServiceRef.GarvoTraServiceClient
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public class GarvoTraServiceClient : System.ServiceModel.ClientBase<SYNOLIO.Mobile.Client.ServiceRef.IGarvoTraService>, SYNOLIO.Mobile.Client.ServiceRef.IGarvoTraService {

        public GarvoTraServiceClient() : 
                base(SYNOLIO.Mobile.Client.ServiceRef.GarvoTraServiceClient.GetDefaultBinding(), SYNOLIO.Mobile.Client.ServiceRef.GarvoTraServiceClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.BasicHttpBinding_IGarvoTraService.ToString();
        }
        
        public GarvoTraServiceClient(EndpointConfiguration endpointConfiguration) : 
                base(SYNOLIO.Mobile.Client.ServiceRef.GarvoTraServiceClient.GetBindingForEndpoint(endpointConfiguration), SYNOLIO.Mobile.Client.ServiceRef.GarvoTraServiceClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public GarvoTraServiceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(SYNOLIO.Mobile.Client.ServiceRef.GarvoTraServiceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public GarvoTraServiceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(SYNOLIO.Mobile.Client.ServiceRef.GarvoTraServiceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public GarvoTraServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Threading.Tasks.Task<bool> IsAuthTokenValidAsync(SYNOLIO.Security.AuthenticationToken authToken, MobileRequestParameters mobileBaseParameters) {
            return base.Channel.IsAuthTokenValidAsync(authToken, mobileBaseParameters);
        }
        
        public System.Threading.Tasks.Task<System.Tuple<bool, string, int>> GetLoginResponseAsync(SYNOLIO.Security.AuthenticationToken authToken, MobileRequestParameters mobileBaseParameters) {
            return base.Channel.GetLoginResponseAsync(authToken, mobileBaseParameters);
        }
        
        public System.Threading.Tasks.Task<string> GetEntitiesAsXmlAsync(SYNOLIO.Security.AuthenticationToken authToken, GetRequestParameters getRequestParameters) {
            return base.Channel.GetEntitiesAsXmlAsync(authToken, getRequestParameters);
        }
        
        public System.Threading.Tasks.Task NotifyReceivedAsync(SYNOLIO.Security.AuthenticationToken authToken, NotifyRequestParameters notifyRequestParameters) {
            return base.Channel.NotifyReceivedAsync(authToken, notifyRequestParameters);
        }
        
        public System.Threading.Tasks.Task SaveEntitiesAsync(SYNOLIO.Security.AuthenticationToken authToken, SaveRequestParameters saveRequestParameters) {
            return base.Channel.SaveEntitiesAsync(authToken, saveRequestParameters);
        }

        public System.Threading.Tasks.Task<string> SaveStatusFileAsync(SaveFileRequestParameters saveFileRequestParameters) {
            return base.Channel.SaveStatusFileAsync(saveFileRequestParameters);
        }

        public System.Threading.Tasks.Task<bool> ProbeConnectionAsync() {
            return base.Channel.ProbeConnectionAsync();
        }
        
        public System.Threading.Tasks.Task<SystemDiagnosticsTestEntity[]> PerformMobileServiceDiagnosticsAsync(SYNOLIO.Security.AuthenticationToken authToken, MobileRequestParameters mobileRequestParameters) {
            return base.Channel.PerformMobileServiceDiagnosticsAsync(authToken, mobileRequestParameters);
        }
        
        public System.Threading.Tasks.Task<SystemDiagnosticsTestEntity[]> PerformERPDiagnosticsAsync(MobileRequestParameters mobileRequestParameters) {
            return base.Channel.PerformERPDiagnosticsAsync(mobileRequestParameters);
        }
        
        public System.Threading.Tasks.Task<SystemDiagnosticsTestEntity[]> PerformFeaturesEnabledDiagnosticsAsync(MobileRequestParameters mobileRequestParameters) {
            return base.Channel.PerformFeaturesEnabledDiagnosticsAsync(mobileRequestParameters);
        }

        public System.Threading.Tasks.Task<string> GetMobileBackupUploadUrlAsync(string fileName)
        {
            return base.Channel.GetMobileBackupUploadUrlAsync(fileName);
        }

        public System.Threading.Tasks.Task<bool> IsApiAvailableAsync(SYNOLIO.Security.AuthenticationToken authToken, string device, string appVersion, bool v)
        {
            return base.Channel.IsApiAvailableAsync(authToken, device, appVersion, v);
        }

        public System.Threading.Tasks.Task<string> GetInventoryValidationListAsync(SYNOLIO.Security.AuthenticationToken authToken, GetInventoryValidationRequestParameters requestParameters)
        {
            return base.Channel.GetInventoryValidationListAsync(authToken, requestParameters);
        }

        public System.Threading.Tasks.Task NotifyInventoryValidationListReceivedAsync(SYNOLIO.Security.AuthenticationToken authToken, NotifyInventoryValidationRequestParameters requestParameters)
        {
            return base.Channel.NotifyInventoryValidationListReceivedAsync(authToken, requestParameters);
        }

        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }

        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IGarvoTraService)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IGarvoTraService)) {
                return new System.ServiceModel.EndpointAddress(@"http://service-host.example/SYNOLIO.Mobile.GarvoTra.Server/GarvoTraService.svc");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return SYNOLIO.Mobile.Client.ServiceRef.GarvoTraServiceClient.GetBindingForEndpoint(EndpointConfiguration.BasicHttpBinding_IGarvoTraService);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return SYNOLIO.Mobile.Client.ServiceRef.GarvoTraServiceClient.GetEndpointAddress(EndpointConfiguration.BasicHttpBinding_IGarvoTraService);
        }

        public enum EndpointConfiguration {
            
            BasicHttpBinding_IGarvoTraService,
        }
    }
}
