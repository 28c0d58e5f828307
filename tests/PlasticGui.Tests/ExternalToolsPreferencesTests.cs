/*
 * Covers the external tools preferences. The first test builds merge tool entries with
 * ToolsDataConfigurator, saves them through ClientConfig into the temporary folder that
 * GuiHelpTests.WithConfigFolder provides, and reads them back with a new configurator. The second
 * test checks how ToolDataView renders the internal diff tool's columns and how ToolCommandParser
 * validates tool paths against the file system.
 */
using System;
using System.IO;

using Codice.CM.Common;
using Codice.Client.Common;
using PlasticGui.PreferencesWindow;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class ExternalToolsPreferencesTests
    {
        [Fact]
        public void MergeToolsAreEditedAndSavedToClientConf()
        {
            GuiHelpTests.WithConfigFolder(folder =>
            {
                ExternalToolInfo kdiff3 = ExternalToolInfoFactory.GetExternalToolInfo(
                    ToolsViewType.MergeToolsView, ExternalTool.KDiff3);

                ToolsDataConfigurator configurator = new ToolsDataConfigurator(ToolsViewType.MergeToolsView);
                // A fresh config folder starts with no merge tools.
                Assert.Empty(configurator.Tools);

                // Two blank tools at indexes 0 and 1; index 1 is filled in, moved to the head (it
                // becomes 0 and the blank one becomes 1), and the blank one is removed. Moving
                // index 0 to the head leaves the single tool where it is.
                configurator.AddNewTool();
                configurator.AddNewTool();
                configurator[1].FileExtensions = ".png;.jpg";
                configurator[1].FileType = EnumRevisionType.Binary;
                configurator[1].Tools = new[] { ToolCommandParser.GetToolCommand(kdiff3.ExecutableName, kdiff3.Arguments) };
                configurator.MoveToolToHead(1);
                configurator.RemoveTool(1);
                configurator.MoveToolToHead(0);
                // GetData turns the edited list into the form the client config saves.
                ClientConfig.Get().Save(configurator.GetData());

                // A new configurator rereads the config from disk, which proves the save went
                // through.
                ToolData saved = Assert.Single(new ToolsDataConfigurator(ToolsViewType.MergeToolsView).Tools);
                Assert.IsType<MergeToolData>(saved);
                Assert.Equal(".png;.jpg", ToolDataView.GetColumnText(saved,
                    PlasticLocalization.GetString(PlasticLocalization.Name.TypeSuffixColumn)));

                // The merge command column is parsed back into program and arguments, giving the
                // program from the factory's KDiff3 entry.
                ToolCommand command = ToolCommandParser.GetToolCommand(ToolDataView.GetColumnText(saved,
                    PlasticLocalization.GetString(PlasticLocalization.Name.MergeCommandColumn)));
                Assert.Equal("kdiff3", command.Program);
                Assert.StartsWith("-b \"@basefile\"", command.Arguments);
                // The diff tools stay empty, so saving merge tools didn't touch them.
                Assert.Empty(new ToolsDataConfigurator(ToolsViewType.DiffToolsView).Tools);
            });
        }

        [Fact]
        public void InternalDiffToolShowsTheDefaultCommandAndToolPathsAreChecked()
        {
            // A text diff tool for any extension that names the internal tool instead of a
            // program.
            DiffToolData internalTool = new DiffToolData
            {
                FileExtensions = ToolDataView.ANY_EXTENSION,
                FileType = EnumRevisionType.Text,
                Tools = new[] { "$internal_tool" }
            };

            // With ANY_EXTENSION and a Text type, the suffix column shows "$text".
            Assert.Equal("$text", ToolDataView.GetColumnText(internalTool,
                PlasticLocalization.GetString(PlasticLocalization.Name.TypeSuffixColumn)));

            // "$internal_tool" expands in the command column to the GUI executable followed by
            // xmerge arguments.
            ToolCommand command = ToolCommandParser.GetToolCommand(ToolDataView.GetColumnText(internalTool,
                PlasticLocalization.GetString(PlasticLocalization.Name.DiffCommandColumn)));
            Assert.Equal(DiffMergeToolConfig.GetPlasticGuiExecutableName(), command.Program);
            Assert.StartsWith("xmerge -s=\"@sourcefile\"", command.Arguments);

            // A real empty file shows IsValidToolPath accepting an existing path and rejecting the
            // same path with ".missing" appended.
            string tool = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(tool, string.Empty);
            try
            {
                Assert.True(ToolCommandParser.IsValidToolPath(new ExistFile(), tool));
                Assert.False(ToolCommandParser.IsValidToolPath(new ExistFile(), tool + ".missing"));
            }
            finally
            {
                File.Delete(tool);
            }
        }
    }
}
