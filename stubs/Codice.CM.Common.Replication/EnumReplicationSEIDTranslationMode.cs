// Stand-in for EnumReplicationSEIDTranslationMode of the client core (Codice.CM.Common.Replication), which is not part of this project.
namespace Codice.CM.Common.Replication
{
    public enum EnumReplicationSEIDTranslationMode
    {
        ValidateAndTranslateGuids
    }
}
