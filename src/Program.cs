/*
 * Creates a starter web project folder from the command line. On each run it first makes sure a
 * settings folder next to the executable holds editor.txt and help.txt, writing them only when
 * they are missing. Main then trims and checks the project name, reads optional flags, and writes
 * index.html from HTMLcontent, plus style.css from CSScontent and an empty script.js unless
 * switched off. Last, it starts the editor named in editor.txt on the new project. The project
 * folder is created relative to the current directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.Reflection;

namespace newjs
{
    class Program
    {
        /// <summary>
        /// Rejects a name containing a character Windows forbids in file names, or one that already
        /// exists as a file or folder in the current directory, where the project folder will be
        /// created. An empty name is rejected too.
        /// </summary>
        static bool IsLegalFileName(string name) {
            char[] illegals = "<>:\"/\\|?*".ToCharArray();
            for (int i = 0; i < illegals.Length; i++) {
                if (name.Contains(illegals[i])) return false;
            }
            if (name.Length == 0||Directory.Exists(name)||File.Exists(name)) return false;
            return true;
        }

        static string RemoveSpacesStartEnd(string path) {
            var p = path;
            // An empty string is returned as it is, since it has no first or last character to read.
            // Only leading and trailing spaces are removed; inner spaces stay, so "  My app "
            // becomes "My app".
            if (path.Length > 0 && (path[0]==' '||path[path.Length-1]==' ')) {
                // The loop indexes the untouched original while removing one character from the
                // front of p for each leading space, so i also counts the spaces removed. For "
                // My app ", two spaces come off and p becomes "My app ".
                for (int i = 0; i < path.Length; i++) {
                    if (path[i]==' ') {
                        p=p.Remove(0, 1);
                    } else {
                        break;
                    }
                }
                // This loop works on the already front-trimmed p. If the name was all spaces, the
                // first loop leaves p empty and this loop never runs, so "" is returned and
                // IsLegalFileName rejects it.
                for (int i = p.Length-1; i > -1; i--) {
                    if (p[i]==' ') {
                        p=p.Remove(p.Length-1, 1);
                    } else {
                        break;
                    }
                }
            }
            return p;
        }

        /// <summary>
        /// Each line inside head and body is prefixed with spaces, so the -s option sets the
        /// indentation. The stylesheet link and script tag are dropped when their files are not
        /// made, so the page never points at an absent file. The language is lowercased, so "FR"
        /// gives lang="fr".
        /// </summary>
        static string HTMLcontent(string title = "Document", string language = "en", string spaces = "  ", bool includeCss = true, bool includeJs = true) {
            return $"<!DOCTYPE html>\n<html lang=\"{language.ToLower()}\">\n<head>\n{spaces}<meta charset=\"UTF-8\">\n{spaces}<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">\n{spaces}<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">\n{spaces}<title>{title}</title>\n{(includeCss ? $"{spaces}<link rel=\"stylesheet\" href=\"./style.css\">\n" : "")}</head>\n<body>\n{spaces}\n{(includeJs ? $"{spaces}<script src=\"./script.js\"></script>\n" : "")}</body>\n</html>";
        }

        static string CSScontent(string spaces = "  ") {
            // The doubled braces are literal braces in the interpolated string, giving a single "*
            // { ... }" rule that resets margin, padding and box sizing.
            return $"* {{\n{spaces}margin: 0;\n{spaces}padding: 0;\n{spaces}box-sizing: border-box;\n}}";
        }

        static void Main(string[] args)
        {
            // The settings sit beside the running assembly rather than in the current directory,
            // so every project shares the same editor choice and help file.
            var data = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"/newjs-files";
            var editorFile = data + @"/editor.txt";
            var help = data + @"/help.txt";
            if (!Directory.Exists(data)) {
                Directory.CreateDirectory(data);
            }
            // The default is written only on first run, so a user's edit to editor.txt survives
            // later runs.
            if (!File.Exists(editorFile))
            {
                using (FileStream fs = File.Create(editorFile))
                {
                    byte[] bytes = new UTF8Encoding(true).GetBytes("notepad");
                    fs.Write(bytes, 0, bytes.Length);
                    Console.WriteLine($"Created '{editorFile}'\nThe default text editor is 'notepad', but can be changed in the file\n");
                }
            }
            if (!File.Exists(help))
            {
                using (FileStream fs = File.Create(help))
                {
                    byte[] bytes = new UTF8Encoding(true).GetBytes("newjs    \n\nEasily create a new js project (website?) from the console. First add 'newjs' to the path, and then use from anywhere.    \n\nFirst argument should be your project name. Example: 'newjs \"My web app\"'. There are other optional arguments like:     \n- '-l<HTMLlanguage>'. Replace '<HTMLlanguage>' with two letters like 'fr' for french. Default is 'en' for english    \n- '\"-s<spaces>\"'. Replace '<spaces>' with the amount of spaces you want indented in files. Example: '\"-s    \"' for four spaces.    \n- '-nocss' to not make a css file.    \n- '-nocsscontent' to exclude a simple css template.    \n- '-nojs' to not make a js file.    \n- '-noopen' to not open project in editor.    \n\nExample with all arguments: 'newjs cool-project -lfr \"-s    \" -nocss -nocsscontent -nojs -noopen'");
                    fs.Write(bytes, 0, bytes.Length);
                    Console.WriteLine($"Created '{help}'");
                    Console.WriteLine($"Read for help on usage\n");
                }
            }

            // With no arguments only this message is printed, but the settings files above have
            // already been made.
            if (args.Length == 0)
            {
                Console.WriteLine("At least one parameter is required");
            }
            else
            {
                // Getting optional arguments
                var title = args[0];
                // The name is trimmed before it is checked and used, so "  My app " creates the
                // folder "My app".
                title = RemoveSpacesStartEnd(title);
                if (!IsLegalFileName(title))
                {
                    Console.WriteLine("Project name is unavailable. It's either taken or contains illegal characters, like <>:\"/\\|?*");
                    return;
                }
                string language = "en";
                string spaces = "  ";
                bool includeCss = true;
                bool includeCssContent = true;
                bool includeJs = true;
                bool openInEditor = true;
                if (args.Length>=2)
                {
                    // Arguments after the name are read in order, and any that match no option are
                    // ignored.
                    for (int i = 1; i < args.Length; i++)
                    {
                        // The last two characters are taken as the language, so "-lfr" gives "fr".
                        // The prefix test is case-insensitive. Once language differs from "en",
                        // any later -l is ignored.
                        if (args[i].ToLower().StartsWith("-l") && args[i].Length >= 4 && language=="en")
                        {
                            language = args[i].Substring(args[i].Length-2, 2);
                        }
                        else if (args[i].ToLower().StartsWith("-s") && args[i].Length >= 3 && spaces == "  ")
                        {
                            // Everything after "-s" becomes the indent, so "-s    " gives four
                            // spaces. The whole argument has to be quoted so the shell keeps the
                            // spaces.
                            spaces = args[i].Substring(2, args[i].Length-2);
                        }
                        else if (args[i].ToLower() == "-nocss" & includeCss)
                        {
                            includeCss = false;
                        }
                        else if (args[i].ToLower() == "-nocsscontent")
                        {
                            // This keeps style.css but leaves it empty. It has no effect when
                            // -nocss is also given.
                            includeCssContent = false;
                        }
                        else if (args[i].ToLower() == "-nojs" & includeJs)
                        {
                            includeJs = false;
                        }
                        else if (args[i].ToLower() == "-noopen" & openInEditor)
                        {
                            openInEditor = false;
                        }
                        else {}
                    }
                }

                // Creating
                Directory.CreateDirectory(title);
                // The trimmed name is used as a relative folder path, and index.html is always
                // written.
                using (FileStream fs = File.Create($"{title}/index.html")) {
                    byte[] html = new UTF8Encoding(true).GetBytes(HTMLcontent(title, language, spaces, includeCss, includeJs));
                    fs.Write(html, 0, html.Length);
                }
                if (includeCss) {
                    using (FileStream fs = File.Create($"{title}/style.css")) {
                        // File.Create alone leaves a zero-length file, so with -nocsscontent
                        // style.css exists but is empty.
                        if (includeCssContent) {
                            byte[] css = new UTF8Encoding(true).GetBytes(CSScontent(spaces));
                            fs.Write(css, 0, css.Length);
                        }
                    }
                }
                if (includeJs) {
                    File.Create($"{title}/script.js");
                }
                // Only the files actually created are named in this message.
                Console.WriteLine($"Created {title}, containing index.html{(includeCss ? ", style.css" : "")}{(includeJs ? ", script.js" : "")}");
                
                // Opening
                if (openInEditor) {
                    // The file's whole text, with nothing trimmed, is the program started, so it
                    // should hold just the editor's command.
                    var txtEditor = File.ReadAllText(editorFile);
                    try
                    {
                        // Notepad gets only the index.html path. Any other editor gets the folder
                        // and the file, both quoted: for "My app" the arguments are "\"My app\"
                        // \"My app/index.html\"".
                        Process.Start(txtEditor, txtEditor.ToLower() == "notepad" ? title + "/index.html" : "\"" + title + "\" \"" + title + "/index.html\"");
                        Console.WriteLine($"Opening './{(txtEditor.ToLower() == "notepad" ? $"{title}/index.html" : title)}' in '{txtEditor}'");
                    }
                    catch
                    {
                        // Any exception from starting the process lands here, and the user is
                        // pointed to editor.txt.
                        Console.WriteLine($"{txtEditor} was not found. Change it in the editor.txt file");
                    }
                }
            }
        }
    }
}
