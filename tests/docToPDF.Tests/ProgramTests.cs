/*
 * Runs the built program end to end. xUnit creates a new instance for each test, so every test
 * gets its own empty temporary folder from the constructor, and Dispose deletes it with everything
 * in it. A test copies the sample document into the folder, starts docToPDF.exe under Mono with
 * that folder as the working directory, and then checks the console output, which files exist, and
 * the PDF text or metadata read back through PdfTool with pdftotext or pdfinfo.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using Xunit;

namespace docToPDF.Tests
{
    /// <summary>Starts the built docToPDF.exe under Mono in a folder of its own, as a user starts it.</summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// The random folder name keeps each test's input and output apart from every other test's.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "docToPDF-" + Path.GetRandomFileName());

        public ProgramTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>Runs docToPDF with the given arguments in the test's folder and returns what it printed.</summary>
        private string Run(params string[] args)
        {
            // The executable is expected beside the test assembly.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "docToPDF.exe");
            // Each argument is wrapped in quotes, so values with spaces such as "Ann Author" reach
            // the program as one argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                // Relative paths given as arguments, such as "docs" or "out/new", resolve against
                // the test's folder.
                WorkingDirectory = m_dir,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private string Sample(string relativePath)
        {
            string path = Path.Combine(m_dir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Parent folders are created first, so nested paths like "docs/sub/a.docx" work. The
            // returned path is absolute.
            File.Copy(Reader.Docx.DataFile("sample.docx"), path);
            return path;
        }

        [Fact]
        public void SingleFileGivesItsPdfBesideIt()
        {
            Run(Sample("a.docx"));
            // The trailing "-" makes pdftotext write the text to standard output.
            string text = PdfTool.Run("pdftotext", "\"" + Path.Combine(m_dir, "a.pdf") + "\" -");
            Assert.Contains("Title Heading", text);
            Assert.Contains("1. First item", text);
        }

        [Fact]
        public void FolderIsSearchedWithItsSubfolders()
        {
            Sample("docs/sub/a.docx");
            // A non-.docx file in the folder is not counted, so the report reads "1 of 1".
            File.WriteAllText(Path.Combine(m_dir, "docs/notes.txt"), "x");
            string output = Run("docs");
            Assert.Contains("Successfully converted file 1 of 1", output);
            Assert.True(File.Exists(Path.Combine(m_dir, "docs/sub/a.pdf")));
        }

        [Fact]
        public void PatternTakesTheTopLevelOfItsFolderOnly()
        {
            Sample("docs/a.docx");
            Sample("docs/sub/b.docx");
            // Only docs/a.docx matches the pattern; the file in the subfolder is not converted.
            Run("docs/*.docx");
            Assert.True(File.Exists(Path.Combine(m_dir, "docs/a.pdf")));
            Assert.False(File.Exists(Path.Combine(m_dir, "docs/sub/b.pdf")));
        }

        [Fact]
        public void NoPathConvertsTheCurrentFolder()
        {
            Sample("sub/a.docx");
            // With no arguments at all, the working folder is converted, subfolders included.
            Run();
            Assert.True(File.Exists(Path.Combine(m_dir, "sub/a.pdf")));
        }

        [Fact]
        public void ExistingPdfIsKeptUnlessOverwrite()
        {
            string source = Sample("a.docx");
            Run(source);
            // The second run finds a.pdf already there. It writes a copy named a_ followed by ten
            // digits and lists the existing file.
            string output = Run(source);
            string stamped = Directory.GetFiles(m_dir, "a_*.pdf").Single();
            Assert.Matches(@"a_\d{10}\.pdf$", stamped);
            Assert.Contains("The following files already exist:", output);
            Assert.Contains(Path.Combine(m_dir, "a.pdf"), output);
            // With -overwrite, a.pdf is replaced and no second stamped copy appears.
            output = Run(source, "-overwrite");
            Assert.Single(Directory.GetFiles(m_dir, "a_*.pdf"));
            Assert.DoesNotContain("already exist", output);
        }

        [Fact]
        public void OutputFolderIsCreatedAndTakesThePdf()
        {
            // The output folder is given relative to the working folder and is created when it
            // does not exist.
            string output = Run(Sample("a.docx"), "-d", "out/new");
            Assert.Contains("Output directory out/new created.", output);
            Assert.True(File.Exists(Path.Combine(m_dir, "out/new/a.pdf")));
        }

        [Fact]
        public void DocumentInformationOptionsReachThePdf()
        {
            // The options map as follows: -a author, -p producer, -t title, -s subject, -k
            // keywords.
            Run(Sample("a.docx"), "-a", "Ann Author", "-p", "Prod", "-t", "The Title", "-s", "Subj", "-k", "k1 k2");
            string info = PdfTool.Run("pdfinfo", "\"" + Path.Combine(m_dir, "a.pdf") + "\"");
            Assert.Matches(@"Title:\s+The Title", info);
            Assert.Matches(@"Subject:\s+Subj", info);
            Assert.Matches(@"Keywords:\s+k1 k2", info);
            Assert.Matches(@"Author:\s+Ann Author", info);
            // The Creator field holds some word followed by the executable's name.
            Assert.Matches(@"Creator:\s+\S+ docToPDF\.exe", info);
            Assert.Matches(@"Producer:\s+Prod", info);
        }

        [Fact]
        public void CorruptFileIsReportedAndTheBatchGoesOn()
        {
            File.WriteAllText(Path.Combine(m_dir, "a.docx"), "not a zip");
            Sample("b.docx");
            // Because the path is given as ".", the failure message names ./a.docx. b.docx is
            // still converted afterwards.
            string output = Run(".");
            Assert.Contains("Failed to convert ./a.docx. The file may be corrupt or in an incorrect format.", output);
            Assert.True(File.Exists(Path.Combine(m_dir, "b.pdf")));
        }

        [Fact]
        public void MissingPathIsReported()
        {
            Assert.Contains("The specified path nowhere/x.docx does not exist.", Run("nowhere/x.docx"));
        }
    }
}
