/*
 * Client for the remote export service contract, giving each operation three forms: a blocking
 * call straight through the channel, a Begin/End pair on the channel's IAsyncResult pattern, and
 * an ...Async method that reports through an ...Completed event. For the event form, the ...Async
 * method creates three delegates once, caches them in fields and hands them, with its arguments
 * packed into an object array, to ClientBase.InvokeAsync. InvokeAsync calls OnBegin..., which
 * unpacks the array and calls Begin..., then OnEnd..., which calls End... and packs the reply,
 * then posts On...Completed, which wraps everything in the event args from CompletedEventArgs.cs
 * and raises the event.
 */
namespace Export.ExportSvc {
    public partial class ExportV3ServicesClient : System.ServiceModel.ClientBase<IExportV3Services>, IExportV3Services {
        
        /// <summary>
        /// Each operation owns three cached delegates: the begin adapter, the end adapter and the
        /// completion callback. All three stay null until that operation's first ...Async call and
        /// are reused afterwards.
        /// </summary>
        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginAddConfigDelegate;

        /// <summary>
        /// End adapter for AddConfig; turns the finished IAsyncResult into the object array that
        /// InvokeAsync reports as Results.
        /// </summary>
        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndAddConfigDelegate;

        /// <summary>
        /// Completion callback for AddConfig, posted by InvokeAsync once the reply or the error is
        /// known; it raises AddConfigCompleted.
        /// </summary>
        private System.Threading.SendOrPostCallback onAddConfigCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginUpdateConfigDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndUpdateConfigDelegate;

        private System.Threading.SendOrPostCallback onUpdateConfigCompletedDelegate;

        /// <summary>
        /// GetConfig's begin adapter reads one string id from the argument array.
        /// </summary>
        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginGetConfigDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndGetConfigDelegate;

        private System.Threading.SendOrPostCallback onGetConfigCompletedDelegate;

        /// <summary>
        /// GetAllConfigs takes no arguments, so its begin adapter receives a null array.
        /// </summary>
        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginGetAllConfigsDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndGetAllConfigsDelegate;

        private System.Threading.SendOrPostCallback onGetAllConfigsCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginRemoveConfigDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndRemoveConfigDelegate;

        private System.Threading.SendOrPostCallback onRemoveConfigCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginCopyConfigDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndCopyConfigDelegate;

        private System.Threading.SendOrPostCallback onCopyConfigCompletedDelegate;

        /// <summary>
        /// SetConfigEnabled's adapters move two arguments, a name and a flag, through the array.
        /// </summary>
        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginSetConfigEnabledDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndSetConfigEnabledDelegate;

        private System.Threading.SendOrPostCallback onSetConfigEnabledCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginGetAllWASystemDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndGetAllWASystemDelegate;

        private System.Threading.SendOrPostCallback onGetAllWASystemCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginIsWASystemAvailableDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndIsWASystemAvailableDelegate;

        private System.Threading.SendOrPostCallback onIsWASystemAvailableCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginAddWASystemDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndAddWASystemDelegate;

        private System.Threading.SendOrPostCallback onAddWASystemCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginUpdateWASystemDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndUpdateWASystemDelegate;

        private System.Threading.SendOrPostCallback onUpdateWASystemCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginRemoveWASystemDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndRemoveWASystemDelegate;

        private System.Threading.SendOrPostCallback onRemoveWASystemCompletedDelegate;

        /// <summary>
        /// GetServerSettings is the one operation whose end adapter packs two values, the out
        /// setting and the return value.
        /// </summary>
        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginGetServerSettingsDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndGetServerSettingsDelegate;

        private System.Threading.SendOrPostCallback onGetServerSettingsCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginSaveServerSettingsDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndSaveServerSettingsDelegate;

        private System.Threading.SendOrPostCallback onSaveServerSettingsCompletedDelegate;

        /// <summary>
        /// ExportManual and ExportHistorical return nothing, so their end adapters yield null and
        /// their completion callbacks carry no results.
        /// </summary>
        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginExportManualDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndExportManualDelegate;

        private System.Threading.SendOrPostCallback onExportManualCompletedDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginExportHistoricalDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndExportHistoricalDelegate;

        private System.Threading.SendOrPostCallback onExportHistoricalCompletedDelegate;

        /// <summary>
        /// GetVersion's delegates carry no arguments in and one int out.
        /// </summary>
        private System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate onBeginGetVersionDelegate;

        private System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate onEndGetVersionDelegate;

        private System.Threading.SendOrPostCallback onGetVersionCompletedDelegate;
        
        /// <summary>
        /// Relies on ClientBase to take binding and address for this contract from the application
        /// configuration file.
        /// </summary>
        public ExportV3ServicesClient() {
        }
        
        /// <summary>
        /// Uses the endpoint element with this name in configuration for both binding and address.
        /// </summary>
        public ExportV3ServicesClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Takes the binding from the named configuration endpoint but sends to the given address
        /// string instead of the configured one.
        /// </summary>
        public ExportV3ServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Same as the string overload, with the target address already built as an
        /// EndpointAddress.
        /// </summary>
        public ExportV3ServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Builds the client from code alone, with no endpoint configuration read.
        /// </summary>
        public ExportV3ServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Raised after AddConfigAsync; e.Result gives the service's bool reply and throws if the
        /// call failed or was cancelled.
        /// </summary>
        public event System.EventHandler<AddConfigCompletedEventArgs> AddConfigCompleted;
        
        public event System.EventHandler<UpdateConfigCompletedEventArgs> UpdateConfigCompleted;
        
        /// <summary>
        /// Raised after GetConfigAsync; e.Result holds the Configuration from the reply, which may
        /// be null.
        /// </summary>
        public event System.EventHandler<GetConfigCompletedEventArgs> GetConfigCompleted;
        
