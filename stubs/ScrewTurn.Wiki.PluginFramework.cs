// Stand-in for ScrewTurn Wiki's plug-in framework, with the members used here.
using System;

namespace ScrewTurn.Wiki.PluginFramework
{
    public interface IHost
    {
    }

    public interface IUsersStorageProvider
    {
        ComponentInformation Information { get; }
        UserInfo[] AllUsers { get; }
        bool TestAccount(UserInfo user, string password);
        void Init(IHost host, string config);
    }

    public class ComponentInformation
    {
        public string Name;

        public ComponentInformation(string name, string author, string url)
        {
            Name = name;
        }
    }

    public class UserInfo
    {
        public string Username, Email;
        public bool Active;
        public DateTime DateTime;

        /// <summary>
        /// This stub drops admin and provider, which ScrewTurn Wiki's UserInfo keeps as properties.
        /// </summary>
        public UserInfo(string username, string email, bool active, DateTime dateTime, bool admin, IUsersStorageProvider provider)
        {
            Username = username;
            Email = email;
            Active = active;
            DateTime = dateTime;
        }
    }
}
