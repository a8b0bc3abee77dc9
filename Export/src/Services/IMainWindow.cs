/*
 * Exposes a window's Close method and nullable DialogResult through an interface.
 */
using System.Windows;

namespace Export.Services
{
    public interface IMainWindow
    {
		void Close();
	    bool? DialogResult { get; set; }
	}
}
