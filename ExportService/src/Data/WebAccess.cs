/*
 * Holds the connection details of one web-access system: id, name, URL, user name and password.
 * Value equality compares all five fields. CopyFrom copies every field except Id, so an existing
 * entry keeps its identity while taking another's details.
 */
using System;


namespace ExportService.Data
{
    public class WebAccess
    {
        public string Id { get; set; } = String.Empty;
        public string Name { get; set; } = String.Empty;
        public string Url { get; set; } = String.Empty;
        public string Username { get; set; } = String.Empty;
        public string Password { get; set; } = String.Empty;
        public void CopyFrom(WebAccess from)
        {
            Name = from.Name;
            Url = from.Url;
            Username = from.Username;
            Password = from.Password;
        }
        public override int GetHashCode()
        {
            // Combines the hashes of the same five fields that Equals compares, so equal objects
            // hash alike.
            return this.Id.GetHashCode() | this.Name.GetHashCode() | this.Url.GetHashCode() | this.Username.GetHashCode() | this.Password.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is WebAccess obj2)
            {
                return this.Equals(obj2);
            }
            return false;
        }
        public bool Equals(WebAccess obj)
        {
            return this.Id == obj.Id && Name == obj.Name && Url == obj.Url && Username == obj.Username && Password == obj.Password;
        }
    }
}
