/*
 * Tests the repositories table definition: the Name-column comparer taken from
 * BuildColumnComparers and the cell renderer from BuildCellRenderFunction, both applied to a
 * server list that includes a removed repository.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Home.Repositories;
using Xunit;

namespace PlasticGui.Tests.Home
{
    [Collection("PlasticAPI")]
    public class RepositoriesTableTests
    {
        [Fact]
        public void RepositoriesAreSortedByNameAndADeletedOneIsRenderedDisabled()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                Plastic.API.CreateRepository(env.Server, "game");
                // "art" is created and removed at once, so it appears only as a deleted
                // repository.
                Plastic.API.RemoveRepository(Plastic.API.CreateRepository(env.Server, "art"));
                Plastic.API.CreateRepository(env.Server, "engine");

                // Passing false keeps the removed repository in the list;
                // RepositoryOperationsTests expects true to leave removed ones out.
                List<RepositoryInfo> repositories = new List<RepositoryInfo>(
                    Plastic.API.GetAllRepositories(env.Server, false));
                string nameColumn = PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn);
                // Comparers are keyed by the localized column header, so the lookup has to use the
                // same localized string.
                repositories.Sort(RepositoriesTableDefinition.BuildColumnComparers()[nameColumn]);

                // "art" would sort first by name, but as the deleted one it is expected last,
                // after the live repositories in name order.
                Assert.Equal(new[] { "engine", "game", "art" }, repositories.ConvertAll(r => r.Name));

                System.Func<string, int, IList<RepositoryInfo>, PlasticTableCell> render =
                    RepositoriesTableDefinition.BuildCellRenderFunction();
                // The renderer takes the column, a row index and the list; after sorting, index 0
                // is "engine" and index 2 is "art".
                PlasticTableCell live = render(nameColumn, 0, repositories);
                PlasticTableCell deleted = render(nameColumn, 2, repositories);

                Assert.Equal(PlasticTableCell.ImageType.Repository, live.Image);
                Assert.Equal(PlasticTableCell.ColorType.Default, live.Color);
                // Only the prefix is checked: the name followed by " (".
                Assert.StartsWith("art (", deleted.Text);
                Assert.Equal(PlasticTableCell.ImageType.DeletedRepository, deleted.Image);
                Assert.Equal(PlasticTableCell.ColorType.Disabled, deleted.Color);
            }
        }
    }
}
