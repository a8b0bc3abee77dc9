namespace Export.ExportSvc {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ExportSvc.IStatusMessage", CallbackContract=typeof(ExportSvc.IStatusMessageCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IStatusMessage {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IStatusMessage/RegisterNotification")]
        void RegisterNotification(string name);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IStatusMessage/RegisterNotification")]
        System.IAsyncResult BeginRegisterNotification(string name, System.AsyncCallback callback, object asyncState);
        
        void EndRegisterNotification(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IStatusMessage/UnregisterNotification")]
        void UnregisterNotification(string name);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IStatusMessage/UnregisterNotification")]
        System.IAsyncResult BeginUnregisterNotification(string name, System.AsyncCallback callback, object asyncState);
        
        void EndUnregisterNotification(System.IAsyncResult result);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IStatusMessageCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IStatusMessage/Notify")]
        void Notify(ExportService.Contract.Notification msg);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IStatusMessage/Notify")]
        System.IAsyncResult BeginNotify(ExportService.Contract.Notification msg, System.AsyncCallback callback, object asyncState);
        
        void EndNotify(System.IAsyncResult result);
    }
}

namespace Export.ExportSvc {
    
    /// <summary>
    /// Duplex proxy of IStatusMessage: the service calls back Notify on the object of the
    /// InstanceContext it is built with.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class StatusMessageClient : System.ServiceModel.DuplexClientBase<IStatusMessage>, IStatusMessage {
        
        public StatusMessageClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public StatusMessageClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void RegisterNotification(string name) {
            base.Channel.RegisterNotification(name);
        }
        
        public System.IAsyncResult BeginRegisterNotification(string name, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRegisterNotification(name, callback, asyncState);
        }
        
        public void EndRegisterNotification(System.IAsyncResult result) {
            base.Channel.EndRegisterNotification(result);
        }
        
        public void UnregisterNotification(string name) {
            base.Channel.UnregisterNotification(name);
        }
        
        public System.IAsyncResult BeginUnregisterNotification(string name, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUnregisterNotification(name, callback, asyncState);
        }
        
        public void EndUnregisterNotification(System.IAsyncResult result) {
            base.Channel.EndUnregisterNotification(result);
        }
    }
}
