/*
 * Event-argument types for the asynchronous calls of the export service client, one per operation
 * that returns a value. Each type only fixes the result type T and forwards its constructor
 * arguments to the shared generic base. The base keeps the raw result array that
 * ClientBase.InvokeAsync collected. Its Result property checks the outcome and then casts one
 * element of that array to T. The client's OnXxxCompleted methods build these objects from
 * InvokeAsyncCompletedEventArgs and pass them to the matching XxxCompleted event.
 */
namespace Export.ExportSvc {
    /// <summary>
    /// Results of the event-based async calls of ExportV3ServicesClient. Result is the operation's
    /// return value, the last of the results the proxy passes (GetServerSettings passes its out
    /// parameter first).
    /// </summary>
    public abstract class CompletedEventArgs<T> : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Values the client's end adapter packed, in the order it packed them. It is null when the
        /// end adapter threw, because InvokeAsync then reports only the error.
        /// </summary>
        private readonly object[] results;
        
        /// <summary>
        /// The base constructor stores the error, the cancelled flag and the user state. Result
        /// uses them to decide whether to throw before it reads the array.
        /// </summary>
        protected CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Returns the operation's reply only when the call neither failed nor was cancelled; read
        /// it inside a Completed handler after checking Error.
        /// </summary>
        public T Result {
            get {
                // Throws TargetInvocationException wrapping Error, or InvalidOperationException
                // when the call was cancelled. This runs before the array is indexed, so a failed
                // call whose results are null never reaches the index below.
                base.RaiseExceptionIfNecessary();
                // For a one-value array, Length 1 gives index 0. For GetServerSettings the array
                // is {settings, retVal}, so Length 2 gives index 1, the bool. A boxed bool or int
                // is unboxed here; a wrong T would throw InvalidCastException.
                return ((T)(this.results[this.results.Length - 1]));
            }
        }
    }
    
    public class AddConfigCompletedEventArgs : CompletedEventArgs<bool> {
        public AddConfigCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class UpdateConfigCompletedEventArgs : CompletedEventArgs<bool> {
        public UpdateConfigCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class GetConfigCompletedEventArgs : CompletedEventArgs<ExportService.Contract.Configuration> {
        public GetConfigCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class GetAllConfigsCompletedEventArgs : CompletedEventArgs<System.Collections.Generic.List<ExportService.Contract.Configuration>> {
        public GetAllConfigsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class RemoveConfigCompletedEventArgs : CompletedEventArgs<bool> {
        public RemoveConfigCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class CopyConfigCompletedEventArgs : CompletedEventArgs<ExportService.Contract.Configuration> {
        public CopyConfigCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class SetConfigEnabledCompletedEventArgs : CompletedEventArgs<bool> {
        public SetConfigEnabledCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class GetAllWASystemCompletedEventArgs : CompletedEventArgs<System.Collections.Generic.List<ExportService.Contract.WASystem>> {
        public GetAllWASystemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class IsWASystemAvailableCompletedEventArgs : CompletedEventArgs<bool> {
        public IsWASystemAvailableCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class AddWASystemCompletedEventArgs : CompletedEventArgs<bool> {
        public AddWASystemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class UpdateWASystemCompletedEventArgs : CompletedEventArgs<bool> {
        public UpdateWASystemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class RemoveWASystemCompletedEventArgs : CompletedEventArgs<bool> {
        public RemoveWASystemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// T is bool because Result reads the return value; the DBSetting stays at index 0 of the
    /// stored array.
    /// </summary>
    public class GetServerSettingsCompletedEventArgs : CompletedEventArgs<bool> {
        public GetServerSettingsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    public class SaveServerSettingsCompletedEventArgs : CompletedEventArgs<bool> {
        public SaveServerSettingsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// The service's version number arrives boxed in the results array and is unboxed to int by
    /// Result.
    /// </summary>
    public class GetVersionCompletedEventArgs : CompletedEventArgs<int> {
        public GetVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
}
