/*
 * Checks creating projects, sessions and tasks, numbering their ids, and moving a session between
 * projects, all against real folders. Each test instance gets its own projects folder, which
 * Dispose deletes, so tests never see each other's files. TwoProjectsAndASession builds the
 * starting state for the three MoveSession tests: two projects, one session in the first, and that
 * session's folder filled with four media files. Each media file holds its own name as text, so a
 * moved file can be matched to the one it came from.
 */
using SketchmanStudio;
using UsabilityStudio;
using UsabilityStudio.Data_Classes;
using Xunit;

/// <summary>
/// The folder-based project model. Paths are joined the way ProjectRepository joins them, so the
/// files stand where the code looks for them on any system.
/// </summary>
public class ProjectFolderTests : IDisposable
{
    /// <summary>
    /// The folder ends with a separator because SessionFolder and the assertions append names to it
    /// directly; the GUID makes the folder unique to each test instance.
    /// </summary>
    private readonly CodecSettings settings = new CodecSettings { PathForProjects = Path.Combine(TestFolders.Root, "projects-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar };
    // Media names of a session as MoveSession lists them.
    private static readonly string[] media = { "xrXkBdD0GoA=", "guZths2cRsk=", "Rv0L8gHzlRQ=", "JLCKGb8sOyA=" };

    public void Dispose()
    {
        // The recursive delete removes everything a test made, including moved session folders.
        Directory.Delete(settings.PathForProjects, true);
    }

    /// <summary>
    /// The trailing backslash lets a media name be appended straight onto the result.
    /// </summary>
    private string SessionFolder(USProject project, USSession session) => settings.PathForProjects + project.folderName + "\\" + session.folderName + "\\";

    [Fact]
    public void ProjectsSessionsAndTasksGetFoldersIdsAndNumbers()
    {
        var projects = new List<USProject>();
        // CreateProject is expected to add the new project to the list it is given and to create
        // its folder; id 3 is used again below when the next free id is checked.
        USProject project = ProjectRepository.CreateProject(settings, projects, 3, "Shop", "checkout");
        Assert.Same(project, Assert.Single(projects));
        Assert.True(Directory.Exists(settings.PathForProjects + "\\" + project.folderName));

        USSession session = ProjectRepository.CreateSession(settings, project, 5, "First", "");
        Assert.Same(session, Assert.Single(project.sessions));
        // The session's folder is expected inside its project's folder.
        Assert.True(Directory.Exists(settings.PathForProjects + project.folderName + "\\" + session.folderName));

        Assert.True(ProjectRepository.AddTask(session, 2, "Find a product"));
        Assert.True(ProjectRepository.AddTask(session, 5, "Pay"));
        // Task numbers run 1, 2 in the order the tasks were added, whatever id was passed (2, then
        // 5), and every task's TestId is 5, the session's id.
        Assert.Equal(new[] { 1, 2 }, session.Tasks.Select(x => x.Number));
        Assert.All(session.Tasks, x => Assert.Equal(5, x.TestId));

        ProjectRepository.CreateProject(settings, projects, 7, "Blog", "");
        ProjectRepository.CreateSession(settings, projects[1], 9, "Second", "");
        // A next free id is one past the highest id in use: projects 3 and 7 give 8, sessions 5
        // and 9 give 10, tasks 2 and 5 give 6, and an empty project list gives 1.
        Assert.Equal(8, ProjectRepository.NextFreeProjectId(projects));
        Assert.Equal(10, ProjectRepository.NextFreeSessionId(projects));
        Assert.Equal(6, ProjectRepository.NextFreeTaskId(projects));
        Assert.Equal(1, ProjectRepository.NextFreeTaskId(new List<USProject>()));

        Assert.True(ProjectRepository.ProjectNameTaken("Shop", projects));
        // The name check is case-sensitive, so "shop" does not match "Shop".
        Assert.False(ProjectRepository.ProjectNameTaken("shop", projects));
    }

    private (USProject source, USProject target, USSession session) TwoProjectsAndASession()
    {
        var projects = new List<USProject>();
        USProject source = ProjectRepository.CreateProject(settings, projects, 1, "Source", "");
        USProject target = ProjectRepository.CreateProject(settings, projects, 2, "Target", "");
        USSession session = ProjectRepository.CreateSession(settings, source, 4, "Moved", "");
        // The session folder is made here explicitly so the media files can be written into it.
        Directory.CreateDirectory(SessionFolder(source, session));
        // The same StringTable.__ds call is used when writing and when reading, so file names
        // match whatever it returns.
        foreach (string name in media) File.WriteAllText(SessionFolder(source, session) + StringTable.__ds(name), name);
        return (source, target, session);
    }

    [Fact]
    public void MoveSessionMovesFilesAndListsAndRemovesTheSourceFolder()
    {
        var (source, target, session) = TwoProjectsAndASession();

        Assert.True(ProjectRepository.MoveSession(settings, source, target, session));

        foreach (string name in media) Assert.Equal(name, File.ReadAllText(SessionFolder(target, session) + StringTable.__ds(name)));
        Assert.Empty(source.sessions);
        Assert.Same(session, Assert.Single(target.sessions));
        // With nothing but media files in it, the emptied source folder is expected to be gone
        // after the move.
        Assert.False(Directory.Exists(SessionFolder(source, session)));
    }

    [Fact]
    public void MoveSessionKeepsTheSourceFolderWhenItHoldsAnotherFile()
    {
        var (source, target, session) = TwoProjectsAndASession();
        // Inside the folder on any system: here the joined name is one folder name, not a path.
        string notes = Path.Combine(SessionFolder(source, session), "notes.txt");
        // MoveSession does not move this file, so the source folder must stay.
        File.WriteAllText(notes, "kept");

        Assert.True(ProjectRepository.MoveSession(settings, source, target, session));

        foreach (string name in media) Assert.True(File.Exists(SessionFolder(target, session) + StringTable.__ds(name)));
        Assert.Same(session, Assert.Single(target.sessions));
        // The extra file keeps its content where it was, while the session is still listed under
        // the target.
        Assert.Equal("kept", File.ReadAllText(notes));
    }

    [Fact]
    public void MoveSessionStopsBeforeTheListsWhenTheTargetHoldsAFile()
    {
        var (source, target, session) = TwoProjectsAndASession();
        // Making the target session folder ahead of time, with one media name already in it, makes
        // the move collide on that file.
        Directory.CreateDirectory(settings.PathForProjects + target.folderName + "\\" + session.folderName);
        File.WriteAllText(SessionFolder(target, session) + StringTable.__ds(media[2]), "already there");

        // The collision is expected to surface as an IOException or a subtype thrown out of
        // MoveSession, not as a false result.
        Assert.ThrowsAny<IOException>(() => ProjectRepository.MoveSession(settings, source, target, session));

        // The throw comes before the session lists change, so the session stays in the source and
        // the target's list stays empty.
        Assert.Same(session, Assert.Single(source.sessions));
        Assert.Empty(target.sessions);
        // The file already at the target is not overwritten.
        Assert.Equal("already there", File.ReadAllText(SessionFolder(target, session) + StringTable.__ds(media[2])));
    }
}
