/*
 * Console check of the forum user provider: args[0] configures it, each user's name, email, active
 * flag and date are printed, and with three arguments it prints whether args[2] passes as
 * args[1]'s password.
 */
using System;
using ScrewTurn.Wiki.PluginFramework;

namespace BrineRen
{
    class Program
    {
        static void Main(string[] args)
        {
            IUsersStorageProvider provider = new YetAnotherForumUserProvider();
            provider.Init(null, args[0]);
            Console.WriteLine(provider.Information.Name);
            foreach (UserInfo user in provider.AllUsers)
            {
                Console.WriteLine("{0} {1} {2} {3}", user.Username, user.Email, user.Active, user.DateTime);
            }
            if (args.Length > 2)
            {
                Console.WriteLine(provider.TestAccount(new UserInfo(args[1], null, true, DateTime.Now, false, provider), args[2]));
            }
        }
    }
}
