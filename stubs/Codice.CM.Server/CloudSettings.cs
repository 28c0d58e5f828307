// Stand-in for the settings of the product's cloud service: its users with their organizations, the datacenters,
// the sign-in providers of organizations and the web address, read from cloud.conf of the user's configuration
// folder, one entry a line:
//   user <email> <password> <organization@cloud>[,<organization@cloud>...]
//   region <name> <display name>        (the first one is the default)
//   sso <organization> <url action>
//   web <base url>
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Utils;

namespace Codice.CM.Server
{
    public class CloudSettings
    {
        public class User
        {
            public string Email;
            public string Password;
            public List<string> Organizations = new List<string>();
        }

        public readonly List<User> Users = new List<User>();
        public readonly List<string[]> Regions = new List<string[]>();
        public readonly List<string[]> SsoProviders = new List<string[]>();
        public string WebUrl;

        public static CloudSettings Load()
        {
            CloudSettings result = new CloudSettings();
            string file = UserConfigFolder.GetConfigFile(CLOUD_CONF);

            if (!File.Exists(file))
                return result;

            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length < 2)
                    continue;

                switch (fields[0])
                {
                    case "user":
                        result.Users.Add(BuildUser(line));
                        break;
                    case "region":
                        result.Regions.Add(new string[] { fields[1], fields.Length > 2 ? fields[2] : fields[1] });
                        break;
                    case "sso":
                        result.SsoProviders.Add(new string[] { fields[1], fields.Length > 2 ? fields[2] : string.Empty });
                        break;
                    case "web":
                        result.WebUrl = fields[1];
                        break;
                }
            }

            return result;
        }

        public User FindUser(string email)
        {
            return Users.Find(user => string.Equals(user.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        public bool HasOrganization(string organization)
        {
            foreach (User user in Users)
            {
                foreach (string server in user.Organizations)
                {
                    if (string.Equals(server.Split('@')[0], organization, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }

            return false;
        }

        static User BuildUser(string line)
        {
            string[] fields = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            User result = new User();
            result.Email = fields[1];
            result.Password = fields.Length > 2 ? fields[2] : string.Empty;

            if (fields.Length > 3)
                result.Organizations.AddRange(fields[3].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

            return result;
        }

        const string CLOUD_CONF = "cloud.conf";
    }
}
