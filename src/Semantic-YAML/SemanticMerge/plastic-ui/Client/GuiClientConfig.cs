/*
 * Lazily created single instance holding the GUI client settings. On its first call, Get builds
 * the instance by reading an entry from guiclient.conf for each public field of
 * GuiClientConfigData, matched by field name. Entries that are absent leave the field's
 * initializer value in place.
 */
using System;

using Codice.Utils;

namespace Codice.CM.Client.Gui
{
    public class GuiClientConfig
    {
        public GuiClientConfigData Configuration
        {
            get { return mData; }
        }

        GuiClientConfig(GuiClientConfigData data)
        {
            mData = data;
        }

        public static GuiClientConfig Get()
        {
            // Only the first call loads the file; later calls return the same instance, so later
            // edits to the file are not seen.
            if (mInstance == null)
                mInstance = new GuiClientConfig(Load(CONFIG_FILE));

            return mInstance;
        }

        static GuiClientConfigData Load(string configFile)
        {
            GuiClientConfigData result = new GuiClientConfigData();

            foreach (System.Reflection.FieldInfo field in typeof(GuiClientConfigData).GetFields())
            {
                string value = ConfigurationManager.GetEntry(configFile, field.Name);
                if (value == null)
                    continue;

                // Convert.ChangeType turns the text into the field's type, for example "10" into
                // an int; text it cannot convert throws and aborts Get.
                field.SetValue(result, Convert.ChangeType(value, field.FieldType));
            }

            return result;
        }

        const string CONFIG_FILE = "guiclient.conf";

        static GuiClientConfig mInstance;

        readonly GuiClientConfigData mData;
    }
}
