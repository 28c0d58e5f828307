/*
 * Declares saving cloud edition credential data to client configuration, returning a bool result.
 */
namespace PlasticGui.Configuration.CloudEdition
{
    public interface ISaveCloudEditionCreds
    {
        bool ToClientConf(CloudEditionCreds.Data data);
    }
}
