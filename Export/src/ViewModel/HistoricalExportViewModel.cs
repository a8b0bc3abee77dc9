/*
 * Backs the historical export dialog by holding the chosen configuration item and a date range.
 * Changes that would put the start after the end are refused. Export and Cancel only raise
 * RequestExport or RequestCancel, so the owning view decides what to run or close. Both dates
 * start at today's date, and the commands are created lazily on their first read.
 */
using System;
using System.Windows;
using Export.Infrastructure;
using Export.Model;

namespace Export.ViewModel
{
   /// <summary>
   /// Class for Historical Export on the InitialExportView
   /// </summary>
   public class HistoricalExportViewModel
   {
      private Configdataitem config; // Configuration File
      private DateTime datefrom; // Date From
      private DateTime dateto; // Date To
      
      RelayCommand exportcommand; // Command to Export
      RelayCommand cancelcommand; // Command to Close

      /// <summary>
      /// Default constructor
      /// </summary>
      public HistoricalExportViewModel()
      {
         // Both ends start at midnight today, so the first range is a single day and already
         // satisfies From <= To.
         datefrom = DateTime.Now.Date;
         dateto = DateTime.Now.Date;
      }

      public event EventHandler RequestCancel;
      public event EventHandler RequestExport;      

      public Configdataitem Config
      {
         get { return config; }
         set { config = value; }
      }

      /// <summary>
      /// Gets configname from Config class
      /// </summary>
      public string ConfigName
      {
         get
         {
            // Returns an empty string instead of null before a configuration item is assigned, so
            // a bound label shows blank.
            if (config != null)
            {
               return config.ConfigName;
            }
            else
            {
              return string.Empty;
            }
         }
      }

      public DateTime DateFrom
      {
         get { return datefrom; }
         set
         {
            // Only the date parts are compared, so times are ignored. A From of the 10th against a
            // To of the 9th shows the message and returns, keeping the previous value; an equal
            // day is accepted.
            if (value.Date > dateto.Date)
            {
               MessageBox.Show(string.Format("[{0}] {1} [{2}]", Properties.Strings.HistoricalExportView_DateFrom, Properties.Strings.HistoricalExportView_DateMessage, Properties.Strings.HistoricalExportView_DateTo), "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
               return;            
            }
            datefrom = value;
         }
      }

      public DateTime DateTo
      {
         get { return dateto; }
         set
         {
            // Mirrors the DateFrom rule from the other side: a To earlier than the current From is
            // refused and the old value is kept.
            if (value.Date < datefrom.Date)
            {
               MessageBox.Show(string.Format("[{0}] {1} [{2}]", Properties.Strings.HistoricalExportView_DateTo, Properties.Strings.HistoricalExportView_DateMessage1, Properties.Strings.HistoricalExportView_DateFrom), "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
               return;
               
            }
            dateto = value;
         }
      }

      public DateTime DateMin
      {
         // Gives a fixed lower bound for date selection, while DateMax is read again on every get
         // and so follows the clock.
         get { return new DateTime(2000, 1, 1).Date; }
      }

      public DateTime DateMax
      {
         get { return DateTime.Now.Date; }
      }

      public string IconName
      {
         get
         {
            string value;
            // The icon path depends only on App.IsSKOVassembly.
            if (App.IsSKOVassembly)
               value = "../Images/Icons/Program_Program.ico";
            else
               value = "../Images/Icons/Program_ProgramBD.ico";

            return value;
         }
      }      

      public RelayCommand ExportCommand
      {
         get
         {
            // Created on first read and reused, so repeated bindings share one command.
            if (exportcommand == null)
            {
               exportcommand = new RelayCommand(() => ExportClick());
            }

            return exportcommand;
         }
      }

      public RelayCommand CancelCommand
      {
         get
         {
            if (cancelcommand == null)
            {
               cancelcommand = new RelayCommand(() => CancelClick());
            }

            return cancelcommand;
         }
      }

      /// <summary>
      /// Handles Export Button Click
      /// </summary>
      public void ExportClick()
      {
         OnRequestExport();
      }

      /// <summary>
      /// Handles Cancel Button Click
      /// </summary>
      public void CancelClick()
      {
         OnRequestCancel();
      }

      /// <summary>
      /// Method to notify the Cancel Event
      /// </summary>
      private void OnRequestCancel()
      {
         // The event is raised only when a handler is subscribed; with none, clicking does
         // nothing.
         if (RequestCancel != null)
            RequestCancel(this, EventArgs.Empty);
      }

      /// <summary>
      /// Method to notify the Export Event
      /// </summary>
      private void OnRequestExport()
      {
         if (RequestExport != null)
            RequestExport(this, EventArgs.Empty);
      }
   }
}
