/*
 * Integration tests that need a SQL Server at the Connection address: the static constructor runs
 * once, creating a yaf_User table, inserting two users and initialising the one shared provider,
 * so both facts read the same two rows.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using ScrewTurn.Wiki.PluginFramework;
using Xunit;

namespace BrineRen
{
    public class YetAnotherForumUserProviderTests
    {
        const string Connection = "Data Source=127.0.0.1,14330";
        static DateTime joined = new DateTime(2020, 1, 2, 10, 30, 0);
        static YetAnotherForumUserProvider provider = new YetAnotherForumUserProvider();

        static YetAnotherForumUserProviderTests()
        {
            SqlConnection connection = new SqlConnection(Connection);
            connection.Open();
            new SqlCommand("create table yaf_User (Name nvarchar(255), Password nvarchar(32), Email nvarchar(255), Flags int, Joined datetime)", connection).ExecuteNonQuery();
            SqlCommand cmd = new SqlCommand("insert into yaf_User values (@p0,@p1,@p2,@p3,@p4),(@p5,@p6,@p7,@p8,@p9)", connection);
            // Columns go Name, Password, Email, Flags, Joined; ann's Flags 3 and bob's 1 are what
            // the second test expects as active and inactive, and only ann has a password value.
            object[] values = { "ann", "5EBE2294ECD0E0F08EAB7690D2A6EE69", "ann@forum", 3, joined, "bob", "", "bob@forum", 1, joined.AddDays(1) };
            for (int i = 0; i < values.Length; i++)
            {
                // Index i binds @p i, so values[5], "bob", fills @p5, the first column of the
                // second row.
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            cmd.ExecuteNonQuery();
            provider.Init(null, Connection);
        }

        [Fact]
        public void SignInAcceptsOnlyTheRightPassword()
        {
            UserInfo ann = new UserInfo("ann", null, true, joined, false, provider);
            Assert.True(provider.TestAccount(ann, "secret"));
            Assert.False(provider.TestAccount(ann, "wrong"));
            // An unknown name fails even with ann's password.
            Assert.False(provider.TestAccount(new UserInfo("carl", null, true, joined, false, provider), "secret"));
        }

        [Fact]
        public void AllUsersListsEveryRow()
        {
            Assert.Equal(new[] { "ann ann@forum True " + joined, "bob bob@forum False " + joined.AddDays(1) },
                provider.AllUsers.Select(u => u.Username + " " + u.Email + " " + u.Active + " " + u.DateTime));
        }
    }
}
