namespace Export.ExportSvc {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ExportSvc.IExportV3Services")]
    public interface IExportV3Services {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/AddConfig", ReplyAction="http://tempuri.org/IExportV3Services/AddConfigResponse")]
        bool AddConfig(ExportService.Contract.Configuration config);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/AddConfig", ReplyAction="http://tempuri.org/IExportV3Services/AddConfigResponse")]
        System.IAsyncResult BeginAddConfig(ExportService.Contract.Configuration config, System.AsyncCallback callback, object asyncState);
        
        bool EndAddConfig(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/UpdateConfig", ReplyAction="http://tempuri.org/IExportV3Services/UpdateConfigResponse")]
        bool UpdateConfig(ExportService.Contract.Configuration config);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/UpdateConfig", ReplyAction="http://tempuri.org/IExportV3Services/UpdateConfigResponse")]
        System.IAsyncResult BeginUpdateConfig(ExportService.Contract.Configuration config, System.AsyncCallback callback, object asyncState);
        
        bool EndUpdateConfig(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/GetConfig", ReplyAction="http://tempuri.org/IExportV3Services/GetConfigResponse")]
        ExportService.Contract.Configuration GetConfig(string configId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/GetConfig", ReplyAction="http://tempuri.org/IExportV3Services/GetConfigResponse")]
        System.IAsyncResult BeginGetConfig(string configId, System.AsyncCallback callback, object asyncState);
        
        ExportService.Contract.Configuration EndGetConfig(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/GetAllConfigs", ReplyAction="http://tempuri.org/IExportV3Services/GetAllConfigsResponse")]
        System.Collections.Generic.List<ExportService.Contract.Configuration> GetAllConfigs();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/GetAllConfigs", ReplyAction="http://tempuri.org/IExportV3Services/GetAllConfigsResponse")]
        System.IAsyncResult BeginGetAllConfigs(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.List<ExportService.Contract.Configuration> EndGetAllConfigs(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/RemoveConfig", ReplyAction="http://tempuri.org/IExportV3Services/RemoveConfigResponse")]
        bool RemoveConfig(string configId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/RemoveConfig", ReplyAction="http://tempuri.org/IExportV3Services/RemoveConfigResponse")]
        System.IAsyncResult BeginRemoveConfig(string configId, System.AsyncCallback callback, object asyncState);
        
        bool EndRemoveConfig(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/CopyConfig", ReplyAction="http://tempuri.org/IExportV3Services/CopyConfigResponse")]
        ExportService.Contract.Configuration CopyConfig(string configId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/CopyConfig", ReplyAction="http://tempuri.org/IExportV3Services/CopyConfigResponse")]
        System.IAsyncResult BeginCopyConfig(string configId, System.AsyncCallback callback, object asyncState);
        
        ExportService.Contract.Configuration EndCopyConfig(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/SetConfigEnabled", ReplyAction="http://tempuri.org/IExportV3Services/SetConfigEnabledResponse")]
        bool SetConfigEnabled(string configname, bool enabled);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/SetConfigEnabled", ReplyAction="http://tempuri.org/IExportV3Services/SetConfigEnabledResponse")]
        System.IAsyncResult BeginSetConfigEnabled(string configname, bool enabled, System.AsyncCallback callback, object asyncState);
        
        bool EndSetConfigEnabled(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/GetAllWASystem", ReplyAction="http://tempuri.org/IExportV3Services/GetAllWASystemResponse")]
        System.Collections.Generic.List<ExportService.Contract.WASystem> GetAllWASystem();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/GetAllWASystem", ReplyAction="http://tempuri.org/IExportV3Services/GetAllWASystemResponse")]
        System.IAsyncResult BeginGetAllWASystem(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.List<ExportService.Contract.WASystem> EndGetAllWASystem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/IsWASystemAvailable", ReplyAction="http://tempuri.org/IExportV3Services/IsWASystemAvailableResponse")]
        bool IsWASystemAvailable(string url, string username);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/IsWASystemAvailable", ReplyAction="http://tempuri.org/IExportV3Services/IsWASystemAvailableResponse")]
        System.IAsyncResult BeginIsWASystemAvailable(string url, string username, System.AsyncCallback callback, object asyncState);
        
        bool EndIsWASystemAvailable(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/AddWASystem", ReplyAction="http://tempuri.org/IExportV3Services/AddWASystemResponse")]
        bool AddWASystem(ExportService.Contract.WASystem waccess);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/AddWASystem", ReplyAction="http://tempuri.org/IExportV3Services/AddWASystemResponse")]
        System.IAsyncResult BeginAddWASystem(ExportService.Contract.WASystem waccess, System.AsyncCallback callback, object asyncState);
        
        bool EndAddWASystem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/UpdateWASystem", ReplyAction="http://tempuri.org/IExportV3Services/UpdateWASystemResponse")]
        bool UpdateWASystem(ExportService.Contract.WASystem waccess);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/UpdateWASystem", ReplyAction="http://tempuri.org/IExportV3Services/UpdateWASystemResponse")]
        System.IAsyncResult BeginUpdateWASystem(ExportService.Contract.WASystem waccess, System.AsyncCallback callback, object asyncState);
        
        bool EndUpdateWASystem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/RemoveWASystem", ReplyAction="http://tempuri.org/IExportV3Services/RemoveWASystemResponse")]
        bool RemoveWASystem(ExportService.Contract.WASystem waccess);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/RemoveWASystem", ReplyAction="http://tempuri.org/IExportV3Services/RemoveWASystemResponse")]
        System.IAsyncResult BeginRemoveWASystem(ExportService.Contract.WASystem waccess, System.AsyncCallback callback, object asyncState);
        
        bool EndRemoveWASystem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/GetServerSettings", ReplyAction="http://tempuri.org/IExportV3Services/GetServerSettingsResponse")]
        bool GetServerSettings(out ExportService.Contract.DBSetting settings, string type);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/GetServerSettings", ReplyAction="http://tempuri.org/IExportV3Services/GetServerSettingsResponse")]
        System.IAsyncResult BeginGetServerSettings(string type, System.AsyncCallback callback, object asyncState);
        
        bool EndGetServerSettings(out ExportService.Contract.DBSetting settings, System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/SaveServerSettings", ReplyAction="http://tempuri.org/IExportV3Services/SaveServerSettingsResponse")]
        bool SaveServerSettings(string type, ExportService.Contract.DBSetting settings);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/SaveServerSettings", ReplyAction="http://tempuri.org/IExportV3Services/SaveServerSettingsResponse")]
        System.IAsyncResult BeginSaveServerSettings(string type, ExportService.Contract.DBSetting settings, System.AsyncCallback callback, object asyncState);
        
        bool EndSaveServerSettings(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/ExportManual", ReplyAction="http://tempuri.org/IExportV3Services/ExportManualResponse")]
        void ExportManual(string configname);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/ExportManual", ReplyAction="http://tempuri.org/IExportV3Services/ExportManualResponse")]
        System.IAsyncResult BeginExportManual(string configname, System.AsyncCallback callback, object asyncState);
        
        void EndExportManual(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/ExportHistorical", ReplyAction="http://tempuri.org/IExportV3Services/ExportHistoricalResponse")]
        void ExportHistorical(string configname, System.DateTime datefrom, System.DateTime dateto);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/ExportHistorical", ReplyAction="http://tempuri.org/IExportV3Services/ExportHistoricalResponse")]
        System.IAsyncResult BeginExportHistorical(string configname, System.DateTime datefrom, System.DateTime dateto, System.AsyncCallback callback, object asyncState);
        
        void EndExportHistorical(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExportV3Services/GetVersion", ReplyAction="http://tempuri.org/IExportV3Services/GetVersionResponse")]
        int GetVersion();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IExportV3Services/GetVersion", ReplyAction="http://tempuri.org/IExportV3Services/GetVersionResponse")]
        System.IAsyncResult BeginGetVersion(System.AsyncCallback callback, object asyncState);
        
        int EndGetVersion(System.IAsyncResult result);
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ExportV3ServicesClient : System.ServiceModel.ClientBase<Export.ExportSvc.IExportV3Services>, Export.ExportSvc.IExportV3Services {
        
        public ExportV3ServicesClient() {
        }
        
        public ExportV3ServicesClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ExportV3ServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExportV3ServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExportV3ServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool AddConfig(ExportService.Contract.Configuration config) {
            return base.Channel.AddConfig(config);
        }
        
        public System.IAsyncResult BeginAddConfig(ExportService.Contract.Configuration config, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddConfig(config, callback, asyncState);
        }
        
        public bool EndAddConfig(System.IAsyncResult result) {
            return base.Channel.EndAddConfig(result);
        }
        
        public bool UpdateConfig(ExportService.Contract.Configuration config) {
            return base.Channel.UpdateConfig(config);
        }
        
        public System.IAsyncResult BeginUpdateConfig(ExportService.Contract.Configuration config, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateConfig(config, callback, asyncState);
        }
        
        public bool EndUpdateConfig(System.IAsyncResult result) {
            return base.Channel.EndUpdateConfig(result);
        }
        
        public ExportService.Contract.Configuration GetConfig(string configId) {
            return base.Channel.GetConfig(configId);
        }
        
        public System.IAsyncResult BeginGetConfig(string configId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetConfig(configId, callback, asyncState);
        }
        
        public ExportService.Contract.Configuration EndGetConfig(System.IAsyncResult result) {
            return base.Channel.EndGetConfig(result);
        }
        
        public System.Collections.Generic.List<ExportService.Contract.Configuration> GetAllConfigs() {
            return base.Channel.GetAllConfigs();
        }
        
        public System.IAsyncResult BeginGetAllConfigs(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAllConfigs(callback, asyncState);
        }
        
        public System.Collections.Generic.List<ExportService.Contract.Configuration> EndGetAllConfigs(System.IAsyncResult result) {
            return base.Channel.EndGetAllConfigs(result);
        }
        
        public bool RemoveConfig(string configId) {
            return base.Channel.RemoveConfig(configId);
        }
        
        public System.IAsyncResult BeginRemoveConfig(string configId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveConfig(configId, callback, asyncState);
        }
        
        public bool EndRemoveConfig(System.IAsyncResult result) {
            return base.Channel.EndRemoveConfig(result);
        }
        
        public ExportService.Contract.Configuration CopyConfig(string configId) {
            return base.Channel.CopyConfig(configId);
        }
        
        public System.IAsyncResult BeginCopyConfig(string configId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCopyConfig(configId, callback, asyncState);
        }
        
        public ExportService.Contract.Configuration EndCopyConfig(System.IAsyncResult result) {
            return base.Channel.EndCopyConfig(result);
        }
        
        public bool SetConfigEnabled(string configname, bool enabled) {
            return base.Channel.SetConfigEnabled(configname, enabled);
        }
        
        public System.IAsyncResult BeginSetConfigEnabled(string configname, bool enabled, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetConfigEnabled(configname, enabled, callback, asyncState);
        }
        
        public bool EndSetConfigEnabled(System.IAsyncResult result) {
            return base.Channel.EndSetConfigEnabled(result);
        }
        
        public System.Collections.Generic.List<ExportService.Contract.WASystem> GetAllWASystem() {
            return base.Channel.GetAllWASystem();
        }
        
        public System.IAsyncResult BeginGetAllWASystem(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAllWASystem(callback, asyncState);
        }
        
        public System.Collections.Generic.List<ExportService.Contract.WASystem> EndGetAllWASystem(System.IAsyncResult result) {
            return base.Channel.EndGetAllWASystem(result);
        }
        
        public bool IsWASystemAvailable(string url, string username) {
            return base.Channel.IsWASystemAvailable(url, username);
        }
        
        public System.IAsyncResult BeginIsWASystemAvailable(string url, string username, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsWASystemAvailable(url, username, callback, asyncState);
        }
        
        public bool EndIsWASystemAvailable(System.IAsyncResult result) {
            return base.Channel.EndIsWASystemAvailable(result);
        }
        
        public bool AddWASystem(ExportService.Contract.WASystem waccess) {
            return base.Channel.AddWASystem(waccess);
        }
        
        public System.IAsyncResult BeginAddWASystem(ExportService.Contract.WASystem waccess, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddWASystem(waccess, callback, asyncState);
        }
        
        public bool EndAddWASystem(System.IAsyncResult result) {
            return base.Channel.EndAddWASystem(result);
        }
        
        public bool UpdateWASystem(ExportService.Contract.WASystem waccess) {
            return base.Channel.UpdateWASystem(waccess);
        }
        
        public System.IAsyncResult BeginUpdateWASystem(ExportService.Contract.WASystem waccess, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateWASystem(waccess, callback, asyncState);
        }
        
        public bool EndUpdateWASystem(System.IAsyncResult result) {
            return base.Channel.EndUpdateWASystem(result);
        }
        
        public bool RemoveWASystem(ExportService.Contract.WASystem waccess) {
            return base.Channel.RemoveWASystem(waccess);
        }
        
        public System.IAsyncResult BeginRemoveWASystem(ExportService.Contract.WASystem waccess, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveWASystem(waccess, callback, asyncState);
        }
        
        public bool EndRemoveWASystem(System.IAsyncResult result) {
            return base.Channel.EndRemoveWASystem(result);
        }
        
        public bool GetServerSettings(out ExportService.Contract.DBSetting settings, string type) {
            return base.Channel.GetServerSettings(out settings, type);
        }
        
        public System.IAsyncResult BeginGetServerSettings(string type, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetServerSettings(type, callback, asyncState);
        }
        
        public bool EndGetServerSettings(out ExportService.Contract.DBSetting settings, System.IAsyncResult result) {
            return base.Channel.EndGetServerSettings(out settings, result);
        }
        
        public bool SaveServerSettings(string type, ExportService.Contract.DBSetting settings) {
            return base.Channel.SaveServerSettings(type, settings);
        }
        
        public System.IAsyncResult BeginSaveServerSettings(string type, ExportService.Contract.DBSetting settings, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSaveServerSettings(type, settings, callback, asyncState);
        }
        
        public bool EndSaveServerSettings(System.IAsyncResult result) {
            return base.Channel.EndSaveServerSettings(result);
        }
        
        public void ExportManual(string configname) {
            base.Channel.ExportManual(configname);
        }
        
        public System.IAsyncResult BeginExportManual(string configname, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExportManual(configname, callback, asyncState);
        }
        
        public void EndExportManual(System.IAsyncResult result) {
            base.Channel.EndExportManual(result);
        }
        
        public void ExportHistorical(string configname, System.DateTime datefrom, System.DateTime dateto) {
            base.Channel.ExportHistorical(configname, datefrom, dateto);
        }
        
        public System.IAsyncResult BeginExportHistorical(string configname, System.DateTime datefrom, System.DateTime dateto, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExportHistorical(configname, datefrom, dateto, callback, asyncState);
        }
        
        public void EndExportHistorical(System.IAsyncResult result) {
            base.Channel.EndExportHistorical(result);
        }
        
        public int GetVersion() {
            return base.Channel.GetVersion();
        }
        
        public System.IAsyncResult BeginGetVersion(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetVersion(callback, asyncState);
        }
        
        public int EndGetVersion(System.IAsyncResult result) {
            return base.Channel.EndGetVersion(result);
        }
    }
}
