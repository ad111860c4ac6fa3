/*
 * Holds a required, immutable name and display name, and both constructors reject null. The
 * one-argument form uses the name as the display name too. Read through IIdentity, ServiceId
 * always throws NotSupportedException.
 */
namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.Diagnostics.Contracts;


    public class Identity : IIdentity, INamed
    {
        private string name;
        private string displayName;

        public Identity(string name) : this(name, name)
        {
        }

        public Identity(string name, string displayName)
        {
            if (name == null) { throw Error.ArgumentNull("name"); }
            if (displayName == null) { throw Error.ArgumentNull("displayName"); }
            Contract.EndContractBlock();

            this.name = name;
            this.displayName = displayName;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string DisplayName
        {
            get { return this.displayName; }
        }

        string IIdentity.ServiceId
        {
            get { throw new NotSupportedException(); }
        }
    }
}
