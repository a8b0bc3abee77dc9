/*
 * Runs configuration migration at startup through a new migration repository;
 * ExportServer.InitAsync calls it before settings and configurations are loaded.
 */
using ExportService.Contract;
using System.Linq;
using System.Net.NetworkInformation;


namespace ExportService.Core
{
    /// <summary>
    /// Upgrader version from 3.x to 4.x
    /// </summary>
    internal class ConfigUpgrader
    {
        public static void UpgradeFromV3()
        {
            Infrastructure.MigrationRepository migrationRepo = new Infrastructure.MigrationRepository();
            migrationRepo.MigrateConfig();
        }
    }
}
