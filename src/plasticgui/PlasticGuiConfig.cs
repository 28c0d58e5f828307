/*
 * Holds one process-wide GUI configuration, created lazily on the first Get by loading the file
 * named in mConfigFile. SetConfigFile changes which file that load reads only if it runs before
 * the first Get; after that it only changes where Save writes. A null file name means in-memory
 * mode, in which Save writes nothing.
 */
using System;

namespace PlasticGui
{
    public class PlasticGuiConfig
    {
        public PlasticGuiConfigData Configuration
        {
            get { return mData; }
        }

        PlasticGuiConfig(PlasticGuiConfigData data)
        {
            mData = data;
        }

        public static PlasticGuiConfig Get()
        {
            if (mInstance == null)
                mInstance = new PlasticGuiConfig(LoadConfig(mConfigFile));

            return mInstance;
        }

        public static void SetConfigFile(string file)
        {
            mConfigFile = file;
        }

        public static void InitAndSetConfigFileForTesting(
            PlasticGuiConfigData data, string file)
        {
            mInstance = new PlasticGuiConfig(data);

            mConfigFile = file;
        }

        public static void InitAsDefaultInMemory()
        {
            mInstance = new PlasticGuiConfig(
                PlasticGuiConfigData.GetDefaultPlasticGuiConfigData());

            mConfigFile = null;
        }

        /// <summary>
        /// With no file set, installs fresh defaults. With a file set, clears the instance so that
        /// the next Get reloads it from that file.
        /// </summary>
        public static void ResetForTesting()
        {
            string file = GetConfigFile();

            if (file == null)
            {
                mInstance = new PlasticGuiConfig(
                    PlasticGuiConfigData.GetDefaultPlasticGuiConfigData());
                return;
            }

            mInstance = null;
        }

        public static string GetConfigFile()
        {
            return mConfigFile;
        }

        /// <summary>
        /// Nothing is written when the file is null, as it is after InitAsDefaultInMemory.
        /// </summary>
        public void Save()
        {
            string file = GetConfigFile();

            if (file == null)
                return;

            PlasticGuiConfigData.Save(file, mData);
        }

        /// <summary>
        /// Any load failure is rethrown as a plain Exception whose localized message carries the
        /// file name and the original message. The original exception is not attached as an inner
        /// exception.
        /// </summary>
        static PlasticGuiConfigData LoadConfig(string configFile)
        {
            try
            {
                return PlasticGuiConfigData.Load(configFile);
            }
            catch (Exception ex)
            {
                throw new Exception(
                    PlasticLocalization.GetString(PlasticLocalization.Name.FileCorruptError,
                        configFile, ex.Message));
            }
        }

        public const string PLASTIC_GUI_CONFIG_FILE = "plasticgui.conf";
        public const string GLUON_CONFIG_FILE = "gluon.conf";
        public const string UNITY_GUI_CONFIG_FILE = "unitygui.conf";

        static string mConfigFile = PLASTIC_GUI_CONFIG_FILE;

        static PlasticGuiConfig mInstance;

        readonly PlasticGuiConfigData mData;
    }
}
