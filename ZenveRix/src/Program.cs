/*
 * Passes the command-line arguments unchanged to ExportMainService.RunService, and does nothing
 * else.
 */
using ExportService;

namespace ZenveRix
{
    class Program
    {
        static void Main(string[] args)
        {
            ExportMainService.RunService(args);
        }
    }
}
