namespace TestClient.SingletonService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SingletonService.ISingletonService")]
    public interface ISingletonService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISingletonService/GetServiceMessage", ReplyAction="http://tempuri.org/ISingletonService/GetServiceMessageResponse")]
        string GetServiceMessage();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SingletonServiceClient : System.ServiceModel.ClientBase<TestClient.SingletonService.ISingletonService>, TestClient.SingletonService.ISingletonService {
        
        public SingletonServiceClient() {
        }
        
        public SingletonServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SingletonServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SingletonServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SingletonServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GetServiceMessage() {
            return base.Channel.GetServiceMessage();
        }
    }
}
