namespace PlasticGui
{
    public static class IsPlasticLink
    {
        public const string PLASTIC_PREFIX = "plastic://";
        public const string GLUON_SUFFIX = "?ui=gluon";
        /// <summary>
        /// Null is not a link. The prefix match is case-sensitive.
        /// </summary>
        public static bool Check(string command)
        {
            if (command == null)
                return false;
            return command.StartsWith(PLASTIC_PREFIX);
        }
    }
}
