/*
 * Declares enums for log run kinds, wizard add or edit mode and wizard pages, plus a notification
 * handler delegate.
 */
namespace Export.ViewModel {
	public enum WriteLogRunType { WLRT_MANUAL, WLRT_SCHEDULE, WLRT_SCHEDULEMISSING};
	public delegate void ServiceNotificationEventHandler(ServiceNotificationEventArgs arg);
	public enum WizardEditType { WET_ADD, WET_EDIT };
	public enum WizardPage { WP_WebAccess, WP_ConfigName, WP_Location, WP_Keyvalues, WP_Schedular, WP_Finish };
}
