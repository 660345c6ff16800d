/*
 * Stores projects, sessions, tasks and per-session settings through the application's database
 * object, and keeps matching folders on disk under the configured projects path.
 * SeedDefaultCatalog fills the shared Catalog schema, and SaveSettingsFile uses that schema to
 * create or update the tables when it opens the database file, so seeding has to happen first.
 * Insert methods fill placeholder templates, execute them, look up the newest id and reload that
 * row. Load methods build objects from result rows by column position and chain downward: a
 * project loads its sessions, and each session loads its tasks and its settings, inserting default
 * settings when none are stored. The methods that take USProject, USSession and CodecSettings work
 * only on in-memory lists and folders and never touch the database. Database-backed methods reach
 * the database through System.Windows.Application.Current cast to App.
 */
using System.Collections.Generic;
using System.IO;
using UsabilityStudio.Classes;
using UsabilityStudio.Data_Classes;
using System.Linq;
using System.Windows.Forms;
using System;
using SketchmanStudio;
using UsabilityStudio.ServiceClasses;

namespace UsabilityStudio
{
    /// <summary>
    /// Static holder for every persistence helper. The only state it keeps is the Catalog schema
    /// field, which SeedDefaultCatalog and SaveSettingsFile share.
    /// </summary>
    public static class ProjectRepository
    {
        /// <summary>
        /// Appends four table definitions to Catalog and returns without touching the database.
        /// Each call adds another full set, because the tables are added to the list with no check
        /// for existing ones.
        /// </summary>
        public static void SeedDefaultCatalog()
        {
            // Each table's name and column names are read from StringTable. Several column names
            // are the same StringTable entry used in more than one table.
            var projectsTable = new DatabaseSchema.TableDefinition { tableName = StringTable.__ds("V9xDOgDsE2LyvyVEWqRU8A==") };
            // In all four tables the first column is an identity column that is both the primary
            // key and auto-incremented. The Last*Id helpers depend on the database assigning this
            // value.
            projectsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("t/alPz4UzbM="), itemType = DatabaseSchema.ColumnType.Identity, isPrimaryKey = true, isAutoIncrement = true });
            projectsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("fm45HaNGS0o="), itemType = DatabaseSchema.ColumnType.Text });
            projectsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("ouyQxSVvOpRQFqKNPg0mdA=="), itemType = DatabaseSchema.ColumnType.Text });
            projectsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("UOkF2XxYzRMDXMDxJEt/sA=="), itemType = DatabaseSchema.ColumnType.Text });
            Catalog.tables.Add(projectsTable);

            // In the second table, the numeric columns get a default of "0" while the text columns
            // get no default.
            var sessionsTable = new DatabaseSchema.TableDefinition { tableName = StringTable.__ds("xClQE7bROC/yvyVEWqRU8A==") };
            sessionsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("t/alPz4UzbM="), itemType = DatabaseSchema.ColumnType.Identity, isPrimaryKey = true, isAutoIncrement = true });
            sessionsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("fm45HaNGS0o="), itemType = DatabaseSchema.ColumnType.Text });
            // The same column-name entry also appears in the third table at its second column.
            sessionsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("dTNuu+XwDYYJorgAvUDWjg=="), itemType = DatabaseSchema.ColumnType.Integer, defaultValue = "0" });
            sessionsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("ouyQxSVvOpRQFqKNPg0mdA=="), itemType = DatabaseSchema.ColumnType.Text });
            sessionsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("0rnCHk4LUzMHTCDU2SQVwQ=="), itemType = DatabaseSchema.ColumnType.SmallInteger, defaultValue = "0" });
            sessionsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("1aDqZiIIzNPyvyVEWqRU8A=="), itemType = DatabaseSchema.ColumnType.Integer, defaultValue = "0" });
            sessionsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("MmihB5c+4A0="), itemType = DatabaseSchema.ColumnType.Integer, defaultValue = "0" });
            sessionsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("+DQUNIc9C2byvyVEWqRU8A=="), itemType = DatabaseSchema.ColumnType.BigInteger, defaultValue = "0" });
            sessionsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("UOkF2XxYzRMDXMDxJEt/sA=="), itemType = DatabaseSchema.ColumnType.Text });
            Catalog.tables.Add(sessionsTable);

            // In the third table, every column after the identity and the two text columns
            // defaults to "0", including BigInteger and Real columns.
            var tasksTable = new DatabaseSchema.TableDefinition { tableName = StringTable.__ds("7HUOMTeW/Y4=") };
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("t/alPz4UzbM="), itemType = DatabaseSchema.ColumnType.Identity, isPrimaryKey = true, isAutoIncrement = true });
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("dTNuu+XwDYYJorgAvUDWjg=="), itemType = DatabaseSchema.ColumnType.Integer, defaultValue = "0" });
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("ymEwjGAz+bcJorgAvUDWjg=="), itemType = DatabaseSchema.ColumnType.Integer, defaultValue = "0" });
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("fm45HaNGS0o="), itemType = DatabaseSchema.ColumnType.Text });
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("ouyQxSVvOpRQFqKNPg0mdA=="), itemType = DatabaseSchema.ColumnType.Text });
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("+DQUNIc9C2YnDWPX1UsbAA=="), itemType = DatabaseSchema.ColumnType.BigInteger, defaultValue = "0" });
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("+DQUNIc9C2afXaOF1Cs2Yw=="), itemType = DatabaseSchema.ColumnType.BigInteger, defaultValue = "0" });
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("1aDqZiIIzNPyvyVEWqRU8A=="), itemType = DatabaseSchema.ColumnType.BigInteger, defaultValue = "0" });
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("juNkMMC/WQHyvyVEWqRU8A=="), itemType = DatabaseSchema.ColumnType.Integer, defaultValue = "0" });
            tasksTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("5G+dPmRJS9o="), itemType = DatabaseSchema.ColumnType.Real, defaultValue = "0" });
            Catalog.tables.Add(tasksTable);
            
            // In the fourth table, none of the columns after the identity column has a default
            // value, so an insert that leaves one out gets whatever the database uses for a
            // missing value.
            var settingsTable = new DatabaseSchema.TableDefinition { tableName = StringTable.__ds("/zg9ILKfM27bCjYQMNKWCQ==") };
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("t/alPz4UzbM="), itemType = DatabaseSchema.ColumnType.Identity, isPrimaryKey = true, isAutoIncrement = true });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("ymEwjGAz+bcJorgAvUDWjg=="), itemType = DatabaseSchema.ColumnType.Integer, defaultValue = "0" });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("yqDvHISlyaie6agWIjUcXANcwPEkS3+w"), itemType = DatabaseSchema.ColumnType.Real });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("wdUp1gwYntwj3GnjBziyKQ=="), itemType = DatabaseSchema.ColumnType.SmallInteger });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("QlQ8dopEH8xpJX2mVBjDHTNQ1oBoxsOy"), itemType = DatabaseSchema.ColumnType.SmallInteger });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("DI5BNjolSp4+XKXzF4sAkvK/JURapFTw"), itemType = DatabaseSchema.ColumnType.SmallInteger });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("9f1FIut0wHJG17aRKNOjVQ=="), itemType = DatabaseSchema.ColumnType.Text });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("H595z/Y6h/NRyZIPgiNu8kuGzYdy7V3m"), itemType = DatabaseSchema.ColumnType.Text });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("A8DAkOoN9MBJcXPg7Lj4S/K/JURapFTw"), itemType = DatabaseSchema.ColumnType.Text });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("E6D3HEfpaNhpewMWuUQHeg=="), itemType = DatabaseSchema.ColumnType.SmallInteger });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("7o2G2qqXRTrxb/IcnuVRaQ=="), itemType = DatabaseSchema.ColumnType.Text });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("GND5/oLQ4ZM="), itemType = DatabaseSchema.ColumnType.Integer });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("wiOcvJHEM60="), itemType = DatabaseSchema.ColumnType.Real });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("6l+/hrRVi4E="), itemType = DatabaseSchema.ColumnType.Real });
            settingsTable.items.Add(new DatabaseSchema.ColumnDefinition { itemName = StringTable.__ds("0x4iD2PMKXh+sIIhSJ+zZw=="), itemType = DatabaseSchema.ColumnType.SmallInteger });
            Catalog.tables.Add(settingsTable);
        }
        /// <summary>
        /// Opens the database at a fixed path under the data folder, which is made first if it is
        /// missing. An existing file has its tables updated to match Catalog. A new file is created
        /// and its tables are built from Catalog. Run SeedDefaultCatalog before this method, or
        /// Catalog holds no tables.
        /// </summary>
        public static void SaveSettingsFile(Database database)
        {
            // The path is the data folder that GetDataPath returns for one StringTable entry, with
            // a second StringTable entry appended as the file part.
            string settingsPath = AppFolders.GetDataPath(StringTable.__ds("M9zx1AhvHh/aqy0pyo+uw/K/JURapFTw")) + StringTable.__ds("svEgoEGWDEoplWra0IyrH2tth4MGLk+c");
            // The parent directory has to exist before File.Exists and File.Create can work on the
            // path.
            AppFolders.EnsureDirectory(Path.GetDirectoryName(settingsPath));
            if (File.Exists(settingsPath))
            {
                database.Open(settingsPath);
                Catalog.UpdateTables(database);
            }
            else
            {
                // File.Create returns an open FileStream. Closing it straight away releases the
                // handle so database.Open can use the new empty file.
                File.Create(settingsPath).Close();
                database.Open(settingsPath);
                // CreateTables runs only for a newly created file. An existing file goes through
                // UpdateTables instead.
                Catalog.CreateTables(database);
            }
        }

        /// <summary>
        /// Inserts a project, then returns the reloaded row, or null. Null comes back when the
        /// statement fails, when the reload finds nothing, or when the reloaded name differs from
        /// the name passed in. On success it also makes the project's folder under PathForProjects.
        /// </summary>
        public static Workspace InsertProject(Workspace project)
        {
            // The template comes from two StringTable parts joined by ") " and closed with ")".
            // Its {name}, {description} and {directory} placeholders are filled below.
            string query = StringTable.__ds("OzEZe2vDhdiQe79NoI2se23eCZBo9yATabTXoI/mxjMhg/8F520PW3Ptu5T72VgVMAyVlybJU3g=") + ") " + StringTable.__ds("jfgrlGl4CvrETsAjpLoP9Lh3wMtzLm5s62Sr8es7ZLFKABDbaufqJV3XbsSQpao3") + ")";
            // Text values pass through ValueEscaper.Escape before substitution. LoadProject
            // applies Unescape when it reads them back.
            query = query.Replace("{name}", ValueEscaper.Escape(project.name));
            query = query.Replace("{description}", ValueEscaper.Escape(project.description));
            query = query.Replace("{directory}", ValueEscaper.Escape(project.directory));

            App app = ((App)System.Windows.Application.Current);
            if (app.database.Execute(query))
            {
                // The new id is found by asking the database for the last projects id rather than
                // being returned by Execute. This assumes no other insert into that table happens
                // between the two calls.
                var projectId = LastProjectId();
                // Reloading goes through LoadProject, so the returned object also carries its
                // (empty) session list and the stored directory value.
                var createdProject = LoadProject(projectId);
                if (createdProject == null) return null;
                // The folder is PathForProjects joined directly to the stored directory string,
                // with no separator added here.
                AppFolders.EnsureDirectory(app.settings.PathForProjects + createdProject.directory);
                // Comparing the reloaded name with the requested one guards against the last id
                // pointing at some other row. A mismatch falls through and returns null.
                if (createdProject.name == project.name) return createdProject;
            }
            return null;
        }
        /// <summary>
        /// Rewrites the name, description and directory of the project row with project.id, and
        /// returns Execute's result.
        /// </summary>
        public static bool UpdateProject(Workspace project)
        {
            // The id is added as text after the template and then closed with a single quote.
            string query = StringTable.__ds("1vlHBwusDjZX3EM6AOwTYpo5pBw2wFSS7swICEbfthtuiAGh1rMQ7ng5iQkuvH3lTNxTu0PfSxAoxnAhsfrI+zrm/VX+JIY9tl0/y4Fx8pDLmXyY7a2GhVDpBdl8WM0TQoRc5ctGZLmF3s+6rqG4TPK/JURapFTw") + project.id.ToString() + "'";
            query = query.Replace("{name}", ValueEscaper.Escape(project.name));
            query = query.Replace("{description}", ValueEscaper.Escape(project.description));
            query = query.Replace("{directory}", ValueEscaper.Escape(project.directory));

            App app = ((App)System.Windows.Application.Current);
            return app.database.Execute(query);
        }
        /// <summary>
        /// Loads one project by id and returns it with its sessions attached, or null when no row
        /// matches. Only the first result row is used.
        /// </summary>
        public static Workspace LoadProject(int id)
        {
            App app = ((App)System.Windows.Application.Current);
            Workspace project = null;

            // The id is appended to the StringTable statement and followed by a closing quote.
            System.Data.DataTable table = app.database.Select(StringTable.__ds("AhmDVOHHqFERkZIuSplNSI3TiaRI2QppQMjkzAv0Tisj1nf5DCM8jw+gsGnRPyWr/hAQ2ouEJzTfCNytXQi5yPK/JURapFTw") + id.ToString() + "'");
            // A null table and an empty table both leave project null.
            if (table != null && table.Rows.Count > 0)
            {
                // The row is read by position: 0 id, 1 name, 2 description, 3 directory. Changing
                // the column order of the stored statement would change these fields. The id goes
                // through int.Parse, so a non-numeric value throws FormatException.
                project = new Workspace()
                {
                    id = int.Parse(table.Rows[0].ItemArray[0].ToString()),
                    name = ValueEscaper.Unescape(table.Rows[0].ItemArray[1].ToString()),
                    description = ValueEscaper.Unescape(table.Rows[0].ItemArray[2].ToString()),
                    directory = ValueEscaper.Unescape(table.Rows[0].ItemArray[3].ToString()),
                };
                // LoadSessionsForProject receives this same Workspace, so every loaded session's
                // parentProject refers back to the object returned here.
                project.Sessions = LoadSessionsForProject(project);
            }
            return project;
        }
        /// <summary>
        /// Gives the session a new folder name and creates that folder. The name is the upper-cased
        /// hash of "SESSION", the session name, and the current date and time formatted with the
        /// current culture's long formats. Call this before InsertSession, which stores
        /// session.directory, and only after parentProject is set, because SessionFolderPath reads
        /// it.
        /// </summary>
        public static void AssignSessionDirectory(Session session)
        {
            // Two calls for the same name give the same directory whenever the long date and time
            // strings come out identical, since the rest of the hashed text is fixed.
            session.directory = CursorStateParser.ComputeHash("SESSION" + session.name + DateTime.Now.ToLongDateString() + DateTime.Now.ToLongTimeString()).ToUpper();
            AppFolders.EnsureDirectory(SessionFolderPath(session));
        }
        /// <summary>
        /// Loads all project rows and then attaches each project's sessions. It returns an empty
        /// list when the query gives no rows or a null table.
        /// </summary>
        public static List<Workspace> LoadProjects()
        {
            App app = ((App)System.Windows.Application.Current);
            List<Workspace> projects = new List<Workspace>();

            System.Data.DataTable table = app.database.Select(StringTable.__ds("f32KE+41rIaJVGvyowlENUjOVSmZOc1ZbALz0QjSpDU1edVt2N6LPvdJ1l8DwDkeuSkQ73xpqki1NlYer8322pvbNwoyNrveIOQqhCiXV44="));
            if (table != null && table.Rows.Count > 0)
            {
                // Rows become Workspace objects in the order the table returns them, using the
                // same column positions as LoadProject.
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    Workspace project = new Workspace()
                    {
                        id = int.Parse(table.Rows[row].ItemArray[0].ToString()),
                        name = ValueEscaper.Unescape(table.Rows[row].ItemArray[1].ToString()),
                        description = ValueEscaper.Unescape(table.Rows[row].ItemArray[2].ToString()),
                        directory = ValueEscaper.Unescape(table.Rows[row].ItemArray[3].ToString()),
                    };
                    projects.Add(project);
                }
            }
            // Sessions are loaded in a second pass, only after every project row has been read.
            foreach (var project in projects) project.Sessions = LoadSessionsForProject(project);
            return projects;
        }
        /// <summary>
        /// Builds a statement from a StringTable prefix, the project id and a closing quote, and
        /// returns Execute's boolean result directly.
        /// </summary>
        public static bool ProjectHasId(Workspace project)
        {
            App app = ((App)System.Windows.Application.Current);
            return app.database.Execute(StringTable.__ds("zEVMr9bLtOcdpZZl/i+tQAnS/rs4mvSmoP9vP3lZ33RZTHPmthsdrw==") + project.id.ToString() + "'");
        }
        /// <summary>
        /// Inserts a session row linked to session.parentProject. It then reloads the newest
        /// session, makes its folder inside the parent project's folder, and returns it only if the
        /// name matches. It returns null if the statement fails, the reload finds nothing, or the
        /// names differ.
        /// </summary>
        public static Session InsertSession(Session session)
        {
            string query = StringTable.__ds("OzEZe2vDhdgn8jIMCnf5x28juh4P1sNNOt9BrjCQ3fyPeQNygcqJPvR6s3dOT2eV5mooUs2IRoMImQMrtkAKzuiY7clgrvfLnXRf2NtuqQY9mSj9OAlQ7K/3DAMjcZpH5F46hHiAp+tcQtTWfqPlCfK/JURapFTw") + ") " + StringTable.__ds("jfgrlGl4CvrETsAjpLoP9Fod5V7OjF9LjHntoh2LXP1OscdHGj9e+mNUFI0WlgPpeTk9bYhbtrw1/PoMwE/aOvt6FOA8St1abHEv7A+XJuWrbm9nEsZHEEGuvdYqa9d2D4VBMJIzwAVeJlm7vaVZhRmkVyqKyS0M") + ")";
            query = query.Replace("{name}", ValueEscaper.Escape(session.name));
            // parentProject must be set, because its id goes into the {projectId} placeholder.
            query = query.Replace("{projectId}", session.parentProject.id.ToString());
            query = query.Replace("{description}", ValueEscaper.Escape(session.description));
            // The session type is stored as the integer value of its enum.
            query = query.Replace("{sessionType}", ((int)session.sessionType).ToString());
            query = query.Replace("{duration}", session.duration.ToString());
            // The {userId} placeholder is always filled with 0.
            query = query.Replace("{userId}", "0");
            // The placeholder key for the session date is itself read from StringTable. It
            // receives session.dateTime converted by CursorStateParser.ToTimestamp.
            query = query.Replace(StringTable.__ds("Qa691ipr13ZBmoALF4t8uA=="), CursorStateParser.ToTimestamp(session.dateTime).ToString());
            query = query.Replace("{directory}", ValueEscaper.Escape(session.directory));

            App app = ((App)System.Windows.Application.Current);
            if (app.database.Execute(query))
            {
                // This follows the InsertProject pattern: reload the last inserted session, create
                // its folder inside the parent project's folder, and return it only if the name
                // matches.
                var sessionId = LastSessionId();
                var createdSession = LoadSession(sessionId);
                if (createdSession == null) return null;
                AppFolders.EnsureDirectory(app.settings.PathForProjects + createdSession.parentProject.directory + "\\" + createdSession.directory);
                if (createdSession.name == session.name) return createdSession;
            }
            return null;
        }
        /// <summary>
        /// Rewrites the session row that has session.id. When that succeeds it also writes the
        /// attached settings record, and it returns true only when the session statement reports
        /// success.
        /// </summary>
        public static bool UpdateSession(Session session)
        {
            string template = StringTable.__ds("1vlHBwusDjbEKVATttE4L5o5pBw2wFSS7swICEbfthtuiAGh1rMQ7tskcfc+yLIJ9X6sieI2RWJ1M2675fANhm59JllS515zElrCs79dKDw23R15v5IP88QqY7ZHawLUIHxX/Al5XzfJmnQA13Ns6hCTv9xZB0Y8jYhyCvtpkcDr+dbg3fetFB8qBhA/BtUOEebPfySkohOTQEYM+sJDIbFcWet3TMlN+YWXhpL30+kgVxrYA73cA2448S+9xeNfvW+Vd2e92/gYCYGWKUiqW8mCpkDA6gH2JX+rxzh0hDteJlm7vaVZhXRBCCyY7KFxPZhtlHawGpFV8QX+hRsWMQ==");
            // The "{{ID}}" marker is replaced before any user-supplied value is substituted, so
            // text inside a name or description cannot be read as that marker.
            string query = template.Replace("{{ID}}", session.id.ToString());
            query = query.Replace("{name}", ValueEscaper.Escape(session.name));
            query = query.Replace("{projectId}", session.parentProject.id.ToString());
            query = query.Replace("{description}", ValueEscaper.Escape(session.description));
            query = query.Replace("{sessionType}", ((int)session.sessionType).ToString());
            query = query.Replace("{duration}", session.duration.ToString());
            query = query.Replace("{userId}", "0");
            query = query.Replace(StringTable.__ds("Qa691ipr13ZBmoALF4t8uA=="), CursorStateParser.ToTimestamp(session.dateTime).ToString());
            query = query.Replace("{directory}", ValueEscaper.Escape(session.directory));

            App app = ((App)System.Windows.Application.Current);
            if (app.database.Execute(query))
            {
                // The session statement has to succeed first. UpdateSettingsRecord returns without
                // doing anything when sessionSettings is null.
                UpdateSettingsRecord(session.sessionSettings);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Inserts a settings row for session.id built from session.sessionSettings. When that
        /// property is null, it first assigns the session a CursorType made from the application's
        /// default session settings. It ignores Execute's result and returns null on every path, so
        /// callers get the stored row through LoadSessionSettings.
        /// </summary>
        public static Session InsertSessionSettings(Session session)
        {
            App app = ((App)System.Windows.Application.Current);
            // The statement is built from several StringTable segments joined in order, with ") "
            // between the column part and the value part, and a closing ")".
            string query = StringTable.__ds("OzEZe2vDhdgn8jIMCnf5x0Edp30WH2+hSaTus+2gQjZBc0PYsiYvBmg2Zkq6z3WI6sy5/rErVs47XSi8jiQZJUCPtcsHZ9Dq");
            query += StringTable.__ds("krmrLicVdHDdJOrYFI3oUWurs4VxI+aO0xQJWlob0tEMdnE2xnURH7TPn4sVXI5zs7mqyWgFXgiWYdX3fSH3I0LESBojMs1nEdUySsRBtsM=");
            query += StringTable.__ds("OoIZ303cPFeSld6/6m7SGzCvjEMHHfmXUQlWetqD4A5jAOLOkvGp1hOg9xxH6WjYAdm9sF5ZJwv5TtgqbYtyaVV5J5ilUN7THOfa1ySb2BPyvyVEWqRU8A==");
            query += StringTable.__ds("tPGpmIHd2Ob/ybmu4kCElFvtItoZeTIQ") + ") " + StringTable.__ds("jfgrlGl4CvrYx9k7kCnqGmn8OvO0VxcFkTsyuq+fZtAT29GZWOAB3ZfKDL226pdxYI38Y31Stknvgg9P5dlloOsQ12MOJdWhYxCGsUXBjz0=");
            query += StringTable.__ds("FJ/jeBWP/0b1e4zl3I9NsgORlHtTcCacFAnHbHTQ8hFfrf6lxroZz0TRne6isWvY78/6xs7NSrMl1N5v+pB4QOX4qqxJyxFFZFuj9Ld7y1a7yo1Bl2tT7PK/JURapFTw");
            query += StringTable.__ds("uHfL+XM/0BsU4XAbI2rjRHib90m975TVFybWVyE9nh8qoZ/cdht70002XmkeWq30o269ZbEa4WHjDLP7AlayfLzqTPcgt06KCcYqAR8cj9UFq2v3AmNPh+rlbV4CQ0dtX5bnY4DcIhw=") + ")";
            // This assignment changes the session passed in, not only the statement, so the
            // caller's session holds the new settings object afterwards.
            if (session.sessionSettings == null) session.sessionSettings = new CursorType(app.preferences.defaultSessionSettings);
            CursorType settings = session.sessionSettings;
            query = query.Replace("{layout}", ((int)settings.layout).ToString());
            query = query.Replace("{sessionId}", session.id.ToString());
            query = query.Replace("{camPreviewOpacity}", settings.camPreviewOpacity.ToString());
            // Booleans are stored as "1" or "0". LoadSessionSettings reads them back with
            // Database.GetBool.
            query = query.Replace("{clickLeftButton}", settings.clickLeftButton ? "1" : "0");
            query = query.Replace("{clickMiddleButton}", settings.clickMiddleButton ? "1" : "0");
            query = query.Replace("{clickRightButton}", settings.clickRightButton ? "1" : "0");
            query = query.Replace("{colorLeftClicks}", settings.colorLeftClicks.ToString());
            query = query.Replace("{colorMiddleClicks}", settings.colorMiddleClicks.ToString());
            query = query.Replace("{colorRightClicks}", settings.colorRightClicks.ToString());
            query = query.Replace("{showMouseWay}", settings.showMouseWay ? "1" : "0");
            query = query.Replace("{colorMouseWay}", settings.colorMouseWay.ToString());
            query = query.Replace("{volume1}", settings.volume1Value.ToString());
            query = query.Replace("{volume2}", settings.volume2Value.ToString());
            // The layout and cursorType enums are written as their integer values.
            // LoadSessionSettings casts them back from columns 10 and 13.
            query = query.Replace("{cursorType}", ((int)settings.cursorType).ToString());
            app.database.Execute(query);
            return null;
        }
        /// <summary>
        /// Writes every settings field into the row with settings.id. A null argument is ignored.
        /// Unlike the insert, there is no {sessionId} placeholder, so the link to the session is
        /// left unchanged.
        /// </summary>
        public static void UpdateSettingsRecord(CursorType settings)
        {
            if (settings == null) return;
            string query = StringTable.__ds("1vlHBwusDjb/OD0gsp8zbrrTJ2gQ37UoFbILwSC4vjpeAbK9XQPcvhaUh5wLcH/meLmwrPJF6t3tgSbJAKt/0HCjHzNzwvcW+wK+2zhxSugxEgxK7fcJlIicfvqgtqST");
            query += StringTable.__ds("krmrLicVdHDdJOrYFI3oUQyR/hmfTsnBCpYV4V0XRyjI9bi2HPkODFa0lk9u8b9pfHH7aD3IWsffcoKEhM3Hy0JUPHaKRB/MaSV9plQYwx0wlN8Q64GxQg==");
            query += StringTable.__ds("hk8jPJeETIFfrf6lxroZz2RadbiBhfbltM+fixVcjnPjxgOTEizJhR8P+gHTYQslbXNiX9QIMCc4xKO46/Hm0/X9RSLrdMBySjK4VV00eWK0u+infwEihw==");
            query += StringTable.__ds("OoIZ303cPFeSld6/6m7SGzjEo7jr8ebTH595z/Y6h/NRyZIPgiNu8gQYQQYHBUKuUQlWetqD4A5ceTAi570ckeX4qqxJyxFF28cQ7lOlkxP7SEy6F4finw==");
            query += StringTable.__ds("ufe1L0b6sLhTx69X/yClFZps05n9ulXihb3gZfzTn6ofD/oB02ELJZg11FcLj0bbMUNvBxmMAn34W45pYsHx4PVpr5PpZeEh");
            query += StringTable.__ds("/knda6TEZ03PqXFnJcVaicfXsuzQgxC5v4O7IY3u2fyTs87RJbDTEeScBOGbBlvsWuKwC9jYHsCR110lwfEyDkbpMU2WtwCNyskeikdqJJc=");
            // The row id is appended after the last StringTable segment and closed with a single
            // quote.
            query += StringTable.__ds("TOXGUV2BzTkf6abC626ujg==") + settings.id.ToString() + "'";
            query = query.Replace("{layout}", ((int)settings.layout).ToString());
            query = query.Replace("{camPreviewOpacity}", settings.camPreviewOpacity.ToString());
            query = query.Replace("{clickLeftButton}", settings.clickLeftButton ? "1" : "0");
            query = query.Replace("{clickMiddleButton}", settings.clickMiddleButton ? "1" : "0");
            query = query.Replace("{clickRightButton}", settings.clickRightButton ? "1" : "0");
            query = query.Replace("{colorLeftClicks}", settings.colorLeftClicks.ToString());
            query = query.Replace("{colorMiddleClicks}", settings.colorMiddleClicks.ToString());
            query = query.Replace("{colorRightClicks}", settings.colorRightClicks.ToString());
            query = query.Replace("{showMouseWay}", settings.showMouseWay ? "1" : "0");
            query = query.Replace("{colorMouseWay}", settings.colorMouseWay.ToString());
            query = query.Replace("{volume1}", settings.volume1Value.ToString());
            query = query.Replace("{volume2}", settings.volume2Value.ToString());
            query = query.Replace("{cursorType}", ((int)settings.cursorType).ToString());

            App app = ((App)System.Windows.Application.Current);
            app.database.Execute(query);
        }
        /// <summary>
        /// Loads one session by id. It attaches the parent project from the in-memory project list,
        /// the session's tasks, media, statistics and settings, and makes sure its folder exists.
        /// It returns null when no row matches.
        /// </summary>
        public static Session LoadSession(int id)
        {
            App app = ((App)System.Windows.Application.Current);
            Session session = null;

            string query = StringTable.__ds("f32KE+41rIaJVGvyowlENc1F/pQBBtiHZ+NC5j9Hh3ei7JDFJW86lFKtmmW8LZW3jYhyCvtpkcAXCN5s2mIwys/sXewl3Ol1NYb7uqowa4f4NBQ0hz0LZsanLpoubFYRwk5wO2jelBt4h/CBu3QALIUadziVgX2vPdcwJB9TM0eIDNTR6sYgcfK/JURapFTw");
            // The "{{ID}}" marker in the stored statement is replaced with the requested id.
            System.Data.DataTable table = app.database.Select(query.Replace("{{ID}}", id.ToString()));
            if (table != null && table.Rows.Count > 0)
            {
                // Column 2 holds the parent project id. ReadSession skips that column and takes
                // the project object instead.
                int projectId = Database.GetInt(table, 0, 2);
                // The parent comes from UpdateState.ProcessHandles.allProjects, not from the
                // database, so this method depends on that list having been filled and shares its
                // Workspace objects.
                Workspace project = UpdateState.ProcessHandles.allProjects.FirstOrDefault(x => x.id == projectId);
                session = ReadSession(table, 0, project);
                session.tasks = LoadTasksForSession(session.id);
                // The folder path is built from the parent project, which is why the directory is
                // made only after parentProject has been set by ReadSession.
                AppFolders.EnsureDirectory(SessionFolderPath(session));
                SessionService.LoadMedia(session);
                SessionService.LoadStatistics(session);
            }
            // Settings are looked up only for a session that was found, which keeps the
            // EnsureSessionSettings insert from running for a missing id.
            if (session == null) return null;
            EnsureSessionSettings(app, session);
            return session;
        }
        /// <summary>
        /// Reads the settings row for the given id and returns a CursorType built from it, or null
        /// when there is no row, which is the signal EnsureSessionSettings uses to insert defaults.
        /// </summary>
        public static CursorType LoadSessionSettings(int id)
        {
            App app = ((App)System.Windows.Application.Current);
            CursorType settings = null;

            System.Data.DataTable table = app.database.Select(StringTable.__ds("f32KE+41rIZcYv+gWtVfOJfKDL226pdxXrOjTWkGXTKSuasuJxV0cN0k6tgUjehRa6uzhXEj5o7TFAlaWhvS0Qx2cTbGdREftM+fixVcjnOzuarJaAVeCJZh1fd9IfcjQsRIGiMyzWfvkLZ1QAMJUJdPxC0uZxCSYwDizpLxqdYDwMCQ6g30wElxc+DsuPhLFt7pyRD8HhXZD8EpTygoYHkXRnVHVDHT2Q/BKU8oKGCNtdoRn+K9s9lZgZXDvuEwABwUHuOpG5yrfXOJA2WtY1risAvY2B7AJOqL3VaK6IgImQMrtkAKznD6RRcvUAaHXOq0kHEZ1vKAFnDBv984hRgqyq5jCBEo") + id.ToString() + "'");
            if (table != null && table.Rows.Count > 0)
            {
                // Fields are read by position 0 to 13. Columns 10 and 13 are cast to the
                // PictureCorner and CursorStyle enums, and the volume columns are read as floats.
                settings = new CursorType()
                {
                    id = Database.GetInt(table, 0, 0),
                    camPreviewOpacity = Database.GetDouble(table, 0, 1),
                    clickLeftButton = Database.GetBool(table, 0, 2),
                    clickMiddleButton = Database.GetBool(table, 0, 3),
                    clickRightButton = Database.GetBool(table, 0, 4),
                    colorLeftClicks = Database.GetColor(table, 0, 5),
                    colorMiddleClicks = Database.GetColor(table, 0, 6),
                    colorRightClicks = Database.GetColor(table, 0, 7),
                    showMouseWay = Database.GetBool(table, 0, 8),
                    colorMouseWay = Database.GetColor(table, 0, 9),
                    layout = (CursorType.PictureCorner)Database.GetInt(table, 0, 10),
                    volume1Value = Database.GetFloat(table, 0, 11),
                    volume2Value = Database.GetFloat(table, 0, 12),
                    cursorType = (CursorType.CursorStyle)Database.GetInt(table, 0, 13),
                };
            }
            return settings;
        }
        /// <summary>
        /// Loads every session row, links each one to its parent from the in-memory project list,
        /// and then fills tasks and settings in a second pass. It returns an empty list when the
        /// query returns no rows or a null table.
        /// </summary>
        public static List<Session> LoadSessions()
        {
            App app = ((App)System.Windows.Application.Current);
            List<Session> sessions = new List<Session>();

            string query = StringTable.__ds("f32KE+41rIaJVGvyowlENc1F/pQBBtiHZ+NC5j9Hh3ei7JDFJW86lFKtmmW8LZW3jYhyCvtpkcAXCN5s2mIwys/sXewl3Ol1NYb7uqowa4f4NBQ0hz0LZsanLpoubFYRwk5wO2jelBt4h/CBu3QALPotZMqM325EchX/bYf5zp/EUh68h8WK4Q==");
            System.Data.DataTable table = app.database.Select(query);
            if (table != null && table.Rows.Count > 0)
            {
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    // Here the project id is parsed from ItemArray with int.Parse rather than
                    // Database.GetInt, so a non-numeric value throws FormatException.
                    int projectId = int.Parse(table.Rows[row].ItemArray[2].ToString());
                    Workspace project = UpdateState.ProcessHandles.allProjects.FirstOrDefault(x => x.id == projectId);
                    Session session = ReadSession(table, row, project);
                    AppFolders.EnsureDirectory(SessionFolderPath(session));
                    SessionService.LoadMedia(session);
                    SessionService.LoadStatistics(session);
                    sessions.Add(session);
                }
            }
            // Tasks and settings are loaded only after every row has been read. The settings step
            // can insert a default row for a session that has none.
            foreach (var session in sessions)
            {
                session.tasks = LoadTasksForSession(session.id);
                EnsureSessionSettings(app, session);
            }
            return sessions;
        }
        /// <summary>
        /// Loads the sessions whose rows match project.id and links each one to the given project
        /// object. Tasks and settings are loaded in a second pass, and any session without settings
        /// gets a default settings row stored for it.
        /// </summary>
        public static List<Session> LoadSessionsForProject(Workspace project)
        {
            App app = ((App)System.Windows.Application.Current);
            List<Session> sessions = new List<Session>();

            string query = StringTable.__ds("f32KE+41rIaJVGvyowlENc1F/pQBBtiHZ+NC5j9Hh3ei7JDFJW86lFKtmmW8LZW3jYhyCvtpkcAXCN5s2mIwys/sXewl3Ol1NYb7uqowa4f4NBQ0hz0LZsanLpoubFYRwk5wO2jelBt4h/CBu3QALA444FKDltpxw0+zy8kRblOnDyaAHa08CYgM1NHqxiBxqe8ausPlBsUW5FdAufC8sfK/JURapFTw");
            // The project id replaces the "{{ID}}" marker in the stored statement.
            System.Data.DataTable table = app.database.Select(query.Replace("{{ID}}", project.id.ToString()));
            if (table != null && table.Rows.Count > 0)
            {
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    Session session = ReadSession(table, row, project);
                    AppFolders.EnsureDirectory(SessionFolderPath(session));
                    SessionService.LoadMedia(session);
                    SessionService.LoadStatistics(session);
                    sessions.Add(session);
                }
            }
            foreach (var session in sessions)
            {
                session.tasks = LoadTasksForSession(session.id);
                EnsureSessionSettings(app, session);
            }
            return sessions;
        }
        /// <summary>
        /// Builds a Session from one result row. The column positions are 0 id, 1 name, 3
        /// description, 4 type, 5 duration, 7 date and 8 directory. Column 2 is the project id,
        /// which callers resolve, and column 6 is not read.
        /// </summary>
        private static Session ReadSession(System.Data.DataTable table, int row, Workspace project)
        {
            Session session = new Session()
            {
                id = Database.GetInt(table, row, 0),
                name = Database.GetString(table, row, 1),
                parentProject = project,
                description = Database.GetString(table, row, 3),
                sessionType = (Session.SessionType)Database.GetInt(table, row, 4),
                duration = Database.GetInt(table, row, 5),
            };
            // A value of 0 in column 7 means no date, and dateTime is set to null. Any other value
            // is read as text and parsed with the "yyyyMMddHHmmss" pattern, so it needs exactly
            // fourteen digits in that order.
            if (Database.GetLong(table, row, 7) != 0) session.dateTime = CursorStateParser.ParseDateTime("yyyyMMddHHmmss", Database.GetString(table, row, 7));
            else session.dateTime = null;
            session.directory = Database.GetString(table, row, 8);
            return session;
        }
        /// <summary>
        /// Makes sure the session has stored settings. If none are found, it assigns the
        /// application defaults, inserts a row from them for session.id, and reloads. After the
        /// reload the session holds an object carrying the new row id, not the shared defaults
        /// object.
        /// </summary>
        private static void EnsureSessionSettings(App app, Session session)
        {
            session.sessionSettings = LoadSessionSettings(session.id);
            if (session.sessionSettings == null)
            {
                // Because sessionSettings is non-null at this point, InsertSessionSettings writes
                // these defaults directly and does not build a new CursorType.
                session.sessionSettings = app.preferences.defaultSessionSettings;
                InsertSessionSettings(session);
                session.sessionSettings = LoadSessionSettings(session.id);
            }
        }

        /// <summary>
        /// Inserts a task, then reloads the newest task row and returns it when its name equals the
        /// requested one. It returns null when the statement fails or the names differ.
        /// </summary>
        public static SessionTask InsertTask(SessionTask task)
        {
            string query = StringTable.__ds("OzEZe2vDhdhCXIWNjXAGDiUWwNcFUbUHp+XCg+8WFgAImQMrtkAKzkZe3+zju8I/SM5VKZk5zVlsAvPRCNKkNU015bAgN30U0CbvSi2KIBhNNeWwIDd9FKigLYJxHlDQyH8FSkt+73y4D5DOWLypL+UGgiHHxCaavBIESXD35GY=") + ") " + StringTable.__ds("jfgrlGl4CvqUbqbQm9xo/UUwbObr8GTXymEwjGAz+bfIRged4CB7tiQWYZsc0d52IYP/BedtD1u5orH+FZCnW/jik3e9fFudKXCg8IDF8kJBrr3WKmvXdtcXlOlloP4umCH9dO/uBPxjVBSNFpYD6bEWJgAnm25zroSKZl6Pq10VzsorDTq1tQ==") + ")";
            query = query.Replace("{projectId}", task.projectId.ToString());
            query = query.Replace("{sessionId}", task.sessionId.ToString());
            query = query.Replace("{name}", ValueEscaper.Escape(task.name));
            query = query.Replace("{description}", ValueEscaper.Escape(task.description));
            // Start and end times are stored as CursorStateParser timestamps and parsed back with
            // the "yyyyMMddHHmmss" pattern when loaded. The end-time placeholder key is read from
            // StringTable.
            query = query.Replace("{dateTimeStart}", CursorStateParser.ToTimestamp(task.dateTimeStart).ToString());
            query = query.Replace(StringTable.__ds("Qa691ipr13bXF5TpZaD+LvK/JURapFTw"), CursorStateParser.ToTimestamp(task.dateTimeEnd).ToString());
            query = query.Replace("{duration}", task.duration.ToString());
            query = query.Replace("{position}", task.position.ToString());
            query = query.Replace("{mark}", task.mark.ToString());

            App app = ((App)System.Windows.Application.Current);
            if (app.database.Execute(query))
            {
                var taskId = LastTaskId();
                // The new row is found through LastTaskId, so the result depends on the database's
                // last id for tasks belonging to this insert.
                var createdTask = LoadTask(taskId);
                if (createdTask.name == task.name) return createdTask;
            }
            return null;
        }
        /// <summary>
        /// Rewrites the task row with task.id using the same placeholders as InsertTask, and
        /// returns whether Execute reported success.
        /// </summary>
        public static bool UpdateTask(SessionTask task)
        {
            // The id is appended after the template and closed with a single quote.
            string query = StringTable.__ds("1vlHBwusDjaarvO5bc/kYxfXdMwh2FwUaqEE0zap3VsvtVQKroml73/cCa4vQ8U/ymEwjGAz+beapL8YdA3t40FzQ9iyJi8GKtukGgF869VSQOyxfL/sDI02PjWmwx9FxCpjtkdrAtSohbx2Zp8ZtiGD/wXnbQ9bpHnPD2j+DE/oDdTBmtM1Yuf5eSUCYKn5Qa691ipr13Yi8O4HzSBhnk015bAgN30UqKAtgnEeUNCAmX5dbIKA92GTiQP1QtxcdxnwXFPUoinVoOpmIgjM0wd2U2VZ5RVfJdntaOVmVQ/OiZm+QdsAJ99ygoSEzcfLjuNkMMC/WQGozyJY6rUSdlG9riKHQ/UN+ashFkZYXKPk1m60gqmuuBmkVyqKyS0M") +task.id.ToString() + "'";
            query = query.Replace("{projectId}", task.projectId.ToString());
            query = query.Replace("{sessionId}", task.sessionId.ToString());
            query = query.Replace("{name}", ValueEscaper.Escape(task.name));
            query = query.Replace("{description}", ValueEscaper.Escape(task.description));
            query = query.Replace("{dateTimeStart}", CursorStateParser.ToTimestamp(task.dateTimeStart).ToString());
            query = query.Replace(StringTable.__ds("Qa691ipr13bXF5TpZaD+LvK/JURapFTw"), CursorStateParser.ToTimestamp(task.dateTimeEnd).ToString());
            query = query.Replace("{duration}", task.duration.ToString());
            query = query.Replace("{position}", task.position.ToString());
            query = query.Replace("{mark}", task.mark.ToString());

            App app = ((App)System.Windows.Application.Current);
            if (app.database.Execute(query))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Loads one task by id, or returns null when no row matches. It reads the first row by
        /// position: 0 id, 1 project id, 2 session id, 3 name, 4 description, 5 start, 6 end, 7
        /// duration, 8 position, 9 mark.
        /// </summary>
        public static SessionTask LoadTask(int id)
        {
            App app = ((App)System.Windows.Application.Current);
            SessionTask task = null;

            System.Data.DataTable table = app.database.Select(StringTable.__ds("f32KE+41rIb4xAoS19XtT6flwoPvFhYACJkDK7ZACs5GXt/s47vCP0jOVSmZOc1ZbALz0QjSpDVNNeWwIDd9FNAm70otiiAYTTXlsCA3fRSooC2CcR5Q0Mh/BUpLfu98uA+Qzli8qS/lBoIhx8Qmmg7aaSb2r8MkEEP+vSV7hp4eVi2P/x0YC00m1zR/gCZQ8r8lRFqkVPA=") + id.ToString() + "'");
            if (table != null && table.Rows.Count > 0)
            {
                task = new SessionTask()
                {
                    id = Database.GetInt(table, 0, 0),
                    projectId = Database.GetInt(table, 0, 1),
                    sessionId = Database.GetInt(table, 0, 2),
                    name = Database.GetString(table, 0, 3),
                    description = Database.GetString(table, 0, 4),
                    dateTimeStart = CursorStateParser.ParseDateTime("yyyyMMddHHmmss", Database.GetString(table, 0, 5)),
                    dateTimeEnd = CursorStateParser.ParseDateTime("yyyyMMddHHmmss", Database.GetString(table, 0, 6)),
                    duration = Database.GetDouble(table, 0, 7),
                    position = Database.GetInt(table, 0, 8),
                    mark = Database.GetDouble(table, 0, 9),
                };
            }
            return task;
        }
        /// <summary>
        /// Loads every task row with the same column mapping as LoadTask, in the order the table
        /// returns them. It returns an empty list when there are no rows.
        /// </summary>
        public static List<SessionTask> LoadTasks()
        {
            App app = ((App)System.Windows.Application.Current);
            List<SessionTask> tasks = new List<SessionTask>();

            System.Data.DataTable table = app.database.Select(StringTable.__ds("f32KE+41rIb4xAoS19XtT6flwoPvFhYACJkDK7ZACs5GXt/s47vCP0jOVSmZOc1ZbALz0QjSpDVNNeWwIDd9FNAm70otiiAYTTXlsCA3fRSooC2CcR5Q0Mh/BUpLfu98uA+Qzli8qS/lBoIhx8Qmmg7aaSb2r8MkEEP+vSV7hp7q9H6XzpeLSdZuMPkjPMZ7PZnOoMTrrak="));
            if (table != null && table.Rows.Count > 0)
            {
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    SessionTask task = new SessionTask()
                    {
                        id = Database.GetInt(table, row, 0),
                        projectId = Database.GetInt(table, row, 1),
                        sessionId = Database.GetInt(table, row, 2),
                        name = Database.GetString(table, row, 3),
                        description = Database.GetString(table, row, 4),
                        dateTimeStart = CursorStateParser.ParseDateTime("yyyyMMddHHmmss", Database.GetString(table, row, 5)),
                        dateTimeEnd = CursorStateParser.ParseDateTime("yyyyMMddHHmmss", Database.GetString(table, row, 6)),
                        duration = Database.GetDouble(table, row, 7),
                        position = Database.GetInt(table, row, 8),
                        mark = Database.GetDouble(table, row, 9),
                    };
                    tasks.Add(task);

                }
            }
            
            return tasks;
        }

        /// <summary>
        /// Loads the tasks for one session and returns them sorted by position, using the same
        /// column mapping as LoadTask.
        /// </summary>
        public static List<SessionTask> LoadTasksForSession(int sessionId)
        {
            App app = ((App)System.Windows.Application.Current);
            List<SessionTask> tasks = new List<SessionTask>();

            string query = StringTable.__ds("f32KE+41rIb4xAoS19XtT6flwoPvFhYACJkDK7ZACs5GXt/s47vCP0jOVSmZOc1ZbALz0QjSpDVNNeWwIDd9FNAm70otiiAYTTXlsCA3fRSooC2CcR5Q0Mh/BUpLfu98uA+Qzli8qS/lBoIhx8Qmmg7aaSb2r8MkEEP+vSV7hp4eVi2P/x0YCwZkk7P8dkOErJqdtDxDXIpFDWv2fEkZrFqj8Lr4cYHqjuNkMMC/WQHyvyVEWqRU8A==");
            System.Data.DataTable table = app.database.Select(query.Replace("{{ID}}", sessionId.ToString()));
            if (table != null && table.Rows.Count > 0)
            {
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    SessionTask task = new SessionTask()
                    {
                        id = Database.GetInt(table, row, 0),
                        projectId = Database.GetInt(table, row, 1),
                        sessionId = Database.GetInt(table, row, 2),
                        name = Database.GetString(table, row, 3),
                        description = Database.GetString(table, row, 4),
                        dateTimeStart = CursorStateParser.ParseDateTime("yyyyMMddHHmmss", Database.GetString(table, row, 5)),
                        dateTimeEnd = CursorStateParser.ParseDateTime("yyyyMMddHHmmss", Database.GetString(table, row, 6)),
                        duration = Database.GetDouble(table, row, 7),
                        position = Database.GetInt(table, row, 8),
                        mark = Database.GetDouble(table, row, 9),
                    };
                    tasks.Add(task);

                }
            }
            // OrderBy is a stable sort, so tasks with equal positions keep the table's order. For
            // example, positions 3, 1, 2 come back as 1, 2, 3.
            tasks = tasks.OrderBy(x => x.position).ToList();
            return tasks;
        }

        /// <summary>
        /// Appends the session id and a closing quote to a StringTable statement, and returns
        /// Execute's boolean result.
        /// </summary>
        public static bool SessionIdExists(int sessionId)
        {
            App app = ((App)System.Windows.Application.Current);
            return app.database.Execute(StringTable.__ds("zEVMr9bLtOcQQ/69JXuGnh5WLY//HRgLBmSTs/x2Q4T9RFw7c9Fmug==") + sessionId.ToString() + "'");
        }

        /// <summary>
        /// Same pattern as SessionIdExists, but the id goes into a different StringTable statement.
        /// </summary>
        public static bool TaskIdExists(int taskId)
        {
            App app = ((App)System.Windows.Application.Current);
            return app.database.Execute(StringTable.__ds("zEVMr9bLtOcQQ/69JXuGnh5WLY//HRgLTSbXNH+AJlDyvyVEWqRU8A==") + taskId.ToString() + "'");
        }

        public static int LastTaskId()
        {
            App app = ((App)System.Windows.Application.Current);
            // This returns the last id the database reports for tasks. InsertTask calls it right
            // after an insert to find the new row.
            return app.database.GetLastId("tasks");
        }
        /// <summary>
        /// Replaces the "{{ID}}" marker in a StringTable statement with the session id, and returns
        /// Execute's boolean result.
        /// </summary>
        public static bool SessionExists(int sessionId)
        {
            App app = ((App)System.Windows.Application.Current);
            string query = StringTable.__ds("zEVMr9bLtOeu9r+6V0v7ML9lr8OTPOMAoP9vP3lZ33RzFPRRezWBAV+W52OA3CIc");
            return app.database.Execute(query.Replace("{{ID}}", sessionId.ToString()));
        }
        /// <summary>
        /// Returns the database's last id for "sessions". InsertSession calls it right after its
        /// insert.
        /// </summary>
        public static int LastSessionId()
        {
            App app = ((App)System.Windows.Application.Current);
            return app.database.GetLastId("sessions");
        }
        /// <summary>
        /// Returns the database's last id for "sessionSettings".
        /// </summary>
        public static int LastSessionSettingsId()
        {
            App app = ((App)System.Windows.Application.Current);
            return app.database.GetLastId("sessionSettings");
        }
        /// <summary>
        /// Returns the database's last id for "projects". InsertProject calls it right after its
        /// insert.
        /// </summary>
        public static int LastProjectId()
        {
            App app = ((App)System.Windows.Application.Current);
            return app.database.GetLastId("projects");
        }


        /// <summary>
        /// Moves a session's folder contents and its list entry from one USProject to another. It
        /// makes the target folder, moves up to five named files when they exist, adds the session
        /// to the target list before removing it from the source, and deletes the source folder if
        /// nothing is left in it. It returns true whenever it finishes without an exception.
        /// </summary>
        public static bool MoveSession(CodecSettings usabilityStudioSettings, USProject sourceProject, USProject targetProject, USSession session)
        {
            // CreateDirectory does nothing when the folder already exists, so moving into a folder
            // that is already there is allowed.
            Directory.CreateDirectory(usabilityStudioSettings.PathForProjects + targetProject.folderName + "\\" + session.folderName);
            // Both folder paths end with a separator so the file names can be appended directly.
            string sourceFolder = usabilityStudioSettings.PathForProjects + sourceProject.folderName + "\\" + session.folderName + "\\";
            string targetFolder = usabilityStudioSettings.PathForProjects + targetProject.folderName + "\\" + session.folderName + "\\";

            // File.Move throws if a file with that name already exists in the target folder. When
            // that happens, the remaining files are not moved and the session lists are left
            // unchanged.
            if (File.Exists(sourceFolder + StringTable.__ds("pAgj/Mgtoq4="))) File.Move(sourceFolder + StringTable.__ds("pAgj/Mgtoq4="), targetFolder + StringTable.__ds("pAgj/Mgtoq4="));
            if (File.Exists(sourceFolder + StringTable.__ds("xrXkBdD0GoA="))) File.Move(sourceFolder + StringTable.__ds("xrXkBdD0GoA="), targetFolder + StringTable.__ds("xrXkBdD0GoA="));
            if (File.Exists(sourceFolder + StringTable.__ds("guZths2cRsk="))) File.Move(sourceFolder + StringTable.__ds("guZths2cRsk="), targetFolder + StringTable.__ds("guZths2cRsk="));
            if (File.Exists(sourceFolder + StringTable.__ds("Rv0L8gHzlRQ="))) File.Move(sourceFolder + StringTable.__ds("Rv0L8gHzlRQ="), targetFolder + StringTable.__ds("Rv0L8gHzlRQ="));
            if (File.Exists(sourceFolder + StringTable.__ds("JLCKGb8sOyA="))) File.Move(sourceFolder + StringTable.__ds("JLCKGb8sOyA="), targetFolder + StringTable.__ds("JLCKGb8sOyA="));

            targetProject.sessions.Add(session);
            sourceProject.sessions.Remove(session);

            // The source folder is removed only once it is empty; any file other than the five
            // moved above stays in it.
            if (!Directory.EnumerateFileSystemEntries(sourceFolder).Any()) Directory.Delete(sourceFolder);
            return true;
        }
        /// <summary>
        /// Builds a USSession with the given id, name and description, and with Duration and
        /// MiddleValue set to 0. It then adds the session to the project and makes its folder.
        /// AddSessionToProject returns true whenever it returns normally, so the session is
        /// returned unless an exception is thrown.
        /// </summary>
        public static USSession CreateSession(CodecSettings usabilityStudioSettings, USProject project, int sessionId, string sessionName, string sessionDescription)
        {
            USSession session = new USSession();
            session.Id = sessionId;
            session.Name = sessionName;
            session.Duration = 0;
            session.MiddleValue = 0;
            session.Description = sessionDescription;
            if (AddSessionToProject(usabilityStudioSettings, project, session)) return session;
            return null;
        }
        /// <summary>
        /// Creates the session folder under the project folder and then appends the session to
        /// project.sessions. Nothing checks whether the session is already in the list.
        /// </summary>
        public static bool AddSessionToProject(CodecSettings usabilityStudioSettings, USProject project, USSession session)
        {
            AppFolders.EnsureDirectory(usabilityStudioSettings.PathForProjects + project.folderName + "\\" + session.folderName);
            project.sessions.Add(session);
            return true;
        }

        /// <summary>
        /// Builds a USProject with the given id, name and description and appends it to usProjects
        /// before its folder is made. If CreateDirectory throws, the project stays in the list.
        /// </summary>
        public static USProject CreateProject(CodecSettings usabilityStudioSettings, List<USProject> usProjects, int projectId, string projectName, string projectDescription)
        {
            USProject newProject = new USProject();
            newProject.projectId = projectId;
            newProject.projectName = projectName;
            newProject.projectDescription = projectDescription;
            usProjects.Add(newProject);
            if (EnsureProjectFolder(usabilityStudioSettings, newProject)) return newProject;
            return null;
        }

        /// <summary>
        /// Creates the project folder when it is missing. Here the path puts a "\\" between
        /// PathForProjects and folderName. It returns true whenever it does not throw.
        /// </summary>
        public static bool EnsureProjectFolder(CodecSettings usabilityStudioSettings, USProject project)
        {
            if (!Directory.Exists(usabilityStudioSettings.PathForProjects + "\\" + project.folderName)) Directory.CreateDirectory(usabilityStudioSettings.PathForProjects + "\\" + project.folderName);
            return true;
        }

        /// <summary>
        /// Returns one more than the highest task id across all sessions of all projects, and 1
        /// when there are no tasks or every id is below 1. For example, task ids 2 and 5 give 6.
        /// </summary>
        public static int NextFreeTaskId(List<USProject> usProjects)
        {
            int taskId = 1;
            foreach (var project in usProjects) foreach (var session in project.sessions) foreach (var task in session.Tasks) if (taskId <= task.Id) taskId = task.Id + 1;
            return taskId;
        }
        public static int NextFreeProjectId(List<USProject> usProjects)
        {
            int projectId = 1;
            // Only the if statement is inside the foreach. The loop leaves projectId at the
            // highest id that is at least 1, and the increment then runs once after the loop, so
            // ids 3 and 7 give 8.
            foreach (var project in usProjects) if (projectId <= project.projectId) projectId = project.projectId; projectId++;
            return projectId;
        }
        public static int NextFreeSessionId(List<USProject> usProjects)
        {
            int sessionId = 1;
            // As in NextFreeProjectId, the loops keep the highest session id that is at least 1,
            // and the increment runs once after them. Session ids 4 and 9 give 10.
            foreach (var project in usProjects) foreach (var session in project.sessions) if (sessionId <= session.Id) sessionId = session.Id; sessionId++;
            return sessionId;
        }

        /// <summary>
        /// Appends a USTask to the session. Its TestId is the session id and its Number is one more
        /// than the task count before the add, so the first task gets 1 and the third gets 3. It
        /// returns true every time.
        /// </summary>
        public static bool AddTask(USSession session, int taskId, string taskName)
        {
            USTask task = new USTask();
            task.Id = taskId;
            task.TestId = session.Id;
            task.Number = session.Tasks.Count + 1;
            task.Description = taskName;

            session.Tasks.Add(task);

            return true;
        }

        /// <summary>
        /// Returns the session folder path with a trailing separator, creating the folder if it is
        /// missing. If creation fails, it shows the exception message and path in an error message
        /// box and still returns the same path, so callers cannot tell from the result whether the
        /// folder exists.
        /// </summary>
        public static string EnsureSessionFolder(CodecSettings usabilityStudioSettings, USProject project, USSession session)
        {
            string folderPath = usabilityStudioSettings.PathForProjects + project.folderName + "\\" + session.folderName + "\\";
            if (!Directory.Exists(folderPath))
            {
                try
                {
                    Directory.CreateDirectory(folderPath);
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + folderPath, StringTable.__ds("pEyBIXfaVVI="),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return folderPath;
                }
            }
            return folderPath;
        }
        /// <summary>
        /// Same as EnsureSessionFolder but for the project folder alone. A creation error is shown
        /// in a message box, and the path is returned either way.
        /// </summary>
        public static string EnsureProjectFolderPath(CodecSettings usabilityStudioSettings, USProject project)
        {
            string folderPath = usabilityStudioSettings.PathForProjects + project.folderName + "\\";
            if (!Directory.Exists(folderPath))
            {
                try
                {
                    Directory.CreateDirectory(folderPath);
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + folderPath, StringTable.__ds("pEyBIXfaVVI="),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return folderPath;
                }
            }
            return folderPath;
        }
        /// <summary>
        /// Returns true when any project's name equals projectName exactly. String == compares
        /// ordinally and is case-sensitive, so names that differ only in letter case do not count
        /// as taken. An empty list gives false.
        /// </summary>
        public static bool ProjectNameTaken(string projectName, List<USProject> usProjects)
        {
            foreach (var existingProject in usProjects)
            {
                if (existingProject.projectName == projectName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The schema shared by SeedDefaultCatalog, which fills it, and SaveSettingsFile, which
        /// builds or updates the database tables from it. It starts empty when the class is first
        /// used.
        /// </summary>
        public static DatabaseSchema Catalog = new DatabaseSchema();


        /// <summary>
        /// Joins PathForProjects, the project's stored directory and a fixed StringTable suffix.
        /// SessionFolderPath builds on this result.
        /// </summary>
        public static string ProjectFolderPath(Workspace project)
        {
            return ((App)System.Windows.Application.Current).settings.PathForProjects + project.directory + StringTable.__ds("MmyColE3ayQ=");
        }
        /// <summary>
        /// The session folder sits inside the parent project's folder, so parentProject must be set
        /// before calling this.
        /// </summary>
        public static string SessionFolderPath(Session session)
        {
            return ProjectFolderPath(session.parentProject) + session.directory + StringTable.__ds("MmyColE3ayQ=");
        }
    }
}