        /// <summary>
        /// Raised after GetAllConfigsAsync with the list of configurations as e.Result.
        /// </summary>
        public event System.EventHandler<GetAllConfigsCompletedEventArgs> GetAllConfigsCompleted;
        
        public event System.EventHandler<RemoveConfigCompletedEventArgs> RemoveConfigCompleted;
        
        public event System.EventHandler<CopyConfigCompletedEventArgs> CopyConfigCompleted;
        
        public event System.EventHandler<SetConfigEnabledCompletedEventArgs> SetConfigEnabledCompleted;
        
        /// <summary>
        /// Raised after GetAllWASystemAsync with the list of WASystem entries as e.Result.
        /// </summary>
        public event System.EventHandler<GetAllWASystemCompletedEventArgs> GetAllWASystemCompleted;
        
        public event System.EventHandler<IsWASystemAvailableCompletedEventArgs> IsWASystemAvailableCompleted;
        
        public event System.EventHandler<AddWASystemCompletedEventArgs> AddWASystemCompleted;
        
        public event System.EventHandler<UpdateWASystemCompletedEventArgs> UpdateWASystemCompleted;
        
        public event System.EventHandler<RemoveWASystemCompletedEventArgs> RemoveWASystemCompleted;
        
        /// <summary>
        /// Raised after GetServerSettingsAsync; e.Result is the bool return value, not the
        /// DBSetting.
        /// </summary>
        public event System.EventHandler<GetServerSettingsCompletedEventArgs> GetServerSettingsCompleted;
        
        public event System.EventHandler<SaveServerSettingsCompletedEventArgs> SaveServerSettingsCompleted;
        
        /// <summary>
        /// ExportManual has no return value, so this event uses plain AsyncCompletedEventArgs with
        /// only Error, Cancelled and UserState.
        /// </summary>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ExportManualCompleted;
        
        /// <summary>
        /// Like ExportManualCompleted, this event carries no Result; success is Error being null
        /// and Cancelled false.
        /// </summary>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ExportHistoricalCompleted;
        
        /// <summary>
        /// Raised after GetVersionAsync; e.Result is the int the service returns.
        /// </summary>
        public event System.EventHandler<GetVersionCompletedEventArgs> GetVersionCompleted;

        /// <summary>
        /// Blocking call: sends config through the channel and waits for the bool reply; faults and
        /// communication errors surface here as exceptions.
        /// </summary>
        public bool AddConfig(ExportService.Contract.Configuration config) {
            return base.Channel.AddConfig(config);
        }
        
        /// <summary>
        /// Starts AddConfig on the channel and returns at once; the returned IAsyncResult must be
        /// passed to EndAddConfig to get the reply.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddConfig(ExportService.Contract.Configuration config, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddConfig(config, callback, asyncState);
        }
        
