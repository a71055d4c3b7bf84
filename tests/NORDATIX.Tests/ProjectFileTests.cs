/*
 * Saves projects through ProjectService to unique temp files, loads them back and checks the
 * recent-files list, then exercises UserService's login cache. Every test restores what it
 * changes. Project files are deleted and removed from the recent list, and the cache file is
 * written back or deleted as it was before.
 */
using System.Xml;
using System.Xml.Linq;
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Models.UISetting;
using NORDATIX.Program.Services;
using NORDATIX.Program.ViewModels.Nodes;
using Xunit;

namespace NORDATIX.Tests;

/// <summary>
/// The encrypted project file, the recent-files list and the encrypted user cache.
/// </summary>
public class ProjectFileTests
{
    /// <summary>
    /// A new Guid on each call keeps repeated or parallel runs from sharing a file.
    /// </summary>
    private static string TempProject() => Path.Combine(Path.GetTempPath(), $"nordatix_tests_{Guid.NewGuid()}.nvproj");

    /// <summary>
    /// Passes author 7, code hidden and 3D closed, which the load test expects back, with an empty
    /// node list.
    /// </summary>
    private static string Save(ProjectService service, string path, Guid id, UserUISetting setting = null) =>
        service.SaveProject(id, 7, true, false, new List<NodeItemViewModelBase>(), setting,
            new WorkPlaceViewSetting { Scale = 1.5, OffsetX = 10, OffsetY = 20 }, path);

    [Fact]
    public void SavedProject_LoadsBackAndIsNotReadableOnDisk()
    {
        var path = TempProject();
        var service = new ProjectService();
        var id = Guid.NewGuid();
        var nodeId = Guid.NewGuid();
        var setting = new UserUISetting
        {
            Title = "Форма",
            MainGrid = new GridUISet { RowCount = 2, Inputs = { new InputUISet { NodeId = nodeId, NodeType = NodeType.Number, Row = 1 } } }
        };
        try
        {
            // SaveProject returns the path it wrote to, and the file does not parse as XML, so the
            // content is not stored as plain XML.
            Assert.Equal(path, Save(service, path, id, setting));
            Assert.ThrowsAny<XmlException>(() => XDocument.Load(path));

            var project = service.LoadProject(path);
            Assert.Equal(id, project.Id);
            Assert.Equal(7, project.AuthorId);
            Assert.True(project.IsCodeHide);
            Assert.False(project.Is3DOpen);
            Assert.Empty(project.Nodes);
            Assert.Equal("Форма", project.UserUISetting.Title);
            Assert.Equal(nodeId, project.UserUISetting.MainGrid.Inputs.Single().NodeId);
            Assert.Equal(1, project.UserUISetting.MainGrid.Inputs.Single().Row);
            Assert.Equal(1.5, project.WorkPlaceSetting.Scale);
            Assert.Equal(20, project.WorkPlaceSetting.OffsetY);
        }
        finally
        {
            File.Delete(path);
            // Also drops the path that saving added to the recent list.
            service.RemovePath(path);
        }
    }

    [Fact]
    public void RecentFiles_PutTheNewestFirst_AndRemovePathDropsOne()
    {
        var first = TempProject();
        var second = TempProject();
        var service = new ProjectService();
        try
        {
            Save(service, first, Guid.NewGuid());
            Save(service, second, Guid.NewGuid());
            // The newest save comes first.
            Assert.Equal(new[] { second, first }, service.ShowAllProjects().Take(2).ToArray());

            // Saving first again moves it back to the front.
            Save(service, first, Guid.NewGuid());
            Assert.Equal(new[] { first, second }, service.ShowAllProjects().Take(2).ToArray());

            // After first is removed, second moves up to the front.
            service.RemovePath(first);
            Assert.DoesNotContain(first, service.ShowAllProjects().ToList());
            Assert.Equal(second, service.ShowAllProjects().First());
        }
        finally
        {
            File.Delete(first);
            File.Delete(second);
            service.RemovePath(first);
            service.RemovePath(second);
        }
    }

    [Fact]
    public void UserCache_KeepsTheLoginEncryptedUntilCleared()
    {
        var cache = SettingService.GetUserFromCache();
        // Keeps the bytes of any existing cache so the real cache is restored after the test.
        var before = File.Exists(cache) ? File.ReadAllBytes(cache) : null;
        var service = new UserService();
        try
        {
            service.SaveLoginPasswordToCache("tester", "p@ssw0rd");
            // The password must not appear anywhere in the file's text.
            Assert.DoesNotContain("p@ssw0rd", File.ReadAllText(cache));
            var user = service.GetLoginPasswordFromCache();
            Assert.Equal("tester", user.Username);
            Assert.Equal("p@ssw0rd", user.Password);

            // After the settings are cleared, the cache yields no user.
            service.ClearUserSettings();
            Assert.Null(service.GetLoginPasswordFromCache());
        }
        finally
        {
            if (before is null)
                File.Delete(cache);
            else
                File.WriteAllBytes(cache, before);
        }
    }
}
