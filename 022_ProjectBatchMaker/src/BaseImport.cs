/*
 * Asks on the console for a server address, user name and password, then passes them as
 * user/password settings to BocifModel.Create. Any exception from that call is printed and ends
 * the process.
 */
using System;
using System.IO;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.Client;

namespace ProjectBatchMaker
{
    public class BaseImport
    {
        public static void CreateBocifModel()
        {
            Console.WriteLine("----------------------------------------");
            Console.WriteLine("Skapa Bocif anslutning..");

            Console.WriteLine("Server (lämna tom för localhost:10003/webtime/rest) :");
            var url = Console.ReadLine();
            Console.WriteLine("Användare:");
            string userName = Console.ReadLine();
            Console.WriteLine("Lösen:");
            string password = Console.ReadLine();

            var settings = new BocifModelSettings
                               {
                                   IdentificationType = IdentificationType.UserPassword,
                                   Password = password,
                                   Username = userName,
                                   Uri = new Uri(url == "" ? "http://localhost:10003/webtime/rest/" : url)
                               };
            try
            {
                BocifModel.Create(settings);
            }
            catch (Exception e)
            {
                MajorFuckUp(e);
            }
        }

        public static void MajorFuckUp(Exception ex)
        {
            Console.WriteLine(ex.Message);
            // Waits for Enter so the message stays readable, then exits with code 0.
            Console.ReadLine();
            Environment.Exit(0);
        }
    }
}