        /// <summary>
        /// Completes a call started by BeginAddConfig, blocking if the reply has not arrived, and
        /// rethrows any fault from the call.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndAddConfig(System.IAsyncResult result) {
            return base.Channel.EndAddConfig(result);
        }
        
        /// <summary>
        /// Begin adapter for InvokeAsync. inValues is the array built in AddConfigAsync, so index 0
        /// holds the config; a different order there would fail this cast.
        /// </summary>
        private System.IAsyncResult OnBeginAddConfig(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ExportService.Contract.Configuration config = ((ExportService.Contract.Configuration)(inValues[0]));
            return this.BeginAddConfig(config, callback, asyncState);
        }
        
        /// <summary>
        /// End adapter: the bool reply becomes the only element, so CompletedEventArgs.Result reads
        /// it at index 0.
        /// </summary>
        private object[] OnEndAddConfig(System.IAsyncResult result) {
            bool retVal = this.EndAddConfig(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs on the synchronization context captured when InvokeAsync started, so a UI client's
        /// handlers run on the thread that made the call. With no subscriber the outcome, error
        /// included, is discarded.
        /// </summary>
        private void OnAddConfigCompleted(object state) {
            if ((this.AddConfigCompleted != null)) {
                // state is the InvokeAsyncCompletedEventArgs built by InvokeAsync; its Results is
                // null when the end adapter threw, and Error then holds that exception.
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.AddConfigCompleted(this, new AddConfigCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Same as the overload below with a null user state, so handlers cannot tell overlapping
        /// AddConfig calls apart by UserState.
        /// </summary>
        public void AddConfigAsync(ExportService.Contract.Configuration config) {
            this.AddConfigAsync(config, null);
        }
        
        /// <summary>
        /// Returns before the service replies; the reply arrives as AddConfigCompleted. userState
        /// is handed back unchanged in e.UserState so a caller can match events to requests.
        /// </summary>
        public void AddConfigAsync(ExportService.Contract.Configuration config, object userState) {
            // Created on the first call and cached, so later calls reuse the same delegate
            // instances.
            if ((this.onBeginAddConfigDelegate == null)) {
                this.onBeginAddConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginAddConfig);
            }
            if ((this.onEndAddConfigDelegate == null)) {
                this.onEndAddConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndAddConfig);
            }
            if ((this.onAddConfigCompletedDelegate == null)) {
                this.onAddConfigCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddConfigCompleted);
            }
            // InvokeAsync runs the begin adapter now, the end adapter when the call finishes, then
            // posts the completion callback with either the results or the caught exception.
            base.InvokeAsync(this.onBeginAddConfigDelegate, new object[] {
                        config}, this.onEndAddConfigDelegate, this.onAddConfigCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call that sends an existing configuration to the service and returns its bool
        /// reply.
        /// </summary>
        public bool UpdateConfig(ExportService.Contract.Configuration config) {
            return base.Channel.UpdateConfig(config);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUpdateConfig(ExportService.Contract.Configuration config, System.AsyncCallback callback, object asyncState) {
            // Starts UpdateConfig on the channel; pair it with EndUpdateConfig on the same
            // IAsyncResult.
            return base.Channel.BeginUpdateConfig(config, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndUpdateConfig(System.IAsyncResult result) {
            return base.Channel.EndUpdateConfig(result);
        }
        
        /// <summary>
        /// Reads the config back from index 0, where UpdateConfigAsync placed it.
        /// </summary>
        private System.IAsyncResult OnBeginUpdateConfig(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ExportService.Contract.Configuration config = ((ExportService.Contract.Configuration)(inValues[0]));
            return this.BeginUpdateConfig(config, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the bool reply as the single element read by
        /// UpdateConfigCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndUpdateConfig(System.IAsyncResult result) {
            bool retVal = this.EndUpdateConfig(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Converts InvokeAsync's completion state into UpdateConfigCompletedEventArgs and raises
        /// the event, if anyone subscribed.
        /// </summary>
        private void OnUpdateConfigCompleted(object state) {
            if ((this.UpdateConfigCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.UpdateConfigCompleted(this, new UpdateConfigCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpdateConfigAsync(ExportService.Contract.Configuration config) {
            this.UpdateConfigAsync(config, null);
        }
        
        /// <summary>
        /// Non-blocking form of UpdateConfig; the cached delegates are built on first use and the
        /// result arrives through UpdateConfigCompleted.
        /// </summary>
        public void UpdateConfigAsync(ExportService.Contract.Configuration config, object userState) {
            if ((this.onBeginUpdateConfigDelegate == null)) {
                this.onBeginUpdateConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginUpdateConfig);
            }
            if ((this.onEndUpdateConfigDelegate == null)) {
                this.onEndUpdateConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndUpdateConfig);
            }
            if ((this.onUpdateConfigCompletedDelegate == null)) {
                this.onUpdateConfigCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateConfigCompleted);
            }
            // The single-element array {config} matches the index read by OnBeginUpdateConfig.
            base.InvokeAsync(this.onBeginUpdateConfigDelegate, new object[] {
                        config}, this.onEndUpdateConfigDelegate, this.onUpdateConfigCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking lookup of one configuration by its id; the reply is returned as deserialized,
        /// null included.
        /// </summary>
        public ExportService.Contract.Configuration GetConfig(string configId) {
            return base.Channel.GetConfig(configId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetConfig(string configId, System.AsyncCallback callback, object asyncState) {
            // Starts GetConfig on the channel; EndGetConfig with the same IAsyncResult returns the
            // Configuration.
            return base.Channel.BeginGetConfig(configId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ExportService.Contract.Configuration EndGetConfig(System.IAsyncResult result) {
            return base.Channel.EndGetConfig(result);
        }
        
        /// <summary>
        /// configId comes from index 0 of the array built in GetConfigAsync; a null id passes
        /// through the string cast as null.
        /// </summary>
        private System.IAsyncResult OnBeginGetConfig(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string configId = ((string)(inValues[0]));
            return this.BeginGetConfig(configId, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the returned Configuration, possibly null, in a one-element array for
        /// GetConfigCompletedEventArgs.
        /// </summary>
        private object[] OnEndGetConfig(System.IAsyncResult result) {
            ExportService.Contract.Configuration retVal = this.EndGetConfig(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Builds GetConfigCompletedEventArgs from the posted state and raises GetConfigCompleted
        /// when it has a subscriber.
        /// </summary>
        private void OnGetConfigCompleted(object state) {
            if ((this.GetConfigCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.GetConfigCompleted(this, new GetConfigCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetConfigAsync(string configId) {
            this.GetConfigAsync(configId, null);
        }
        
        /// <summary>
        /// Non-blocking GetConfig; the configuration arrives as e.Result in GetConfigCompleted.
        /// </summary>
        public void GetConfigAsync(string configId, object userState) {
            if ((this.onBeginGetConfigDelegate == null)) {
                this.onBeginGetConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginGetConfig);
            }
            if ((this.onEndGetConfigDelegate == null)) {
                this.onEndGetConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndGetConfig);
            }
            if ((this.onGetConfigCompletedDelegate == null)) {
                this.onGetConfigCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetConfigCompleted);
            }
            base.InvokeAsync(this.onBeginGetConfigDelegate, new object[] {
                        configId}, this.onEndGetConfigDelegate, this.onGetConfigCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call returning every configuration the service reports, as a List.
        /// </summary>
        public System.Collections.Generic.List<ExportService.Contract.Configuration> GetAllConfigs() {
            return base.Channel.GetAllConfigs();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAllConfigs(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAllConfigs(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Collections.Generic.List<ExportService.Contract.Configuration> EndGetAllConfigs(System.IAsyncResult result) {
            return base.Channel.EndGetAllConfigs(result);
        }
        
        /// <summary>
        /// inValues is null here because GetAllConfigsAsync passes no argument array; only callback
        /// and state go through.
        /// </summary>
        private System.IAsyncResult OnBeginGetAllConfigs(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginGetAllConfigs(callback, asyncState);
        }
        
        /// <summary>
        /// The list reply becomes the single element that GetAllConfigsCompletedEventArgs.Result
        /// returns.
        /// </summary>
        private object[] OnEndGetAllConfigs(System.IAsyncResult result) {
            System.Collections.Generic.List<ExportService.Contract.Configuration> retVal = this.EndGetAllConfigs(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises GetAllConfigsCompleted with the list, or with the error if the call failed.
        /// </summary>
        private void OnGetAllConfigsCompleted(object state) {
            if ((this.GetAllConfigsCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.GetAllConfigsCompleted(this, new GetAllConfigsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAllConfigsAsync() {
            this.GetAllConfigsAsync(null);
        }
        
        /// <summary>
        /// Non-blocking GetAllConfigs; delegates are cached on first use as for the other
        /// operations.
        /// </summary>
        public void GetAllConfigsAsync(object userState) {
            if ((this.onBeginGetAllConfigsDelegate == null)) {
                this.onBeginGetAllConfigsDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginGetAllConfigs);
            }
            if ((this.onEndGetAllConfigsDelegate == null)) {
                this.onEndGetAllConfigsDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndGetAllConfigs);
            }
            if ((this.onGetAllConfigsCompletedDelegate == null)) {
                this.onGetAllConfigsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAllConfigsCompleted);
            }
            // null takes the place of the argument array because the operation has no parameters.
            base.InvokeAsync(this.onBeginGetAllConfigsDelegate, null, this.onEndGetAllConfigsDelegate, this.onGetAllConfigsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking removal of the configuration with this id; returns the service's bool reply.
        /// </summary>
        public bool RemoveConfig(string configId) {
            return base.Channel.RemoveConfig(configId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRemoveConfig(string configId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveConfig(configId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndRemoveConfig(System.IAsyncResult result) {
            return base.Channel.EndRemoveConfig(result);
        }
        
        /// <summary>
        /// Reads the id from index 0, as packed by RemoveConfigAsync.
        /// </summary>
        private System.IAsyncResult OnBeginRemoveConfig(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string configId = ((string)(inValues[0]));
            return this.BeginRemoveConfig(configId, callback, asyncState);
        }
        
        /// <summary>
        /// Single bool reply packed for RemoveConfigCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndRemoveConfig(System.IAsyncResult result) {
            bool retVal = this.EndRemoveConfig(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises RemoveConfigCompleted with the outcome when a handler is attached.
        /// </summary>
        private void OnRemoveConfigCompleted(object state) {
            if ((this.RemoveConfigCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.RemoveConfigCompleted(this, new RemoveConfigCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RemoveConfigAsync(string configId) {
            this.RemoveConfigAsync(configId, null);
        }
        
        /// <summary>
        /// Non-blocking RemoveConfig; the bool reply comes back through RemoveConfigCompleted with
        /// the given userState.
        /// </summary>
        public void RemoveConfigAsync(string configId, object userState) {
            if ((this.onBeginRemoveConfigDelegate == null)) {
                this.onBeginRemoveConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginRemoveConfig);
            }
            if ((this.onEndRemoveConfigDelegate == null)) {
                this.onEndRemoveConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndRemoveConfig);
            }
            if ((this.onRemoveConfigCompletedDelegate == null)) {
                this.onRemoveConfigCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemoveConfigCompleted);
            }
            // {configId} is the array OnBeginRemoveConfig reads at index 0.
            base.InvokeAsync(this.onBeginRemoveConfigDelegate, new object[] {
                        configId}, this.onEndRemoveConfigDelegate, this.onRemoveConfigCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call asking the service to copy the configuration with this id; returns the
        /// Configuration the service sends back.
        /// </summary>
        public ExportService.Contract.Configuration CopyConfig(string configId) {
            return base.Channel.CopyConfig(configId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCopyConfig(string configId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCopyConfig(configId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ExportService.Contract.Configuration EndCopyConfig(System.IAsyncResult result) {
            return base.Channel.EndCopyConfig(result);
        }
        
        /// <summary>
        /// Reads the id from index 0, as packed by CopyConfigAsync.
        /// </summary>
        private System.IAsyncResult OnBeginCopyConfig(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string configId = ((string)(inValues[0]));
            return this.BeginCopyConfig(configId, callback, asyncState);
        }
        
        /// <summary>
        /// The returned Configuration becomes the one element read by
        /// CopyConfigCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndCopyConfig(System.IAsyncResult result) {
            ExportService.Contract.Configuration retVal = this.EndCopyConfig(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises CopyConfigCompleted with the returned configuration or the error.
        /// </summary>
        private void OnCopyConfigCompleted(object state) {
            if ((this.CopyConfigCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.CopyConfigCompleted(this, new CopyConfigCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CopyConfigAsync(string configId) {
            this.CopyConfigAsync(configId, null);
        }
        
        /// <summary>
        /// Non-blocking CopyConfig; the copy arrives as e.Result of CopyConfigCompleted.
        /// </summary>
        public void CopyConfigAsync(string configId, object userState) {
            if ((this.onBeginCopyConfigDelegate == null)) {
                this.onBeginCopyConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginCopyConfig);
            }
            if ((this.onEndCopyConfigDelegate == null)) {
                this.onEndCopyConfigDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndCopyConfig);
            }
            if ((this.onCopyConfigCompletedDelegate == null)) {
                this.onCopyConfigCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCopyConfigCompleted);
            }
            base.InvokeAsync(this.onBeginCopyConfigDelegate, new object[] {
                        configId}, this.onEndCopyConfigDelegate, this.onCopyConfigCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call that sets the enabled flag of the configuration with this name and returns
        /// the service's bool reply.
        /// </summary>
        public bool SetConfigEnabled(string configname, bool enabled) {
            return base.Channel.SetConfigEnabled(configname, enabled);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSetConfigEnabled(string configname, bool enabled, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetConfigEnabled(configname, enabled, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndSetConfigEnabled(System.IAsyncResult result) {
            return base.Channel.EndSetConfigEnabled(result);
        }
        
        /// <summary>
        /// Two arguments come back in the order SetConfigEnabledAsync packed them: index 0 the
        /// name, index 1 the flag, unboxed to bool.
        /// </summary>
        private System.IAsyncResult OnBeginSetConfigEnabled(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string configname = ((string)(inValues[0]));
            bool enabled = ((bool)(inValues[1]));
            return this.BeginSetConfigEnabled(configname, enabled, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the bool reply for SetConfigEnabledCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndSetConfigEnabled(System.IAsyncResult result) {
            bool retVal = this.EndSetConfigEnabled(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises SetConfigEnabledCompleted when a handler is attached.
        /// </summary>
        private void OnSetConfigEnabledCompleted(object state) {
            if ((this.SetConfigEnabledCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.SetConfigEnabledCompleted(this, new SetConfigEnabledCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetConfigEnabledAsync(string configname, bool enabled) {
            this.SetConfigEnabledAsync(configname, enabled, null);
        }
        
        /// <summary>
        /// Non-blocking SetConfigEnabled; the reply arrives through SetConfigEnabledCompleted.
        /// </summary>
        public void SetConfigEnabledAsync(string configname, bool enabled, object userState) {
            if ((this.onBeginSetConfigEnabledDelegate == null)) {
                this.onBeginSetConfigEnabledDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginSetConfigEnabled);
            }
            if ((this.onEndSetConfigEnabledDelegate == null)) {
                this.onEndSetConfigEnabledDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndSetConfigEnabled);
            }
            if ((this.onSetConfigEnabledCompletedDelegate == null)) {
                this.onSetConfigEnabledCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetConfigEnabledCompleted);
            }
            // Order name then flag must match the indexes read in OnBeginSetConfigEnabled; the
            // bool is boxed into the array.
            base.InvokeAsync(this.onBeginSetConfigEnabledDelegate, new object[] {
                        configname,
                        enabled}, this.onEndSetConfigEnabledDelegate, this.onSetConfigEnabledCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call returning all WASystem entries the service reports.
        /// </summary>
        public System.Collections.Generic.List<ExportService.Contract.WASystem> GetAllWASystem() {
            return base.Channel.GetAllWASystem();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAllWASystem(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAllWASystem(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Collections.Generic.List<ExportService.Contract.WASystem> EndGetAllWASystem(System.IAsyncResult result) {
            return base.Channel.EndGetAllWASystem(result);
        }
        
        /// <summary>
        /// No arguments: inValues arrives as null from GetAllWASystemAsync and is not read.
        /// </summary>
        private System.IAsyncResult OnBeginGetAllWASystem(
                object[] inValues, 
                System.AsyncCallback callback, 
                object asyncState) {
            return this.BeginGetAllWASystem(callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the list reply for GetAllWASystemCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndGetAllWASystem(System.IAsyncResult result) {
            System.Collections.Generic.List<ExportService.Contract.WASystem> retVal = this.EndGetAllWASystem(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises GetAllWASystemCompleted with the list or the error.
        /// </summary>
        private void OnGetAllWASystemCompleted(object state) {
            if ((this.GetAllWASystemCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.GetAllWASystemCompleted(this, new GetAllWASystemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAllWASystemAsync() {
            this.GetAllWASystemAsync(null);
        }
        
        /// <summary>
        /// Non-blocking GetAllWASystem, reporting through GetAllWASystemCompleted.
        /// </summary>
        public void GetAllWASystemAsync(object userState) {
            if ((this.onBeginGetAllWASystemDelegate == null)) {
                this.onBeginGetAllWASystemDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginGetAllWASystem);
            }
            if ((this.onEndGetAllWASystemDelegate == null)) {
                this.onEndGetAllWASystemDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndGetAllWASystem);
            }
            if ((this.onGetAllWASystemCompletedDelegate == null)) {
                this.onGetAllWASystemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAllWASystemCompleted);
            }
            // null stands in for the argument array because the operation has no parameters.
            base.InvokeAsync(this.onBeginGetAllWASystemDelegate, null, this.onEndGetAllWASystemDelegate, this.onGetAllWASystemCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call that passes a url and a user name to the service and returns its bool
        /// answer.
        /// </summary>
        public bool IsWASystemAvailable(string url, string username) {
            return base.Channel.IsWASystemAvailable(url, username);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginIsWASystemAvailable(string url, string username, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsWASystemAvailable(url, username, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndIsWASystemAvailable(System.IAsyncResult result) {
            return base.Channel.EndIsWASystemAvailable(result);
        }
        
        /// <summary>
        /// Index 0 is the url and index 1 the user name; swapping them in IsWASystemAvailableAsync
        /// would not fail a cast, since both are strings, but would send the values swapped.
        /// </summary>
        private System.IAsyncResult OnBeginIsWASystemAvailable(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string url = ((string)(inValues[0]));
            string username = ((string)(inValues[1]));
            return this.BeginIsWASystemAvailable(url, username, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the bool answer for IsWASystemAvailableCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndIsWASystemAvailable(System.IAsyncResult result) {
            bool retVal = this.EndIsWASystemAvailable(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises IsWASystemAvailableCompleted when a handler is attached.
        /// </summary>
        private void OnIsWASystemAvailableCompleted(object state) {
            if ((this.IsWASystemAvailableCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.IsWASystemAvailableCompleted(this, new IsWASystemAvailableCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void IsWASystemAvailableAsync(string url, string username) {
            this.IsWASystemAvailableAsync(url, username, null);
        }
        
        /// <summary>
        /// Non-blocking IsWASystemAvailable; the answer arrives as e.Result of
        /// IsWASystemAvailableCompleted.
        /// </summary>
        public void IsWASystemAvailableAsync(string url, string username, object userState) {
            if ((this.onBeginIsWASystemAvailableDelegate == null)) {
                this.onBeginIsWASystemAvailableDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginIsWASystemAvailable);
            }
            if ((this.onEndIsWASystemAvailableDelegate == null)) {
                this.onEndIsWASystemAvailableDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndIsWASystemAvailable);
            }
            if ((this.onIsWASystemAvailableCompletedDelegate == null)) {
                this.onIsWASystemAvailableCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsWASystemAvailableCompleted);
            }
            // Packs url first and username second, the order OnBeginIsWASystemAvailable reads.
            base.InvokeAsync(this.onBeginIsWASystemAvailableDelegate, new object[] {
                        url,
                        username}, this.onEndIsWASystemAvailableDelegate, this.onIsWASystemAvailableCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call sending a new WASystem entry to the service; returns its bool reply.
        /// </summary>
        public bool AddWASystem(ExportService.Contract.WASystem waccess) {
            return base.Channel.AddWASystem(waccess);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddWASystem(ExportService.Contract.WASystem waccess, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddWASystem(waccess, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndAddWASystem(System.IAsyncResult result) {
            return base.Channel.EndAddWASystem(result);
        }
        
        /// <summary>
        /// Reads the WASystem back from index 0, as packed by AddWASystemAsync.
        /// </summary>
        private System.IAsyncResult OnBeginAddWASystem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ExportService.Contract.WASystem waccess = ((ExportService.Contract.WASystem)(inValues[0]));
            return this.BeginAddWASystem(waccess, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the bool reply for AddWASystemCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndAddWASystem(System.IAsyncResult result) {
            bool retVal = this.EndAddWASystem(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises AddWASystemCompleted with the reply or the error.
        /// </summary>
        private void OnAddWASystemCompleted(object state) {
            if ((this.AddWASystemCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.AddWASystemCompleted(this, new AddWASystemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddWASystemAsync(ExportService.Contract.WASystem waccess) {
            this.AddWASystemAsync(waccess, null);
        }
        
        /// <summary>
        /// Non-blocking AddWASystem, reporting through AddWASystemCompleted.
        /// </summary>
        public void AddWASystemAsync(ExportService.Contract.WASystem waccess, object userState) {
            if ((this.onBeginAddWASystemDelegate == null)) {
                this.onBeginAddWASystemDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginAddWASystem);
            }
            if ((this.onEndAddWASystemDelegate == null)) {
                this.onEndAddWASystemDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndAddWASystem);
            }
            if ((this.onAddWASystemCompletedDelegate == null)) {
                this.onAddWASystemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddWASystemCompleted);
            }
            base.InvokeAsync(this.onBeginAddWASystemDelegate, new object[] {
                        waccess}, this.onEndAddWASystemDelegate, this.onAddWASystemCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call sending a changed WASystem entry; returns the service's bool reply.
        /// </summary>
        public bool UpdateWASystem(ExportService.Contract.WASystem waccess) {
            return base.Channel.UpdateWASystem(waccess);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUpdateWASystem(ExportService.Contract.WASystem waccess, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateWASystem(waccess, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndUpdateWASystem(System.IAsyncResult result) {
            return base.Channel.EndUpdateWASystem(result);
        }
        
        /// <summary>
        /// Reads the WASystem from index 0 of the array built in UpdateWASystemAsync.
        /// </summary>
        private System.IAsyncResult OnBeginUpdateWASystem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ExportService.Contract.WASystem waccess = ((ExportService.Contract.WASystem)(inValues[0]));
            return this.BeginUpdateWASystem(waccess, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the bool reply for UpdateWASystemCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndUpdateWASystem(System.IAsyncResult result) {
            bool retVal = this.EndUpdateWASystem(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises UpdateWASystemCompleted when a handler is attached.
        /// </summary>
        private void OnUpdateWASystemCompleted(object state) {
            if ((this.UpdateWASystemCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.UpdateWASystemCompleted(this, new UpdateWASystemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpdateWASystemAsync(ExportService.Contract.WASystem waccess) {
            this.UpdateWASystemAsync(waccess, null);
        }
        
        /// <summary>
        /// Non-blocking UpdateWASystem, reporting through UpdateWASystemCompleted.
        /// </summary>
        public void UpdateWASystemAsync(ExportService.Contract.WASystem waccess, object userState) {
            if ((this.onBeginUpdateWASystemDelegate == null)) {
                this.onBeginUpdateWASystemDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginUpdateWASystem);
            }
            if ((this.onEndUpdateWASystemDelegate == null)) {
                this.onEndUpdateWASystemDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndUpdateWASystem);
            }
            if ((this.onUpdateWASystemCompletedDelegate == null)) {
                this.onUpdateWASystemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateWASystemCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateWASystemDelegate, new object[] {
                        waccess}, this.onEndUpdateWASystemDelegate, this.onUpdateWASystemCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking removal that sends the whole WASystem object, not just an id, and returns the
        /// bool reply.
        /// </summary>
        public bool RemoveWASystem(ExportService.Contract.WASystem waccess) {
            return base.Channel.RemoveWASystem(waccess);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRemoveWASystem(ExportService.Contract.WASystem waccess, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveWASystem(waccess, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndRemoveWASystem(System.IAsyncResult result) {
            return base.Channel.EndRemoveWASystem(result);
        }
        
        /// <summary>
        /// Reads the WASystem from index 0 of the array built in RemoveWASystemAsync.
        /// </summary>
        private System.IAsyncResult OnBeginRemoveWASystem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ExportService.Contract.WASystem waccess = ((ExportService.Contract.WASystem)(inValues[0]));
            return this.BeginRemoveWASystem(waccess, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the bool reply for RemoveWASystemCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndRemoveWASystem(System.IAsyncResult result) {
            bool retVal = this.EndRemoveWASystem(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises RemoveWASystemCompleted with the reply or the error.
        /// </summary>
        private void OnRemoveWASystemCompleted(object state) {
            if ((this.RemoveWASystemCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.RemoveWASystemCompleted(this, new RemoveWASystemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RemoveWASystemAsync(ExportService.Contract.WASystem waccess) {
            this.RemoveWASystemAsync(waccess, null);
        }
        
        /// <summary>
        /// Non-blocking RemoveWASystem, reporting through RemoveWASystemCompleted.
        /// </summary>
        public void RemoveWASystemAsync(ExportService.Contract.WASystem waccess, object userState) {
            if ((this.onBeginRemoveWASystemDelegate == null)) {
                this.onBeginRemoveWASystemDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginRemoveWASystem);
            }
            if ((this.onEndRemoveWASystemDelegate == null)) {
                this.onEndRemoveWASystemDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndRemoveWASystem);
            }
            if ((this.onRemoveWASystemCompletedDelegate == null)) {
                this.onRemoveWASystemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemoveWASystemCompleted);
            }
            base.InvokeAsync(this.onBeginRemoveWASystemDelegate, new object[] {
                        waccess}, this.onEndRemoveWASystemDelegate, this.onRemoveWASystemCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call: sends type, fills settings from the reply through the out parameter and
        /// returns the service's bool.
        /// </summary>
        public bool GetServerSettings(out ExportService.Contract.DBSetting settings, string type) {
            return base.Channel.GetServerSettings(out settings, type);
        }
        
        /// <summary>
        /// Begin takes only type because settings is an output; it comes back from
        /// EndGetServerSettings.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetServerSettings(string type, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetServerSettings(type, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the call, assigning the received DBSetting to settings and returning the bool.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndGetServerSettings(out ExportService.Contract.DBSetting settings, System.IAsyncResult result) {
            return base.Channel.EndGetServerSettings(out settings, result);
        }
        
        /// <summary>
        /// The only input, type, is at index 0.
        /// </summary>
        private System.IAsyncResult OnBeginGetServerSettings(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string type = ((string)(inValues[0]));
            return this.BeginGetServerSettings(type, callback, asyncState);
        }
        
        /// <summary>
        /// Packs two values in the order settings, retVal. CompletedEventArgs.Result reads the last
        /// element, so with Length 2 it reads index 1, the bool; moving settings after retVal would
        /// make Result cast a DBSetting to bool and throw.
        /// </summary>
        private object[] OnEndGetServerSettings(System.IAsyncResult result) {
            // Gives settings default(DBSetting) before End assigns it through out.
            ExportService.Contract.DBSetting settings = this.GetDefaultValueForInitialization<ExportService.Contract.DBSetting>();
            bool retVal = this.EndGetServerSettings(out settings, result);
            return new object[] {
                    settings,
                    retVal};
        }
        
        /// <summary>
        /// Raises GetServerSettingsCompleted; the event args hold both packed values but expose
        /// only the bool as Result.
        /// </summary>
        private void OnGetServerSettingsCompleted(object state) {
            if ((this.GetServerSettingsCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.GetServerSettingsCompleted(this, new GetServerSettingsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetServerSettingsAsync(string type) {
            this.GetServerSettingsAsync(type, null);
        }
        
        /// <summary>
        /// Non-blocking GetServerSettings; only type goes in, both outputs come back in the
        /// completion results.
        /// </summary>
        public void GetServerSettingsAsync(string type, object userState) {
            if ((this.onBeginGetServerSettingsDelegate == null)) {
                this.onBeginGetServerSettingsDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginGetServerSettings);
            }
            if ((this.onEndGetServerSettingsDelegate == null)) {
                this.onEndGetServerSettingsDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndGetServerSettings);
            }
            if ((this.onGetServerSettingsCompletedDelegate == null)) {
                this.onGetServerSettingsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetServerSettingsCompleted);
            }
            base.InvokeAsync(this.onBeginGetServerSettingsDelegate, new object[] {
                        type}, this.onEndGetServerSettingsDelegate, this.onGetServerSettingsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call sending a DBSetting for the given type; returns the service's bool reply.
        /// </summary>
        public bool SaveServerSettings(string type, ExportService.Contract.DBSetting settings) {
            return base.Channel.SaveServerSettings(type, settings);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSaveServerSettings(string type, ExportService.Contract.DBSetting settings, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSaveServerSettings(type, settings, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndSaveServerSettings(System.IAsyncResult result) {
            return base.Channel.EndSaveServerSettings(result);
        }
        
        /// <summary>
        /// Index 0 is type, index 1 the settings, the order SaveServerSettingsAsync packs them.
        /// </summary>
        private System.IAsyncResult OnBeginSaveServerSettings(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string type = ((string)(inValues[0]));
            ExportService.Contract.DBSetting settings = ((ExportService.Contract.DBSetting)(inValues[1]));
            return this.BeginSaveServerSettings(type, settings, callback, asyncState);
        }
        
        /// <summary>
        /// Packs the bool reply for SaveServerSettingsCompletedEventArgs.Result.
        /// </summary>
        private object[] OnEndSaveServerSettings(System.IAsyncResult result) {
            bool retVal = this.EndSaveServerSettings(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises SaveServerSettingsCompleted when a handler is attached.
        /// </summary>
        private void OnSaveServerSettingsCompleted(object state) {
            if ((this.SaveServerSettingsCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.SaveServerSettingsCompleted(this, new SaveServerSettingsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SaveServerSettingsAsync(string type, ExportService.Contract.DBSetting settings) {
            this.SaveServerSettingsAsync(type, settings, null);
        }
        
        /// <summary>
        /// Non-blocking SaveServerSettings, reporting through SaveServerSettingsCompleted.
        /// </summary>
        public void SaveServerSettingsAsync(string type, ExportService.Contract.DBSetting settings, object userState) {
            if ((this.onBeginSaveServerSettingsDelegate == null)) {
                this.onBeginSaveServerSettingsDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginSaveServerSettings);
            }
            if ((this.onEndSaveServerSettingsDelegate == null)) {
                this.onEndSaveServerSettingsDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndSaveServerSettings);
            }
            if ((this.onSaveServerSettingsCompletedDelegate == null)) {
                this.onSaveServerSettingsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSaveServerSettingsCompleted);
            }
            // type first, settings second, matching OnBeginSaveServerSettings.
            base.InvokeAsync(this.onBeginSaveServerSettingsDelegate, new object[] {
                        type,
                        settings}, this.onEndSaveServerSettingsDelegate, this.onSaveServerSettingsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call for the named configuration with no return value; any fault the channel
        /// reports surfaces as an exception.
        /// </summary>
        public void ExportManual(string configname) {
            base.Channel.ExportManual(configname);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginExportManual(string configname, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExportManual(configname, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndExportManual(System.IAsyncResult result) {
            base.Channel.EndExportManual(result);
        }
        
        /// <summary>
        /// Reads the configuration name from index 0.
        /// </summary>
        private System.IAsyncResult OnBeginExportManual(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string configname = ((string)(inValues[0]));
            return this.BeginExportManual(configname, callback, asyncState);
        }
        
        /// <summary>
        /// EndExportManual still has to run to complete the call and let a fault reach e.Error;
        /// with no reply value, the adapter returns null.
        /// </summary>
        private object[] OnEndExportManual(System.IAsyncResult result) {
            this.EndExportManual(result);
            return null;
        }
        
        /// <summary>
        /// Builds plain AsyncCompletedEventArgs because there are no results to pass on.
        /// </summary>
        private void OnExportManualCompleted(object state) {
            if ((this.ExportManualCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.ExportManualCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ExportManualAsync(string configname) {
            this.ExportManualAsync(configname, null);
        }
        
        /// <summary>
        /// Non-blocking ExportManual; completion and errors arrive only through
        /// ExportManualCompleted.
        /// </summary>
        public void ExportManualAsync(string configname, object userState) {
            if ((this.onBeginExportManualDelegate == null)) {
                this.onBeginExportManualDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginExportManual);
            }
            if ((this.onEndExportManualDelegate == null)) {
                this.onEndExportManualDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndExportManual);
            }
            if ((this.onExportManualCompletedDelegate == null)) {
                this.onExportManualCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnExportManualCompleted);
            }
            base.InvokeAsync(this.onBeginExportManualDelegate, new object[] {
                        configname}, this.onEndExportManualDelegate, this.onExportManualCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call passing a configuration name and a from/to date pair, with no return
        /// value.
        /// </summary>
        public void ExportHistorical(string configname, System.DateTime datefrom, System.DateTime dateto) {
            base.Channel.ExportHistorical(configname, datefrom, dateto);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginExportHistorical(string configname, System.DateTime datefrom, System.DateTime dateto, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExportHistorical(configname, datefrom, dateto, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndExportHistorical(System.IAsyncResult result) {
            base.Channel.EndExportHistorical(result);
        }
        
        /// <summary>
        /// Three values in the order ExportHistoricalAsync packed them: name, start date, end date;
        /// both dates are unboxed back to DateTime.
        /// </summary>
        private System.IAsyncResult OnBeginExportHistorical(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string configname = ((string)(inValues[0]));
            System.DateTime datefrom = ((System.DateTime)(inValues[1]));
            System.DateTime dateto = ((System.DateTime)(inValues[2]));
            return this.BeginExportHistorical(configname, datefrom, dateto, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the call so a fault reaches e.Error, then returns null since there is nothing
        /// to report.
        /// </summary>
        private object[] OnEndExportHistorical(System.IAsyncResult result) {
            this.EndExportHistorical(result);
            return null;
        }
        
        /// <summary>
        /// Builds plain AsyncCompletedEventArgs, as ExportHistorical has no result.
        /// </summary>
        private void OnExportHistoricalCompleted(object state) {
            if ((this.ExportHistoricalCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.ExportHistoricalCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ExportHistoricalAsync(string configname, System.DateTime datefrom, System.DateTime dateto) {
            this.ExportHistoricalAsync(configname, datefrom, dateto, null);
        }
        
        /// <summary>
        /// Non-blocking ExportHistorical; the dates are boxed into the argument array.
        /// </summary>
        public void ExportHistoricalAsync(string configname, System.DateTime datefrom, System.DateTime dateto, object userState) {
            if ((this.onBeginExportHistoricalDelegate == null)) {
                this.onBeginExportHistoricalDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginExportHistorical);
            }
            if ((this.onEndExportHistoricalDelegate == null)) {
                this.onEndExportHistoricalDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndExportHistorical);
            }
            if ((this.onExportHistoricalCompletedDelegate == null)) {
                this.onExportHistoricalCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnExportHistoricalCompleted);
            }
            // Order name, datefrom, dateto must match the indexes read in OnBeginExportHistorical;
            // swapping the dates passes the casts but sends them reversed.
            base.InvokeAsync(this.onBeginExportHistoricalDelegate, new object[] {
                        configname,
                        datefrom,
                        dateto}, this.onEndExportHistoricalDelegate, this.onExportHistoricalCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Blocking call returning the int the service reports from GetVersion.
        /// </summary>
        public int GetVersion() {
            return base.Channel.GetVersion();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetVersion(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetVersion(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int EndGetVersion(System.IAsyncResult result) {
            return base.Channel.EndGetVersion(result);
        }
        
        /// <summary>
        /// No arguments: inValues is null, as GetVersionAsync passes none.
        /// </summary>
        private System.IAsyncResult OnBeginGetVersion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginGetVersion(callback, asyncState);
        }
        
        /// <summary>
        /// The int reply is boxed as the single element; GetVersionCompletedEventArgs.Result
        /// unboxes it back to int.
        /// </summary>
        private object[] OnEndGetVersion(System.IAsyncResult result) {
            int retVal = this.EndGetVersion(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises GetVersionCompleted with the number or the error.
        /// </summary>
        private void OnGetVersionCompleted(object state) {
            if ((this.GetVersionCompleted != null)) {
                System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IExportV3Services>.InvokeAsyncCompletedEventArgs)(state));
                this.GetVersionCompleted(this, new GetVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetVersionAsync() {
            this.GetVersionAsync(null);
        }
        
        /// <summary>
        /// Non-blocking GetVersion; the delegates are cached on the first call as for every other
        /// operation here.
        /// </summary>
        public void GetVersionAsync(object userState) {
            if ((this.onBeginGetVersionDelegate == null)) {
                this.onBeginGetVersionDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.BeginOperationDelegate(this.OnBeginGetVersion);
            }
            if ((this.onEndGetVersionDelegate == null)) {
                this.onEndGetVersionDelegate = new System.ServiceModel.ClientBase<IExportV3Services>.EndOperationDelegate(this.OnEndGetVersion);
            }
            if ((this.onGetVersionCompletedDelegate == null)) {
                this.onGetVersionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetVersionCompleted);
            }
            // null replaces the argument array because GetVersion takes no parameters.
            base.InvokeAsync(this.onBeginGetVersionDelegate, null, this.onEndGetVersionDelegate, this.onGetVersionCompletedDelegate, userState);
        }
    }
}
