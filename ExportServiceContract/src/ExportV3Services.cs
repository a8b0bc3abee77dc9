/*
 * Declares the WCF contracts for the export service. IExportV3Services is request-reply and covers
 * configuration management, WA system records, database server settings, manual and historical
 * export triggers, and a version query. IStatusMessage is a duplex, session-bound contract: a
 * client registers a name on its session, and the service pushes Notification objects back through
 * IStatusMessageCallback.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ExportService.Contract
{
    [ServiceContract]
    public interface IExportV3Services
    {
        [OperationContract]
        bool AddConfig(Configuration config);

        [OperationContract]
        bool UpdateConfig(Configuration config);
        
        [OperationContract]
        Configuration GetConfig(string configId);
        
        [OperationContract]
        List<Configuration> GetAllConfigs();

        [OperationContract]
        bool RemoveConfig(string configId);
        
        [OperationContract]
        Configuration CopyConfig(string configId);

        [OperationContract]
        bool SetConfigEnabled(string configname, bool enabled);

        [OperationContract]
        List<WASystem> GetAllWASystem();

        [OperationContract]
        bool IsWASystemAvailable(string url, string username);

        [OperationContract]
        bool AddWASystem(WASystem waccess);
        
        [OperationContract]
        bool UpdateWASystem(WASystem waccess);
        
        [OperationContract]
        bool RemoveWASystem(WASystem waccess);
        
        /// <summary>
        /// Returns a success flag and passes the settings back through the out parameter, which WCF
        /// sends as part of the reply.
        /// </summary>
        [OperationContract]
        bool GetServerSettings(string type, out DBSetting settings);
        
        [OperationContract]
        bool SaveServerSettings(string type, DBSetting settings);
        
        /// <summary>
        /// Returns void, but it is not marked one-way, so the caller still waits for the service's
        /// reply.
        /// </summary>
        [OperationContract]
        void ExportManual(string configname);
        
        [OperationContract]
        void ExportHistorical(string configname, DateTime datefrom, DateTime dateto);

        [OperationContract]
        int GetVersion();
    }

    /// <summary>
    /// SessionMode.Required rejects bindings without sessions, and the callback contract requires a
    /// duplex-capable binding.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IStatusMessageCallback))]
    public interface IStatusMessage
    {
        /// <summary>
        /// Being one-way, the caller gets no reply and no fault from the service.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RegisterNotification(string name);

        [OperationContract(IsOneWay = true)]
        void UnregisterNotification(string name);
    }

    /// <summary>
    /// The client implements this interface, and the service calls Notify over the session opened
    /// through IStatusMessage.
    /// </summary>
    public interface IStatusMessageCallback
    {
        [OperationContract(IsOneWay = true)]
        void Notify(Notification msg);
    }
}
