/*
 * Caches the systems known to the export service as WAccess objects and sends add, update and
 * remove requests through App's service client. Each change the service accepts triggers
 * SyncAndRefresh, which reloads the whole list from the service, so the cache follows the service.
 * The two Convert overloads translate between local objects and service records. They encrypt the
 * password on the way out and decrypt it on the way in, so the cache holds decrypted passwords.
 */
using System;
using System.Collections.Generic;
using Export.Model;
using ObbeTix.Tools2;

namespace Export.DataAccess
{
    public class WAccessRepository
    {
        /// <summary>
        /// Tracks whether the last service call worked; in update and remove it holds the service's
        /// own yes/no answer.
        /// </summary>
        private bool servicestatus;
        private List<WAccess> waccess = new List<WAccess>();

        public WAccessRepository()
        {
        }

        /// <summary>
        /// Hands out the live list; SyncAndRefresh replaces it, so a reference held from before
        /// goes stale.
        /// </summary>
        public List<WAccess> WASystems{ get { return this.waccess; } }

        public bool ServiceStatus { get { return this.servicestatus; } }

        /// <summary>
        /// Read on every access, so a client replaced on App is picked up.
        /// </summary>
        private ExportSvc.ExportV3ServicesClient Client { get { return App.ExportSvcClient; } }

        public static ExportService.Contract.WASystem Convert(WAccess waccess)
        {
            return new ExportService.Contract.WASystem
            {
                Id = waccess.ID,
                Name = waccess.AccessName,
                Url = waccess.WAUrl,
                Username = waccess.Username,
                Password = ExportAppEncryption.Encrypt(waccess.Password),
            };
        }

        public static WAccess Convert(ExportService.Contract.WASystem waccess)
        {
            return new WAccess
            {
                ID = waccess.Id,
                AccessName = waccess.Name,
                WAUrl = waccess.Url,
                Username = waccess.Username,
                Password = ExportAppEncryption.Decrypt(waccess.Password),
            };
        }

        public void AddWAccess(WAccess waccess)
        {
            if (waccess == null)
            {
                throw new ArgumentNullException("waccess");
            }

            try
            {
                // The list is reloaded only when the service accepts the new system, yet the
                // status becomes true whenever the call returned.
                if (this.Client.AddWASystem(Convert(waccess)))
                {
                    this.SyncAndRefresh();
                }
                this.servicestatus = true;
            }
            catch (Exception ex)
            {
                App.LogHandledException("AddWAccess()", ex);
                this.servicestatus = false;
            }
        }

        public void UpdateWAccess(WAccess waccess)
        {
            if (waccess == null)
            {
                throw new ArgumentNullException("waccess");
            }

            try
            {
                this.servicestatus = this.Client.UpdateWASystem(Convert(waccess));
                if (this.servicestatus)
                {
                    this.SyncAndRefresh();
                }
            }
            catch (Exception ex)
            {
                App.LogHandledException("UpdateWAccess()", ex);
                this.servicestatus = false;
            }
        }

        public bool RemoveWAUrl(WAccess waccess)
        {
            try
            {
                this.servicestatus = this.Client.RemoveWASystem(Convert(waccess));
                if (this.servicestatus)
                {
                    this.SyncAndRefresh();
                }

                return this.servicestatus;
            }
            catch (Exception ex)
            {
                App.LogHandledException("WAccessRepository.RemoveWAUrl()", ex);
                this.servicestatus = false;
            }

            return false;
        }


        public void SyncAndRefresh()
        {
            try
            {
                var result = this.Client.GetAllWASystem();
                if (result != null)
                {
                    // ConvertAll with the method group picks the WASystem-to-WAccess overload. A
                    // null reply leaves the old list in place, and a successful reload does not
                    // set the status to true.
                    this.waccess = result.ConvertAll(Convert);
                }
            }
            catch (Exception ex)
            {
                App.LogHandledException("RefreshWAccessList()", ex);
                this.servicestatus = false;
            }
        }

        public WAccess GetWAccessByUrlUsername(string waurl, string username)
        {
            foreach (var wa in this.waccess)
            {
                // The match is exact and case-sensitive; the first matching cached entry is
                // returned, or null if none match.
                if (wa.WAUrl == waurl && wa.Username == username)
                {
                    return wa;
                }
            }

            return null;
        }
    }
}
