// Stand-in for the vendor licence library. It always refuses: every verification or activation
// answers the trial edition, with no network call and no exception. The trial starts the first time
// a module name is verified, is kept in the site's App_Data and runs a fixed 30 days.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Hosting;

namespace NorteNor.Modules.License
{
    public enum VersionType { Trial = 0, Standard = 1, Professional = 2, Enterprise = 3 }

    public class AuthorizationEntity
    {
        public int ModuleEdition { get; set; }
        public DateTime AuthorizedTime { get; set; }
        public DateTime ExpirationTime { get; set; }
        public DateTime VerificationTime { get; set; }
        public string ReturnMessage { get; set; }
    }

    public static class EnumHelper
    {
        public static string GetEnumTextVal(int value, Type enumType)
        {
            return Enum.GetName(enumType, value);
        }
    }
}

namespace NorteNor.Modules.License3
{
    public enum VersionType { Trial = 0, Standard = 1, Professional = 2, Enterprise = 3 }

    public static class ModuleEditionOption
    {
        public const int Trial = 0;
    }

    public class AuthorizationEntity : License.AuthorizationEntity { }

    public static class Authenticator
    {
        private const int TrialDays = 30;
        private static readonly object Sync = new object();

        /// <summary>
        /// Verifies (or activates) the licence of a module: always the trial edition, which expires
        /// TrialDays after the trial start.
        /// </summary>
        public static AuthorizationEntity Verify(string moduleName)
        {
            DateTime start = TrialStart(moduleName);
            return new AuthorizationEntity
            {
                ModuleEdition = ModuleEditionOption.Trial,
                AuthorizedTime = start,
                ExpirationTime = start.AddDays(TrialDays),
                VerificationTime = DateTime.Now,
                ReturnMessage = "The licence could not be verified; this is the trial edition."
            };
        }

        /// <summary>
        /// Key of this machine, for display.
        /// </summary>
        public static string MachineKey()
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant())), 0, 8);
            }
        }

        /// <summary>
        /// Start of the trial, written to App_Data on the first call; a file that cannot be kept or
        /// read counts as a trial long over.
        /// </summary>
        private static DateTime TrialStart(string moduleName)
        {
            try
            {
                string dir = HostingEnvironment.IsHosted ? HostingEnvironment.MapPath("~/App_Data")
                    : AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
                string file = Path.Combine(dir, moduleName + ".trial");
                lock (Sync)
                {
                    if (!File.Exists(file))
                    {
                        Directory.CreateDirectory(dir);
                        File.WriteAllText(file, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                    }
                    return DateTime.Parse(File.ReadAllText(file), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
                }
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
    }
}
