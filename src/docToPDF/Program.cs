/*
 * Converts RTF, DOC and DOCX files to PDF from the command line. Main parses the flags and builds
 * a file list from a directory searched recursively, a single file, or a directory plus wildcard
 * pattern. It then calls ConvertToPdf on each file, catching errors per file so one failing
 * document does not stop the rest. ConvertToPdf opens the document with DocIO, converts it, sets
 * PDF metadata and saves it. When a target PDF already exists, ConvertToPdf adds its path to the
 * shared existFiles list, and Main prints that list after the batch finishes.
 */
using Syncfusion.Compression.Zip;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocToPDFConverter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace docToPDF
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            Console.WriteLine("draraVan Word to Pdf Converter - Version 1.0");
            Console.WriteLine("This program converts rtf, doc, and docx files to PDF format");
            Console.WriteLine("https://wordconverter.example/pdf-software/word-to-pdf-converter");
            Console.WriteLine("Copyright(c) 2024 draraVan Software Development\n");
            Console.WriteLine("Usage: docToPDF [directory or file pattern] [-overwrite] [-a author] [-p producer] [-t title] [-s subject] [-k keywords] [-d outputDirectory]\n");
            Console.WriteLine("If a directory or pattern is not given, all rtf doc & docx files under the current directory will be converted;");
            Console.WriteLine("Use -overwrite to overwrite existing PDF files\n");


            // These defaults apply when the matching flag is absent; null title, subject and
            // keywords leave those PDF fields unset.
            string inputPath = ".";
            string outputDirectory = null;
            bool overwrite = false;
            string author = "https://wordconverter.example";
            string producer = "draraVan Word to Pdf Converter";
            string title = null;
            string subject = null;
            string keywords = null;

            // Flags that take a value consume the next argument through ++i, so that value is
            // never read as a path; a value flag given as the last argument is ignored. Any other
            // token becomes inputPath and the last one wins, so "docs -t Report" gives inputPath
            // "docs" and title "Report".
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "-overwrite":
                        overwrite = true;
                        break;
                    case "-a":
                        if (i + 1 < args.Length) author = args[++i];
                        break;
                    case "-p":
                        if (i + 1 < args.Length) producer = args[++i];
                        break;
                    case "-t":
                        if (i + 1 < args.Length) title = args[++i];
                        break;
                    case "-s":
                        if (i + 1 < args.Length) subject = args[++i];
                        break;
                    case "-k":
                        if (i + 1 < args.Length) keywords = args[++i];
                        break;
                    case "-d":
                        if (i + 1 < args.Length) outputDirectory = args[++i];
                        break;
                    default:
                        inputPath = args[i];
                        break;
                }
            }

            // Validate and create the output directory if it doesn't exist
            if (outputDirectory != null && !Directory.Exists(outputDirectory))
            {
                // A failure to create the output directory ends the run before any file is
                // enumerated or converted.
                try
                {
                    Directory.CreateDirectory(outputDirectory);
                    Console.WriteLine($"Output directory {outputDirectory} created.");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Failed to create output directory {outputDirectory}. Exception: {ex.Message}");
                    return;
                }
            }

            List<string> existFiles = new List<string>();
            // This flag is passed to ConvertToPdf so it can strip the ".\" prefix that enumerating
            // "." puts on every path.
            bool isDefaultPath = string.IsNullOrEmpty(inputPath) || inputPath == ".";

            List<string> filesToProcess = new List<string>();

            try
            {
                if (Directory.Exists(inputPath))
                {
                    // Directory input is searched recursively through all subdirectories.
                    foreach (var file in Directory.EnumerateFiles(inputPath, "*.*", SearchOption.AllDirectories))
                    {
                        // Only these three extensions pass; since each test checks the whole
                        // suffix, a name like "a.docm" matches none of them.
                        if (file.EndsWith(".rtf", StringComparison.OrdinalIgnoreCase) ||
                            file.EndsWith(".doc", StringComparison.OrdinalIgnoreCase) ||
                            file.EndsWith(".docx", StringComparison.OrdinalIgnoreCase))
                        {
                            filesToProcess.Add(file);
                        }
                    }
                }
                else if (File.Exists(inputPath))
                {
                    // A path naming an existing file is added without the extension check used for
                    // directories.
                    filesToProcess.Add(inputPath);
                }
                else
                {
                    // Check if it is a file pattern
                    string directoryName = Path.GetDirectoryName(inputPath);
                    // Splits the input into folder and wildcard, e.g. "reports\*.rtf" gives folder
                    // "reports" and pattern "*.rtf"; unlike directory input, only the top level of
                    // that folder is searched.
                    string pattern = Path.GetFileName(inputPath);
                    // A bare pattern such as "*.docx" has no directory part, so the current
                    // directory is searched.
                    if (string.IsNullOrEmpty(directoryName)) directoryName = ".";

                    if (Directory.Exists(directoryName))
                    {
                        foreach (var file in Directory.EnumerateFiles(directoryName, pattern))
                        {
                            if (file.EndsWith(".rtf", StringComparison.OrdinalIgnoreCase) ||
                                file.EndsWith(".doc", StringComparison.OrdinalIgnoreCase) ||
                                file.EndsWith(".docx", StringComparison.OrdinalIgnoreCase))
                            {
                                filesToProcess.Add(file);
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine($"The specified path {inputPath} does not exist.");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error enumerating files in path {inputPath}. Exception: {ex.Message}");
                return;
            }

            // Feeds the "file N of M" progress lines, where N starts at 1.
            int totalFiles = filesToProcess.Count;
            int currentFileIndex = 1;

            foreach (var file in filesToProcess)
            {
                try
                {
                    Console.WriteLine($"Converting file {currentFileIndex} of {totalFiles}: {file}");
                    ConvertToPdf(file, overwrite, existFiles, isDefaultPath, author, producer, title, subject, keywords, outputDirectory);
                    Console.WriteLine($"Successfully converted file {currentFileIndex} of {totalFiles}: {file}");
                }
                catch (NotImplementedException nie)
                {
                    Console.WriteLine($"Failed to convert {file}. Complex format is not supported. Exception: {nie.Message}");
                }
                catch (ZipException zip)
                {
                    Console.WriteLine($"Failed to convert {file}. The file may be corrupt or in an incorrect format. Exception: {zip.Message}");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Failed to convert {file}. Unexpected error occurred. Exception: {ex.Message}");
                }
                // Incremented after success and failure alike, so the numbering stays in step with
                // the list.
                currentFileIndex++;
            }

            if (existFiles.Count > 0)
            {
                Console.WriteLine("\nThe following files already exist:");
                foreach (var exist in existFiles)
                {
                    Console.WriteLine(exist);
                }
            }
        }

        static void ConvertToPdf(string filePath, bool overwrite, List<string> existFiles, bool isDefaultPath, string author, string producer, string title, string subject, string keywords, string outputDirectory)
        {
            // With the default path, ".\sub\a.docx" becomes "sub\a.docx"; only the backslash form
            // of the prefix is checked.
            if (isDefaultPath && filePath.StartsWith(".\\"))
                filePath = filePath.Substring(2);

            // Without -d the PDF goes beside its source, and a top-level file such as "a.docx"
            // gives an empty folder, so Combine yields "a.pdf" relative to the current directory.
            // With -d, all PDFs go into that one folder, so files with the same name in different
            // subfolders get the same target name.
            string outputFolder = outputDirectory ?? Path.GetDirectoryName(filePath);
            string outputPdfFilePath = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(filePath) + ".pdf");
            
            // Without -overwrite an existing PDF is kept, its path is recorded for Main's final
            // list, and the new PDF gets a month-day-hour-minute-second suffix, e.g.
            // "report_0815093012.pdf".
            if (File.Exists(outputPdfFilePath) && !overwrite)
            {
                existFiles.Add(outputPdfFilePath);
                string timeStamp = DateTime.Now.ToString("MMddHHmmss");
                outputPdfFilePath = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(filePath) + "_" + timeStamp + ".pdf");
            }

            // Both settings must be applied before Open so they take effect while the file is
            // loaded.
            WordDocument document = new WordDocument();
            document.Settings.SkipIncrementalSaveValidation = true;
            document.Settings.PreserveOleImageAsImage = true;
            document.Open(filePath);

            DocToPDFConverter converter = new DocToPDFConverter();
            // The converter returns a new PdfDocument built from the loaded Word document.
            Syncfusion.Pdf.PdfDocument pdfDocument = converter.ConvertToPDF(document);

            // Author and Producer are always written, from the flags or their defaults, and
            // Creator is fixed. Title, subject and keywords are written only when given a
            // non-empty value.
            pdfDocument.DocumentInformation.Author = author;
            pdfDocument.DocumentInformation.Creator = "draraVan docToPDF.exe";
            pdfDocument.DocumentInformation.Producer = producer;
            if (!string.IsNullOrEmpty(title)) pdfDocument.DocumentInformation.Title = title;
            if (!string.IsNullOrEmpty(subject)) pdfDocument.DocumentInformation.Subject = subject;
            if (!string.IsNullOrEmpty(keywords)) pdfDocument.DocumentInformation.Keywords = keywords;
            pdfDocument.Save(outputPdfFilePath);
            
            // The PDF is closed only after Save has written it, and the Word document is closed
            // last.
            pdfDocument.Close();
            document.Close();
        }
    }
}
