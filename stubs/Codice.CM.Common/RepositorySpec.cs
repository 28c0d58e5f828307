// Stand-in for RepositorySpec of the client core (Codice.CM.Common): a repository named on a server, written "repo@server".
using System;

namespace Codice.CM.Common
{
    public class RepositorySpec
    {
        public string Name { get; set; }

        public string Server { get; set; }

        public static RepositorySpec BuildFromNameAndResolvedServer(string name, string server)
        {
            RepositorySpec result = new RepositorySpec();
            result.Name = name;
            result.Server = server;
            return result;
        }

        public static RepositorySpec Parse(string spec)
        {
            int separator = spec.IndexOf('@');
            if (separator <= 0 || separator == spec.Length - 1)
                throw new FormatException(string.Format("'{0}' is not a repository spec (repo@server)", spec));

            return BuildFromNameAndResolvedServer(
                spec.Substring(0, separator), spec.Substring(separator + 1));
        }

        public string ToDisplayString()
        {
            return ToString();
        }

        public override string ToString()
        {
            return string.Format("{0}@{1}", Name, Server);
        }

        public override bool Equals(object obj)
        {
            RepositorySpec other = obj as RepositorySpec;
            return other != null && other.Name == Name &&
                string.Equals(other.Server, Server, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return ToString().ToLowerInvariant().GetHashCode();
        }

        public bool EqualsToRepInfo(RepositoryInfo rootRepInfo)
        {
            return Equals(rootRepInfo.GetRepSpec());
        }
    }
}
