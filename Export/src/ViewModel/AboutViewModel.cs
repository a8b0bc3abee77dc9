using System;
using System.Diagnostics;
using System.Reflection;
using Export.Infrastructure;

namespace Export.ViewModel
{
   public class AboutViewModel:ViewModelBase
   {
      RelayCommand okcommand; // Command to Close

      public AboutViewModel()
      {
         // The command is built once here, so OKCommand hands every binding the same instance.
         okcommand = new RelayCommand(() => OKClick());
      }
      
      public event EventHandler RequestClose;

      public string ProductVersion
      {
         get
         {
            AssemblyName Name = Assembly.GetEntryAssembly().GetName();
            string programName = Name.Name;
            Version programVersion = Name.Version;
            return string.Format("{0} {1}.{2}.{3}", programName, programVersion.Major.ToString(), programVersion.Minor.ToString(), programVersion.Build.ToString());
         }
      }

      public string LegalCopyright
      {
         get { return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).LegalCopyright; }
      }

      public RelayCommand OKCommand
      {
         get
         {
            return okcommand;
         }
      }

      private void OKClick()
      {
         OnRequestClose();
      }

      private void OnRequestClose()
      {
         if (RequestClose != null)
            RequestClose(this, EventArgs.Empty);
      }
   }
}
