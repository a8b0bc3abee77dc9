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
    }
}
