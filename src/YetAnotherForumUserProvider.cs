/*
 * Exposes the accounts in a forum's yaf_User SQL Server table to a wiki host as a read-only user
 * store. Init keeps the config string as the connection string. TestAccount and AllUsers each open
 * their own connection per call with it, so Init must run before either. TestAccount hashes the
 * given password and compares it with the stored value. AllUsers turns each table row into a
 * UserInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ScrewTurn.Wiki.PluginFramework;
using System.Data.SqlClient;
using System.Data;
using System.Web.Security;

namespace BrineRen
{
    public class YetAnotherForumUserProvider : IUsersStorageProvider
    {
        public ComponentInformation Information
        {
            get { return info; }
        }
        ComponentInformation info = new ComponentInformation(
            "YetAnotherForum.NET Users Provider",
            "Sample Vendor", "http://vendor.example");

        IHost host;
        string connectionString;

        public bool TestAccount(UserInfo user, string password)
        {
            // HashPasswordForStoringInConfigFile yields an uppercase hex MD5 digest, and the later
            // Equals is case-sensitive, so a stored password only matches if it is kept in that
            // exact form.
            string storedPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "md5");

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "select [Password] from yaf_User where [Name] = @Name";
                SqlParameter p1 = cmd.CreateParameter();
                p1.ParameterName = "@Name";
                p1.SqlDbType = SqlDbType.NVarChar;
                // Names are sent as NVarChar with a 32-character size, so a longer username is cut
                // to its first 32 characters before the lookup.
                p1.Size = 32;
                p1.Value = user.Username;
                cmd.Parameters.Add(p1);
                object result = cmd.ExecuteScalar();
                // ExecuteScalar gives null when no row matches and DBNull when the Password column
                // is null; either way the account is treated as unknown.
                if (result == null || result == DBNull.Value)
                {
                    connection.Close();
                    return false;
                }
                String dbPassword = result.ToString();
                connection.Close();
                return dbPassword.Equals(storedPassword);

            }
        }

        //has to be implemented to complete interface
        public UserInfo[] AllUsers
        {
            get
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand cmd = connection.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "select [Name], [Email], [Flags], [Joined]  from yaf_User";

                    using (IDataReader rd = cmd.ExecuteReader())
                    {
                        List<UserInfo> allusers = new List<UserInfo>();
                        while (rd.Read())
                        {
                            // The third argument is true only when bit 2 of Flags is set, for
                            // example 6 gives true and 5 gives false. The fifth argument is false
                            // for every row.
                            UserInfo newUser = new UserInfo(
                                rd.GetString(0), rd.GetString(1),
                                ((rd.GetInt32(2) & 2) == 2),
                                rd.GetDateTime(3), false, this);
                            allusers.Add(newUser);
                        }
                        rd.Close();
                        return allusers.ToArray();

                    }
                }
            }
        }

        public UserInfo AddUser(string username,
            string password, string email, bool active, DateTime dateTime, bool admin)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public UserInfo SetUserActivationStatus(UserInfo user, bool active)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public UserInfo SetUserAdministrationStatus(UserInfo user, bool admin)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool RemoveUser(UserInfo user)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public UserInfo ChangeEmail(UserInfo user, string newEmail)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public UserInfo ChangePassword(UserInfo user, string newPassword)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Always true, whatever the table holds.
        /// </summary>
        public bool ReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// The config text is used verbatim as the connection string, with no parsing or checking.
        /// </summary>
        public void Init(IHost host, string config)
        {
            this.host = host;
            connectionString = config;
        }

        /// <summary>
        /// Nothing to release, because each query disposes its connection through its using block.
        /// </summary>
        public void Shutdown()
        {
            
        }
    }
}
