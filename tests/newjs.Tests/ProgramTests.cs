/*
 * End-to-end tests that run the built newjs.dll as a child process and check its standard output
 * and the files it writes. Each test instance gets its own temp working directory, which Dispose
 * deletes. The settings folder beside the dll is static and shared, so deleting it or calling
 * SetEditor affects every later run. Run puts stubs first on PATH and blocks until the program
 * exits, returning only stdout.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace newjs.Tests
{
    // One class, so xunit runs these one at a time: they share newjs-files beside newjs.dll.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Nothing deletes this folder after a test, so editor.txt written by one test stays for
        /// the next.
        /// </summary>
        static readonly string Settings = Path.Combine(AppContext.BaseDirectory, "newjs-files");
        /// <summary>
        /// xunit creates a new instance per test, so every test starts with an empty directory of
        /// its own.
        /// </summary>
        readonly string work = Directory.CreateTempSubdirectory("newjs").FullName;

        public void Dispose()
        {
            // The delete is recursive, so it also removes the project folders the program created.
            Directory.Delete(work, true);
        }

        static string FindStubs()
        {
            var folder = AppContext.BaseDirectory;
            // Walks up from the output directory until some ancestor holds stubs. TrimEnd('/')
            // makes GetDirectoryName return the parent rather than the same folder minus its
            // trailing slash.
            while (!Directory.Exists(Path.Combine(folder, "stubs")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            return Path.Combine(folder, "stubs");
        }

        static readonly string Stubs = FindStubs();

        // Runs "dotnet newjs.dll" in the test's own working directory, with stubs/ first on PATH.
        string Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = work, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "newjs.dll"));
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            // Prepending stubs means a program found there is chosen before any same-named one
            // later on PATH.
            start.Environment["PATH"] = $"{Stubs}{Path.PathSeparator}{Environment.GetEnvironmentVariable("PATH")}";
            using (var process = Process.Start(start))
            {
                // Reading stdout to the end before WaitForExit keeps the child from blocking on a
                // full pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        void SetEditor(string editor)
        {
            Directory.CreateDirectory(Settings);
            File.WriteAllText(Path.Combine(Settings, "editor.txt"), editor);
        }

        string Read(string file) => File.ReadAllText(Path.Combine(work, file));

        [Fact]
        public void CreatesProjectAndSettingsOnFirstRun()
        {
            // Removing settings makes the program take its first-run path and write default
            // editor.txt and help.txt.
            if (Directory.Exists(Settings))
            {
                Directory.Delete(Settings, true);
            }
            var output = Run("My app");
            Assert.Contains($"Created '{Path.Combine(Settings, "editor.txt")}'", output);
            Assert.Contains($"Created '{Path.Combine(Settings, "help.txt")}'", output);
            Assert.Equal("notepad", File.ReadAllText(Path.Combine(Settings, "editor.txt")));
            Assert.Contains("-nocsscontent", File.ReadAllText(Path.Combine(Settings, "help.txt")));

            var html = Read("My app/index.html");
            Assert.Contains("<html lang=\"en\">", html);
            // The default indent is two spaces; the four-space case comes from -s below.
            Assert.Contains("\n  <title>My app</title>\n", html);
            Assert.Contains("<link rel=\"stylesheet\" href=\"./style.css\">", html);
            Assert.Contains("<script src=\"./script.js\"></script>", html);
            Assert.Equal("* {\n  margin: 0;\n  padding: 0;\n  box-sizing: border-box;\n}", Read("My app/style.css"));
            Assert.Equal("", Read("My app/script.js"));
        }

        [Fact]
        public void OptionsTailorTheProject()
        {
            // Option values are joined to the flag, so "-lfr" sets lang to fr and "-s    " sets a
            // four-space indent.
            Run("My app", "-lfr", "-s    ", "-nocss", "-nojs", "-noopen");
            var html = Read("My app/index.html");
            Assert.Contains("<html lang=\"fr\">", html);
            Assert.Contains("\n    <title>My app</title>\n", html);
            Assert.DoesNotContain("<link", html);
            Assert.DoesNotContain("<script", html);
            Assert.False(File.Exists(Path.Combine(work, "My app/style.css")));
            Assert.False(File.Exists(Path.Combine(work, "My app/script.js")));

            // -nocsscontent still creates style.css but leaves it empty.
            Run("Plain", "-nocsscontent", "-noopen");
            Assert.Equal("", Read("Plain/style.css"));
        }

        [Fact]
        public void OpensProjectInTheEditor()
        {
            SetEditor("notepad");
            var output = Run("My app");
            Assert.Contains("Opening './My app/index.html' in 'notepad'", output);
            Assert.Contains("notepad: opening My app/index.html", output);

            // With -noopen no editor is launched, so the output never names it.
            Assert.DoesNotContain("notepad", Run("Closed", "-noopen"));

            SetEditor("no-such-editor");
            // This name is neither in stubs nor expected on PATH.
            Assert.Contains("no-such-editor was not found. Change it in the editor.txt file", Run("Other"));
        }

        [Fact]
        public void RefusesMissingTakenOrIllegalName()
        {
            Assert.Contains("At least one parameter is required", Run());
            Directory.CreateDirectory(Path.Combine(work, "Taken"));
            Assert.Contains("Project name is unavailable", Run("Taken"));
            // The final two asserts show that neither refused name creates anything.
            Assert.Contains("Project name is unavailable", Run("a:b"));
            Assert.Equal(new[] { Path.Combine(work, "Taken") }, Directory.GetFileSystemEntries(work));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(work, "Taken")));
        }

        [Fact]
        public void NameIsTrimmedAndMayHoldNoSeparator()
        {
            Assert.Contains("Project name is unavailable", Run("q/r"));
            Assert.Empty(Directory.GetFileSystemEntries(work));
            // Leading and trailing spaces are trimmed, giving the folder "x".
            Run("      x ", "-noopen");
            Assert.Equal(new[] { Path.Combine(work, "x") }, Directory.GetFileSystemEntries(work));
        }
    }
}
