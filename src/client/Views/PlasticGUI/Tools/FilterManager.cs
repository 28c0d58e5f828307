/*
 * Holds one lazily created shared set of ignored, cloaked and hidden-changes filters built from
 * GlobalConfig.Instance. Reload first downloads the global configuration for the workspace's
 * repository when needed, then rebuilds all three filters. ReloadWithoutDownloadingGlobalConfig
 * only rebuilds them.
 */
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Config;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow
{
  public class FilterManager
  {
    public static FilterManager Get()
    {
      if (mInstance == null)
      {
        mInstance = new FilterManager();
      }

      return mInstance;
    }

    public IgnoredFilesFilter GetIgnoredFilter()
    {
      return mIgnoredFilter;
    }

    public CloakedFilesFilter GetCloakedFilter()
    {
      return mCloakedFilter;
    }

    public HiddenChangesFilesFilter GetHiddenChangesFilter()
    {
      return mHiddenChangesFilter;
    }

    public void Reload(WorkspaceInfo wkInfo)
    {
      GlobalConfig.Instance.DownloadGlobalConfigIfNeeded(Plastic.API.GetRepositorySpec(wkInfo));

      ReloadFilters();
    }

    public void ReloadWithoutDownloadingGlobalConfig()
    {
      ReloadFilters();
    }

    /// <summary>
    /// The filter objects are replaced rather than changed, so instances obtained earlier from the
    /// getters keep the old configuration.
    /// </summary>
    void ReloadFilters()
    {
      mIgnoredFilter = new IgnoredFilesFilter(GlobalConfig.Instance, false);
      mCloakedFilter = new CloakedFilesFilter(GlobalConfig.Instance, false);
      mHiddenChangesFilter = new HiddenChangesFilesFilter(GlobalConfig.Instance, false);
    }

    IgnoredFilesFilter mIgnoredFilter = new IgnoredFilesFilter(GlobalConfig.Instance, false);
    CloakedFilesFilter mCloakedFilter = new CloakedFilesFilter(GlobalConfig.Instance, false);
    HiddenChangesFilesFilter mHiddenChangesFilter =
        new HiddenChangesFilesFilter(GlobalConfig.Instance, false);

    private FilterManager()
    {
    }

    static FilterManager mInstance;
  }
}
