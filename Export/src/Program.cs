using System;

namespace Export
{
    /// <summary>
    /// Start of the client: sets the brand flag that App.DisplayName and the splash choice read,
    /// then runs the single-instance application.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            App.IsSKOVassembly = DataAccess.ServiceInfo.IsMELVORIO;
            App.RunExportApp();
        }
    }
}
